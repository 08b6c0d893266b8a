using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The Phỏm table: receives the server's packets and drives the seats.
/// </summary>
public class PhomRoomController : MonoBehaviour
{
    /// <summary>
    /// World units per canvas unit.
    /// </summary>
    public static float CanvasScale = 1f;

    public static PhomRoomController Instance;

    public GameObject SingleCardBack;
    public PhomDeck Deck;
    public PhomPlayerSlot PlayerSlot;
    public List<PhomEnemySlot> EnemySlots;

    /// <summary>
    /// The time of a turn, in milliseconds.
    /// </summary>
    public int TurnTime;

    /// <summary>
    /// True while the hand is being arranged or the slots pick cards themselves.
    /// </summary>
    public bool IsAutoPickingCard { get; set; }

    [SerializeField]
    private Text roomIdText, bettingMoneyText, countDownText;
    [SerializeField]
    private GameObject statusTextObject;
    [SerializeField]
    private PopupInviteManager popupInvite;
    [SerializeField]
    private PopupAlertManager popupAlert;
    [SerializeField]
    private PopupFullManager popupFullAlert;

    private SFS sfs;
    private bool isStarting, isAnimationStarting, workDone;
    private PhomSlot activeSlot;
    private Coroutine countDownCoroutine;
    private Queue<GamePacket> GamePacketQueue = new Queue<GamePacket>();

    void Awake()
    {
        Instance = this;
        LoadingManager.Instance.ENABLE = false;
        sfs = SFS.Instance;
        popupInvite.Init();
        popupAlert.Init();
        popupFullAlert.Init();
        SoundManager.PlaySound("Sounds/Common/VaoPhong");
    }

    void Start()
    {
        ResetSlots();
        sfs.SendRoomRequest(new GamePacket("10"));
    }

    public void AllowPickCard()
    {
        IsAutoPickingCard = false;
    }

    /// <summary>
    /// Room info, the local player's own exit, the lobby, invite lists and the countdown are handled
    /// at once; every other packet waits its turn in the queue.
    /// </summary>
    public void OnSFSResponse(GamePacket param)
    {
        print("CMD: " + param);
        switch (param.cmd)
        {
            case "10":
                SetGameRoomInfo(param);
                break;
            case "110":
                if (param.GetInt("uid") == MyInfo.SFS_ID)
                    HandleUserExit(param);
                else
                    GamePacketQueue.Enqueue(param);
                break;
            case "5":
                LoadWaitingRoom(param);
                break;
            case "44":
                popupInvite.ShowItems(param);
                break;
            case "CountDownAtStartGame":
                StartCoroutine(CountDownAtStartGame(param.GetInt("SecondsUntilStartGame")));
                break;
            default:
                GamePacketQueue.Enqueue(param);
                break;
        }
        if (workDone)
        {
            HandleNextWork();
        }
    }

    void HandleNextWork()
    {
        workDone = true;
        if (GamePacketQueue.Count > 0)
        {
            HandlePacketQueue(GamePacketQueue.Dequeue());
        }
    }

    /// <summary>
    /// One packet at a time; every case ends in HandleNextWork, directly or after its animation.
    /// </summary>
    void HandlePacketQueue(GamePacket param)
    {
        if (!workDone)
        {
            return;
        }
        workDone = false;
        switch (param.cmd)
        {
            case "6":
                SoundManager.PlaySound("Sounds/Common/VaoPhong");
                SetSlotInfo(param.GetString("ui"), param.GetInt("ps"));
                HandleNextWork();
                break;
            case "8":
                DealCards(param);
                break;
            case "20":
                ChangeTurn(param);
                break;
            case "21":
                DrawCard(param);
                break;
            case "22":
                EatCard(param);
                break;
            case "23":
                DiscardCard(param);
                break;
            case "24":
                LayDownCards(param);
                break;
            case "25":
                SendCards(param);
                break;
            case "26":
                PlayerSlot.HideButton(5);
                StartCoroutine(ArrangeHand(param, null));
                break;
            case "15":
                StartCoroutine(EndGame(param));
                break;
            case "110":
                HandleUserExit(param);
                break;
            default:
                HandleNextWork();
                break;
        }
    }

