/*
 * Drives the local player's seat. It keeps the hand keyed by card id along with the current
 * selection, and raises or lowers a card when it is tapped. On a play it sorts the chosen cards,
 * hands them to the controller, re-lays out the hand and drops the played cards from the
 * dictionary. During a turn the action buttons show while a 15-second tween empties the timer,
 * with a countdown sound near the end.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class TLMNPlayer : TLMNBasePlayer
{
	private const int CARD_WIDTH = 100;
	public GameObject buttonsGroup;
	public GameObject passBtn;
	public GameObject quickUnselectBtn;
	[HideInInspector]
	public Dictionary<int,Card> cards;
	[HideInInspector]
	public List<Card> currentSelectCards;
	[HideInInspector]
	public int serverPosition;
	[HideInInspector]
	public int currentRecomendIndex;
	private Vector3 moneyTextPos;
	/// <summary>
	/// True while PlayCountDownSound is running, so UpdateTime starts only one copy at a time.
	/// </summary>
	private bool counting;

	void Awake ()
	{
		cards = new Dictionary<int,Card> ();
		currentSelectCards = new List<Card> ();
		moneyTextPos = moneyText.transform.localPosition;
	}

	public override void CountDownTime ()
	{
		iTween.Stop (this.gameObject);
		// Pass is hidden when the controller reports a new round.
		if (controller.isNewRound)
			passBtn.SetActive (false);
		else
			passBtn.SetActive (true);

		buttonsGroup.SetActive (true);
		timerBackground.gameObject.SetActive (true);
		timerImage.fillAmount = 1;
		Hashtable ht = new Hashtable ();
		ht.Add ("name", "CountDownTime");
		ht.Add ("from", 1f);
		ht.Add ("to", 0f);
		ht.Add ("time", 15f);
		ht.Add ("onupdate", "UpdateTime");
		ht.Add ("oncomplete", "StopCountDownTime");
		iTween.ValueTo (this.gameObject, ht);
	}

	public void UpdateTime (float newValue)
	{
		timerImage.fillAmount = newValue;
		// 0.3 of the 15-second tween is about 4.5 seconds left; after the sound routine ends, a
		// later update still under the threshold starts it again.
		if (newValue <= .3f && !counting) {
			StartCoroutine ("PlayCountDownSound");
		}
	}

	public void StopCountDownSound ()
	{
		counting = false;
		SoundManager.StopSound ("Sounds/Common/CountDown");
		StopCoroutine ("PlayCountDownSound");

	}

	IEnumerator PlayCountDownSound ()
	{
		counting = true;
		// Plays the sound, waits a second, plays it again and stops. count goes from 3 to 2 (then
		// a wait) and from 2 to 1 (then a break), so the sound plays twice in all.
		var count = 3;
		while (true) {
			SoundManager.PlaySound ("Sounds/Common/CountDown");
			count--;
			if (count == 1) {
				break;
			}
			yield return new WaitForSeconds (1);
		}
		counting = false;
	}

	public override void StopCountDownTime ()
	{
		StopCountDownSound ();
		buttonsGroup.SetActive (false);
		timerBackground.gameObject.SetActive (false);
		iTween.Stop (this.gameObject);
	}

	public void SendCard ()
	{
		SendCard (new List<Card> (currentSelectCards));
	}

	public override void SendCard (List<Card> hitCards)
	{
		lock (this) {
			quickUnselectBtn.SetActive (false);
			// The selection is cleared before sorting; SendCard () passes a copy of it, so hitCards
			// keeps the played cards.
			currentSelectCards.Clear ();
			TLMNUtilities.SortCardsList (hitCards);
			controller.SortSendCards (hitCards);

			SortCards ();
			foreach (var card in hitCards) {
				card.transform.localScale = Vector3.one;
				cards.Remove (card.Id);
			}
		}

	}

	public void SortCards ()
	{
		float x_gap = CARD_WIDTH;
		// The cards move in the group's own space, at the resting height that PickCard lowers
		// them back to.
		Vector3 myPos = new Vector3 (0, -2.9f);
		// Integer division centres the row. With 13 cards, 13/2 = 6, so x starts at -600 and the
		// cards sit at -600, -500 ... 600; with 4 cards x starts at -200 and the last card sits at
		// 100.
		float x = myPos.x - cardGroup.transform.childCount / 2 * x_gap, y = myPos.y;
		Hashtable ht = new Hashtable ();
		ht.Add ("time", .1f);
		ht.Add ("position", null);
		ht.Add ("easetype", iTween.EaseType.linear);
		ht.Add ("islocal", true);
		foreach (Transform child in cardGroup.transform) {
			ht ["position"] = new Vector3 (x, y);
			iTween.MoveTo (child.gameObject, ht);
			x += x_gap;
		}
	}

	public void PickCard (Card card)
	{
		// Taps are ignored for cards not in this hand and while controller.isStarting is false.
		if (!cards.ContainsValue (card))
			return;
		if (!controller.isStarting)
			return;
		SoundManager.PlaySound ("Sounds/Common/ChonBai");
		var pos = card.transform.localPosition;
		lock (this) {
			if (currentSelectCards.Contains (card)) {
				currentSelectCards.Remove (card);
				// Selected cards sit 30 units above the resting height of -2.9. A second tap
				// lowers the card, and once nothing is selected the quick-unselect button is
				// hidden.
				card.transform.localPosition = new Vector3 (pos.x, -2.9f, 0);
				if (currentSelectCards.Count == 0) {
					quickUnselectBtn.SetActive (false);
				}
			} else {
				currentSelectCards.Add (card);
				card.transform.localPosition = new Vector3 (pos.x, 27.1f, 0);
				if (!quickUnselectBtn.activeInHierarchy) {
					quickUnselectBtn.SetActive (true);
				}
			}
		}
	}

	public void UnselectAllCards ()
	{
		SoundManager.PlaySound ("Sounds/Common/ChonBai");
		lock (this) {
			var tempList = new List<Card> (currentSelectCards);
			foreach (var card in tempList) {
				var pos = card.transform.localPosition;
				card.transform.localPosition = new Vector3 (pos.x, -2.9f, 0);
			}
			currentSelectCards.Clear ();
			quickUnselectBtn.SetActive (false);
		}
	}

	public override void SetInfo (string[] info)
	{
		// Same index layout as the enemy seat: 0 server id, 1 user id, 2 name, 3 chips, 4 avatar
		// id, 5 vip level.
		var sfsId = int.Parse (info [0]);
		var userId = info [1];
		var displayName = info [2];
		var chip = System.Int64.Parse (info [3]);
		var avatarId = info [4];
		var vipId = info [5];
		this.sfsId = sfsId;
		this.userId = userId;
		this.chip = chip;
		this.displayName.text = displayName;
		gold.text = Utilities.GetStringMoneyByLong (chip);
		avatar.sprite = DataHelper.GetAvatar (avatarId);
		avatarBoder.sprite = DataHelper.GetVip (int.Parse (vipId));
	}

	public override void Reset ()
	{
		moneyText.text = string.Empty;
		moneyText.gameObject.transform.localPosition = moneyTextPos;
		immediateWinImage.gameObject.SetActive (false);
		rankImage.enabled = false;
		sampleCard.SetActive (false);
		currentSelectCards.Clear ();
		var offScreenPos = new Vector3 (-400, -400);
		// Children are gathered first so that reparenting them to the deck does not disturb the
		// loop over cardGroup.
		List<Transform> children = new List<Transform> ();
		foreach (Transform child in cardGroup.transform) {
			children.Add (child);
		}
		foreach (Transform child in children) {
			child.SetParent (controller.deck.transform);
			child.localPosition = offScreenPos;
		}
	}
}
