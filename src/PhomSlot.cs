/*
 * Base component for one seat at the card table. It holds the seat's identity, money and end-game
 * data, keeps a card list for each zone, and drives that seat's UI. ProcessSetInfo and
 * AnimateSetInfo read the same '|'-separated slot string: the first takes the identity fields and
 * the second fills in name, money, avatar and VIP border. Most Animate* methods start a coroutine
 * or a DOTween/iTween tween that shows text, an image or a moving object and then clears or hides
 * it after a fixed delay. Reset clears the per-game state, and CountDownTime and StopCountDownTime
 * refer to the same coroutine by name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public abstract class PhomSlot : MonoBehaviour
{
	public int SfsId;
	public string UserId;
	[HideInInspector]
	public int ServerPosition;
	[HideInInspector]
	public Combination Combination;
	[HideInInspector]
	public bool IsWin;
	[HideInInspector]
	public long ChangedMoneyInfo;
	[HideInInspector]
	public string EndGameStatusInfo;
	[HideInInspector]
	public long GoldInfo;
	[HideInInspector]
	public bool IsWatcher;
    [HideInInspector]
    public int VipPoint;
	
	public Text UserName;
	public Image Avatar;
    public Image AvatarBorder;
	public Text Gold;
    public GameObject GoldObject;
	public Image TimerImage;

	public GameObject HandZone;
	public GameObject DiscardZone;
	public GameObject UpperLayDownZone;
	public GameObject LowerLayDownZone;

	public Text ChangedMoney;
	public GameObject StartGoUpPoint;

	public Text StatusText;
	public Image RoundStarterImage;
	public Text Score;
	public EndGameSprites EndGameSprites;
	public Image EndGameImage;
    public Image EndGameSpecial;

	[HideInInspector]
	public List<PhomCard> DrawnCards = new List<PhomCard>();
	[HideInInspector]
	public List<PhomCard> DiscardedCards = new List<PhomCard>();
	[HideInInspector]
	public List<PhomCard> EatenCards = new List<PhomCard>();
	[HideInInspector]
	public List<PhomCard> BeEatenCards = new List<PhomCard>();
	[HideInInspector]
	public List<PhomCard> UpperLaidDownCards = new List<PhomCard>();
	[HideInInspector]
	public List<PhomCard> LowerLaidDownCards = new List<PhomCard>();

    /// <summary>
    /// Subclasses supply the turn start and end animations; recommendedEatenCards is passed through
    /// to the turn start.
    /// </summary>
    public abstract void AnimateStartTurn(bool isStartGame, List<PhomCard> recommendedEatenCards);
    public abstract void AnimateEndTurn();

	public virtual void ProcessSetInfo(string slotInfo)
	{
		// Fields 0 and 1 are read here. int.Parse throws on a non-numeric first field, and a
		// string with fewer than two fields throws IndexOutOfRangeException.
		string[] dataArr = slotInfo.Split('|');

		SfsId = int.Parse(dataArr[0]);
		UserId = dataArr[1];
	}

	public virtual void AnimateSetInfo(string slotInfo)
	{
		// Reads fields 2 (name), 3 (money), 4 (avatar key) and 14 (VIP value), so the string needs
		// at least 15 '|'-separated fields.
		string[] dataArr = slotInfo.Split('|');
		UserName.text = dataArr[2];

		long money = long.Parse(dataArr[3]);
		string avatar = dataArr[4];

		Gold.text = Utilities.GetStringMoneyByLong(money);
		Avatar.sprite = DataHelper.GetAvatar(avatar);
        AvatarBorder.sprite = DataHelper.GetVip(int.Parse(dataArr[14]));

		UserName.gameObject.SetActive(true);
		Gold.gameObject.SetActive(true);
		Avatar.gameObject.SetActive(true);
        AvatarBorder.gameObject.SetActive(true);
	}

	public void AnimateDrawCard()
	{
		Hashtable iTweenParams = new Hashtable();

		iTweenParams.Add("time", 0.4f);
        iTweenParams.Add("easetype", iTween.EaseType.linear);
		iTweenParams.Add("position", Vector3.zero);

		// A temporary card back is created at the deck's origin and flown to this seat's avatar.
		// Its 0.4 s lifetime matches the tween time, so it is destroyed as the move ends.
		GameObject fakeCardBack = Instantiate(PhomRoomController.Instance.SingleCardBack);
		fakeCardBack.transform.SetParent(PhomRoomController.Instance.Deck.transform);
		fakeCardBack.transform.localPosition = Vector3.zero;
		fakeCardBack.transform.localScale = new Vector3(1, 1, 1);

		// Replaces the Vector3.zero placeholder with the avatar's world position, which
		// iTween.MoveTo uses as the target.
		iTweenParams["position"] = Avatar.transform.position;
		iTween.MoveTo(fakeCardBack, iTweenParams);

		Destroy(fakeCardBack, 0.4f);
	}

	public void AnimateShowBeLaidOffRound(int laidOffRound, int gameRound)
	{
		StartCoroutine(ShowBeLaidOffRoundRoutine(laidOffRound, gameRound));
	}

	public void AnimateShowLaidOffRound(int laidOffRound, int gameRound) {
		StartCoroutine(ShowLaidOffRoundRoutine(laidOffRound, gameRound));
	}



	public void AnimateSortDiscardZone() {
		// Clears marks and scale first; each card is then re-parented to the zone at the zone
		// origin with scale 0.7 before the layout pass.
		PhomUtil.ResetCardsState(DiscardedCards);

		foreach (PhomCard card in DiscardedCards) {
			card.transform.SetParent(DiscardZone.transform);
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = new Vector3(0.7f, 0.7f, 1);
		}

		foreach (Transform tf in DiscardZone.transform) {
			// Child index 7 of a card object is the background mark image, so every child of
			// DiscardZone must have at least eight children.
			Image bgCardMark = tf.GetChild(7).gameObject.GetComponent<Image>();
			bgCardMark.color = PhomColor.DiscardedCardColor;
		}

		// Lays the zone's children out left to right, 40 canvas units apart. For example, with
		// CanvasScale 0.5 the children sit at x, x+20, x+40 from the zone position. Every child of
		// DiscardZone is placed, not only the cards in DiscardedCards.
		float distance = PhomRoomController.CanvasScale * 40;
		Vector3 currentPos = DiscardZone.transform.position;
		float posX = currentPos.x;

		foreach (Transform tf in DiscardZone.transform) {
			tf.DOMove(new Vector3(posX, currentPos.y), 0f).SetEase(Ease.Linear);
			posX += distance;
		}
	}

	public void AnimateShowEndGameStatus() {
		if (!string.IsNullOrEmpty(EndGameStatusInfo)) {
			StartCoroutine(ShowEndGameStatusRoutine());
		}
	}

	public virtual void Reset()
	{
		// Identity fields (SfsId, UserId, ServerPosition), GoldInfo and VipPoint are not touched,
		// so a seat keeps its occupant across games.
		Combination = new Combination();
		DrawnCards = new List<PhomCard>();
		DiscardedCards = new List<PhomCard>();
		EatenCards = new List<PhomCard>();
		BeEatenCards = new List<PhomCard>();
		UpperLaidDownCards = new List<PhomCard>();
		LowerLaidDownCards = new List<PhomCard>();

		IsWin = false;
		ChangedMoneyInfo = 0L;
		EndGameStatusInfo = string.Empty;
		RoundStarterImage.gameObject.SetActive(false);
		IsWatcher = false;
	}
	
	public void AnimateShowScore(int score)
	{
		StartCoroutine(ShowScoreRoutine(score));
	}
	
	public void AnimateMinusMoney(long changedMoney, long finalMoney) {
		Gold.text = Utilities.GetStringMoneyByLong(finalMoney);
		ChangedMoney.color = Color.gray;
		// Math.Abs strips any sign the caller passed, so exactly one '-' is shown.
		ChangedMoney.text = "-" + System.Math.Abs(changedMoney);
		
		float y = StartGoUpPoint.transform.position.y;
		// The text rises 60 canvas units over 3 s, then is cleared and snapped back to the start
		// height so the next change begins from the same point.
		ChangedMoney.transform.DOMoveY(y + 60 * PhomRoomController.CanvasScale, 3f, true).OnComplete(delegate {
			ChangedMoney.text = string.Empty;
			ChangedMoney.transform.DOMoveY(y, 0f, true);
		});
	}
	
	public void AnimatePlusMoney(long changedMoney, long finalMoney) {
		Gold.text = Utilities.GetStringMoneyByLong(finalMoney);
		ChangedMoney.color = Color.yellow;
		// No Abs here, so a negative changedMoney would show as "+-N".
		ChangedMoney.text = "+" + changedMoney;
		
		float y = StartGoUpPoint.transform.position.y;
		ChangedMoney.transform.DOMoveY(y + 60 * PhomRoomController.CanvasScale, 3f, true).OnComplete(delegate {
			ChangedMoney.text = string.Empty;
			ChangedMoney.transform.DOMoveY(y, 0f, true);
		});
	}

	public IEnumerator ShowBeLaidOffRoundRoutine(int laidOffRound, int gameRound)
	{
		// Round 4 shows a fixed label; any other round shows a label followed by laidOffRound. The
		// text is cleared after 3 s.
		if (gameRound==4) StatusText.text = "Bị ăn chốt";
		else StatusText.text = "Bị ăn lần " + laidOffRound;
		yield return new WaitForSeconds(3f);
		StatusText.text = string.Empty;
	}
	
	public IEnumerator ShowLaidOffRoundRoutine(int laidOffRound, int gameRound) {
		if (gameRound==4) StatusText.text = "Ăn chốt";
		else StatusText.text = "Ăn lần "+laidOffRound;
		yield return new WaitForSeconds(3f);
		StatusText.text = string.Empty;
	}

	public IEnumerator ShowEndGameStatusRoutine() {
		// Codes 9–12 pick sprites 0–3 for EndGameImage. Codes 2, 5, 6, 7, 8 and 3 pick sprites for
		// EndGameSpecial, and codes 7 and 8 share sprite 7.
		switch (EndGameStatusInfo) {
			case "9":
			EndGameImage.sprite = EndGameSprites.Get(0);
			break;
			case "10":
			EndGameImage.sprite = EndGameSprites.Get(1);
			break;
			case "11":
			EndGameImage.sprite = EndGameSprites.Get(2);
			break;
			case "12":
			EndGameImage.sprite = EndGameSprites.Get(3);
			break;
			case "2":
			EndGameSpecial.sprite = EndGameSprites.Get(4);
			break;
			case "5":
			EndGameSpecial.sprite = EndGameSprites.Get(5);
			break;
			case "6":
			EndGameSpecial.sprite = EndGameSprites.Get(6);
			break;
			case "7":
			EndGameSpecial.sprite = EndGameSprites.Get(7);
			break;
			case "8":
			EndGameSpecial.sprite = EndGameSprites.Get(7);
			break;
			case "3":
			EndGameSpecial.sprite = EndGameSprites.Get(8);
			break;

		}

		// Codes 9–12 are centred on their native size and scaled 1.52 for the local player's seat
		// or 1.22 for others. Any other code, including unlisted ones, shows EndGameSpecial with
		// whatever sprite it already holds.
		if (EndGameStatusInfo == "9" || EndGameStatusInfo == "10" || EndGameStatusInfo == "11" || EndGameStatusInfo == "12") {
			EndGameImage.gameObject.SetActive(true);
			EndGameImage.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
			EndGameImage.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
			EndGameImage.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
			EndGameImage.SetNativeSize();
			if (SfsId == PhomRoomController.Instance.PlayerSlot.SfsId) {
				EndGameImage.transform.DOScale(1.52f, 0f);
			} 
			else {
				EndGameImage.transform.DOScale(1.22f, 0f);
			}
		} 
		else {
			EndGameSpecial.gameObject.SetActive(true);
			EndGameSpecial.SetNativeSize();
		}


		// Both images are hidden after 10 s whichever one was shown.
		yield return new WaitForSeconds(10f);

		EndGameImage.gameObject.SetActive(false);
		EndGameSpecial.gameObject.SetActive(false);

	}
	
	public IEnumerator ShowScoreRoutine(int score)
	{
		Score.gameObject.SetActive(true);
		Score.text = score + " điểm";
		yield return new WaitForSeconds(10f);
		Score.text = string.Empty;
		Score.gameObject.SetActive(false);
	}
	
	public void CountDownTime()
	{
		// Started by name so StopCountDownTime can stop it with StopCoroutine(string), which only
		// stops coroutines started by that name.
		StartCoroutine("SubCountDownTime");
	}
	
	public void StopCountDownTime()
	{
		StopCoroutine("SubCountDownTime");
		TimerImage.gameObject.SetActive(false);
	}
	public IEnumerator SubCountDownTime()
	{
		// The first child's Image is the fill bar; it starts full and shrinks toward 0 as timeLeft
		// falls.
		TimerImage.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;

		TimerImage.gameObject.SetActive(true);
		
		float turnTime = PhomRoomController.Instance.TurnTime;
		float timeLeft = turnTime;
		// Each pass measures the real time spent across the yield with a Stopwatch and subtracts
		// it from timeLeft. The fill is updated before the subtraction, so it shows the fraction
		// left at the start of that pass. A TurnTime of 0 or less skips the loop and hides the
		// timer at once.
		while (timeLeft > 0)
		{
			System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
			stopWatch.Start();
			
			yield return new WaitForSeconds(0.01f);
			
			TimerImage.transform.GetChild(0).GetComponent<Image>().fillAmount = timeLeft / turnTime;
			
			stopWatch.Stop();
			timeLeft -= stopWatch.ElapsedMilliseconds;
		}
		
		TimerImage.gameObject.SetActive(false);
	}
}