    /// <summary>
    /// "ui" holds one '|' record per server seat, joined by '$'; an empty record is an empty seat.
    /// The local seat is found first, since the other seats are placed relative to it.
    /// </summary>
    void SetGameRoomInfo(GamePacket param)
    {
        string[] records = param.GetString("ui").Split('$');
        roomIdText.text = "Bàn số: " + param.GetInt("rid");
        bettingMoneyText.text = "Mức cược: " + Utilities.GetStringMoneyByLong(param.GetLong("bm"));
        for (int i = 0; i < records.Length; i++)
        {
            if (records[i] != string.Empty && int.Parse(records[i].Split('|')[0]) == MyInfo.SFS_ID)
            {
                PlayerSlot.ServerPosition = i;
            }
        }
        for (int i = 0; i < records.Length; i++)
        {
            if (records[i] != string.Empty)
            {
                SetSlotInfo(records[i], i);
            }
        }
        HandleNextWork();
    }

    void SetSlotInfo(string record, int position)
    {
        if (int.Parse(record.Split('|')[0]) == MyInfo.SFS_ID)
        {
            PlayerSlot.ProcessSetInfo(record);
            PlayerSlot.AnimateSetInfo(record);
            return;
        }
        PhomEnemySlot enemy = PhomUtil.GetEnemySlotByPosition(EnemySlots, PlayerSlot.ServerPosition, position);
        enemy.ServerPosition = position;
        enemy.ProcessSetInfo(record);
        enemy.AnimateSetInfo(record);
    }

    PhomSlot GetSlotBySfsId(int sfsId)
    {
        if (PlayerSlot.SfsId == sfsId)
        {
            return PlayerSlot;
        }
        foreach (PhomEnemySlot enemy in EnemySlots)
        {
            if (enemy.IsActive && enemy.SfsId == sfsId)
            {
                return enemy;
            }
        }
        return null;
    }

    int CountActiveEnemies()
    {
        return EnemySlots.FindAll(enemy => enemy.IsActive).Count;
    }

    void ResetSlots()
    {
        PlayerSlot.Reset();
        foreach (PhomEnemySlot enemy in EnemySlots)
        {
            enemy.Reset();
        }
    }

    /// <summary>
    /// Waits for the end-of-game animation, takes the waiting time (rounded up) off the server's
    /// seconds, and counts down while another player is seated.
    /// </summary>
    IEnumerator CountDownAtStartGame(int seconds)
    {
        float start = Time.time;
        while (isAnimationStarting)
        {
            yield return new WaitForSeconds(0.1f);
        }
        seconds -= (int)(Time.time - start) + 1;
        if (countDownCoroutine != null)
        {
            StopCoroutine(countDownCoroutine);
        }
        countDownCoroutine = StartCoroutine(CountDownTimeToStartGame(seconds));
    }

    IEnumerator CountDownTimeToStartGame(int seconds)
    {
        statusTextObject.SetActive(true);
        while (seconds > 0 && CountActiveEnemies() >= 1)
        {
            countDownText.text = seconds.ToString();
            yield return new WaitForSeconds(1f);
            seconds--;
        }
        countDownText.text = string.Empty;
    }

    /// <summary>
    /// "cb" is the local hand as a combination string and "ua" the player who starts.
    /// </summary>
    void DealCards(GamePacket param)
    {
        SoundManager.PlaySound("Sounds/Common/ChiaBaiNhieu");
        statusTextObject.SetActive(false);
        isStarting = true;
        PlayerSlot.ProcessEnemyGoFirst(param.GetString("cb"), Deck);
        PlayerSlot.AnimateGetDealedCards(Deck);
        PlayerSlot.AnimateSortHandZone();
        activeSlot = GetSlotBySfsId(param.GetInt("ua"));
        activeSlot.RoundStarterImage.gameObject.SetActive(true);
        activeSlot.AnimateStartTurn(true, null);
        HandleNextWork();
    }

