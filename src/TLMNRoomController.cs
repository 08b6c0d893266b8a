/*
 * Runs one card-game table scene: it sends room requests through SFS and turns the response
 * packets it receives into seating, dealing, plays, passes, results and money animations. Each
 * packet passed to OnSFSResponse is either handled at once (room info, own exit, scene change,
 * invite list, start countdown) or put into a queue. The workDone flag lets only one queued packet
 * run at a time. Each handler calls HandleNextWork when its effects are done, sometimes after a
 * coroutine delay, and that call releases the next packet. The hand currently on the table is kept
 * in currentCards, and the local player's selection is checked against it before a play request is
 * sent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using DG.Tweening;
using System;
using System.Diagnostics;

/// <summary>
/// Scene controller reached through the static Instance; it owns the local player view, the three
/// opponent seats and the two piles of played cards.
/// </summary>
public class TLMNRoomController : MonoBehaviour
{
    public Button cheatBtn;
    public InputField input0;
    public InputField input1;
    public InputField input2;
    public InputField input3;
    public Text txtCheat;

    const float CARD_WIDTH = 56;

    /// <summary>
    /// Set in Awake, so it points at the most recently awoken room controller.
    /// </summary>
    public static TLMNRoomController Instance { get; set; }

    private SFS sfs;

    public GameObject cardBack;
    public TLMNPlayer player;
    /// <summary>
    /// Opponent seats ordered relative to the local seat; GetEnemyByPosition maps server seat
    /// numbers onto this array.
    /// </summary>
    public TLMNEnemyPlayer[] enemies;
    /// <summary>
    /// Holds every Card object indexed by card id; played, dealt and revealed cards are reparented
    /// out of it and returned to it on reset.
    /// </summary>
    public Deck deck;
    /// <summary>
    /// Pile showing the latest play; SortSendCards lays out its children.
    /// </summary>
    public GameObject sentCardObject;
    /// <summary>
    /// Pile holding the play before the latest one, shifted up; its cards go back to the deck when
    /// a new play arrives.
    /// </summary>
    public GameObject sentCardBefore;

    public Image effectImage;
	public Image cardTypeImage;
    public Sprite[] rankSprite;
    public Sprite[] cardTypeSprites;

    [HideInInspector]
    public List<Card> currentCards;

    /// <summary>
    /// True from StartGame until the local player finishes, dies or the game ends; ExitGame asks
    /// for confirmation while it is set.
    /// </summary>
    public bool isStarting;
    /// <summary>
    /// Set by EndGame and cleared at the end of ResetGame; while set, the start countdown waits and
    /// shows no number.
    /// </summary>
    bool isAnimationStarting;
    Coroutine countDownCoroutine;
    Coroutine waitFourPairCoroutine;
    /// <summary>
    /// When true the next play may be any valid combination; it is refreshed from the "nr" field of
    /// play, pass and reactivate packets.
    /// </summary>
    [HideInInspector]
    public bool isNewRound;
	[HideInInspector]
	public bool isFirstGame;

	[SerializeField]
	private Button btnChat;
	[SerializeField]
	private PopupInviteManager popupInvite;
	[SerializeField]
	private Text roomIdText, bettingMoneyText, waitingFourPairText;
	[SerializeField]
	private PopupAlertManager popupAlert;
	[SerializeField]
	private PopupFullManager popupFullAlert;
	[SerializeField]
	private PopupModuleManager Module;
	[SerializeField]
    private Text countDownText;
    [SerializeField]
    private GameObject statusTextObject;

    /// <summary>
    /// Host id stored from the room-info packet.
    /// </summary>
    int hostId;

    /// <summary>
    /// Gate for the packet queue: false while a handler is running, true when the controller is
    /// idle. It starts false, so queued packets wait until the room-info handler calls
    /// HandleNextWork.
    /// </summary>
    bool workDone;

    /// <summary>
    /// Packets waiting to be handled in arrival order; replaced with an empty queue when an arena
    /// or time-up alert leaves the scene.
    /// </summary>
    Queue<GamePacket> GamePacketQueue = new Queue<GamePacket>();

    /// <summary>
    /// Set by packet "119" so the send buttons stay visible out of turn; while set, plays and
    /// passes show the pass button only to the active player. Cleared by ReactiveUser or when the
    /// local player plays a four-pair sequence.
    /// </summary>
    bool isShowingButtonFourPair = false;

    private void Awake()
    {
        Instance = this;

        // Turns the loading indicator off on entering the room; it is turned back on only when the
        // local player leaves.
        LoadingManager.Instance.ENABLE = false;

        sfs = SFS.Instance;
		btnChat.onClick.AddListener(BtnChatOnClick);

		// Popups are initialised here, before any packet handler can show them.
		popupInvite.Init();
		popupAlert.Init();
		popupFullAlert.Init();

		SoundManager.PlaySound("Sounds/Common/VaoPhong");
    }

    // Use this for initialization
    void Start()
    {
        // Requests room info ("10"); its response seats everyone and opens the packet queue for
        // the first time.
        GetGameRoomInfo();
    }

    /// <summary>
    /// Waits for any end-of-game animation, then starts the visible countdown with the time spent
    /// waiting removed. Example: 2300 ms of waiting gives 2 + 1 = 3 seconds, so
    /// "SecondsUntilStartGame" of 10 counts down from 7.
    /// </summary>
    IEnumerator CountDownAtStartGame(GamePacket gp)
    {
        print("Count down");
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        while (isAnimationStarting == true)
        {
            yield return new WaitForSeconds(0.1f);
        }
        stopwatch.Stop();
        // Integer division drops the fraction and the +1 rounds the wait up to a whole second.
        int elapsedTime = (int)(stopwatch.ElapsedMilliseconds / 1000) + 1;
        int seconds = gp.GetInt("SecondsUntilStartGame");
        // A running countdown is stopped first so two countdowns never write the same text.
        if(countDownCoroutine != null)
        {
            StopCoroutine(countDownCoroutine);
            statusTextObject.SetActive(false);
        }
        seconds -= elapsedTime;
        // The countdown only starts if at least one opponent seat is active.
        if(CountCurrentPlayer() >= 1)
        {
            countDownCoroutine = StartCoroutine(CountDownTimeToStartGame(seconds));
        }
    }

    /// <summary>
    /// Shows the status object and ticks once per second. The loop stops early if every opponent
    /// leaves, and the number is blanked while an end-of-game animation runs. A zero or negative
    /// delay clears the text at once.
    /// </summary>
    IEnumerator CountDownTimeToStartGame(int timeDelay)
    {
        statusTextObject.SetActive(true);
        while(timeDelay > 0)
        {
            if(CountCurrentPlayer() < 1)
            {
                break;
            }
            if(isAnimationStarting == false)
            {
                countDownText.text = timeDelay.ToString();
            }
            else
            {
                countDownText.text = string.Empty;
            }
            yield return new WaitForSeconds(1f);
            timeDelay--;
        }
        countDownText.text = string.Empty;
    }

    /// <summary>
    /// Converts every string to an int; if any element fails to parse the whole result is null.
    /// Example: {"3","x"} gives null, not {3}.
    /// </summary>
    int[] CastInt(string[] _arr)
    {
        try
        {
            return Array.ConvertAll(_arr, int.Parse);
        }
        catch(Exception)
        {
            return null;
        }
    }

    void GetGameRoomInfo()
    {
        GamePacket gamePacket = new GamePacket("10");
        sfs.SendRoomRequest(gamePacket);
    }

    /// <summary>
    /// Animates 13 rounds of face-down cards flying from the deck to each player's sample card,
    /// 0.01 s apart. It then sorts and shows the local hand, starts the first player's timer, and
    /// releases the queue. With four players that is 52 flights, each destroyed after its 0.4 s
    /// tween.
    /// </summary>
    IEnumerator DealCard(ITLMNPlayer[] players, int[] playerCards, ITLMNPlayer activePlayer)
    {
        SoundManager.PlaySound("Sounds/Common/ChiaBaiNhieu");
        for (int i = 0; i < 13; i++)
        {
            foreach (ITLMNPlayer iPlayer in players)
            {
                TLMNBasePlayer p = iPlayer as TLMNBasePlayer;
                GameObject flyingCard = Instantiate(cardBack);
                flyingCard.SetActive(true);
                flyingCard.transform.SetParent(deck.transform);
                flyingCard.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                flyingCard.transform.DOMove(p.sampleCard.transform.position, 0.4f).SetEase(Ease.Linear);
                flyingCard.transform.DOScale(Vector3.one, 0.4f);
                Destroy(flyingCard, 0.4f);
                yield return new WaitForSeconds(0.01f);
            }
        }
        // The template card back is hidden once dealing is finished.
        cardBack.SetActive(false);

        // Ids are ordered by card Value and then by the numeric Type, so equal values sit together
        // in suit order. Example: two cards of value 7 with types 2 and 0 end up as the type-0
        // card first.
        if(playerCards != null)
        {
            //sort player's card list
            Array.Sort(playerCards, delegate(int x, int y) {
                int typeOfX = (int)deck.cards[x].Type;
                int typeOfY = (int)deck.cards[y].Type;
                if (deck.cards[x].Value == deck.cards[y].Value)
                    return typeOfX.CompareTo(typeOfY);
                else
                    return deck.cards[x].Value.CompareTo(deck.cards[y].Value);
            });

            //show player's card;
            foreach (int id in playerCards)
            {
                // Each card object moves from the deck into the player's card group and is keyed
                // by id in player.cards; SortCards then lays the group out.
                Card card = deck.cards[id];
                player.cards.Add(id, card);
                card.transform.SetParent(player.cardGroup.transform);
                card.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                deck.cards[id].transform.localPosition = Vector3.zero;
            }
            player.sampleCard.SetActive(false);
            player.SortCards();
        }

        // The first player's timer starts only after the deal animation, so it does not run while
        // cards are still flying.
        if (isStarting == true)
        {
            activePlayer.CountDownTime();
        }

        // Releases the queue only after dealing, so plays that arrived meanwhile run after the
        // hand is on screen.
        HandleNextWork();
    }

    /// <summary>
    /// Reparents the given cards into the latest pile and spreads every card in that pile 46 units
    /// apart, starting at minus half the child count (integer-divided) times the interval. Example:
    /// 3 cards gives 3/2 = 1, so x = -46, 0, 46; 4 cards gives -92, -46, 0, 46.
    /// </summary>
    public void SortSendCards(List<Card> sendCardsList)
    {
        foreach (Card c in sendCardsList)
        {
            c.transform.SetParent(sentCardObject.transform);
        }

        float cardInterval = 46f;
        // The cards move in the pile's own space, whose centre is its origin.
        Vector3 center = Vector3.zero;
        float moveStart = center.x - sentCardObject.transform.childCount / 2 * cardInterval;
        foreach(Transform card in sentCardObject.transform)
        {
            card.DOLocalMove(new Vector3(moveStart, center.y), 0.1f);
            moveStart += cardInterval;
        }
    }

    /// <summary>
    /// Entry point for response packets. Commands that must act even while a handler is busy are
    /// handled here directly; others wait in the queue. Afterwards, if the controller is idle, the
    /// next queued packet is started.
    /// </summary>
    public void OnSFSResponse(GamePacket param)
    {
        print("CMD: " + param.cmd);
        print(param.param.ToJson());
        switch (param.cmd)
        {
            // Room info is handled directly because it is the packet that first opens the queue.
            case ("10"):
                SetGameRoomInfo(param);
                break;
            // The local user's own exit is handled at once; other players' exits are queued so
            // they do not disturb a running animation.
            case ("110"):
				int id = param.GetInt("uid");
				if (id == MyInfo.SFS_ID)
					HandleUserExit(param);
				else
					GamePacketQueue.Enqueue(param);
                break;
			case ("5"):
				LoadWaitingRoom(param);
				break;
			case ("44"):
				RspGetPlayersInvite(param);
				break;
            // The start countdown runs in its own coroutine outside the queue.
            case ("CountDownAtStartGame"):
                StartCoroutine(CountDownAtStartGame(param));
                break;
            default:
                GamePacketQueue.Enqueue(param);
                break;
        }

        // Only when idle: if a handler is still running, the packet waits until that handler calls
        // HandleNextWork.
        print("Work done: " + workDone);
        if(workDone == true)
        {
            HandleNextWork();
        }
    }

    /// <summary>
    /// Marks the controller idle and starts at most one queued packet; that packet's handler must
    /// call HandleNextWork again for the next one to run.
    /// </summary>
    void HandleNextWork()
    {
        workDone = true;
        if(GamePacketQueue.Count > 0)
        {
            HandlePacketQueue(GamePacketQueue.Dequeue());
        }
    }

    /// <summary>
    /// Dispatches a dequeued packet and marks the controller busy. Unknown commands release the
    /// queue at once so they cannot stall it.
    /// </summary>
    void HandlePacketQueue(GamePacket param)
    {
        print("Handle : " + param.cmd);
        print("Work Done: " + workDone);
        if (workDone == false)
        {
            return;
        }

        workDone = false;
        switch (param.cmd)
        {
			case ("6"):
				NoticePlayerJoinRoom(param);
				break;
			case ("8"):
				StartGame(param);
				break;
			case ("12"):
				StartCoroutine(SendCard(param));
				break;
			case ("13"):
				Pass(param);
				break;
            case ("118"):
                FinishCard(param);
                break;
            case ("117"):
                Die13Card(param);
                break;
			case ("15"):
				EndGame(param);
				break;
            case ("119"):
                TurnOnSendCardButton(param);
                break;
            case ("120"):
                WaitForFourPairSequence(param);
                break;
            case ("14"):
                ReactiveUser(param);
                break;
            case ("46"):
                KickUser(param);
                break;
            case ("127"):
                ArenaKick(param);
                break;
            case ("128"):
                TimesUp(param);
                break;
            case ("110"):
                HandleUserExit(param);
                break;
            default:
                HandleNextWork();
                break;
        }
    }

    void KickUser(GamePacket param)
    {
        // For each id in "ul": if it is the local user, an alert is shown and confirming it sends
        // a "5" request for this game, whose response is handled by LoadWaitingRoom. Any other
        // listed player still seated is removed from their seat.
        int[] userList = param.GetIntArray("ul");
        foreach(int id in userList)
        {
            if (MyInfo.SFS_ID == id)
            {
                popupAlert.Show("Bạn bị mời ra khỏi bàn vì không đủ tiền, vui lòng nạp thêm!", 
                    delegate {
                        GamePacket gp = new GamePacket("5");
                        gp.Put("gid", (int)GAMEID.TLMN);
                        sfs.SendZoneRequest(gp);
                    });
            }
            else
            {
                TLMNBasePlayer p = GetPlayerBySFSId(id);
                if (p != null)
                {
                    ((p as TLMNEnemyPlayer)).ExitRoom();
                }
            }
        }
        // The queue is released right away; the local user's alert does not hold it.
        HandleNextWork();
    }

    /// <summary>
    /// Does not call HandleNextWork, so queued packets wait while the alert is open. Confirming it
    /// empties the queue, loads the home scene and sends "123".
    /// </summary>
    void ArenaKick(GamePacket param)
    {
        popupAlert.Show("Kết thúc ván đánh đấu trường. Bạn sẽ được tự động chuyển ra phòng chờ.", delegate
        {
            GamePacketQueue = new Queue<GamePacket>();
            SceneManager.LoadScene(GameScene.HomeScene.ToString());
            GamePacket gamePacket = new GamePacket("123");
            sfs.SendZoneRequest(gamePacket);
        });
    }

    /// <summary>
    /// Same flow as ArenaKick: the queue stays held until the alert is confirmed, then it is
    /// emptied and the scene changes.
    /// </summary>
    void TimesUp(GamePacket param)
    {
        popupAlert.Show("Đã hết thời gian thi đấu. Tất cả người chơi sẽ được tự động chuyển ra phòng chờ.", delegate
        {
            GamePacketQueue = new Queue<GamePacket>();
            SceneManager.LoadScene(GameScene.HomeScene.ToString());
            GamePacket gamePacket = new GamePacket("123");
            sfs.SendZoneRequest(gamePacket);
        });
    }

	/// <summary>
	/// Seats a newly joined player. "ui" is split on '#' and the server seat "ps" is converted to a
	/// local opponent slot relative to the local player's seat.
	/// </summary>
	void NoticePlayerJoinRoom(GamePacket param)
	{
		SoundManager.PlaySound("Sounds/Common/VaoPhong");
		string[] info = param.GetString("ui").Split('#');
		int pos = param.GetInt("ps");
		print("Positon: " + pos);
		GetEnemyByPosition(player.serverPosition, pos).SetInfo(info);
        HandleNextWork();
	}

	/// <summary>
	/// "ui" holds one '$'-separated entry per server seat, each entry '#'-separated with the user
	/// id first; empty entries are empty seats. The first pass finds the local seat, and the second
	/// fills the local player and the opponents relative to it.
	/// </summary>
	void SetGameRoomInfo(GamePacket param)
    {
        int roomId = param.GetInt("rid");
        int hostId = param.GetInt("h");
        long bettingMoney = param.GetLong("bm");
        string[] userInfo = param.GetString("ui").Split('$');
        print("=========== " + param.GetString("ui"));
        this.hostId = hostId;

        roomIdText.text = "Bàn số: " + roomId;
        bettingMoneyText.text = "Mức cược: " + Utilities.GetStringMoneyByLong(bettingMoney);

        for (int i = 0; i < userInfo.Length; i++)
        {
            if(userInfo[i].Equals(string.Empty))
            {
                continue;
            }
            // The local seat must be known before any opponent is placed, because
            // GetEnemyByPosition depends on it.
            if (int.Parse(userInfo[i].Split('#')[0]) == MyInfo.SFS_ID)
            {
                player.serverPosition = i;
                break;
            }
        }

        for (int i = 0; i < userInfo.Length; i++)
        {
            string info = userInfo[i];

            if (info.Equals(string.Empty))
            {
                continue;
            }
            print(userInfo[i]);
            string[] eachUserInfo = info.Split('#');
            if(int.Parse(eachUserInfo[0]) == MyInfo.SFS_ID)
            {
                player.SetInfo(eachUserInfo);
            }
            else
            {
                GetEnemyByPosition(player.serverPosition, i).SetInfo(eachUserInfo);
            }
        }
        HandleNextWork();
    }

    /// <summary>
    /// Maps a server seat to an opponent slot counted onward from the local seat; the table works
    /// out to enemies[(enemyPos - playerPos + 3) % 4]. Example: local seat 1 and opponent seat 0
    /// gives slot 2. The local player's own seat or a seat outside 0–3 returns null.
    /// </summary>
    TLMNEnemyPlayer GetEnemyByPosition(int playerPos, int enemyPos)
    {
		print("My position: " + playerPos);
		print("Enemy position: " + enemyPos);

        switch (playerPos)
        {
            case 0:
                switch (enemyPos)
                {
                    case 1:
                        return enemies[0];
                    
                    case 2:
                        return enemies[1];
                    
                    case 3:
                        return enemies[2];
                }
                break;
            
            case 1:
                switch (enemyPos)
                {
                    case 0:
                        return enemies[2];
                    
                    case 2:
                        return enemies[0];
                   
                    case 3:
                        return enemies[1];
                }
                break;
            
            case 2:

                switch (enemyPos)
                {
                    case 0:
                        return enemies[1];
                   
                    case 1:
                        return enemies[2];
                   
                    case 3:
                        return enemies[0];
                }
                break;
            
            case 3:
                // From seat 3, seats 0, 1 and 2 follow in order, so the slot equals the seat
                // number.
                return enemies[enemyPos];

		}

		return null;
    }

    /// <summary>
    /// Finds the local player or an active opponent with the given id; inactive seats are skipped
    /// so a stale id cannot match. Returns null when no one matches.
    /// </summary>
    TLMNBasePlayer GetPlayerBySFSId(int sfsId)
    {
        if (player.sfsId == sfsId)
        {
            return player;
        }
        else
        {
            foreach (TLMNEnemyPlayer e in enemies)
            {
                if (e.actived == true && e.sfsId == sfsId)
                {
                    return e;
                }
            }
        }
        return null;
    }

    public void RequestStartGame()
    {
        GamePacket gamePacket = new GamePacket("8");
        sfs.SendRoomRequest(gamePacket);
    }

    /// <summary>
    /// Starts a game: parses "cl" as '_'-separated card ids for the local hand, collects the local
    /// player and every active opponent, shows the buttons if the local user plays first, and hands
    /// over to DealCard. The queue stays held until dealing finishes.
    /// </summary>
    void StartGame(GamePacket param)
    {
        print("Enter start game!!!!");

		statusTextObject.SetActive(false);

        isStarting = true;
        isNewRound = true;
		isFirstGame = param.GetBool("ifg");

        // An empty or malformed "cl" makes int.Parse throw.
        string cards = param.GetString("cl");
        int uid = param.GetInt("ua");
        string[] cardArr = cards.Split('_');
        int[] cardList = new int[cardArr.Length]; 
        for(int i = 0; i < cardArr.Length; i++)
        {
            cardList[i] = int.Parse(cardArr[i]);
        }

        List<ITLMNPlayer> inGamePlayers = new List<ITLMNPlayer>();
        inGamePlayers.Add(player);

        foreach(TLMNEnemyPlayer p in enemies)
        {
            if (p.actived == true)
            {
                inGamePlayers.Add(p);
            }
        }

        TLMNBasePlayer firstPlayer = GetPlayerBySFSId(uid);

        // Only the buttons are shown here; the first player's timer starts at the end of DealCard.
        if(firstPlayer != null && firstPlayer == player)
        {
            player.buttonsGroup.SetActive(true);
        }

        StartCoroutine(DealCard(inGamePlayers.ToArray(), cardList, firstPlayer));
	}

	/// <summary>
	/// Requires a non-empty selection that CheckSendAbility accepts against the table cards and
	/// round flags. On success it sends "12" with the selected ids and their combination type;
	/// nothing changes locally until the "12" response arrives.
	/// </summary>
	public void RequestSendCard()
	{
		if (player.currentSelectCards.Count == 0)
		{
			popupAlert.ShowNoti("Vui lòng chọn bài");
			return;
		}
        if (TLMNUtilities.CheckSendAbility(player.cards, currentCards, player.currentSelectCards, isNewRound, isFirstGame))
        {
            int[] cardList = new int[player.currentSelectCards.Count];
            for (int i = 0; i < player.currentSelectCards.Count; i++)
            {
                cardList[i] = player.currentSelectCards[i].Id;
            }
            GamePacket gamePacket = new GamePacket("12");
            gamePacket.Put("cl", cardList);
            gamePacket.Put("t", (int)TLMNUtilities.GetCardType(player.currentSelectCards));
            sfs.SendRoomRequest(gamePacket);
        }
        else
		{
			// An invalid choice only shows a notice and logs both combinations; no request is
			// sent.
			popupAlert.ShowNoti("Bài chọn không hợp lệ");
			print("Cards are invalid!");

            print("before cards: " + TLMNUtilities.GetCardType(currentCards));
            foreach (Card c in currentCards)
            {
                print("before: " + c.Id);
            }

            print("selected cards: " + TLMNUtilities.GetCardType(player.currentSelectCards));
            foreach(Card c in player.currentSelectCards)
            {
                print("selected: " + c.Id);
            }
        }
	}

	/// <summary>
	/// Applies a play received from another player or from the local user. It plays a sound for the
	/// combination type and applies money changes from "wsc" and "rtm". It rotates the two piles,
	/// makes the played cards the new table cards, moves the timer to "ua", and releases the queue
	/// after 0.5 s.
	/// </summary>
	IEnumerator SendCard(GamePacket param)
	{
		if (isFirstGame == true)
		{
			isFirstGame = false;
		}
		int[] cardsList = param.GetIntArray("cl");
		int type = param.GetInt("t");
		int userSendId = param.GetInt("uid");
		int userActive = param.GetInt("ua");
		// "nr" decides whether the next play starts a new round.
		isNewRound = param.GetBool("nr");

        waitingFourPairText.enabled = false;

        // The sound is chosen from the type "t"; single cards and pairs also check the first
        // card's Value, and the pair and default branches pick one of three sounds at random.
        switch (type)
        {
            case ((int)TLMNCardType.Single):
                if (deck.cards[cardsList[0]].Value == 15)
                {
                    SoundManager.PlaySound("Sounds/TienLen/HeoNe");
                }
                else
                {
                    SoundManager.PlaySound("Sounds/Common/Danh1La");
                }
                break;
            case ((int)TLMNCardType.Pair):
                if (deck.cards[cardsList[0]].Value == 15)
                {
                    SoundManager.PlaySound("Sounds/TienLen/DoiHeo");
                }
                else
                {
                    int randInt = UnityEngine.Random.Range(0, 3);
                    if (randInt == 0)
                    {
                        SoundManager.PlaySound("Sounds/TienLen/ChetMayNe");
                    }
                    else if (randInt == 1)
                    {
                        SoundManager.PlaySound("Sounds/TienLen/MayHaBuoi");
                    }
                    else
                    {
                        SoundManager.PlaySound("Sounds/TienLen/DoDi");
                    }
                }

                break;
            case ((int)TLMNCardType.FourOfAKind):
                SoundManager.PlaySound("Sounds/TienLen/TuQuy");
                break;
            case ((int)TLMNCardType.ThreePairSequence):
                SoundManager.PlaySound("Sounds/TienLen/3DoiThong");
                break;
            case ((int)TLMNCardType.FourPairSequence):
                SoundManager.PlaySound("Sounds/TienLen/4DoiThong");
                break;
            case (15):
                SoundManager.PlaySound("Sounds/TienLen/HeoNe");
                break;
            case (16):
                SoundManager.PlaySound("Sounds/TienLen/DoiHeo");
                break;
            default:
                int rand = UnityEngine.Random.Range(0, 3);
                if (rand == 0)
                {
                    SoundManager.PlaySound("Sounds/TienLen/ChetMayNe");
                }
                else if (rand == 1)
                {
                    SoundManager.PlaySound("Sounds/TienLen/MayHaBuoi");
                }
                else
                {
                    SoundManager.PlaySound("Sounds/TienLen/DoDi");
                }
                break;
        }

        // When the local user has just played a four-pair sequence, the out-of-turn button mode
        // ends.
        if(userSendId == MyInfo.SFS_ID && type == (int)TLMNCardType.FourPairSequence)
        {
            isShowingButtonFourPair = false;
        }

        if (isShowingButtonFourPair == true)
        {
            player.buttonsGroup.SetActive(true);
            if (userActive == MyInfo.SFS_ID)
            {
                player.passBtn.SetActive(true);
            }
            else
            {
                player.passBtn.SetActive(false);
            }
        }

        // "wsc" holds killer id, money won, losing id and money lost, separated by '#'. Each
        // side's money animation runs only if that id is seated.
        if (param.ContainKey("wsc"))
        {
            string[] killInfo = param.GetString("wsc").Split('#');

            int killer = int.Parse(killInfo[0]);
            long winMoney = long.Parse(killInfo[1]);

            int killedUser = int.Parse(killInfo[2]);
            long loseMoney = long.Parse(killInfo[3]);

            TLMNBasePlayer killerPlayer = GetPlayerBySFSId(killer);
            TLMNBasePlayer killedPlayer = GetPlayerBySFSId(killedUser);

            if(killerPlayer != null)
            {
                StartCoroutine(ChangeMoney(killerPlayer, winMoney));
            }

            if(killedPlayer != null)
            {
                StartCoroutine(ChangeMoney(killedPlayer, loseMoney));
            }
        }

        // "rtm" holds a user id and an amount, '#'-separated, credited to that player.
        if (param.ContainKey("rtm"))
        {
            string[] returnMoneyInfo = param.GetString("rtm").Split('#');
            int userId = int.Parse(returnMoneyInfo[0]);
            long money = long.Parse(returnMoneyInfo[1]);
            TLMNBasePlayer playerReturn = GetPlayerBySFSId(userId);
            if (playerReturn != null)
            {
                StartCoroutine(ChangeMoney(playerReturn, money));
            }
        }

        // Cards from the older pile are gathered first and then reparented, because reparenting
        // while looping over the transform would change its children.
        List<Card> cardsBefore = new List<Card>();

        Vector3 origin = new Vector3(-400, -400);

        foreach (Transform tf in sentCardBefore.transform)
        {
            cardsBefore.Add(tf.GetComponent<Card>());
        }
        
        foreach(Card c in cardsBefore)
        {
            c.transform.SetParent(deck.transform);
            c.transform.localPosition = origin;
        }

        // When there was a previous play, the latest pile slides up 60 units into the older pile,
        // keeping each card's x.
        if (currentCards.Count != 0)
        {
            List<Transform> beforeList = new List<Transform>();
            foreach (Transform tf in sentCardObject.transform)
                beforeList.Add(tf);
            foreach (Transform tf in beforeList)
            {
                tf.SetParent(sentCardBefore.transform);
                Vector3 destination = new Vector3(tf.localPosition.x, tf.localPosition.y + 60);
                tf.DOLocalMove(destination, 0.1f);
            }
        }
		currentCards.Clear();

		for (int i = 0; i < cardsList.Length; i++)
		{
			currentCards.Add(deck.cards[cardsList[i]]);

		}

        // The sender's SendCard receives currentCards itself, not a copy.
        TLMNBasePlayer playerSendCard = GetPlayerBySFSId(userSendId);
        if (playerSendCard != null)
        {
            playerSendCard.SendCard(currentCards);
            playerSendCard.StopCountDownTime();
        }
        
        // A "ua" of -1 starts no timer.
        if (userActive != -1)
        {
            ITLMNPlayer activePlayer = GetPlayerBySFSId(userActive); if (activePlayer != null)
            {
                activePlayer.CountDownTime();
            }
        }

        // Flashes the combination banner for the new table cards.
        CheckShowCardType();

        // The 0.5 s wait keeps the next queued packet from running over the pile animation.
        yield return new WaitForSeconds(0.5f);
        HandleNextWork();
	}

	public void RequestPass()
	{
		GamePacket gamePacket = new GamePacket("13");
		sfs.SendRoomRequest(gamePacket);
	}

	/// <summary>
	/// Applies a pass: stops the passer's timer, starts the timer of "ua" unless it is -1, and in
	/// out-of-turn button mode shows the pass button only to the active player. Like SendCard it
	/// clears isFirstGame and refreshes isNewRound from "nr".
	/// </summary>
	void Pass(GamePacket param)
	{
		if (isFirstGame == true)
		{
			isFirstGame = false;
		}
		int userPassId = param.GetInt("puid");
		int userActive = param.GetInt("ua");
		isNewRound = param.GetBool("nr");

        TLMNBasePlayer playerPass = GetPlayerBySFSId(userPassId);
        if (playerPass != null)
        {
            playerPass.StopCountDownTime();
        }

        if (userActive != -1)
        {
            ITLMNPlayer activePlayer = GetPlayerBySFSId(userActive);
            if (activePlayer != null)
            {
                activePlayer.CountDownTime();
            }
        }

        if (isShowingButtonFourPair == true)
        {
            player.buttonsGroup.SetActive(true);
            if (userActive == MyInfo.SFS_ID)
            {
                player.passBtn.SetActive(true);
            }
            else
            {
                player.passBtn.SetActive(false);
            }
        }

        HandleNextWork();
    }

    public void RecommendCards()
    {
        if(isNewRound == true)
        {
            foreach(Card c in player.currentSelectCards)
            {
                player.PickCard(c);
            }

            List<Card> cardList = new List<Card>();
            foreach (KeyValuePair<int, Card> c in player.cards)
            {
                cardList.Add(c.Value);
            }
        }
        else
        {
            TLMNCardType cardType = TLMNUtilities.GetCardType(currentCards);
        }
    }

    /// <summary>
    /// Scans card ids 0–51 upward and picks the first card in hand whose Value beats the first
    /// table card; currentCards must be non-empty. If the current selection already passes
    /// CheckSendAbility, the selected card is passed to PickCard again and the next higher card is
    /// picked. Example: table 7, selected 9, hand has 10 → PickCard on 9 and on 10.
    /// </summary>
    void SelectSingleCard()
    {
        // Each selected card is passed back to PickCard before the lowest beating card is picked.
        if (!TLMNUtilities.CheckSendAbility(player.cards, currentCards, player.currentSelectCards, false, false))
        {
            foreach (Card c in player.currentSelectCards)
            {
                player.PickCard(c);
            }
            for (int i = 0; i < 52; i++)
            {
                if (player.cards.ContainsKey(i) && player.cards[i].Value > currentCards[0].Value)
                {
                    player.PickCard(player.cards[i]);
                    return;
                }
            }
        }
        else
        {
            Card selectedCard = player.currentSelectCards[0];
            for (int i = 0; i < 52; i++)
            {
                if (player.cards.ContainsKey(i) && player.cards[i].Value > currentCards[0].Value && player.cards[i].Value > selectedCard.Value)
                {
                    player.PickCard(selectedCard);
                    player.PickCard(player.cards[i]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A player has no cards left: shows rank "ugr" and, for the local user, clears isStarting so
    /// leaving no longer needs confirmation.
    /// </summary>
    void FinishCard(GamePacket param)
    {
        int uid = param.GetInt("uid");
        int rank = param.GetInt("ugr");

        TLMNBasePlayer p = GetPlayerBySFSId(uid);
        if (p != null)
        {
            ShowPlayerRank(p, rank);
        }
        // The local user stops counting as in play once finished.
        if (uid == MyInfo.SFS_ID)
        {
            isStarting = false;
        }

        HandleNextWork();
    }

    /// <summary>
    /// Shows rank 4 for the player in "uid"; for the local user it also shows sprite 7 and clears
    /// isStarting.
    /// </summary>
    void Die13Card(GamePacket param)
    {
        int uid = param.GetInt("uid");

        TLMNBasePlayer player = GetPlayerBySFSId(uid);
        if (player != null)
        {
            ShowPlayerRank(player, 4);
        }
        if (uid == MyInfo.SFS_ID)
        {
            player.immediateWinImage.sprite = cardTypeSprites[7];
            player.immediateWinImage.SetNativeSize();
            player.immediateWinImage.gameObject.SetActive(true);
            isStarting = false;
        }

        HandleNextWork();
    }

    /// <summary>
    /// Enters out-of-turn button mode: the send buttons appear without the pass button, and
    /// SendCard, Pass and ReactiveUser control them from then on.
    /// </summary>
    void TurnOnSendCardButton(GamePacket param)
    {
        isShowingButtonFourPair = true;
        player.buttonsGroup.SetActive(true);
        player.passBtn.SetActive(false);
        HandleNextWork();
    }

    /// <summary>
    /// Hides the buttons unless out-of-turn mode is on, then runs a countdown of "ti" seconds on
    /// the waiting text.
    /// </summary>
    void WaitForFourPairSequence(GamePacket param)
    {
        if(isShowingButtonFourPair == false)
        {
            player.buttonsGroup.SetActive(false);
        }
        // A newer notice replaces a running one, so the older timer cannot hide the text early.
        if(waitFourPairCoroutine != null)
        {
            StopCoroutine(waitFourPairCoroutine);
        }
        waitFourPairCoroutine = StartCoroutine(SetTimeWaitFourPair(param.GetInt("ti")));
        HandleNextWork();
    }

    /// <summary>
    /// Counts from time down to 0 inclusive, one second per step, then hides the text. Example:
    /// time 5 shows 5, 4, 3, 2, 1, 0, about six seconds.
    /// </summary>
    IEnumerator SetTimeWaitFourPair(int time)
    {
        waitingFourPairText.enabled = true;
        for(int i = time; i >= 0; i--)
        {
            waitingFourPairText.text = "Chờ cướp lượt...\n" + i;
            yield return new WaitForSeconds(1f);
        }
        waitingFourPairText.enabled = false;
    }

    /// <summary>
    /// Hands the turn to "ua" and starts their timer. For the local user it shows the buttons, with
    /// pass only when the round is not new. Any other user hides the buttons if out-of-turn mode
    /// was on, and the mode ends either way.
    /// </summary>
    void ReactiveUser(GamePacket param)
    {
        isNewRound = param.GetBool("nr");

        int uid = param.GetInt("ua");

        TLMNBasePlayer player = GetPlayerBySFSId(uid);
        if (player != null)
        {
            player.CountDownTime();
        }
        if (player != null && uid == MyInfo.SFS_ID)
        {
            TLMNPlayer p = player as TLMNPlayer;
            p.buttonsGroup.SetActive(true);
            p.passBtn.SetActive(!isNewRound);
        }
        else if(isShowingButtonFourPair == true)
        {
            this.player.buttonsGroup.SetActive(false);
        }

        isShowingButtonFourPair = false;

        HandleNextWork();
    }

	/// <summary>
	/// Shows final results and starts ResetGame. It does not release the queue, so queued packets
	/// wait until ResetGame finishes about 10 s later. isAnimationStarting holds back the start
	/// countdown for the same time.
	/// </summary>
	void EndGame(GamePacket param)
	{
		isStarting = false;

		isAnimationStarting = true;
		string result = param.GetString("grs");
        print("Result: " + result);

        // "grs" is '$'-separated per player; each entry is id, rank, money, a ','-separated list
        // of special combination types, and a '_'-separated list of remaining card ids, all
        // '#'-separated.
        string[] playerResultList = result.Split('$');

        bool hasImmediateWinPlayer = false;

        // The presence of "wp" marks a game ended by an immediate win, which changes which hands
        // are revealed.
        if (param.ContainKey("wp"))
        {
            hasImmediateWinPlayer = true;
        }

        foreach(string res in playerResultList)
        {
            string[] playerResult = res.Split('#');

            int playerId = int.Parse(playerResult[0]);
            int rank = int.Parse(playerResult[1]);
            long money = long.Parse(playerResult[2]);
            // Splitting an empty string yields one empty element, so the check on playerResult[4]
            // below, not the array length, tells whether cards remain.
            string[] specialCards = playerResult[3].Split(',');
            string[] cardList = playerResult[4].Split('_');

            TLMNBasePlayer playerChange = GetPlayerBySFSId(playerId);
            
            if(playerChange == null)
            {
                continue;
            }

            // Win or lose sound only for the local user; a money change of zero plays neither.
            if (playerId == MyInfo.SFS_ID)
            {
                if (money > 0)
                {
                    SoundManager.PlaySound("Sounds/Common/Win");
                }
                else if(money < 0)
                {
                    SoundManager.PlaySound("Sounds/Common/Lose");
                }
            }

            playerChange.StopCountDownTime();

            //show rank
            ShowPlayerRank(playerChange, rank);

            //change money
            StartCoroutine(ChangeMoney(playerChange, money));

            // After an immediate win, only opponents with positive money have their cards
            // revealed.
            if (hasImmediateWinPlayer == true)
            {
                if (money > 0 && playerChange is TLMNEnemyPlayer)
                {
                    ShowEnemyCards(playerChange as TLMNEnemyPlayer, cardList, specialCards);
                }
            }
            else if (!playerResult[4].Equals(string.Empty))
            {
                //open card and show special cards
                if (playerChange is TLMNEnemyPlayer)
                {
                    ShowEnemyCards(playerChange as TLMNEnemyPlayer, cardList, specialCards);
                }
                else
                {
                    HighLightPlayerSpecialCard(cardList, specialCards);
                }

                //If 13 die, show the special image.
                if(cardList.Length == 13 && rank != 1)
                {
                    playerChange.immediateWinImage.sprite = cardTypeSprites[7];
                    playerChange.immediateWinImage.SetNativeSize();
                    playerChange.immediateWinImage.gameObject.SetActive(true);
                }
            }
        }

        // "wp" entries are '$'-separated, each "id#type", and choose the immediate-win image per
        // winner.
        if (hasImmediateWinPlayer == true)
        {
            string[] immediateWinPlayer = param.GetString("wp").Split('$');

            foreach(string winnerInfo in immediateWinPlayer)
            {
                string[] immediate = winnerInfo.Split('#');
                TLMNBasePlayer playerChange = GetPlayerBySFSId(int.Parse(immediate[0]));
                if (playerChange == null)
                {
                    continue;
                }
                ShowImmediateWinType(playerChange, int.Parse(immediate[1]));
            }
        }
        

        //reset game
        StartCoroutine(ResetGame());
    }

    /// <summary>
    /// Adds money to the player's chip count, floors it at zero, updates the shown total, and
    /// copies it to MyInfo.CHIP for the local player. A yellow "+" or gray amount floats up 50
    /// units over 5 s and is cleared after 7 s. Example: chip 100, money -250 → chip 0, label shows
    /// the formatted -250.
    /// </summary>
    IEnumerator ChangeMoney(TLMNBasePlayer player, long money)
    {
        if (player == null)
            yield return null;
        //show change money
        player.chip += money;
        if (player.chip < 0)
        {
            player.chip = 0;
        }
        player.gold.text = Utilities.GetStringMoneyByLong(player.chip);
        // Only the local player's total is copied to MyInfo.CHIP.
        if (player == this.player)
            MyInfo.CHIP = player.chip;
        if (money >= 0)
        {
            player.moneyText.color = Color.yellow;
            player.moneyText.text = "+" + Utilities.GetStringMoneyByLong(money);
        }
        else
        {
            player.moneyText.color = Color.gray;
            player.moneyText.text = Utilities.GetStringMoneyByLong(money);
        }

        Vector3 origin = player.moneyText.gameObject.transform.localPosition;
        player.moneyText.gameObject.transform.DOLocalMove(new Vector3(origin.x, origin.y + 50), 5);
        // The label is reset only after 7 s, so a second call within that time starts from the
        // raised position and restores that position.
        yield return new WaitForSeconds(7f);

        player.moneyText.text = string.Empty;
        player.moneyText.gameObject.transform.localPosition = origin;
    }

    /// <summary>
    /// Maps an immediate-win type to an image: 7 and 10 share sprite 1, 8 uses 0, 9 uses 2, and
    /// 11–14 use 3–6. Any other type shows nothing.
    /// </summary>
    void ShowImmediateWinType(TLMNBasePlayer player, int type)
    {
        Image image = player.immediateWinImage;
        switch (type)
        {
            case (7):
                image.sprite = cardTypeSprites[1];
                break;
            case (8):
                image.sprite = cardTypeSprites[0];
                break;
            case (9):
                image.sprite = cardTypeSprites[2];
                break;
            case (10):
                image.sprite = cardTypeSprites[1];
                break;
            case (11):
                image.sprite = cardTypeSprites[3];
                break;
            case (12):
                image.sprite = cardTypeSprites[4];
                break;
            case (13):
                image.sprite = cardTypeSprites[5];
                break;
            case (14):
                image.sprite = cardTypeSprites[6];
                break;
            default:
                return;
        }
        image.SetNativeSize();
        image.gameObject.SetActive(true);
    }

    /// <summary>
    /// Keeps only listed ids still held in the local hand, then greys every other card in that hand
    /// group except the special combinations.
    /// </summary>
    void HighLightPlayerSpecialCard(string[] cardList, string[] specialCards)
    {
        List<Card> playerCards = new List<Card>();
        foreach (string cardIdText in cardList)
        {
            int cardId = int.Parse(cardIdText); 
            if(player.cards.ContainsKey(cardId))
            {
                playerCards.Add(player.cards[cardId]);
            }
        }

        List<Card> highLightCards = GetSpecialCardsList(playerCards, specialCards);

        HighLightCards(highLightCards);
    }

    /// <summary>
    /// Moves each listed card from the deck into the opponent's card group at 0.8 scale, skipping
    /// empty ids, sorts the group and greys everything but the special combinations.
    /// </summary>
    void ShowEnemyCards(TLMNEnemyPlayer player, string[] cardList, string[] specialCards)
    {
        List<Card> playerCards = new List<Card>();

        Transform parent = player.cardGroup.transform;

        foreach (string cardIdText in cardList)
        {
            if(cardIdText.Equals(string.Empty))
            {
                continue;
            }
            Card c = deck.cards[int.Parse(cardIdText)];
            c.transform.SetParent(parent);
            c.transform.localPosition = Vector3.zero;
            c.transform.localScale = new Vector3(0.8f, 0.8f);
            playerCards.Add(c);
        }
        player.SortCard();

        List<Card> highLightCards = GetSpecialCardsList(playerCards, specialCards);

        HighLightCards(highLightCards);
    }

    /// <summary>
    /// Collects the cards forming each listed special type by asking TLMNUtilities to find them in
    /// the given hand. Types 17 and 18 share one FindTwo lookup, so the second is skipped. Unknown
    /// or empty types add nothing, and a card in two combinations is added twice.
    /// </summary>
    List<Card> GetSpecialCardsList(List<Card> playerCards, string[] specialCards)
    {
        List<Card> res = new List<Card>();
        bool twoAppeared = false;

        foreach (string specialType in specialCards)
        {
            if (specialType.Equals(string.Empty))
            {
                continue;
            }
            
            List<Card> specialCard = new List<Card>();

            switch (int.Parse(specialType))
            {
                case ((int)TLMNCardType.FourOfAKind):
                    specialCard = TLMNUtilities.FindFourOfAKind(playerCards);
                    break;
                case ((int)TLMNCardType.ThreePairSequence):
                    specialCard = TLMNUtilities.FindThreePairInSequence(playerCards);
                    break;
                case ((int)TLMNCardType.FourPairSequence):
                    specialCard = TLMNUtilities.FindFourPairInSequence(playerCards);
                    break;
                case (17):
                case (18):
                    // This continue moves on to the next listed type, skipping the add loop.
                    if (twoAppeared == true)
                    {
                        continue;
                    }
                    else
                    {
                        twoAppeared = true;
                        specialCard = TLMNUtilities.FindTwo(playerCards);
                    }
                    break;
            }

            foreach (Card c in specialCard)
            {
                res.Add(c);
            }
        }

        return res;
    }

    /// <summary>
    /// Greys every card in the group of the first highlighted card that is not in the list; the
    /// list's cards are assumed to share one parent. An empty list greys nothing.
    /// </summary>
    void HighLightCards(List<Card> highLightCards)
    {
        if(highLightCards.Count > 0)
        {
            Transform cardGroup = highLightCards[0].transform.parent;
            foreach(Transform tf in cardGroup)
            {
                Card c = tf.GetComponent<Card>();
                if (!highLightCards.Contains(c))
                {
                    c.GetComponent<Image>().color = Color.gray;
                    // Only CO and RO cards have child 0 recoloured; children 1 and 2 are
                    // recoloured for every card.
                    if (c.Type == CardType.CO || c.Type == CardType.RO)
                    {
                        c.transform.GetChild(0).GetComponent<Image>().color = Color.gray;
                    }
                    c.transform.GetChild(1).GetComponent<Image>().color = Color.gray;
                    c.transform.GetChild(2).GetComponent<Image>().color = Color.gray;
                }
            }
        }
    }

	/// <summary>
	/// Hides opponents' sample cards right away, then after 10 s clears hands and table state,
	/// returns both piles to the deck, resets all seats and restores every card's colour and scale.
	/// Only then does it clear isAnimationStarting and release the queue.
	/// </summary>
	IEnumerator ResetGame()
	{
        foreach(TLMNEnemyPlayer enemy in enemies)
        {
            enemy.sampleCard.SetActive(false);
        }
		yield return new WaitForSeconds(10f);
		isStarting = false;
		isNewRound = false;
        player.cards.Clear();
        currentCards.Clear();
        cardTypeImage.enabled = false;
        effectImage.enabled = false;
        
        // Pile cards are parked at the same off-screen point used when the older pile is cleared
        // in SendCard.
        Vector3 deckPosition = new Vector3(-400, -400);
        List<Transform> hitCards = new List<Transform>();
        foreach (Transform tf in sentCardObject.transform)
        {
            hitCards.Add(tf);
        }
        foreach(Transform tf in hitCards)
        {
            tf.SetParent(deck.transform);
            tf.localPosition = deckPosition;
        }

        List<Transform> cardsBefore = new List<Transform>();
        foreach (Transform tf in sentCardBefore.transform)
        {
            cardsBefore.Add(tf);
        }

        foreach (Transform tf in cardsBefore)
        {
            tf.SetParent(deck.transform);
            tf.localPosition = deckPosition;
        }

        player.Reset();
        foreach (TLMNEnemyPlayer p in enemies)
        {
            p.Reset();
        }
        // Undoes the greying from HighLightCards and the 1.5/0.8 scales set while dealing or
        // revealing.
        foreach(Card c in deck.cards)
        {
            c.GetComponent<Image>().color = Color.white;
            if (c.Type == CardType.CO || c.Type == CardType.RO)
            {
                c.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            c.transform.GetChild(1).GetComponent<Image>().color = Color.white;
            c.transform.GetChild(2).GetComponent<Image>().color = Color.white;
            c.transform.localScale = Vector3.one;
        }

        isAnimationStarting = false;
        HandleNextWork();
	}

    /// <summary>
    /// For the local user: turns the loader on and sends "5"; the response is handled by
    /// LoadWaitingRoom, and the queue stays held since the scene is leaving. For another user:
    /// clears their id so later lookups miss, empties their seat, and releases the queue.
    /// </summary>
    void HandleUserExit(GamePacket param)
    {
        SoundManager.PlaySound("Sounds/Common/RoiPhong");
        print("------------------handle user exit");
        int userId = param.GetInt("uid");
        if (userId == MyInfo.SFS_ID)
        {
            LoadingManager.Instance.ENABLE = true;
            GamePacket gp = new GamePacket("5");
            gp.Put("gid", (int)GAMEID.TLMN);
            sfs.SendZoneRequest(gp);
        }
        else
        {
            TLMNBasePlayer p = GetPlayerBySFSId(userId);
            if (p != null)
            {
                p.sfsId = -1;
                ((p as TLMNEnemyPlayer)).ExitRoom();
            }
            HandleNextWork();
        }
    }

    /// <summary>
    /// Counts active opponent seats only; the local player is not included.
    /// </summary>
    int CountCurrentPlayer()
    {
        int count = 0;
        foreach(TLMNEnemyPlayer p in enemies)
        {
            if (p.actived == true)
            {
                count++;
            }
        }
        return count;
    }

	/// <summary>
	/// Shows the banner for a three-pair sequence, four of a kind or four-pair sequence (sprites 0,
	/// 1, 2, checked in that order); otherwise hides it. Restarting HideCardType by name hides the
	/// banner 3 s after the latest play.
	/// </summary>
	void CheckShowCardType()
	{
        bool show = false;
        if (TLMNUtilities.IsThreePairSequence(currentCards))
		{
            show = true;
            cardTypeImage.sprite = cardTypeSprites[0];
		}
		else if (TLMNUtilities.IsFourOfAKind(currentCards))
		{
            show = true;
            cardTypeImage.sprite = cardTypeSprites[1];
        }
		else if (TLMNUtilities.IsFourPairSequence(currentCards))
		{
            show = true;
            cardTypeImage.sprite = cardTypeSprites[2];
		}

        if(show)
        {
            cardTypeImage.SetNativeSize();
            cardTypeImage.enabled = true;
            effectImage.enabled = true;
        }
        else
        {
            cardTypeImage.enabled = false;
            effectImage.enabled = false;
        }

		//make hidding cardType object
		StopCoroutine("HideCardType");
		// StopCoroutine with a name only stops coroutines started with that name, so both calls
		// use the string form.
		StartCoroutine("HideCardType");
	}

	IEnumerator HideCardType()
	{
		yield return new WaitForSeconds(3f);
        cardTypeImage.enabled = false;
        effectImage.enabled = false;
    }

	/// <summary>
	/// Rank 1 uses rankSprite[0], and so on; ranks below 1 show nothing.
	/// </summary>
	void ShowPlayerRank(TLMNBasePlayer player, int rank)
	{
        if(rank < 1)
        {
            return;
        }
		player.rankImage.sprite = rankSprite[rank-1];
		player.rankImage.enabled = true;
	}

    /// <summary>
    /// During a game a confirmation popup appears and only its second callback sends the exit
    /// request "110". Otherwise "110" is sent at once. The response arrives through OnSFSResponse
    /// and is handled by HandleUserExit.
    /// </summary>
    public void ExitGame()
    {
		if (isStarting == true)
		{
			popupFullAlert.Show("Thoát", "Ván đánh chưa kết thúc. Thoát bàn sẽ bị xử thua Bét (tính thúi heo và hàng) hoặc thua Cóng", delegate 
			{
				popupFullAlert.Hide();
			}, delegate 
			{
                GamePacket gp = new GamePacket("110");
                sfs.SendRoomRequest(gp);
				LoadingManager.Instance.ENABLE = false;
            });
			return;
		}
        GamePacket gamePacket = new GamePacket("110");
        sfs.SendRoomRequest(gamePacket);
        LoadingManager.Instance.ENABLE = false;
    }

	/// <summary>
	/// Stores the game id and changes scene: TaiXiu goes through GameHelper, and any other id loads
	/// the waiting room.
	/// </summary>
	void LoadWaitingRoom(GamePacket param)
	{
		int gid = param.GetInt("gid");
		GameHelper.currentGid = gid;
		if (gid == (int)GAMEID.TaiXiu)
		{
            GameHelper.ChangeScene(GameScene.TaiXiuScene);
		}
		else
		{
			SceneManager.LoadScene(GameScene.WaitingRoom.ToString());
		}
	}
      
    /////////////////////////
    // CHAT
    ////////////////////////

    public void BtnChatOnClick()
    {
        PopupChatManager.instance.Show();
    }

    /// <summary>
    /// The message begins with the sender id before '#'. The chat slot is 0 for the local user and,
    /// for a seated opponent, the opponent's sibling index plus one. Messages from unseated ids are
    /// dropped, and the full message is passed on.
    /// </summary>
    public void OnPublicMsg(string _msg)
    {
        string[] _parts = _msg.Split('#');
        int _id = int.Parse(_parts[0]);
        int index;
		if (_id == MyInfo.SFS_ID)
		{
			index = 0;
		}
		else
		{
			TLMNBasePlayer p = GetPlayerBySFSId(_id);
			if (p == null)
			{
				return;
			}
			index = GetPlayerBySFSId(_id).transform.GetSiblingIndex() + 1;
		}
            PopupChatManager.instance.RspChat(index, _msg);

    }  

	/////////////////////////
	// INVITE
	////////////////////////

	public void BtnInviteOnClick()
	{
		// The popup gets RqInvite as its refresh callback, and a list is requested at once; the
		// "44" response is handled directly in OnSFSResponse.
		popupInvite.Show(RqInvite, CloseInviteOnClick);
		RqInvite();
	}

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

	public void ShowSetting()
	{
		Module.Show();
	}

	public void CloseInviteOnClick()
	{
		popupInvite.Hide();
	}

    /// <summary>
    /// Confirming the alert returns to the login scene.
    /// </summary>
    public void OnConnectionLost()
    {
        popupAlert.Show("Mất kết nối với server!", () => 
        {
            GameHelper.ChangeScene(GameScene.LoginScene);
        });
    }

    public void QuickUnselectCards()
    {
        player.UnselectAllCards();
    }
}
