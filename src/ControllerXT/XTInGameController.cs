/*
 * Runs the client side of a five-seat card table that deals five cards per player with betting
 * between rounds, turning server packets into seat, card, chip and button updates. Seat 0 is
 * always the local player: server slots are rotated by PosClient, and dictIdPos maps each SFS user
 * id to a client seat. OnSFSResponse handles a few commands at once and queues the rest. The queue
 * is drained one packet at a time, and each handler has to call HandleNextWorkInQueue when it is
 * done, sometimes only after a card animation or a result delay. Until the room-info reply ("10")
 * has been processed, queued packets are not acted on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ControllerXT
{
    /// <summary>
    /// MonoBehaviour whose serialized fields are assigned in the Unity inspector. InfoAllView must
    /// have five entries, one per client seat.
    /// </summary>
    public class XTInGameController : MonoBehaviour
    {
        public delegate void CallBack();
        /// <summary>
        /// Table phases seen here: Waiting, then Started when the "8" start packet arrives, then
        /// Result on "15", and back to Waiting in OnFinishResult once the result delay ends.
        /// RspRoomInfo can also jump straight to Started when a player is already marked ready.
        /// </summary>
        private enum TableState
        {
            Waiting,
            CountDown,
            Started,
            Result
        }

        [SerializeField] HelperXT.XTDataHelper DataHelper;
        [SerializeField] ViewXT.XTInGameView View;
        [SerializeField] ViewXT.XTCardView CardView;
        [SerializeField] ViewXT.XTPlayerView[] InfoAllView;
        [SerializeField] XTCountDownPickCard CountDownPickCard;
        [SerializeField] PopupInviteManager popupInvite;
        [SerializeField] PopupAlertManager popupAlert;
        [SerializeField] CountDownManager CountDown;
        /// <summary>
        /// Five card slots per client seat, with seat 0 being the local player. A seat is null when
        /// it is empty or has folded. Slot i holds the i-th dealt card once it is known.
        /// </summary>
        int[][] HandCardsAll;
        /// <summary>
        /// Player info per client seat. Init fills all five slots with placeholders, so later code
        /// can read IsJoined without null checks.
        /// </summary>
        BaseUserInfo[] InfoAll;
        /// <summary>
        /// Server slot of the local player, found in RspRoomInfo. PosClient reads it, so it must be
        /// set before any user string is converted.
        /// </summary>
        int UserPosSV;
        bool isHost;
        /// <summary>
        /// Set to 2 after the two opening cards and incremented after every later deal.
        /// ShowBtnActions uses TurnRound &gt; 3 to offer the quarter-pot raise.
        /// </summary>
        int TurnRound;
        /// <summary>
        /// Reset to true after every deal and cleared when the local player's raise comes back. It
        /// decides whether the raise-up control is shown.
        /// </summary>
        bool IsFirstRaise;
        TableState State;
        /// <summary>
        /// Maps SFS user id to client seat. Entries are only added or overwritten here, so an id
        /// can still resolve after its player has left.
        /// </summary>
        Dictionary<int, int> dictIdPos;
        /// <summary>
        /// Number of cards dealt to each player so far. The newest card sits at index
        /// CurrentHandCardsCount - 1.
        /// </summary>
        int CurrentHandCardsCount;
        /// <summary>
        /// Amount of the last raise, taken from "bm" in RspRaise and cleared at each new card. It
        /// is also subtracted from the raiser's chips.
        /// </summary>
        long BetCurrent;
        /// <summary>
        /// Pot shown on the table. It starts at CASH_IN times the player count and is then replaced
        /// by the server's "ttb" total on each raise.
        /// </summary>
        long BetTotal;
        /// <summary>
        /// Stake deducted from every player when a hand starts. RspRoomInfo overwrites the default
        /// with the room's "bm" value.
        /// </summary>
        long CASH_IN = 1000;
        [SerializeField] PopupFullManager popupFull;
        CallBack resultComplete;
        SFS sfs;
        /// <summary>
        /// Whether any raise has arrived since the last card was dealt. After that, a plain Raise
        /// action is shown as a Call, and fold and raise turns change their button layout.
        /// </summary>
        bool isRaised;

        // result array
        int[] userIdAll;
        int[] userIdFailGroup;
        int[] userIdWinGroup;
        int[] userIdNormalGroup;
        int[] userIdDieGroup;
        int[][] handCardsGroup;
        int[] resultRow1Group;
        int[] resultRow2Group;
        int[] resultRow3Group;
        int[] resultChiAtGroup;
        int[] resultRowTotalAll;
        long[] resultChipTotalAll;
        /// <summary>
        /// Cheat controls: five text fields, one card list per player, sent to the server as a
        /// "cheat" room request.
        /// </summary>
        [SerializeField] UnityEngine.UI.Button btnCheat;
        [SerializeField] UnityEngine.UI.Text txtCheat;
        [SerializeField] UnityEngine.UI.InputField inputCardP0;
        [SerializeField] UnityEngine.UI.InputField inputCardP1;
        [SerializeField] UnityEngine.UI.InputField inputCardP2;
        [SerializeField] UnityEngine.UI.InputField inputCardP3;
        [SerializeField] UnityEngine.UI.InputField inputCardP4;
        bool RunningSubCoroutine = false;

        /// <summary>
        /// Packets waiting to be handled in arrival order. It is replaced with a fresh queue when
        /// the local player exits or is sent back to the home scene.
        /// </summary>
        Queue<GamePacket> GamePacketQueue = new Queue<GamePacket>();
        /// <summary>
        /// True while no queued packet is being handled. HandleGamePacketQueue clears it, and only
        /// HandleNextWorkInQueue sets it back before it takes the next packet.
        /// </summary>
        bool WorkDone = true;
        readonly object SyncLock = new object();

        /// <summary>
        /// Voice clips for each betting action. Each PlaySound* helper below picks one of its
        /// group's paths at random.
        /// </summary>
        string[] SoundAllMoney = { "Sounds/XiTo/AllMoney/ChoiToiBenLuonNe", "Sounds/XiTo/AllMoney/ChoiToiBenLuonNeCon", "Sounds/XiTo/AllMoney/ToHetLuonNeMay" };
        string[] SoundAllIn = { "Sounds/XiTo/AllIn/BacNaoDamTheo", "Sounds/XiTo/AllIn/BaiNhoThiUpNhanh", "Sounds/XiTo/AllIn/CoGioiThiToTatCaLuonDi", "Sounds/XiTo/AllIn/CoNgonThiTheoDi", "Sounds/XiTo/AllIn/ToTatCaLuonNe" };
        string[] SoundCall = { "Sounds/XiTo/Call/Theo", "Sounds/XiTo/Call/TheoLuon", "Sounds/XiTo/Call/TheoLuonNeMay", "Sounds/XiTo/Call/TheoNe" };
        string[] SoundCheck = { "Sounds/XiTo/Check/BacToDiHaha", "Sounds/XiTo/Check/NhuongToDo" };
        string[] SoundFold = { "Sounds/XiTo/Fold/UpNhe", "Sounds/XiTo/Fold/UpThoiBaiXauQua" };
        string[] SoundRaise = { "Sounds/XiTo/Raise/To", "Sounds/XiTo/Raise/ToNe" };
        string[] SoundRaiseDouble = { "Sounds/XiTo/RaiseDouble/GapDoiLuonNe", "Sounds/XiTo/RaiseDouble/GapDoiNeCon", "Sounds/XiTo/RaiseDouble/ToGapDoiNe" };
        string[] SoundRaisePart2 = { "Sounds/XiTo/RaisePart2/MotPhanHaiLuonNe", "Sounds/XiTo/RaisePart2/ToMotPhanHaiNe" };
        string[] SoundRaisePart4 = { "Sounds/XiTo/RaisePart4/MotPhanTuNhaCacBac", "Sounds/XiTo/RaisePart4/ToMotPhanTuNe" };

        /// <summary>
        /// Plays the given clip path through SoundManager. With no argument it plays the common
        /// click used by every button.
        /// </summary>
        void PlaySound(string _sound = "Sounds/Common/Click")
        {
            SoundManager.PlaySound(_sound);
        }

        void PlaySoundAllIn()
        {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the index
            // always falls inside the array.
            int rand = UnityEngine.Random.Range(0, SoundAllIn.Length);
            PlaySound(SoundAllIn[rand]);
        }
        void PlaySoundAllMoney()
        {
            int rand = UnityEngine.Random.Range(0, SoundAllMoney.Length);
            PlaySound(SoundAllMoney[rand]);
        }
        void PlaySoundCall()
        {
            int rand = UnityEngine.Random.Range(0, SoundCall.Length);
            PlaySound(SoundCall[rand]);
        }
        void PlaySoundFold()
        {
            int rand = UnityEngine.Random.Range(0, SoundFold.Length);
            PlaySound(SoundFold[rand]);
        }
        void PlaySoundCheck()
        {
            int rand = UnityEngine.Random.Range(0, SoundCheck.Length);
            PlaySound(SoundCheck[rand]);
        }
        void PlaySoundRaise()
        {
            int rand = UnityEngine.Random.Range(0, SoundRaise.Length);
            PlaySound(SoundRaise[rand]);
        }
        void PlaySoundRaiseDouble()
        {
            int rand = UnityEngine.Random.Range(0, SoundRaiseDouble.Length);
            PlaySound(SoundRaiseDouble[rand]);
        }
        void PlaySoundRaisePart2()
        {
            int rand = UnityEngine.Random.Range(0, SoundRaisePart2.Length);
            PlaySound(SoundRaisePart2[rand]);
        }
        void PlaySoundRaisePart4()
        {
            int rand = UnityEngine.Random.Range(0, SoundRaisePart4.Length);
            PlaySound(SoundRaisePart4[rand]);
        }

        /// <summary>
        /// Init has to run first because it builds InfoAll, HandCardsAll and the views that the
        /// cheat handler and popups rely on.
        /// </summary>
        void Awake()
        {
            Init();

            // Builds a cheat request from the five input fields. Each field is a comma list of
            // exactly five card numbers, and an empty field means no cards for that player.
            btnCheat.onClick.AddListener(delegate
            {
                Debug.Log("CHEAT");
                // CastInt returns null if any piece fails to parse, for example a trailing comma
                // that leaves an empty piece. A malformed field is therefore skipped like an empty
                // one, with no error shown.
                int[] cards0 = String.IsNullOrEmpty(inputCardP0.text) ? null : CastInt(inputCardP0.text.Split(','));
                int[] cards1 = String.IsNullOrEmpty(inputCardP1.text) ? null : CastInt(inputCardP1.text.Split(','));
                int[] cards2 = String.IsNullOrEmpty(inputCardP2.text) ? null : CastInt(inputCardP2.text.Split(','));
                int[] cards3 = String.IsNullOrEmpty(inputCardP3.text) ? null : CastInt(inputCardP3.text.Split(','));
                int[] cards4 = String.IsNullOrEmpty(inputCardP4.text) ? null : CastInt(inputCardP4.text.Split(','));
                if (cards0 != null)
                {
                    if (cards0.Length != 5)
                    {
                        txtCheat.text = "P0 cards???";
                        return;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        // Each card number is split into type = n / 10 and chat = n % 10. It is
                        // accepted only when type is 1 or 7..13 and chat is 0..3. For example, 132
                        // gives type 13 and chat 2 and passes, while 52 gives type 5 and fails.
                        int type = cards0[i] / 10;
                        int chat = cards0[i] % 10;
                        if (type < 7 && type != 1 || type > 13 || chat < 0 || chat > 3)
                        {
                            txtCheat.text = "errorCard P0";
                            return;
                        }
                    }
                }
                if (cards1 != null)
                {
                    if (cards1.Length != 5)
                    {
                        txtCheat.text = "P1 cards???";
                        return;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        int type = cards1[i] / 10;
                        int chat = cards1[i] % 10;
                        if (type < 7 && type != 1 || type > 13 || chat < 0 || chat > 3)
                        {
                            txtCheat.text = "errorCard P1";
                            return;
                        }
                    }
                }
                if (cards2 != null)
                {
                    if (cards2.Length != 5)
                    {
                        txtCheat.text = "P2 cards???";
                        return;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        int type = cards2[i] / 10;
                        int chat = cards2[i] % 10;
                        if (type < 7 && type != 1 || type > 13 || chat < 0 || chat > 3)
                        {
                            txtCheat.text = "errorCard P2";
                            return;
                        }
                    }
                }
                if (cards3 != null)
                {
                    if (cards3.Length != 5)
                    {
                        txtCheat.text = "P3 cards???";
                        return;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        int type = cards3[i] / 10;
                        int chat = cards3[i] % 10;
                        if (type < 7 && type != 1 || type > 13 || chat < 0 || chat > 3)
                        {
                            txtCheat.text = "errorCard P3";
                            return;
                        }
                    }
                }
                if (cards4 != null)
                {
                    if (cards4.Length != 5)
                    {
                        txtCheat.text = "P4 cards???";
                        return;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        int type = cards4[i] / 10;
                        int chat = cards4[i] % 10;
                        if (type < 7 && type != 1 || type > 13 || chat < 0 || chat > 3)
                        {
                            txtCheat.text = "errorCard P4";
                            return;
                        }
                    }
                }
                string cardP0 = String.Empty;
                string cardP1 = String.Empty;
                string cardP2 = String.Empty;
                string cardP3 = String.Empty;
                string cardP4 = String.Empty;
                // Every accepted card is converted through MBGameHelper.BadID before it is
                // appended with a trailing comma. The conversion writes back into the cards
                // arrays.
                for (int i = 0; i < 5; i++)
                {
                    if (cards0 != null)
                    {
                        Debug.Log("=== " + MBGameHelper.BadID(cards0[i]));

                        cards0[i] = MBGameHelper.BadID(cards0[i]);
                        cardP0 += cards0[i].ToString() + ",";
                    }
                    if (cards1 != null)
                    {
                        cards1[i] = MBGameHelper.BadID(cards1[i]);
                        cardP1 += cards1[i].ToString() + ",";
                    }
                    if (cards2 != null)
                    {
                        cards2[i] = MBGameHelper.BadID(cards2[i]);
                        cardP2 += cards2[i].ToString() + ",";
                    }
                    if (cards3 != null)
                    {
                        cards3[i] = MBGameHelper.BadID(cards3[i]);
                        cardP3 += cards3[i].ToString() + ",";
                    }
                    if (cards4 != null)
                    {
                        cards4[i] = MBGameHelper.BadID(cards4[i]);
                        cardP4 += cards4[i].ToString() + ",";
                    }
                }
                // Removes the trailing comma from each non-empty list. Empty lists are skipped,
                // because Remove(-1) would throw.
                if (cards0 != null)
                {
                    cardP0 = cardP0.Remove(cardP0.Length - 1);
                }
                if (cards1 != null)
                {
                    cardP1 = cardP1.Remove(cardP1.Length - 1);
                }
                if (cards2 != null)
                {
                    cardP2 = cardP2.Remove(cardP2.Length - 1);
                }
                if (cards3 != null)
                {
                    cardP3 = cardP3.Remove(cardP3.Length - 1);
                }
                if (cards4 != null)
                {
                    cardP4 = cardP4.Remove(cardP4.Length - 1);
                }
                Debug.Log("send CHEAT");
                // Always five '#'-separated segments in player order. A skipped player leaves an
                // empty segment, for example "a,b,c,d,e####" when only P0 is filled.
                var cardCheat = cardP0 + "#" + cardP1 + "#" + cardP2 + "#" + cardP3 + "#" + cardP4;
                Debug.Log("cardCheat: " + cardCheat);
                GamePacket gp = new GamePacket("cheat");
                gp.Put("cl", cardCheat);
                SFS.Instance.SendRoomRequest(gp);
            });
            txtCheat.text = "Cheat";

            popupFull.Init();
        }

        /// <summary>
        /// Seconds left until the next ping.
        /// </summary>
        float timePing = 10;
        void Update()
        {
            // Counts down by frame time and sends a ping roughly every ten seconds, then resets
            // the timer to 10.
            timePing -= Time.deltaTime;
            if (timePing < 0)
            {
                timePing = 10;
                sfs.Ping();
            }
        }

        /// <summary>
        /// Resets local table state and views, then requests room info. The reply is what fills the
        /// seats and unblocks the packet queue.
        /// </summary>
        void Init()
        {
            sfs = SFS.Instance;

            this.DataHelper.Init();

            View.Init(this);
            CardView.Init(this);

            isHost = false;
            State = TableState.Waiting;
            // All five seats start empty and unjoined, with no cards. Seats become joined only
            // through AddPlayer.
            HandCardsAll = new int[5][];
            InfoAll = new BaseUserInfo[5];
            dictIdPos = new Dictionary<int, int>();

            View.SetEnableBtnStartGame(false);
            CardView.SetEnablePickCard(false);
            for (int i = 0; i < 5; i++)
            {
                CardView.SetEnableHandCards(i, false);
                InfoAll[i] = new BaseUserInfo();
                InfoAll[i].IsJoined = false;
                InfoAllView[i].HideValueHandCards();
                HandCardsAll[i] = null;
            }

            RemoveAllPlayer();

            // Sends "10". OnSFSResponse handles the reply directly instead of queuing it, so it
            // can run before IsGettedGameRoomInfo becomes true.
            RqGetRoomInfo();

            popupAlert.Init();
            popupInvite.Init();

            LoadingManager.Instance.ENABLE = false;
        }

        /// <summary>
        /// Seconds given to the pick-card timer and to each player's turn timer.
        /// </summary>
        int TIME_COUNT_DOWN = 10;

        // -------------- GENERAL ---
        void ShowTableInfo(GamePacket _param)
        {
            // Shows the room id ("rid"), host ("h") and stake ("bm") from the packet.
            View.ShowTableInfo(_param.GetInt("rid"), _param.GetInt("h"), _param.GetLong("bm"));
        }

        //------------ ACTION CLICK-----------
        public void FoldOnClick()
        {
            PlaySound();
            RqActionFold();
        }
        public void CheckOnClick()
        {
            PlaySound();
            RqActionCheck();
        }
        public void RaiseOnClick()
        {
            PlaySound();
            RqActionRaise((int)ConstXT.XTAction.Raise);
        }
        /// <summary>
        /// Sends the same action value as RaiseOnClick. RspRaise shows the result as Call or Raise
        /// depending on isRaised.
        /// </summary>
        public void CallOnClick()
        {
            PlaySound();
            RqActionRaise((int)ConstXT.XTAction.Raise);
        }
        public void RaiseMulti2OnClick()
        {
            PlaySound();
            RqActionRaise((int)ConstXT.XTAction.RaiseMulti2);
        }
        public void RaisePart4OnClick()
        {
            PlaySound();
            RqActionRaise((int)ConstXT.XTAction.RaisePart4);
        }
        public void RaisePart2OnClick()
        {
            PlaySound();
            RqActionRaise((int)ConstXT.XTAction.RaisePart2);
        }
        public void RaiseAllOnClick()
        {
            PlaySound();
            RqActionRaise((int)ConstXT.XTAction.RaiseAll);
        }
        /// <summary>
        /// Opens the invite popup with RqInvite as its refresh callback, then requests the list at
        /// once. The "44" reply is routed straight to the popup without queuing.
        /// </summary>
        public void BtnInviteOnClick()
        {
            PlaySound();
            popupInvite.Show(RqInvite, CloseInviteOnClick);
            RqInvite();
        }
        /// <summary>
        /// Sends "45" with the chosen user id.
        /// </summary>
        public void ItemPlayerInviteOnClick(int _id)
        {
            GamePacket gp = new GamePacket("45");
            gp.Put("uid", _id);
            SFS.Instance.SendRoomRequest(gp);
        }
        void RqInvite()
        {
            GamePacket gp = new GamePacket("44");
            SFS.Instance.SendRoomRequest(gp);
        }
        void RspGetPlayersInvite(GamePacket _param)
        {
            popupInvite.ShowItems(_param);
        }
        public void CloseInviteOnClick()
        {
            popupInvite.Hide();
        }
        public void BtnChatOnClick()
        {
            PlaySound();
            PopupChatManager.instance.Show();
        }
        /// <summary>
        /// The first '#'-separated field of a chat message is the sender's SFS id. It is mapped to
        /// a client seat so the chat bubble appears at the right place.
        /// </summary>
        public void OnPublicMsg(string _msg)
        {
            int userId = int.Parse(_msg.Split('#')[0]);
            int pos = dictIdPos[userId];
            PopupChatManager.instance.RspChat(pos, _msg);
        }

        // kick user
        private void RspKickUser(GamePacket param)
        {
            var userIdKicks = param.GetIntArray("ul");
            foreach (int userId in userIdKicks)
            {
                Debug.Log("id KICKED: " + userId);
                // When the local player is kicked, an alert is shown, and closing it moves the
                // client back to the game lobby room for the current game id.
                if (userId == MyInfo.SFS_ID)    // kick ME
                {
                    popupAlert.Show(
                        "Thông báo",
                        "Bạn không đủ tiền tham gia ván chơi. Vui lòng nạp thêm!",
                        () =>
                        {
                            sfs.RequestJoinGameLobbyRoom(GameHelper.currentGid);
                        });
                }
                else
                    this.PlayerExit(dictIdPos[userId]);
            }
        }

        // join room
        void RqGetRoomInfo()
        {
            SFS.Instance.SendRoomRequest(new GamePacket("10"));
        }
        public void RqStartGame()
        {
            SFS.Instance.SendRoomRequest(new GamePacket("8"));
        }
        void RqPickCard(int _idCard)
        {
            GamePacket gp = new GamePacket("111");
            gp.Put("cid", _idCard);
            SFS.Instance.SendRoomRequest(gp);
        }
        void RqActionRaise(int _action)
        {
            GamePacket gp = new GamePacket("112");
            gp.Put("i", _action);
            SFS.Instance.SendRoomRequest(gp);
        }
        void RqActionFold()
        {
            GamePacket gp = new GamePacket("114");
            SFS.Instance.SendRoomRequest(gp);
        }
        void RqActionCheck()
        {
            GamePacket gp = new GamePacket("113");
            SFS.Instance.SendRoomRequest(gp);
        }
        public void RqMoveCard(int _indexCard1, int _indexCard2)
        {
        }
        public void RqFinishMove()
        {
        }
        public void RqUnFinishMove()
        {
        }

        //------------DEAL SERVER --------
        public void OnSFSResponse(GamePacket gp)
        {
            Debug.Log("XT - " + gp.cmd + " - " + gp.param.ToJson());
            switch (gp.cmd)
            {
                case "10":
                    PlaySound("Sounds/Common/VaoPhong");
                    RspRoomInfo(gp);
                    break;
                // An exit of the local player drops all queued packets and handles the exit at
                // once. Exits of other players wait their turn in the queue.
                case "110":
                    int id = gp.GetInt("uid");
                    if (id == MyInfo.SFS_ID)
                    {
                        // WorkDone is cleared before RspExitGame, so the HandleNextWorkInQueue
                        // call inside it finds an empty queue.
                        GamePacketQueue = new Queue<GamePacket>();
                        WorkDone = false;
                        RspExitGame(gp);
                        PlaySound("Sounds/Common/RoiPhong");
                    }
                    else
                    {
                        GamePacketQueue.Enqueue(gp);
                    }
                    break;
                case "CountDownAtStartGame":
                    RspCountDown(gp);
                    break;
                case "5":
                    GameHelper.ChangeScene(GameScene.WaitingRoom);
                    break;
                case "44":
                    RspGetPlayersInvite(gp);
                    break;
                case "46":
                    packetKick = gp;
                    isKick = true;
                    break;
                default:
                    GamePacketQueue.Enqueue(gp);
                    break;
            }
            // Starts draining only when no handler is active. A busy handler picks up the new
            // packet when it finishes.
            if (WorkDone)
            {
                HandleNextWorkInQueue();
            }
        }

        /// <summary>
        /// Marks the current handler finished and starts at most one queued packet. The next packet
        /// is dequeued only when that handler in turn calls back here.
        /// </summary>
        void HandleNextWorkInQueue()
        {
            WorkDone = true;
            if (GamePacketQueue.Count > 0)
            {
                HandleGamePacketQueue(GamePacketQueue.Dequeue());
            }
        }

        void HandleGamePacketQueue(GamePacket gp)
        {
            // Before room info is known, only "10" and "WatcherGetGameRoomInfoOK" are acted on,
            // because seats and UserPosSV are not set yet. A packet dequeued here returns without
            // being handled.
            if ((!IsGettedGameRoomInfo) && gp.cmd != "WatcherGetGameRoomInfoOK" && gp.cmd != "10") // info room
            {
                Debug.Log("Chua lay thong tin room!");
                return;
            }
            if (!WorkDone)
            {
                return;
            }
            WorkDone = false;

            switch (gp.cmd)
            {
                // After the server acknowledges a cheat, the controller immediately asks to start
                // a hand and moves on.
                case "cheat":
                    txtCheat.text = "Cheat";
                    RqStartGame();
                    HandleNextWorkInQueue();
                    break;
                case "6":
                    PlaySound("Sounds/Common/VaoPhong");
                    PushJoinGame(gp);
                    break;
                // RspStartGame does not call HandleNextWorkInQueue itself. The queue resumes in
                // DealCardComplete after the deal animation ends.
                case "8":
                    RspStartGame(gp);
                    break;
                case "111":
                    PlaySound("Sounds/Common/ChonBai");
                    RspPickCard(gp);
                    break;
                case "115":
                    PlaySound("Sounds/Common/Chia1La");
                    RspDealACard(gp);
                    break;
                case "116":
                    PlaySound("Sounds/Common/Chia1La");
                    RspDealFinalCard(gp);
                    break;
                case "114":
                    PlaySoundFold();
                    RspFold(gp);
                    break;
                case "113":
                    PlaySoundCheck();
                    RspCheck(gp);
                    break;
                case "112":
                    RspRaise(gp);
                    break;
                // The queue stays paused for the whole result delay and resumes in OnFinishResult.
                case "15":
                    PushFinishGame(gp);
                    break;
                case "110":
                    PlaySound("Sounds/Common/RoiPhong");
                    RspExitGame(gp);
                    break;
                // WorkDone is set back to true so the coroutine's wait loop passes at once. The
                // coroutine then takes the flag for itself.
                case "127":
                    WorkDone = true;
                    StartCoroutine(ArenaKick());
                    break;
                case "128":
                    WorkDone = true;
                    StartCoroutine(TimesUp());
                    break;
                default:
                    HandleNextWorkInQueue();
                    break;
            }
        }

        /// <summary>
        /// Shows the end-of-arena notice. Closing it clears the queue, loads the home scene and
        /// sends "123" as a zone request.
        /// </summary>
        IEnumerator ArenaKick()
        {
            while (!WorkDone)
            {
                yield return null;
            }
            WorkDone = false;
            popupAlert.Show("Kết thúc ván đánh đấu trường. Bạn sẽ được tự động chuyển ra phòng chờ.", () =>
            {
                GamePacketQueue = new Queue<GamePacket>();
                GameHelper.ChangeScene(GameScene.HomeScene);
                GamePacket gp = new GamePacket("123");
                sfs.SendZoneRequest(gp);
            });
            // Resumes the queue right after the popup opens, without waiting for it to close.
            HandleNextWorkInQueue();
        }

        IEnumerator TimesUp()
        {
            while (!WorkDone)
            {
                yield return null;
            }
            WorkDone = false;
            popupAlert.Show("Đã hết thời gian thi đấu. Tất cả người chơi sẽ được tự động chuyển ra phòng chờ.", () =>
            {
                GamePacketQueue = new Queue<GamePacket>();
                GameHelper.ChangeScene(GameScene.HomeScene);
                GamePacket gp = new GamePacket("123");
                sfs.SendZoneRequest(gp);
            });
            HandleNextWorkInQueue();
        }

        /// <summary>
        /// The countdown is always reset with the new seconds, but it is hidden while results are
        /// on screen. OnFinishResult shows it once the result screen ends.
        /// </summary>
        private void RspCountDown(GamePacket param)
        {
            int timeLeft = param.GetInt("SecondsUntilStartGame");
            CountDown.InitNew(timeLeft);
            if (State != TableState.Result)
            {
                CountDown.Show();
            }
        }

        /// <summary>
        /// Fills all seats from the room snapshot. "ui" holds five '$'-separated slots, and a
        /// filled slot holds '#' fields: id, user id, name, chip, avatar, ready flag ("1" means
        /// ready) and, for the local player, vip points.
        /// </summary>
        void RspRoomInfo(GamePacket param)
        {
            WorkDone = false;
            this.ShowTableInfo(param);
            CASH_IN = param.GetLong("bm");
            var arrayUser = param.GetString("ui").Split('$');
            // The local player's server slot must be found before any slot is converted, because
            // CastUserInfoRsp uses it to rotate seats. If the id is absent, UserPosSV keeps its
            // previous value.
            for (int i = 0; i < 5; i++)
            {
                if (!String.IsNullOrEmpty(arrayUser[i]) && int.Parse(arrayUser[i].Split('#')[0]) == MyInfo.SFS_ID)
                {
                    UserPosSV = i;
                    break;
                }
            }

            bool isReady = false;
            for (int i = 0; i < 5; i++)
            {
                if (!String.IsNullOrEmpty(arrayUser[i]))
                {
                    BaseUserInfo info = CastUserInfoRsp(arrayUser[i], i);
                    info.IsReady = arrayUser[i].Split('#')[5].Equals("1");
                    dictIdPos[info.IdSFS] = info.ClientPos;
                    if (info.IdSFS == MyInfo.SFS_ID)
                    {
                        AddPlayer(0, info);
                    }
                    else
                    {
                        AddPlayer(info.ClientPos, info);
                    }
                    // A single ready player is enough to treat the hand as already in progress.
                    if (info.IsReady)
                    {
                        isReady = info.IsReady;
                    }
                }
            }
            int host = param.GetInt("h");
            // Host is decided against seat 0, which after the rotation always holds the local
            // player.
            isHost = host == InfoAll[0].IdSFS;
            View.SetEnableBtnStartGame(isHost);

            if (isReady)
            {
                State = TableState.Started;
                View.ShowTableState(GetMsgState(State));
            }
            else
            {
                State = TableState.Waiting;
                View.ShowTableState(GetMsgState(State));
            }

            // From here on queued packets are handled. The call below drains anything that arrived
            // while waiting.
            IsGettedGameRoomInfo = true;
            
            WorkDone = true;
            HandleNextWorkInQueue();
        }

        string GetMsgState(TableState _state)
        {
            switch (_state)
            {
                case TableState.Waiting:
                    return "Đang chờ ván mới bắt đầu.";
                case TableState.Started:
                    return "Bàn đang chơi, vui lòng chờ giây lát.";
                case TableState.Result:
                    return "Đang hiển thị kết quả, sắp bắt đầu ván mới.";
            }
            return "Noname";
        }

        /// <summary>
        /// Seats a newly joined player, whose '#' fields include vip points at index 5, at the
        /// rotated seat from "ps". The host can then start once someone has joined during Waiting.
        /// </summary>
        void PushJoinGame(GamePacket _param)
        {
            var userstring = _param.GetString("ui");
            var pos = _param.GetInt("ps");
            var user = CastUserInfoPush(userstring, pos);
            if (State == TableState.Started || State == TableState.Result)
            {
                user.IsReady = true;
            }
            user.IsReady = false;
            user.IsJoined = true;
            idAnother = user.IdSFS;

            dictIdPos[user.IdSFS] = user.ClientPos;
            AddPlayer(user.ClientPos, user);
            if (isHost && State == TableState.Waiting)
            {
                View.SetEnableBtnStartGame(true);
            }

            HandleNextWorkInQueue();
        }

        /// <summary>
        /// Starts a hand. "ul" lists participants by '#', and each one pays CASH_IN. Only the local
        /// player's own cards arrive, as a comma list in "cl". For example, with CASH_IN 1000 and
        /// three ids the pot shows 3000.
        /// </summary>
        void RspStartGame(GamePacket _param)
        {
            CountDown.Stop();
            CurrentHandCardsCount = 0;
            State = TableState.Started;
            View.HideTableState();
            var arrayId = _param.GetString("ul").Split('#');
            int[] userIds = CastInt(arrayId);
            int[] posClients = new int[userIds.Length];
            for (int i = 0; i < userIds.Length; i++)
            {
                // An id with no known seat is skipped and leaves 0 in posClients, so seat 0 may be
                // passed to the deal animation more than once.
                if (!dictIdPos.ContainsKey(userIds[i]) ) continue;

                var pos = dictIdPos[userIds[i]];
                InfoAll[pos].IsJoined = true;

                InfoAll[pos].Chip -= CASH_IN;
                InfoAllView[pos].UpdateChip(InfoAll[pos].Chip);
                InfoAllView[pos].ShowPlayer(InfoAll[pos]);

                posClients[i] = pos;

                HandCardsAll[pos] = new int[5];

                if (pos == 0) // is Me
                {
                    // Copies as many cards as the server sent into the five-slot array. The
                    // remaining slots stay 0 until later deals fill them.
                    var strArrHandCard = _param.GetString("cl");
                    var arrayHandCard = strArrHandCard.Split(',');
                    int[] cards = CastInt(arrayHandCard);
                    for (int j = 0; j < cards.Length; j++)
                    {
                        HandCardsAll[0][j] = cards[j];
                    }
                }

                InfoAll[pos].IsReady = true;
            }
            BetCurrent = 0;
            BetTotal = CASH_IN * userIds.Length;
            View.ShowBetGameCurrent(BetTotal, BetCurrent);

            DealCard(posClients);
            View.SetEnableBtnStartGame(false);
            ShowBtnActions(false, true);
        }

        /// <summary>
        /// Shows a player's card pick. The server echoes the chosen card id ("cid"), and that card
        /// always ends up in slot 1, which is shown face up to the table.
        /// </summary>
        void RspPickCard(GamePacket param)
        {
            var id = param.GetInt("uid");
            int card = param.GetInt("cid");
            if (!dictIdPos.ContainsKey(id))
            {
                HandleNextWorkInQueue();
                return;
            }

            var pos = dictIdPos[id]; //position
            if (pos == 0) // Me
            {
                CardView.SetEnablePickCard(false);

                int card1 = HandCardsAll[0][0];
                int card2 = HandCardsAll[0][1];
                // If the picked card was in slot 0, the first two slots are swapped. Slot 1 then
                // holds the picked card and slot 0 the card that stays hidden from others.
                if (card == card1)
                {
                    HandCardsAll[0][0] = card2;
                    HandCardsAll[0][1] = card1;
                }
                CardView.ShowHandCardPlayer(pos, 0, HandCardsAll[0][0]);
                CardView.ShowHandCardPlayer(pos, 1, HandCardsAll[0][1]);

                CardView.ShowDarkLightCard(pos, 0, true);
                CardView.SetEnableBackCard(pos, 0, false);
                CardView.SetEnableBackCard(pos, 1, false);
            }
            else // Another player
            {
                // Other players reveal only slot 1. Their slot 0 stays face down until the final
                // results.
                CardView.SetEnableBackCard(pos, 1, false);

                HandCardsAll[pos][1] = card;
                CardView.ShowHandCardPlayer(pos, 1, card);
            }

            HandleNextWorkInQueue(); // vao dan den them queue
        }

        /// <summary>
        /// Deals one more face-up card. "ul" and "cl" are '#'-separated lists in the same order,
        /// and "auid" is the first player to act. The queue resumes only from the animation
        /// callback.
        /// </summary>
        void RspDealACard(GamePacket _param)
        {
            isRaised = false;
            HideActionAll();

            // Opening deal leaves this at 2, so the first call fills slot 2 and later calls fill
            // slots 3 and so on.
            CurrentHandCardsCount++;
            BetCurrent = 0;
            var idsString = _param.GetString("ul");
            var cardsString = _param.GetString("cl");
            int idNextTurn = _param.GetInt("auid");

            var ids = idsString.Split('#');
            var cards = cardsString.Split('#');
            var userIds = CastInt(ids);
            var arrCards = CastInt(cards);
            int[] posClients = new int[userIds.Length];
            for (int i = 0; i < userIds.Length; i++)
            {
                if (!dictIdPos.ContainsKey(userIds[i])) continue;
                posClients[i] = dictIdPos[userIds[i]];

                // A folded player's row is null, so this line relies on the server listing only
                // players still in the hand.
                HandCardsAll[posClients[i]][CurrentHandCardsCount - 1] = arrCards[i];
            }

            CardView.StartCoroutine(CardView.DealACard(posClients, CurrentHandCardsCount, () =>
            {
                DealACardComplete(posClients, idNextTurn);

                // Opens the round with the first-raise layout for whoever acts next.
                ShowBtnActions(idNextTurn == MyInfo.SFS_ID, true, false);
            }));
            View.ShowBetGameCurrent(BetTotal, BetCurrent);
        }

        /// <summary>
        /// Deals the fifth card. Only the local player receives its value ("cid"), and only while
        /// still in the hand. Other fifth cards stay face down. An "auid" of -1 means nobody acts
        /// after this deal.
        /// </summary>
        void RspDealFinalCard(GamePacket _param)
        {
            isRaised = false;
            HideActionAll();

            var idsString = _param.GetString("ul");

            var userFirstRaise = _param.GetInt("auid");

            CurrentHandCardsCount = 5;
            BetCurrent = 0;
            var ids = idsString.Split('#');
            var userIds = CastInt(ids);
            int[] posClients = new int[userIds.Length];
            for (int i = 0; i < userIds.Length; i++)
            {
                if (!dictIdPos.ContainsKey(userIds[i])) continue;
                posClients[i] = dictIdPos[userIds[i]];
            }

            var isJoinGame = _param.param.ContainsKey("cid");

            if (isJoinGame)
            {
                int cardLastBySFS = _param.GetInt("cid");
                // Writes slot 4, because CurrentHandCardsCount was forced to 5 just above.
                HandCardsAll[0][CurrentHandCardsCount - 1] = cardLastBySFS;
            }

            CardView.StartCoroutine(CardView.DealACard(posClients, CurrentHandCardsCount, () =>
            {
                DealACardComplete(posClients);
                if(userFirstRaise != -1)
                {
                    ShowBtnActions(userFirstRaise == MyInfo.SFS_ID);
                    ShowCountDown(dictIdPos[userFirstRaise]);
                }
                if (isJoinGame)
                {
                    CardView.ShowDarkLightCard(0, (CurrentHandCardsCount - 1), true);
                }
            }));
            View.ShowBetGameCurrent(BetTotal, BetCurrent);
        }

        /// <summary>
        /// Reveals the newest card for each listed seat, starts the next player's timer, advances
        /// TurnRound and resumes the queue. Null rows, such as folded seats, are skipped.
        /// </summary>
        void DealACardComplete(int[] _poss, int _idNextTurn = -1)
        {
            for (int i = 0; i < _poss.Length; i++)
            {
                var pos = _poss[i];
                if (HandCardsAll[pos] != null)
                {
                    var index = CurrentHandCardsCount - 1;
                    CardView.ShowHandCardPlayer(pos, index, HandCardsAll[pos][index]);
                    if (State == TableState.Started)
                    {
                        // During a hand the back is shown only on another player's fifth card.
                        // Every other new card is face up.
                        CardView.SetEnableBackCard(pos, index, index == 4 && pos != 0);
                    }
                    CardView.SetEnableCardDeal(pos, false);
                }
                else
                {
                    Debug.Log("Player NULL ___ " + pos);
                }
            }
            if (_idNextTurn != -1)
            {
                ShowCountDown(dictIdPos[_idNextTurn]);
            }
            TurnRound++;
            IsFirstRaise = true;
            HandleNextWorkInQueue();
        }

        // update action :fold, check, raise / call
        void RspFold(GamePacket _param)
        {
            // "auid" is the next player to act, or -1 when nobody acts next.
            var id = _param.GetInt("uid");
            var idTurn = _param.GetInt("auid");
            View.HideRaiseParent();

            if (!dictIdPos.ContainsKey(id))
            {
                HandleNextWorkInQueue();
                return;
            }
            var pos = dictIdPos[id];
            InfoAll[pos].IsReady = false;

            HideCountDown(pos);

            // After a fold, the next player gets the second-raise layout only when nobody has
            // raised since the last card.
            if (idTurn != -1)
            {
                ShowBtnActions(idTurn == MyInfo.SFS_ID, false, !isRaised);
                ShowCountDown(dictIdPos[idTurn]);
            }

            // Clearing the row marks the seat as out of the hand. Later deal callbacks skip it.
            HandCardsAll[pos] = null;
            InfoAllView[pos].ShowAction(ConstXT.XTAction.Fold);
            CardView.SetEnableBackCard(pos, true);

            HandleNextWorkInQueue();
        }

        void RspCheck(GamePacket _param)
        {
            var id = _param.GetInt("uid");
            int idTurn = _param.GetInt("auid");
            if (dictIdPos.ContainsKey(id))
            {
                var pos = dictIdPos[id];
                HideCountDown(pos);
                InfoAllView[pos].ShowAction(ConstXT.XTAction.Check);
            }
            if (dictIdPos.ContainsKey(idTurn))
            {
                var posNext = dictIdPos[idTurn];
                ShowCountDown(posNext);
            }
            // Runs even when idTurn is unknown. In that case the local id does not match and the
            // buttons are just disabled.
            ShowBtnActions(idTurn == MyInfo.SFS_ID, false, true);
            View.HideRaiseParent();
            HandleNextWorkInQueue();
        }

        /// <summary>
        /// Applies a raise: "bm" is the amount just bet and "ttb" the new pot. "i" is the action
        /// value. The raiser's local chips go down by "bm" until the result packet sets the real
        /// balance.
        /// </summary>
        void RspRaise(GamePacket _param)
        {
            var id = _param.GetInt("uid");
            var idTurn = _param.GetInt("auid");
            var action = _param.GetInt("i");
            var betCurrent = _param.GetLong("bm");
            var betTotal = _param.GetLong("ttb");
            this.BetCurrent = betCurrent;
            this.BetTotal = betTotal;
            View.ShowBetGameCurrent(BetTotal, BetCurrent);
            if (dictIdPos.ContainsKey(id))
            {
                var pos = dictIdPos[id]; //position
                if (pos == 0)
                {
                    IsFirstRaise = false;
                }

                InfoAll[pos].Chip -= BetCurrent;

                // A plain Raise counts as a Call once someone has already raised this round. A
                // chip balance of 0 plays the all-money clip in both cases.
                if (action == (int)ConstXT.XTAction.Raise)
                {
                    if(isRaised)
                    { 
                        if (InfoAll[pos].Chip == 0)
                            PlaySoundAllMoney();
                        else
                            PlaySoundCall();
                        InfoAllView[pos].ShowAction(ConstXT.XTAction.Call);
                    }
                    else
                    {
                        if (InfoAll[pos].Chip == 0)
                            PlaySoundAllMoney();
                        else
                            PlaySoundRaise();
                        InfoAllView[pos].ShowAction(ConstXT.XTAction.Raise);
                    }
                }
                else
                {
                    // Other raise kinds are shown as their own action. The voice clip follows the
                    // kind unless the raiser has no chips left.
                    ConstXT.XTAction actionReal = (ConstXT.XTAction)action;
                    InfoAllView[pos].ShowAction(actionReal);
                    if (InfoAll[pos].Chip == 0)
                        PlaySoundAllMoney();
                    else
                    switch (actionReal)
                    {
                        case ConstXT.XTAction.RaiseAll:
                            PlaySoundAllIn();
                            break;
                        case ConstXT.XTAction.RaiseMulti2:
                            PlaySoundRaiseDouble();
                            break;
                        case ConstXT.XTAction.RaisePart2:
                            PlaySoundRaisePart2();
                            break;
                        case ConstXT.XTAction.RaisePart4:
                            PlaySoundRaisePart4();
                            break;
                    }
                }
                InfoAllView[pos].UpdateChip(InfoAll[pos].Chip);

                HideCountDown(pos);
            }

            // Set after every raise, so later fold or raise turns in this card round use the
            // follow-up button layout.
            isRaised = true;
            if (idTurn != -1)
            {
                ShowBtnActions(idTurn == MyInfo.SFS_ID, false, false);
                ShowCountDown(dictIdPos[idTurn]);
            }
            else
            {
                ShowBtnActions(false, false, false);
            }
            View.HideRaiseParent();
            HandleNextWorkInQueue();
        }

        /// <summary>
        /// Clears the action labels on all five seats before a new card is dealt or results are
        /// shown.
        /// </summary>
        void HideActionAll()
        {
            for (int i = 0; i < 5; i++)
            {
                InfoAllView[i].HideAction();
            }
        }

        // kết thúc ván chơi
        void PushFinishGame(GamePacket _param)
        {
            View.SetEnableBtnActions(false);
            CardView.SetEnablePickCard(false);
            CardView.SetEnableCardDeal(false);
            HideActionAll();

            var ulString = _param.GetString("ul"); // userId
            var userIds = CastInt(ulString.Split('#'));

            var totalsString = _param.GetString("grs");// arr type
            var arrGroup = totalsString.Split('#');
            var ids = CastInt(arrGroup[0].Split('$'));
            var chips = CastLong(arrGroup[1].Split('$'));
            var chipsFinal = CastLong(arrGroup[2].Split('$'));

            // With one remaining player, everyone else folded, so no cards are revealed and the
            // result stays on screen for 5 seconds instead of 10.
            if (userIds.Length == 1) // nếu chỉ có 1 user -> ko có cards
            {
                InfoAllView[0].OnCompleteCountDown();
                ShowResultState(ids, chips, chipsFinal);
                Wait(true, OnFinishResult, 5f);
            }
            else // nếu nhiều hơn 1 user -> kết thúc bình thường
            {
                var cardsString = _param.GetString("cl"); // arr cards
                string[] strCards = cardsString.Split('#');

                ShowResultState(ids, chips, chipsFinal);
                int[] posClients = new int[userIds.Length];

                for (int i = 0; i < userIds.Length; i++)
                {
                    if (!dictIdPos.ContainsKey(userIds[i])) continue;

                    int pos = dictIdPos[userIds[i]];
                    InfoAllView[pos].OnCompleteCountDown();
                    posClients[i] = pos;
                    for (int j = 0; j < 5; j++)
                    {
                        // Overwrites every slot with the revealed cards, including other players'
                        // hidden slots 0 and 4.
                        HandCardsAll[pos][j] = (int.Parse(strCards[i].Split('$')[j]));
                    }
                    CardView.ShowHandCardsPlayer(HandCardsAll[pos], pos);
                    CardView.SetEnableBackCard(pos, false);
                    CardView.SetEnableBackCard(pos, false);

                    string handInfo = "Pos " + pos + ": ";
                    for (int j = 0; j < 5; j++)
                    {
                        handInfo += (MBGameHelper.GoodID(HandCardsAll[pos][j])).ToString() + " _" ;

                    }
                    Debug.Log("HandCard pos " + pos + " - " +  handInfo);
                    // Evaluates the revealed hand with XTUtils, labels it on the seat, and
                    // highlights the cards flagged by GetIndexSuccess.
                    XTType type = XTUtils.getCardsType(GetHandCards(HandCardsAll[pos]));
                    InfoAllView[pos].ShowValueHandCards(type);

                    bool[] indexSuccess = XTUtils.GetIndexSuccess(type, GetHandCards(HandCardsAll[pos]));
                    CardView.ShowDarkLightCard(pos, indexSuccess);

                    string typeInfo = "POS " + pos.ToString() + " TYPE - "
                        + type.ToString() + " ___ ";
                    for (int j = 0; j < indexSuccess.Length; j++)
                    {
                        if (indexSuccess[j])
                        {
                            typeInfo += " - " + j;
                        }
                    }
                    Debug.Log(typeInfo);
                }
                Wait(true, OnFinishResult, 10f);
            }
            // Set after Wait has started its coroutine. The callback runs only after the delay, so
            // it sees Result first and then switches to Waiting itself.
            State = TableState.Result;
        }

        /// <summary>
        /// Marks each listed player as winner or loser, plays the local win or lose sound, and
        /// replaces joined players' chips with the server's final balance. A change of exactly 0
        /// counts as a win.
        /// </summary>
        void ShowResultState(int[] _ids, long[] _chips, long[] _chipsFinal)
        {
            for (int i = 0; i < _ids.Length; i++)
            {
                if (!dictIdPos.ContainsKey(_ids[i])) continue;
                var pos = dictIdPos[_ids[i]];
                bool isWin = _chips[i] >= 0;
                InfoAllView[pos].ShowChipResult(isWin, _chips[i]);
                this.InfoAllView[pos].SetEnableWin(isWin);
                this.InfoAllView[pos].SetEnableLose(!isWin);

                if (pos == 0)
                {
                    this.PlaySound(isWin ? ("Sounds/Common/Win") : ("Sounds/Common/Lose"));
                }

                if (InfoAll[pos].IsJoined)
                {
                    InfoAll[pos].Chip = _chipsFinal[i];
                    InfoAllView[pos].UpdateChip(InfoAll[pos].Chip);
                }
            }

            // Copies the local seat's balance to MyInfo so other scenes see the new amount.
            MyInfo.CHIP = InfoAll[0].Chip;
        }

        /// <summary>
        /// Runs after the result delay. It applies any stored kick, hides players who left during
        /// Result, resets cards and highlights on every seat, and resumes the queue.
        /// </summary>
        void OnFinishResult()
        {
            State = TableState.Waiting;

            Debug.Log("isKICK - " + isKick);
            // A kick that arrived during the hand is applied only here, so removed players stay
            // visible until results finish.
            if (isKick)
            {
                RspKickUser(packetKick);
                this.isKick = false;
            }

            int countJoinUser = 0;
            for (int i = 0; i < 5; i++)
            {
                if (i != 0)// !me
                {
                    if (this.InfoAll[i] != null)
                    {
                        InfoAll[i].IsReady = false;

                        if (!InfoAll[i].IsJoined)
                        {
                            InfoAll[i].IsJoined = false;
                            HandCardsAll[i] = null;
                            InfoAllView[i].HidePlayer();
                        }
                        else
                        {
                            countJoinUser += 1;
                        }
                    }
                }
                CardView.SetEnableHandCards(i, false);
                InfoAllView[i].HideValueHandCards();
                InfoAllView[i].SetEnableWin(false);
                InfoAllView[i].SetEnableLose(false);
                CardView.ShowDarkLightCard(i, new bool[] { true, true, true, true, true });
            }
            // The start countdown is shown only when at least one other seat is still occupied.
            if (countJoinUser > 0)
            {
                CountDown.Show();
            }
            View.SetEnableBtnStartGame(isHost);
            View.HideBetGameCurrent();

            HandleNextWorkInQueue();
        }

        /// <summary>
        /// Marks two cards as dealt before the opening animation runs. DealCardComplete relies on
        /// that count.
        /// </summary>
        void DealCard(int[] _poss)
        {
            CurrentHandCardsCount = 2;
            CardView.StartCoroutine(CardView.DealCard(_poss, DealCardComplete));
        }

        /// <summary>
        /// Shows two face-down cards for every ready seat with a hand, opens the local pick UI, and
        /// resumes the queue. Pick responses then arrive as "111" packets.
        /// </summary>
        void DealCardComplete()
        {
            // On Client get 2 cards
            CountDownPickCard.Show(TIME_COUNT_DOWN, null);

            CardView.SetEnableCardDeal(false);
            CardView.SetEnableHandCards(0, false);
            for (int position = 0; position < InfoAll.Length; position++)
            {
                // HandCardsAll and InfoAll are both indexed by client seat, so pos equals position
                // for any seat filled through AddPlayer.
                if (HandCardsAll[position] != null && InfoAll[position].IsReady)
                {
                    int pos = InfoAll[position].ClientPos;
                    for (int i = 0; i < 2; i++)
                    {
                        CardView.SetEnableBackCard(pos, i, true);
                        CardView.ShowHandCardPlayer(pos, i, HandCardsAll[pos][i]);
                    }
                }
            }
            CardView.SetEnablePickCard(true);
            CardView.ShowPickCards(HandCardsAll[0]);
            if (HandCardsAll[0] != null)
            {
                CountDownPickCard.Show(TIME_COUNT_DOWN, null);
            }
            // Two cards are out, so the next deal brings TurnRound to 3 and the one after that
            // passes the > 3 threshold.
            TurnRound = 2;
            IsFirstRaise = true;
            HandleNextWorkInQueue();
        }

        // Exit Game
        public void ExitOnClick()
        {
            PlaySound();
            // Leaving while holding cards in a running hand needs confirmation, because the exit
            // counts as a fold.
            if (State == TableState.Started && InfoAll[0].IsReady)
            {
                popupFull.Show("Ván đánh chưa kết thúc. Thoát bàn sẽ coi như \"Úp bài\"",
                    popupFull.Hide, RqExitRoom);
            }
            else
            {
                RqExitRoom();
            }
        }
        /// <summary>
        /// Sends "110" and shows the loading overlay. The echo of the local player's exit then
        /// triggers the lobby return.
        /// </summary>
        void RqExitRoom()
        {
            sfs.SendRoomRequest(new GamePacket("110"));
            LoadingManager.Instance.ENABLE = true;
        }
        /// <summary>
        /// Handles a player leaving: "uid" is the player who left and "h" the new host. The start
        /// button is only updated while Waiting.
        /// </summary>
        void RspExitGame(GamePacket _param)
        {
            var idExit = _param.GetInt("uid");
            var idNewHost = _param.GetInt("h");
            var pos = dictIdPos[idExit];

            isHost = idNewHost == MyInfo.SFS_ID;
            if (State == TableState.Waiting)
            {
                View.SetEnableBtnStartGame(isHost);
            }

            PlayerExit(pos);

            HandleNextWorkInQueue();
            // The start countdown stops when no seat other than the local one is still joined.
            for (int i = 1; i < 5; i++)
            {
                if (InfoAll[i].IsJoined)
                {
                    return;
                }
            }
            CountDown.Stop();
        }

        /// <summary>
        /// Seat 0 leaving sends the client to the lobby room. Other seats lose their flags at once,
        /// but during Result their view is left alone and OnFinishResult hides them.
        /// </summary>
        void PlayerExit(int _position)
        {
            if(_position == 0) // Tôi
            {
                sfs.RequestJoinGameLobbyRoom(GameHelper.currentGid);
            }
            else // other
            {
                bool wasReady = InfoAll[_position].IsReady;
                InfoAll[_position].IsReady = false;
                InfoAll[_position].IsJoined = false;
                if (State != TableState.Result)
                {
                    // A player leaving mid-hand while holding cards is shown as folded before the
                    // seat is hidden.
                    if (State == TableState.Started && wasReady)
                    {
                        InfoAllView[_position].ShowAction(ConstXT.XTAction.Fold);
                    }
                    InfoAll[_position].IsJoined = false;
                    HandCardsAll[_position] = null;
                    InfoAllView[_position].HidePlayer();
                    View.HideRaiseParent();
                    CardView.SetEnableBackCard(_position, true);
                }
            }
        }

        /// <summary>
        /// First argument: whether the action bar is enabled. Openings after a deal pass (true,
        /// false), fold turns pass (false, !isRaised), check turns pass (false, true) and raise
        /// turns pass (false, false). With both flags false, Call shows instead of Check. The
        /// quarter-pot raise also appears once TurnRound exceeds 3.
        /// </summary>
        void ShowBtnActions(bool _enable, bool _firstRaise = true, bool _secondRaise = false)
        {
            View.SetEnableBtnActions(_enable);
            if (_enable)
            {
                View.SetActiveBtnCall(((!_firstRaise) && (!_secondRaise)), true);
                View.SetActiveBtnCheck((_firstRaise || _secondRaise), (_firstRaise && (!_secondRaise)));
                View.SetActiveBtnRaise(_enable, (_firstRaise || _secondRaise));
                View.SetActiveBtnPart4(((!_firstRaise) && (!_secondRaise) || (TurnRound > 3)));
                View.SetActiveRaiseUp(IsFirstRaise);
            }
        }

        /// <summary>
        /// Shows a seat's stored cards face up and closes the pick UI.
        /// </summary>
        public void ShowValueHandCards(int _position, int _status)
        {
            CardView.SetEnablePickCard(false);
            CardView.SetEnableHandCards(_position, true);
            CardView.ShowHandCardsPlayer(HandCardsAll[_position], _position);
        }

        public void ShowPickCards()
        {
            CardView.SetEnablePickCard(true);
            CardView.SetEnableHandCards(0, false);
            CardView.ShowPickCards(HandCardsAll[0]);
        }

        /// <summary>
        /// Sends the card id at the given slot of the local hand, not the slot index itself.
        /// </summary>
        public void PickCard(int _index)
        {
            RqPickCard(HandCardsAll[0][_index]);
        }

        /// <summary>
        /// Puts the player into the seat with an empty five-card row, ready for a deal.
        /// </summary>
        void AddPlayer(int _position, BaseUserInfo _user)
        {
            InfoAll[_position] = _user;
            InfoAll[_position].IsJoined = true;
            InfoAllView[_position].ShowPlayer(_user);
            HandCardsAll[_position]= new int[5];
        }

        void RemovePlayer(int _position)
        {
            InfoAll[_position].IsJoined = false;
            HandCardsAll[_position] = null;
            InfoAllView[_position].HidePlayer();
        }

        /// <summary>
        /// Clears every seat without creating new info objects, so InfoAll must already be filled,
        /// as Init does first.
        /// </summary>
        void RemoveAllPlayer()
        {
            for (int i = 0; i < 5; i++)
            {
                InfoAll[i].IsJoined = false;
                InfoAllView[i].HidePlayer();
                HandCardsAll[i] = null;
            }
        }

        /// <summary>
        /// Starts the per-turn timer on a seat's panel. Its completion callback is null, so an
        /// expiring timer does nothing here.
        /// </summary>
        void ShowCountDown(int _pos)
        {
            InfoAllView[_pos].ShowCountDown(TIME_COUNT_DOWN, null);
        }

        void HideCountDown(int _pos)
        {
            InfoAllView[_pos].OnCompleteCountDown();
        }

        // cast int
        int[] CastInt(string[] _arr)
        {
            try
            {
                return Array.ConvertAll(_arr, int.Parse);
            }
            catch (Exception)
            {
            }
            return null;
        }

        long[] CastLong(string[] _arr)
        {
            try
            {
                return Array.ConvertAll(_arr, long.Parse);
            }
            catch (Exception)
            {
            }
            return null;

        }

        /// <summary>
        /// Swaps two slots of the local hand and logs both cards.
        /// </summary>
        void ExchangeCardUser(int _indexFirst, int _indexSecond)
        {
            int cardFirst = HandCardsAll[0][_indexFirst];
            HandCardsAll[0][_indexFirst] = HandCardsAll[0][_indexSecond];
            HandCardsAll[0][_indexSecond] = cardFirst;

            BaseCardInfo card2 = BaseCardInfo.Get(HandCardsAll[0][_indexSecond]);
            BaseCardInfo card1 = BaseCardInfo.Get(HandCardsAll[0][_indexFirst]);
            Debug.Log("Card1: " + card1.Value + " - " + card1.Type);
            Debug.Log("Card2: " + card2.Value + " - " + card2.Type);
        }

        /// <summary>
        /// Parses a room-info user string. Vip points sit at field 6, after the ready flag, and are
        /// read only for the local player.
        /// </summary>
        BaseUserInfo CastUserInfoRsp(string _param, int _posSV)
        {
            BaseUserInfo info = new BaseUserInfo();
            var arrayParam = _param.Split('#');

            info.IdSFS = int.Parse(arrayParam[0]);
            info.IdUser = arrayParam[1];
            info.Name = arrayParam[2];
            info.Chip = long.Parse(arrayParam[3]);
            info.Avatar = arrayParam[4];
            info.ClientPos = PosClient(_posSV);
            if (info.ClientPos == 0)
            {
                info.VipPoint = int.Parse(arrayParam[6]);
            }
            
            return info;
        }

        /// <summary>
        /// Parses a join push. Here vip points are at field 5, because join strings have no ready
        /// flag.
        /// </summary>
        BaseUserInfo CastUserInfoPush(string _param, int _posSV)
        {
            var info = new BaseUserInfo();
            var arrayParam = _param.Split('#');

            info.IdSFS = int.Parse(arrayParam[0]);
            info.IdUser = arrayParam[1];
            info.Name = arrayParam[2];
            info.Chip = long.Parse(arrayParam[3]);
            info.Avatar = arrayParam[4];
            info.ClientPos = PosClient(_posSV);
            info.VipPoint = int.Parse(arrayParam[5]);

            return info;
        }

        // position
        int PosClient(int _posSV)
        {
            return (_posSV + 5 - UserPosSV) % 5;
        }

        /// <summary>
        /// Always reads exactly five entries, so the array must have at least five slots.
        /// </summary>
        List<BaseCardInfo> GetHandCards(int[] _handCards)
        {
            List<BaseCardInfo> cards = new List<BaseCardInfo>();
            for (int i = 0; i < 5; i++)
            {
                cards.Add(BaseCardInfo.Get(_handCards[i]));
            }
            return cards;
        }

        /// <summary>
        /// Runs _onFinish after _time seconds, or on the next frame when _isDelay is false.
        /// </summary>
        void Wait(bool _isDelay, BaseCallBack.onCallBack _onFinish = null, float _time = 3)
        {
            StartCoroutine(ActionDelay(_isDelay, _onFinish, _time));
        }

        /// <summary>
        /// Maps a card number to an index: chat * 13 + (type % 14) - 1. For example, 72 gives type
        /// 7 and chat 2, and so 2*13 + 7 - 1 = 32.
        /// </summary>
        int CardIndex(int _newID)
        {
            int type = _newID / 10;
            int chat = _newID % 10;
            int index = chat * 13 + (type % 14) - 1;
            return index;
        }

        /// <summary>
        /// The callback is stored in a shared field before waiting. A second Wait started before
        /// this one finishes replaces the callback that both coroutines will invoke.
        /// </summary>
        IEnumerator ActionDelay(bool _isDelay, BaseCallBack.onCallBack _onFinish = null, float _time = 3)
        {
            if (!_isDelay)
            {
                _time = 0;
            }
            onFinishPhase = _onFinish;
            yield return new WaitForSeconds(_time);
            if (onFinishPhase != null)
            {
                onFinishPhase();
            }
        }

        void LogValue(List<BaseCardInfo> _cards)
        {
            string str = "Value : " + MBUtils.getTypeRow(_cards).ToString();
            for (int i = 0; i < _cards.Count; i++)
            {
                str += " - " + _cards[i].Id;
            }
            Debug.Log(str);
        }

        /// <summary>
        /// Callback pending from the latest ActionDelay.
        /// </summary>
        BaseCallBack.onCallBack onFinishPhase;
        /// <summary>
        /// Set by RspRoomInfo. It is the gate in HandleGamePacketQueue.
        /// </summary>
        bool IsGettedGameRoomInfo = false;
        /// <summary>
        /// Last "46" kick packet, kept until OnFinishResult applies it.
        /// </summary>
        GamePacket packetKick;
        bool isKick;
        int idAnother;
        /// <summary>
        /// Shows a reconnect alert, and closing it returns to the login scene.
        /// </summary>
        public void OnConnectionLost()
        {
            popupAlert.Show("Thông báo", "Kết nối chưa ổn định, vui lòng đăng nhập lại", () =>
            {
                GameHelper.ChangeScene(GameScene.LoginScene);
            });
        }
    }
}