    /// <summary>
    /// "ua" takes the turn; "rc" are the local hand's cards that eat the last discard.
    /// </summary>
    void ChangeTurn(GamePacket param)
    {
        if (activeSlot != null)
        {
            activeSlot.AnimateEndTurn();
        }
        activeSlot = GetSlotBySfsId(param.GetInt("ua"));
        activeSlot.AnimateStartTurn(false, PhomUtil.ToCards(param.GetString("rc")));
        HandleNextWork();
    }

    void DrawCard(GamePacket param)
    {
        PhomSlot slot = GetSlotBySfsId(param.GetInt("uid"));
        slot.AnimateDrawCard();
        if (slot != PlayerSlot)
        {
            HandleNextWork();
            return;
        }
        PlayerSlot.HideButton(0);
        PlayerSlot.HideButton(1);
        StartCoroutine(ArrangeHand(param, PlayerSlot.DecideToShowLayDownOrDiscardButton));
    }

    /// <summary>
    /// "uid" eats card "c" discarded by "buid" in game round "gr"; each seat counts its eats.
    /// </summary>
    void EatCard(GamePacket param)
    {
        PhomSlot eater = GetSlotBySfsId(param.GetInt("uid"));
        PhomSlot eaten = GetSlotBySfsId(param.GetInt("buid"));
        PhomCard card = Deck.Cards[param.GetInt("c")];
        eater.EatenCards.Add(card);
        eater.AnimateShowLaidOffRound(eater.EatenCards.Count, param.GetInt("gr"));
        eaten.DiscardedCards.Remove(card);
        eaten.BeEatenCards.Add(card);
        eaten.AnimateShowBeLaidOffRound(eaten.BeEatenCards.Count, param.GetInt("gr"));
        if (eater == PlayerSlot)
        {
            PlayerSlot.HideButton(0);
            PlayerSlot.HideButton(1);
            StartCoroutine(ArrangeHand(param, PlayerSlot.DecideToShowLayDownOrDiscardButton));
        }
        else
        {
            ((PhomEnemySlot)eater).AnimateSortEatenZone();
        }
        eaten.AnimateSortDiscardZone();
        if (eater != PlayerSlot)
        {
            HandleNextWork();
        }
    }

    void DiscardCard(GamePacket param)
    {
        PhomSlot slot = GetSlotBySfsId(param.GetInt("uid"));
        slot.DiscardedCards.Add(Deck.Cards[param.GetInt("c")]);
        slot.AnimateSortDiscardZone();
        if (slot == PlayerSlot)
            StartCoroutine(ArrangeHand(param, null));
        else
            HandleNextWork();
    }

    /// <summary>
    /// "ld" holds the melds laid down as a combination string: the upper zone takes the first
    /// group, the lower zone the second.
    /// </summary>
    void LayDownCards(GamePacket param)
    {
        PhomSlot slot = GetSlotBySfsId(param.GetInt("uid"));
        Combination laidDown = PhomUtil.ToCombination(param.GetString("ld"));
        LayDown(slot, PhomUtil.GetUpperLaidDownCards(laidDown), PhomUtil.GetLowerLaidDownCards(laidDown));
        AfterMeldsMoved(slot, param, 3);
    }

    /// <summary>
    /// "sg" holds the sent groups; each seat that took cards gets its new meld laid out again.
    /// </summary>
    void SendCards(GamePacket param)
    {
        PhomSlot slot = GetSlotBySfsId(param.GetInt("uid"));
        List<SentGroup> groups = PhomUtil.ConvertStringToSentGroups(param.GetString("sg"));
        foreach (SentGroup group in groups)
        {
            LayDown(GetSlotBySfsId(group.TakenSlotId), group.UpperSentCards.Count > 0 ? group.NewUpperLaidDownCards : null,
                group.LowerSentCards.Count > 0 ? group.NewLowerLaidDownCards : null);
        }
        if (slot == PlayerSlot)
        {
            PlayerSlot.SentGroups.AddRange(groups);
        }
        AfterMeldsMoved(slot, param, 4);
    }

