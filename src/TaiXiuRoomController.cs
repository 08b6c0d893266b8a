/*
 * Runs one dice-betting room screen: on Start it asks the server for room info, rebuilds the
 * player's bets and chips from the reply, and runs a one-second countdown that, on reaching zero,
 * starts the dice-roll loops and a five-second check for the end-game packet. Server packets come
 * in through OnSFSResponse, which dispatches by command to coroutines for room info, running bet
 * totals and the end of a round. TimeLeft, CurrentAllBets, the rolling flags and
 * IsAnimatingEndGame are shared by coroutines that run at the same time. IsAnimatingEndGame blocks
 * bet clicks and bet-total updates while a round ends or the pre-round wait runs. Buttons are
 * reached by child index: child 2 is toggled as a cover or highlight, and child 3 holds the chip
 * stack.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TaiXiuRoomController : MonoBehaviour
{
	#region Declare variable
	/// <summary>
	/// Connection used for every request; taken from SFS.Instance in Awake.
	/// </summary>
	private SFS sfs;
	/// <summary>
	/// Stake placed by each click on a bet type. It is set from the selected chip button's label,
	/// and starts at 1000 in Start.
	/// </summary>
	private long ChoosingBetMoney;
	/// <summary>
	/// Seconds left in the current phase, decremented by the countdown and by the pre-round wait. A
	/// value above 40 is treated as a wait before betting resumes.
	/// </summary>
	private int TimeLeft;

	/// <summary>
	/// True while the fast roll loop of that die runs; set when the countdown ends and cleared by
	/// AnimateEndGame to hand over to the slow roll.
	/// </summary>
	private bool IsRollingDice1;
	private bool IsRollingDice2;
	private bool IsRollingDice3;

	/// <summary>
	/// While true, bet clicks and bet-total packets are ignored. It is set by the end of the
	/// countdown, by the end-game sequence and by the pre-round wait.
	/// </summary>
	private bool IsAnimatingEndGame;
	/// <summary>
	/// True for the one second a message is shown; it suppresses repeat messages and makes end-game
	/// packets be dropped.
	/// </summary>
	private bool IsShowingMessage;
	/// <summary>
	/// One flag per payout coroutine, set true when that coroutine finishes; AnimateEndGame polls
	/// the last entry.
	/// </summary>
	private List<bool> IsGettedMoneyList;

	/// <summary>
	/// Server bet type mapped to money. Clicks and room info add the player's own stakes, while
	/// bet-total packets replace the whole map with table totals.
	/// </summary>
	private Dictionary<int, long> CurrentAllBets;
	private long CurrentPlayerChip;
	/// <summary>
	/// Sum of the player's stakes this round; compared with the won money to pick the win or lose
	/// sound.
	/// </summary>
	private long PlayerBettedMoney;

	/// <summary>
	/// Raw "gr" string, split on '#': field 0 holds per-bet results separated by '$' (each split on
	/// ':' with the type first and the money third), field 1 the changed money, and field 2 the
	/// chip total after the game.
	/// </summary>
	private string LastGameResult;
	private string LastDiceResult;
	private long LastBettedMoney;
	private long LastWonMoney;
	private bool GameEnded;

	/// <summary>
	/// Handle of the running countdown, kept so it is stopped before another one starts and two
	/// loops never decrement TimeLeft together.
	/// </summary>
	Coroutine countDownRoutine;

	public Text Timer;

	public Image Dice1;
	public Image Dice2;
	public Image Dice3;

	public List<Button> BetButtons;
	public List<Button> BetTypeButtons;
	/// <summary>
	/// Indexed by die face minus one, so six sprites are read.
	/// </summary>
	public Sprite[] DiceSprites;

	public TaiXiuBetChipManager BetChipManager;

	public Text PlayerName;
	public Text PlayerChip;
	public Image PlayerAvatar;
	public Image PlayerAvatarBorder;
	public Text BettedMoney;
	public Text WinMoney;

	public GameObject HistoryPopupPanel;
	public Image HistoryDice1;
	public Image HistoryDice2;
	public Image HistoryDice3;
	public GameObject GrayPanel;
	public GameObject MessagePanel;

	/// <summary>
	/// DiceResultPoints and DiceRollPoints are indexed 0 to 2, one per die. OtherPlayerPlaces is
	/// the random start point for other players' chips, and Range(0, 8) picks index 0 to 7.
	/// </summary>
	public GameObject[] DiceResultPoints;
	public GameObject[] DiceRollPoints;
	public GameObject[] OtherPlayerPlaces;

	[SerializeField]
	private PopupAlertManager popupAlert;

	public RectTransform Canvas;
	/// <summary>
	/// World x scale of the canvas. It multiplies pixel offsets so that stack spacing and jump
	/// height follow the canvas.
	/// </summary>
	private float Scale;
	#endregion

	#region Unity Methods
	/// <summary>
	/// Creates the bet map here so it exists before Start sends its room request.
	/// </summary>
	private void Awake()
	{
		// Gets the sfs instance.
		this.sfs = SFS.Instance;

		// Init a mapping of bet types and bet money.
		this.CurrentAllBets = new Dictionary<int, long>();
	}

	void Start()
	{
		// Read once; a later change of canvas scale is not picked up.
		this.Scale = Canvas.lossyScale.x;

		// Sets up at first connect.
		DisableAllBetButtons();
		// The first chip button is uncovered and ChoosingBetMoney is set to 1000 to go with it.
		EnableButton(BetButtons[0]);
		ChoosingBetMoney = 1000;
		PlayerBettedMoney = 0;
		BettedMoney.text = TXUtil.ConvertMoneyToText(PlayerBettedMoney);
		WinMoney.text = "0";
		IsAnimatingEndGame = false;
		LastGameResult = string.Empty;
		LastDiceResult = string.Empty;
		LastBettedMoney = 0;
		LastWonMoney = 0;
		popupAlert.Init();

		// Hides Loading.
		LoadingManager.Instance.ENABLE = false;

		// Connects by sending a direct request to the server.
		SendGetGameRoomInfoRequest();
	}
	#endregion

	#region Event Handler

	/// <summary>
	/// Places one ChoosingBetMoney stake on the clicked bet type. The request is sent and local
	/// totals and chips are updated at once, without waiting for a reply, since the "112" response
	/// does nothing. Example: with 500 chips and a 1000 stake, only the message shows and nothing
	/// is sent.
	/// </summary>
	public void OnBetTypeButtonClick(Button button)
	{
		if(this.IsAnimatingEndGame)
		{
			return;
		}

		SoundManager.PlaySound("Sounds/Common/Click");
		if(this.CurrentPlayerChip < ChoosingBetMoney)
		{
			if(!this.IsShowingMessage)
			{
				StartCoroutine(AnimateShowMessage("Bạn không đủ tiền để đặt."));
			}
			return;
		}

		// The bet type is read from the label of the button's first child; int.Parse throws if
		// that label is not a number.
		int clientBetType = int.Parse(button.transform.GetChild(0).GetComponent<Text>().text);
		int serverBetType = TXUtil.ToServerBetType(clientBetType);
		
		SendBetRequest(serverBetType, ChoosingBetMoney);
		long beforeBetMoney;
		// Adds to an existing entry, so two 1000 clicks on one type leave 2000.
		if(this.CurrentAllBets.TryGetValue(serverBetType, out beforeBetMoney))
		{
			this.CurrentAllBets[serverBetType] = beforeBetMoney + ChoosingBetMoney;
		}
		else
		{
			this.CurrentAllBets.Add(serverBetType, ChoosingBetMoney);
		}
		StartCoroutine(AnimatePlayerBetMoney(serverBetType, ChoosingBetMoney));  
	}

	/// <summary>
	/// Covers every chip button, uncovers the clicked one, and parses the stake from the label of
	/// its child 1.
	/// </summary>
	public void OnBetMoneyButtonClick(Button button)
	{
		SoundManager.PlaySound("Sounds/Common/Click");
		DisableAllBetButtons();
		EnableButton(button);
		string chipText = button.transform.GetChild(1).GetComponent<Text>().text;
		ChoosingBetMoney = TXUtil.ConvertShortTextToMoney(chipText);
	}

	/// <summary>
	/// Toggles the history popup by the panel's current active state.
	/// </summary>
	public void OnHistoryButtonClick()
	{
		SoundManager.PlaySound("Sounds/Common/Click");
		if(!this.HistoryPopupPanel.activeSelf)
		{
			TaiXiuHistoryManager.Instance.Show();
		}
		else
		{
			TaiXiuHistoryManager.Instance.Hide();
		}
	}

	/// <summary>
	/// A first press only closes an open history popup. Otherwise the exit request is sent and
	/// loading is shown; the scene changes when the "110" reply arrives.
	/// </summary>
	public void OnExitClick()
	{
		SoundManager.PlaySound("Sounds/Common/Click");
		if(this.HistoryPopupPanel.activeSelf)
		{
			OnHistoryButtonClick();
			return;
		}

		// Leaves the room.
		SendExitRoomRequest();
		LoadingManager.Instance.ENABLE = true;
	}
	#endregion

	#region Server Request
	/// <summary>
	/// Sends join game request to the server.
	/// </summary>
	private void SendJoinLuckyGameRequest()
	{
		GamePacket gamePacket = new GamePacket("1");
		this.sfs.SendZoneRequest(gamePacket);
	}

	/// <summary>
	/// Sends get game info request to the server.
	/// </summary>
	private void SendGetGameRoomInfoRequest()
	{
		GamePacket gamePacket = new GamePacket("10");
		this.sfs.SendRoomRequest(gamePacket);
	}

	/// <summary>
	/// Sends bet request to the server.
	/// </summary>
	/// <param name="betType">Bet type.</param>
	/// <param name="betMoney">Bet money.</param>
	private void SendBetRequest(int betType, long betMoney)
	{
		// Bet type goes under "i" and amount under "bm".
		GamePacket gamePacket = new GamePacket("112");
		gamePacket.Put("i", betType);
		gamePacket.Put("bm", betMoney);
		this.sfs.SendRoomRequest(gamePacket);
	}

	/// <summary>
	/// Sends exit from room request to the server.
	/// </summary>
	private void SendExitRoomRequest()
	{
		GamePacket gamePacket = new GamePacket("110");
		this.sfs.SendRoomRequest(gamePacket);
	}

	#endregion

	#region Server Response
	public void OnSFSResponse(GamePacket gp)
	{
		switch (gp.cmd)
		{
			// Only triggers a new room-info request, whose reply rebuilds bets, chips and the
			// timer.
			case "7":
				{
					SendGetGameRoomInfoRequest();
					break;
				}

			case "10":
				{
					StartCoroutine(AnimateGetGameRoomInfo(gp));
					break;
				}

			// Dropped, not queued, while IsAnimatingEndGame is set.
			case "1418":
				{
					if(this.IsAnimatingEndGame)
					{
						return;
					}
					
					StartCoroutine(AnimateUpdate(gp));
					break;
				}

			// Dropped while a message is on screen.
			case "15":
				{
					print("END_GAME: " + DateTime.Now);
					if(this.IsShowingMessage)
					{
						return;
					}
					StartCoroutine(AnimateEndGame(gp));
					break;
				}

			// Nothing to do: the click already updated chips and totals locally.
			case "112":
				{
					break;
				}

			case "110":
				{
					SoundManager.PlaySound("Sounds/Common/RoiPhong");
					// Carries the current chip count into MyInfo before leaving the scene.
					MyInfo.CHIP = CurrentPlayerChip;
					GameHelper.ChangeScene(GameScene.HomeScene);
					break;
				}
		}
	}
	#endregion

	#region Animation
	/// <summary>
	/// Fills player info, replaces any drawn bets with those in "bd", then syncs the timer from
	/// "ct". If the room is still in its wait phase, it counts down with a message each second
	/// before starting the betting countdown.
	/// </summary>
	private IEnumerator AnimateGetGameRoomInfo(GamePacket gp)
	{
		SoundManager.PlaySound("Sounds/Common/VaoPhong");
		CurrentPlayerChip = gp.GetLong("chip");
		this.PlayerChip.text = TXUtil.ConvertMoneyToText(this.CurrentPlayerChip);
		this.PlayerName.text = MyInfo.NAME;
		this.PlayerAvatar.sprite = DataHelper.GetAvatar(MyInfo.AvatarName);
		this.PlayerAvatarBorder.sprite = DataHelper.GetVip(MyInfo.VIPPOINT);

		// A second room info (after command "7") replaces the bets and chips of the first.
		RemoveChipsInButtons();
		this.CurrentAllBets.Clear();
		this.PlayerBettedMoney = 0;
		string betData = gp.GetString("bd");
		if(!string.IsNullOrEmpty(betData))
		{
			Dictionary<int, long> bets = TXUtil.ConvertStringToBets(betData);
			foreach(KeyValuePair<int, long> bet in bets)
			{
				StartCoroutine(AnimatePlayerReBetMoney(bet));
				this.CurrentAllBets[bet.Key] = bet.Value;
				this.PlayerBettedMoney += bet.Value;
			}
			this.BettedMoney.text = TXUtil.ConvertMoneyToText(this.PlayerBettedMoney);
		}

		// Example: ct 1 gives -1, then 49. The loop below shows a 9-second wait, then 8 and so on,
		// until TimeLeft is 40 and the countdown starts from 40. With ct 30, TimeLeft is 28 and
		// the countdown starts at once.
		TimeLeft = gp.GetInt("ct") - 2;

		// If timeleft == -1 or timeleft == -2
		if(TimeLeft == -1 || TimeLeft == -2)
		{
			TimeLeft += 50;
		}
		print("TimeLeft: " + TimeLeft);

		// Wait until end game
		if(TimeLeft > 40)
		{
			this.IsAnimatingEndGame = true;
			while(TimeLeft > 40)
			{
				StartCoroutine(AnimateShowMessage("Vui lòng chờ " + (TimeLeft - 40) + " giây"));
				this.TimeLeft--;
				yield return new WaitForSeconds(1f);
			}
			this.IsAnimatingEndGame = false;
		}

		if(countDownRoutine != null)
		{
			StopCoroutine(countDownRoutine);
			countDownRoutine = null;
		}

		countDownRoutine = StartCoroutine(AnimateCountDownTime());
		// The timer is shown after one second, when the countdown has written its first value.
		yield return new WaitForSeconds(1f);
		this.Timer.gameObject.SetActive(true);

	}

	/// <summary>
	/// Keeps a copy of the old totals, replaces them with the "tlbd" totals, and animates, for each
	/// type, TXUtil.GetDifferenceMoney of the old and new maps. The player's clicks are added to
	/// CurrentAllBets first, so they sit on the old side of that comparison.
	/// </summary>
	private IEnumerator AnimateUpdate(GamePacket gp)
	{
		Dictionary<int, long> oldCurrentAllBets = new Dictionary<int, long>(this.CurrentAllBets);

		string detailTotalBets = gp.GetString("tlbd");
		this.CurrentAllBets = TXUtil.ConvertStringToBets(detailTotalBets);
		foreach(KeyValuePair<int, long> pair in this.CurrentAllBets)
		{
			StartCoroutine(AnimateAllPlayerBetMoreMoney(pair.Key, TXUtil.GetDifferenceMoney(oldCurrentAllBets, this.CurrentAllBets, pair.Key)));
		}

		yield return null;
	}

	/// <summary>
	/// Stops the round, then settles the dice on the "dr" values. It highlights winning buttons,
	/// pays out from "gr", and after about seven more seconds restarts the countdown from 40 and
	/// clears the table.
	/// </summary>
	private IEnumerator AnimateEndGame(GamePacket gp)
	{
		IsAnimatingEndGame = true;
		// Marks the end packet as received so that AnimateKickOut shows no popup.
		this.GameEnded = true;
		this.TimeLeft = 0;
		this.Timer.gameObject.SetActive(false);

		string strDiceResult = gp.GetString("dr");
		string gameResult = gp.GetString("gr");
		this.LastDiceResult = strDiceResult;
		this.LastGameResult = gameResult;
		// Three faces, each 1 to 6, are read at indexes 0 to 2.
		int[] diceResult = TXUtil.ConvertStringToDiceResult(strDiceResult);

		// Dice moving slightly
		yield return new WaitForSeconds(1f);
		// Clearing the flags ends the fast loops at their next step, while the slow rolls settle
		// each die within about a second.
		IsRollingDice1 = false;
		IsRollingDice2 = false;
		IsRollingDice3 = false;
		StartCoroutine(AnimateSlowRollDice(this.Dice1, diceResult[0], 0));
		StartCoroutine(AnimateSlowRollDice(this.Dice2, diceResult[1], 1));
		StartCoroutine(AnimateSlowRollDice(this.Dice3, diceResult[2], 2));

		// Waiting for 2 dices stop rolling
		yield return new WaitForSeconds(1f);

		yield return new WaitForSeconds(1f);
		this.GrayPanel.SetActive(false);

		// Highlight Win buttons
		HighlightWinButtons(diceResult[0], diceResult[1], diceResult[2]);

		// With an empty result, only the history is updated, with no payout or sound.
		if(string.IsNullOrEmpty(this.LastGameResult))
		{
			UpdateHistoryPanel();
			yield return new WaitForSeconds(3);
		}
		else
		{
			// Animate all players get money at the same time.
			IsGettedMoneyList = new List<bool>();
			// Changed money is field 1 of the result. Example: with 2000 staked, 4000 plays Win, 0
			// plays Lose, and exactly 2000 plays nothing.
			long winMoney = GetChangedMoney(gameResult);
			StartCoroutine(AnimatePlayerGetAllMoney(winMoney));
			LastWonMoney = winMoney;
			LastBettedMoney = PlayerBettedMoney;
			if(winMoney > PlayerBettedMoney)
			{
				SoundManager.PlaySound("Sounds/Common/Win");
			}
			else if(winMoney < PlayerBettedMoney)
			{
				SoundManager.PlaySound("Sounds/Common/Lose");
			}

			// Update history panel
			UpdateHistoryPanel();

			// Waiting for animating getting all money.
			float waitTime = 0;
			// The list is not empty here: StartCoroutine runs each coroutine up to its first yield
			// at once, so every payout has already added its flag, and Split yields at least one
			// entry. Only the last-started payout is waited on.
			while(!IsGettedMoneyList[IsGettedMoneyList.Count - 1])
			{
				waitTime += 0.1f;
				yield return new WaitForSeconds(0.1f);
			}

			PlayerBettedMoney = 0;
			CurrentPlayerChip = GetPlayerMoneyAfterEndGame(gameResult);

			// Subtracts the time spent polling so that about three seconds pass from the start of
			// the payout.
			yield return new WaitForSeconds(3f - waitTime);

			// Show Win Money var on panel
			if(winMoney > 0)
			{
				WinMoney.text = TXUtil.ConvertMoneyToText(winMoney);
			}
			else
			{
				WinMoney.text = TXUtil.ConvertMoneyToText(0);
			}
		}

		// Wait until animating ended
		yield return new WaitForSeconds(2f);

		// Reset to be ready for next game
		this.TimeLeft = 40;

		if(countDownRoutine != null)
		{
			StopCoroutine(countDownRoutine);
			countDownRoutine = null;
		}

		countDownRoutine = StartCoroutine(AnimateCountDownTime());
		yield return new WaitForSeconds(1f);
		// Runs one second after the new countdown has started, so the table, with its bet totals,
		// is cleared while the timer is already running.
		RemoveChipsInButtons();
		this.CurrentAllBets.Clear();
		UnHighlightAllButtons();
		WinMoney.text = TXUtil.ConvertMoneyToText(0);
		BettedMoney.text = TXUtil.ConvertMoneyToText(0);
		PlayerChip.text = TXUtil.ConvertMoneyToText(CurrentPlayerChip);
		this.Timer.gameObject.SetActive(true);
		this.Dice1.gameObject.SetActive(false);
		this.Dice2.gameObject.SetActive(false);
		this.Dice3.gameObject.SetActive(false);
		IsAnimatingEndGame = false;
	}

	/// <summary>
	/// Ticks once per second and plays the tick sound for 9 down to 1 while the timer is visible.
	/// At zero it blocks betting, shows the gray panel, places the dice at their roll points and
	/// starts the three fast roll loops and the five-second kick-out check.
	/// </summary>
	private IEnumerator AnimateCountDownTime()
	{
		while(this.TimeLeft > 0)
		{
			this.TimeLeft--;
			yield return new WaitForSeconds(1f);
			this.Timer.text = this.TimeLeft.ToString();
			if(this.Timer.gameObject.activeSelf)
			{
				if(this.TimeLeft > 0 && this.TimeLeft < 10)
				{
					SoundManager.PlaySound("Sounds/Common/CountDown");
				}
			}
		}

		IsAnimatingEndGame = true;
		this.GrayPanel.SetActive(true);
		this.Timer.gameObject.SetActive(false);
		// A zero-duration DOScale sets the scale at once, undoing the 0.4 size the dice were given
		// at the last result.
		this.Dice1.transform.DOScale(0.9f, 0);
		this.Dice2.transform.DOScale(0.9f, 0);
		this.Dice3.transform.DOScale(0.9f, 0);
		this.Dice1.gameObject.SetActive(true);
		this.Dice2.gameObject.SetActive(true);
		this.Dice3.gameObject.SetActive(true);

		IsRollingDice1 = true;
		IsRollingDice2 = true;
		IsRollingDice3 = true;
		Dice1.transform.position = DiceRollPoints[0].transform.position;
		Dice2.transform.position = DiceRollPoints[1].transform.position;
		Dice3.transform.position = DiceRollPoints[2].transform.position;
		this.GameEnded = false;
		StartCoroutine(AnimateKickOut());
		StartCoroutine(AnimateRollDice1());
		StartCoroutine(AnimateRollDice2());
		StartCoroutine(AnimateRollDice3());
	}

	/// <summary>
	/// Animates other players' money as chips flying from a random seat to the stack of that bet
	/// type. Chip indexes run from the last to the first, with a random gap of up to 0.3 s between
	/// chips. After 0.7 s, the jump time, the stack is re-sorted.
	/// </summary>
	private IEnumerator AnimateAllPlayerBetMoreMoney(int type, long differenceMoney)
	{
		int clientBetType = TXUtil.ToClientBetType(type);
		Button button = BetTypeButtons[clientBetType + 1];
		yield return new WaitForSeconds(0.01f);

		long[] eachTypeMoney = TXUtil.ConvertMoneyToNumOfAllChipTypes(differenceMoney);
		for(int i = eachTypeMoney.Count() - 1; i >= 0 ; i--)
		{
			for(int j = 0; j < eachTypeMoney[i] ; j++)
			{
				// Create chip
				string chipText = TXUtil.ConvertIndexToChipText(i);
				TaiXiuBetChip chip = BetChipManager.CreateBetChip(i, chipText);
				chip.transform.SetParent(OtherPlayerPlaces[UnityEngine.Random.Range(0, 8)].transform);
				chip.transform.localPosition = Vector3.zero;
				chip.transform.localScale = new Vector3(1, 1, 1);
				chip.transform.SetParent(button.transform.GetChild(3).transform);

				float x = button.transform.GetChild(3).transform.position.x;
				float y = button.transform.GetChild(3).transform.position.y;

				// Move chip
				int currentCount = button.transform.GetChild(3).transform.childCount;
				// The count includes the chip just added. Example with Scale 1 and 5 chips: the
				// target is 15 above the stack. Beyond 16 chips the offset is fixed at 45.
				if(currentCount > 16)
				{
					// Top max
					y += 45 * this.Scale;
				}
				else if(currentCount > 0)
				{
					// Relative position
					y += currentCount * 3 * this.Scale;
				}
				chip.transform.DOJump(new Vector3(x, y, 1), 350 * this.Scale, 1, 0.7f);

				yield return new WaitForSeconds(UnityEngine.Random.Range(0, 0.3f));
			}
			yield return new WaitForSeconds(UnityEngine.Random.Range(0, 0.3f));
		}

		yield return new WaitForSeconds(0.7f);
		StartCoroutine(AnimateSortChipsInBetPlace(button.transform.GetChild(3)));
		yield return null;
	}

	/// <summary>
	/// Restores bets from room info by placing chips straight onto the stack, with no flight, and
	/// then sorting them.
	/// </summary>
	private IEnumerator AnimatePlayerReBetMoney(KeyValuePair<int, long> bet)
	{
		int clientBetType = TXUtil.ToClientBetType(bet.Key);
		Button button = BetTypeButtons[clientBetType + 1];

		long[] eachTypeMoney = TXUtil.ConvertMoneyToNumOfAllChipTypes(bet.Value);
		for(int i = eachTypeMoney.Count() - 1; i >= 0 ; i--)
		{
			for(int j = 0; j < eachTypeMoney[i] ; j++)
			{
				// Create chip
				string chipText = TXUtil.ConvertIndexToChipText(i);
				TaiXiuBetChip betChip = BetChipManager.CreateBetChip(i, chipText);
				betChip.transform.SetParent(button.transform.GetChild(3).transform);
				betChip.transform.localPosition = Vector3.zero;
				betChip.transform.localScale = new Vector3(1, 1, 1);
			}
		}
		StartCoroutine(AnimateSortChipsInBetPlace(button.transform.GetChild(3)));

		yield return null;
	}

	/// <summary>
	/// Deducts the stake from chips and adds it to the betted total. A chip flies from the selected
	/// chip button to the bet type's stack in 0.2 s, and the stack is then re-sorted.
	/// </summary>
	private IEnumerator AnimatePlayerBetMoney(int betType, long betMoney)
	{
		CurrentPlayerChip -= betMoney;
		this.PlayerChip.text = TXUtil.ConvertMoneyToText(CurrentPlayerChip);
		PlayerBettedMoney += betMoney;
		BettedMoney.text = TXUtil.ConvertMoneyToText(PlayerBettedMoney);
		int clientBetType = TXUtil.ToClientBetType(betType);
		Button button = GetButtonByBetType(clientBetType);
		int index = TXUtil.ConvertBetMoneyToSpriteIndex(ChoosingBetMoney);
		string chipText = TXUtil.ConvertMoneyToShortText(ChoosingBetMoney);
		TaiXiuBetChip chip = BetChipManager.CreateBetChip(index, chipText);
		chip.transform.SetParent(BetButtons[index].transform);
		chip.transform.localPosition = Vector3.zero;
		chip.transform.localScale = new Vector3(1, 1, 1);
		chip.transform.SetParent(button.transform.GetChild(3).transform);

		float x = button.transform.GetChild(3).transform.position.x;
		float y = button.transform.GetChild(3).transform.position.y;

		// Move chip
		int currentCount = button.transform.GetChild(3).transform.childCount;
		if(currentCount > 16)
		{
			// Top max
			y += 45 * this.Scale;
		}
		else if(currentCount > 0)
		{
			// Relative position
			y += currentCount * 3 * this.Scale;
		}

		chip.transform.DOJump(new Vector3(x, y, 1), 350 * this.Scale, 1, 0.2f);

		yield return new WaitForSeconds(0.2f);
		StartCoroutine(AnimateSortChipsInBetPlace(button.transform.GetChild(3)));
		yield return null;
	}

	/// <summary>
	/// Moves each stacked chip over 0.1 s into a column above the stack center. Example with Scale
	/// 1: chips sit at +3, +6 and so on up to +42, and the 15th and later all sit at +45.
	/// </summary>
	private IEnumerator AnimateSortChipsInBetPlace(Transform betPlace)
	{
		float distance = 3 * this.Scale;
		Vector3 center = betPlace.transform.position;
		float y = center.y + 3 * this.Scale;
		Hashtable hash = new Hashtable();
		hash.Add("time", 0.1f);
		hash.Add("position", Vector3.zero);
		foreach (Transform t in betPlace.transform)
		{
			if(y >= (center.y + 45 * this.Scale))
			{
				hash["position"] = new Vector3(center.x, center.y + 45 * this.Scale);
			}
			else
			{
				hash["position"] = new Vector3(center.x, y);
			}
			iTween.MoveTo(t.gameObject,hash);
			y += distance;
		}
		yield return null;
	}

	/// <summary>
	/// Every 0.01 s shows a random face and turns the die 30 degrees, until IsRollingDice1 is
	/// cleared.
	/// </summary>
	private IEnumerator AnimateRollDice1()
	{
		UnityEngine.Random.seed = 9001;
		while (IsRollingDice1)
		{
			int index = UnityEngine.Random.Range(0, 6);
			Dice1.sprite = DiceSprites[index];
			RectTransform rectTransform = Dice1.GetComponent<RectTransform>();
			rectTransform.Rotate(new Vector3(0, 0, 30));
			yield return new WaitForSeconds(0.01f);
		}
	}

	private IEnumerator AnimateRollDice2()
	{
		UnityEngine.Random.seed = 9002;
		while (IsRollingDice2)
		{
			int index = UnityEngine.Random.Range(0, 6);
			Dice2.sprite = DiceSprites[index];
			RectTransform rectTransform = Dice2.GetComponent<RectTransform>();
			rectTransform.Rotate(new Vector3(0, 0, 30));
			yield return new WaitForSeconds(0.01f);
		}
	}

	private IEnumerator AnimateRollDice3()
	{
		UnityEngine.Random.seed = 9003;
		while (IsRollingDice3)
		{
			int index = UnityEngine.Random.Range(0, 6);
			Dice3.sprite = DiceSprites[index];
			RectTransform rectTransform = Dice3.GetComponent<RectTransform>();
			rectTransform.Rotate(new Vector3(0, 0, 30));
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Spins for ten 0.1 s steps, then shows face diceResult - 1 upright. After 0.8 s it shrinks
	/// the die to 0.4 and moves it to its result point over 0.2 s.
	/// </summary>
	private IEnumerator AnimateSlowRollDice(Image dice, int diceResult, int diceIndex)
	{
		float timeLeft = 1f;
		UnityEngine.Random.seed = 9001;
		while (timeLeft > 0)
		{
			int index = UnityEngine.Random.Range(0, 6);
			dice.sprite = DiceSprites[index];
			RectTransform rectTransform = dice.GetComponent<RectTransform>();
			rectTransform.Rotate(new Vector3(0, 0, 30));
			timeLeft -= 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		dice.sprite = DiceSprites[diceResult - 1];
		dice.gameObject.transform.rotation = new Quaternion(0, 0, 0, 1);
		yield return new WaitForSeconds(0.8f);
		dice.gameObject.transform.DOScale(0.4f, 0.2f);
		dice.gameObject.transform.DOMove(DiceResultPoints[diceIndex].transform.position, 0.2f).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Starts the rising win counter when winMoney is above zero. For each entry in field 0 of the
	/// result, it starts a payout of chips worth the third ':' part from the button of the first
	/// part.
	/// </summary>
	private IEnumerator AnimatePlayerGetAllMoney(long winMoney)
	{
		string detailResult = LastGameResult.Split('#').ToList()[0];
		string[] betResults = detailResult.Split('$');

		// Animate win money going up
		if(winMoney > 0)
		{
			StartCoroutine(AnimateWinMoneyGoUp(winMoney));
		}

		// Move players' money to WinMoney
		foreach(string betResult in betResults)
		{
			string[] parts = betResult.Split(':');
			int betType = int.Parse(parts[0]);
			int clientBetType = TXUtil.ToClientBetType(betType);
			Button button = BetTypeButtons[clientBetType + 1];
			long money = long.Parse(parts[2]);
			StartCoroutine(AnimatePlayerGetMoney(button, money));
		}
		yield return null;
	}

	/// <summary>
	/// Counts up in steps of winMoney / 150 every 0.01 s for about 1.5 s, then writes the exact
	/// value. Example: 3000 gives steps of 20. With 100 the step is 0, so the label shows 0 until
	/// the final 100.
	/// </summary>
	private IEnumerator AnimateWinMoneyGoUp(long winMoney)
	{
		long distance = winMoney / 150;
		long currentMoney = 0;
		float timeLeft = 1.5f;
		long moneyLeft = winMoney;
		while(timeLeft > 0)
		{
			moneyLeft -= distance;
			if(moneyLeft < 0)
			{
				break;
			}
			currentMoney += distance;
			WinMoney.text = TXUtil.ConvertMoneyToText(currentMoney);
			timeLeft -= 0.01f;
			yield return new WaitForSeconds(0.01f);
		}

		WinMoney.text = TXUtil.ConvertMoneyToText(winMoney);
	}

	/// <summary>
	/// Registers a completion flag, then sends chips from the bet button to WinMoney, one every 0.1
	/// s, each moving for 0.6 s. After 1.5 s it destroys the children of WinMoney and sets its
	/// flag.
	/// </summary>
	private IEnumerator AnimatePlayerGetMoney(Button button, long money)
	{
		IsGettedMoneyList.Add(false);
		int addedIndex = IsGettedMoneyList.Count - 1;
		long[] eachTypeMoney = TXUtil.ConvertMoneyToNumOfAllChipTypes(money);
		for(int i = eachTypeMoney.Count() - 1; i >= 0 ; i--)
		{
			for(int j = 0; j < eachTypeMoney[i] ; j++)
			{
				string chipText = TXUtil.ConvertIndexToChipText(i);
				TaiXiuBetChip betChip = BetChipManager.CreateBetChip(i, chipText);
				betChip.transform.SetParent(button.transform);
				betChip.transform.localPosition = Vector3.zero;
				betChip.transform.localScale = new Vector3(1, 1, 1);

				betChip.transform.DOMove(WinMoney.transform.position, 0.6f);

				yield return new WaitForSeconds(0.1f);
				betChip.transform.SetParent(WinMoney.transform);
			}
		}
		yield return new WaitForSeconds(1.5f);

		foreach (Transform t in WinMoney.transform)
		{
			Destroy(t.gameObject);
		}
		IsGettedMoneyList[addedIndex] = true;

		yield return null;
	}

	/// <summary>
	/// Shows the text in the message panel for one second.
	/// </summary>
	private IEnumerator AnimateShowMessage(string message)
	{
		this.IsShowingMessage = true;
		this.MessagePanel.transform.GetChild(0).GetComponent<Text>().text = message;
		this.MessagePanel.SetActive(true);
		yield return new WaitForSeconds(1f);
		this.MessagePanel.SetActive(false);
		this.IsShowingMessage = false;
		yield return null;
	}

	/// <summary>
	/// Five seconds after the roll starts, if no end-game packet has set GameEnded, shows the
	/// popup; confirming it logs out and opens the login scene.
	/// </summary>
	private IEnumerator AnimateKickOut()
	{
		yield return new WaitForSeconds(5);
		if(!GameEnded)
		{
			popupAlert.Show("Kết nối chưa ổn định, vui lòng đăng nhập lại", delegate{
				sfs.LogOut();
				GameHelper.ChangeScene(GameScene.LoginScene);
			});
		}
	}
	#endregion

	#region Handle logic
	/// <summary>
	/// Destroys the children under child 2 and child 3 of every bet-type button.
	/// </summary>
	public void RemoveChipsInButtons()
	{
		foreach(Button button in BetTypeButtons)
		{
			foreach(Transform child in button.transform.GetChild(2).transform)
			{
				Destroy(child.gameObject);
			}
			foreach(Transform child in button.transform.GetChild(3).transform)
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Activates the child 2 cover on each chip button; EnableButton hides it again, and that marks
	/// the selected chip.
	/// </summary>
	public void DisableAllBetButtons()
	{
		foreach(Button button in BetButtons)
		{
			button.transform.GetChild(2).gameObject.SetActive(true);
		}
	}

	public void EnableButton(Button button)
	{
		button.transform.GetChild(2).gameObject.SetActive(false);
	}

	private long GetChangedMoney(string strGameResult)
	{
		// Example: "x#1500#98000" returns 1500 here and 98000 from GetPlayerMoneyAfterEndGame.
		return long.Parse(strGameResult.Split('#').ToList()[1]);
	}

	private long GetPlayerMoneyAfterEndGame(string strGameResult)
	{
		return long.Parse(strGameResult.Split('#').ToList()[2]);
	}

	private void UpdateHistoryPanel()
	{
		TaiXiuHistoryManager.Instance.UpdateHistory(TXUtil.ConvertStringToDiceResult(LastDiceResult), LastGameResult);
	}

	private Button GetButtonByBetType(int betType)
	{
		return this.BetTypeButtons[betType + 1];
	}

	/// <summary>
	/// A triple highlights nothing. A sum of 10 or less lights button 0, otherwise button 1. Faces
	/// light buttons face + 1, and the sum lights button sum + 4. Example: dice 2, 3 and 5 light
	/// buttons 0, 3, 4, 6 and 14.
	/// </summary>
	private void HighlightWinButtons(int dr1, int dr2, int dr3)
	{
		if(dr1 == dr2 && dr1 == dr3)
		{
			return;
		}

		int totalDiceResults = dr1 + dr2 + dr3;
		if(totalDiceResults <= 10)
		{
			BetTypeButtons[0].transform.GetChild(2).gameObject.SetActive(true);
		}
		else
		{
			BetTypeButtons[1].transform.GetChild(2).gameObject.SetActive(true);
		}

		BetTypeButtons[dr1 + 1].transform.GetChild(2).gameObject.SetActive(true);
		BetTypeButtons[dr2 + 1].transform.GetChild(2).gameObject.SetActive(true);
		BetTypeButtons[dr3 + 1].transform.GetChild(2).gameObject.SetActive(true);
		BetTypeButtons[totalDiceResults + 4].transform.GetChild(2).gameObject.SetActive(true);
	}

	private void UnHighlightAllButtons()
	{
		foreach(Button button in BetTypeButtons)
		{
			button.transform.GetChild(2).gameObject.SetActive(false);
		}
	}
	#endregion

	#region Network Error Handling
	/// <summary>
	/// Shows the unstable-connection popup; confirming it opens the login scene without calling
	/// LogOut.
	/// </summary>
	public void OnConnectionLost()
	{
		popupAlert.Show("Kết nối chưa ổn định, vui lòng đăng nhập lại", delegate{
			GameHelper.ChangeScene(GameScene.LoginScene);
		});
	}
	#endregion
}