    /// <summary>
    /// For the local player: hides the button used, arranges the rest of the hand and offers the
    /// cards "rs" that can still be sent.
    /// </summary>
    void AfterMeldsMoved(PhomSlot slot, GamePacket param, int button)
    {
        if (slot != PlayerSlot)
        {
            HandleNextWork();
            return;
        }
        PlayerSlot.HideButton(button);
        List<PhomCard> recommended = PhomUtil.ToCards(param.GetString("rs"));
        StartCoroutine(ArrangeHand(param, () => PlayerSlot.DecideToShowSendCardOrDiscardButton(recommended)));
    }

    void LayDown(PhomSlot slot, List<PhomCard> upper, List<PhomCard> lower)
    {
        if (upper != null)
            slot.UpperLaidDownCards = upper;
        if (lower != null)
            slot.LowerLaidDownCards = lower;
        if (slot == PlayerSlot)
        {
            PlayerSlot.AnimateSortLayDownZone(upper, slot.UpperLayDownZone);
            PlayerSlot.AnimateSortLayDownZone(lower, slot.LowerLayDownZone);
        }
        else
        {
            ((PhomEnemySlot)slot).AnimateSortLayDownZone(upper, slot.UpperLayDownZone);
            ((PhomEnemySlot)slot).AnimateSortLayDownZone(lower, slot.LowerLayDownZone);
        }
    }

    /// <summary>
    /// Takes the local hand "cb", lays it out, and once the cards stop moving runs next and frees
    /// the queue.
    /// </summary>
    IEnumerator ArrangeHand(GamePacket param, Action next)
    {
        PlayerSlot.Combination = PhomUtil.ToCombination(param.GetString("cb"));
        PlayerSlot.CurrentSelectedCards.Clear();
        PlayerSlot.AnimateGetDealedCards(Deck);
        PlayerSlot.AnimateSortHandZone();
        while (IsAutoPickingCard && PlayerSlot.Combination.All.Count > 0)
        {
            yield return null;
        }
        if (next != null)
        {
            next();
        }
        HandleNextWork();
    }

    /// <summary>
    /// "sl" holds every seat's final record. The seats show their badge, money and the opponents'
    /// hands, and the points left in hand unless someone won with a rummy; after 10 s the table is
    /// cleared.
    /// </summary>
    IEnumerator EndGame(GamePacket param)
    {
        isStarting = false;
        isAnimationStarting = true;
        if (activeSlot != null)
        {
            activeSlot.AnimateEndTurn();
        }
        activeSlot = null;
        List<PhomSlot> results = PhomUtil.ConvertStringToSlots(param.GetString("sl"));
        bool someoneRummy = PhomUtil.isSomeoneRummy(results);
        foreach (PhomSlot result in results)
        {
            PhomSlot slot = GetSlotBySfsId(result.SfsId);
            if (slot == null || result.IsWatcher)
            {
                continue;
            }
            slot.IsWin = result.IsWin;
            slot.ChangedMoneyInfo = result.ChangedMoneyInfo;
            slot.EndGameStatusInfo = result.EndGameStatusInfo;
            slot.GoldInfo = result.GoldInfo;
            slot.AnimateShowEndGameStatus();
            if (result.ChangedMoneyInfo >= 0)
                slot.AnimatePlusMoney(result.ChangedMoneyInfo, result.GoldInfo);
            else
                slot.AnimateMinusMoney(result.ChangedMoneyInfo, result.GoldInfo);
            if (!someoneRummy && !PhomUtil.isRummyOrLoseForAll(result))
            {
                int points = 0;
                result.Combination.All.ForEach(card => points += card.Value);
                slot.AnimateShowScore(points);
            }
            if (slot == PlayerSlot)
            {
                MyInfo.CHIP = result.GoldInfo;
            }
            else
            {
                slot.Combination = result.Combination;
                ((PhomEnemySlot)slot).AnimateShowCombination(Deck);
                ((PhomEnemySlot)slot).AnimateSortHandZone();
            }
        }
        yield return new WaitForSeconds(10f);
        foreach (PhomCard card in Deck.Cards)
        {
            card.transform.SetParent(Deck.transform);
            card.transform.localPosition = Vector3.zero;
        }
        PhomUtil.ResetCardsState(Deck.Cards);
        ResetSlots();
        PlayerSlot.ButtonsZone.SetActive(false);
        isAnimationStarting = false;
        HandleNextWork();
    }

    /////////////////////////
    // BUTTONS (under the player's ButtonsZone, in order)
    ////////////////////////

    public void RequestDrawCard()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        sfs.SendRoomRequest(new GamePacket("21"));
    }

    public void RequestEatCard()
    {
        SendSelectedCards("22");
    }

    public void RequestDiscardCard()
    {
        if (PlayerSlot.CurrentSelectedCards.Count != 1)
        {
            popupAlert.ShowNoti("Vui lòng chọn một lá bài để đánh");
            return;
        }
        SendSelectedCards("23");
    }

    public void RequestLayDownCards()
    {
        SendSelectedCards("24");
    }

    public void RequestSendCards()
    {
        SendSelectedCards("25");
    }

    public void RequestChooseMeld()
    {
        SendSelectedCards("26");
    }

    void SendSelectedCards(string cmd)
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        GamePacket gp = new GamePacket(cmd);
        gp.Put("cl", PhomUtil.ConvertCardsToIds(PlayerSlot.CurrentSelectedCards).ToArray());
        sfs.SendRoomRequest(gp);
    }

    /////////////////////////
    // LEAVE
    ////////////////////////

    /// <summary>
    /// Leaving a running game asks first, since the server counts it as a loss.
    /// </summary>
    public void ExitGame()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        if (isStarting)
        {
            popupFullAlert.Show("Thoát", "Ván đánh chưa kết thúc. Thoát bàn sẽ bị xử thua.", popupFullAlert.Hide, RequestExit);
            return;
        }
        RequestExit();
    }

    void RequestExit()
    {
        sfs.SendRoomRequest(new GamePacket("110"));
        LoadingManager.Instance.ENABLE = false;
    }

    /// <summary>
    /// The local player's exit asks the server for the lobby; another player's seat empties.
    /// </summary>
    void HandleUserExit(GamePacket param)
    {
        SoundManager.PlaySound("Sounds/Common/RoiPhong");
        int uid = param.GetInt("uid");
        if (uid == MyInfo.SFS_ID)
        {
            LoadingManager.Instance.ENABLE = true;
            GamePacket gp = new GamePacket("5");
            gp.Put("gid", (int)GAMEID.Phom);
            sfs.SendZoneRequest(gp);
            return;
        }
        PhomSlot slot = GetSlotBySfsId(uid);
        if (slot != null)
        {
            ((PhomEnemySlot)slot).AnimateExit(Deck);
        }
        HandleNextWork();
    }

    void LoadWaitingRoom(GamePacket param)
    {
        GameHelper.currentGid = param.GetInt("gid");
        if (GameHelper.currentGid == 3)
            GameHelper.ChangeScene(GameScene.TaiXiuScene);
        else
            SceneManager.LoadScene(GameScene.WaitingRoom.ToString());
    }

    /////////////////////////
    // CHAT, INVITE, CONNECTION
    ////////////////////////

    /// <summary>
    /// Chat position 0 is the local player; an opponent's is its SlotIndex + 1.
    /// </summary>
    public void OnPublicMsg(string _msg)
    {
        PhomSlot slot = GetSlotBySfsId(int.Parse(_msg.Split('#')[0]));
        if (slot == null)
        {
            return;
        }
        PopupChatManager.instance.RspChat(slot == PlayerSlot ? 0 : ((PhomEnemySlot)slot).SlotIndex + 1, _msg);
    }

    public void BtnInviteOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        popupInvite.Show(RqInvite, CloseInviteOnClick);
        RqInvite();
    }

    public void ItemPlayerInviteOnClick(int _id)
    {
        GamePacket gp = new GamePacket("45");
        gp.Put("uid", _id);
        sfs.SendRoomRequest(gp);
    }

    void RqInvite()
    {
        sfs.SendRoomRequest(new GamePacket("44"));
    }

    public void CloseInviteOnClick()
    {
        popupInvite.Hide();
    }

    public void OnConnectionLost()
    {
        popupAlert.Show("Mất kết nối với server!", () =>
        {
            GameHelper.ChangeScene(GameScene.LoginScene);
        });
    }
}
