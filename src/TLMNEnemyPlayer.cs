/*
 * Drives an opponent's seat. SetInfo fills it from a server string array and marks it active. The
 * turn timer runs as a 15-second iTween value tween. Played cards are snapped to the seat's sample
 * card and handed to the controller. Reset and ExitRoom return the seat to an empty state, and
 * while the seat is inactive, tapping its avatar asks the controller to open an invite.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TLMNEnemyPlayer : TLMNBasePlayer
{
	private const int CARD_WIDTH = 56;
	private const int CARD_HEIGHT = 40;
	public GameObject enemyInfo;
	[HideInInspector]
	public bool actived;
	[SerializeField]
	private
	Sprite inviteIcon;
	private Vector3 moneyTextPos;

	void Awake ()
	{
		avatar.gameObject.GetComponent<Button> ().onClick.AddListener (() => {
			SendInviteRequest ();
		});
		moneyTextPos = moneyText.transform.localPosition;
	}

	public void UpdateTime (float newValue)
	{
		timerImage.fillAmount = newValue;
	}

	private void SendInviteRequest ()
	{
		// Because of DontRequireReceiver, nothing happens if the controller has no
		// BtnInviteOnClick method.
		if (!actived)
			controller.SendMessage ("BtnInviteOnClick", SendMessageOptions.DontRequireReceiver);
	}

	public override void CountDownTime ()
	{
		iTween.Stop (this.gameObject);
		timerBackground.gameObject.SetActive (true);
		timerImage.fillAmount = 1;
		Hashtable ht = new Hashtable ();
		ht.Add ("from", 1f);
		ht.Add ("to", 0f);
		ht.Add ("time", 15f);
		// UpdateTime receives the value as it falls from 1 to 0 and sets the fill from it, and
		// StopCountDownTime runs when it reaches 0.
		ht.Add ("onupdate", "UpdateTime");
		ht.Add ("oncomplete", "StopCountDownTime");
		iTween.ValueTo (this.gameObject, ht);
	}

	public override void StopCountDownTime ()
	{
		iTween.Stop (this.gameObject, true);
		timerBackground.gameObject.SetActive (false);
	}

	public override void SendCard (List<Card> hitCards)
	{
		foreach (var card in hitCards) {
			// Each played card starts at the sample card's world position before the controller
			// lays the cards out.
			card.transform.position = sampleCard.transform.position;
		}
		TLMNUtilities.SortCardsList (hitCards);
		controller.SortSendCards (hitCards);
	}

	public override void SetInfo (string[] info)
	{
		enemyInfo.SetActive (true);
		// Expected layout: 0 server id, 1 user id, 2 name, 3 chips, 4 avatar id, 5 vip level; a
		// shorter array, or a non-numeric id, chip count or vip level, throws.
		sfsId = int.Parse (info [0]);
		userId = info [1];
		chip = long.Parse (info [3]);
		var playerName = info [2];
		var avatarId = info [4];
		var vipId = info [5];
		displayName.text = playerName;
		gold.text = Utilities.GetStringMoneyByLong (chip);
		avatar.sprite = DataHelper.GetAvatar (avatarId);
		avatarBoder.sprite = DataHelper.GetVip (int.Parse (vipId));
		actived = true;
	}


	public void SortCard ()
	{
		var objName = gameObject.name;

		// The cards move in the group's own space, whose centre is its origin.
		Vector3 myPos = Vector3.zero;

		float x_gap = 36f;
		float x, y = myPos.y;
		// Enemy1 ends its row at the origin, Enemy2 centres it, and any other seat starts at the
		// origin. With 5 cards and a gap of 36, Enemy1 starts at -180, Enemy2 at 5/2*36 = 2*36, so
		// -72 (integer division), and any other seat at 0.
		if (objName.Equals ("Enemy1")) {
			x = myPos.x - cardGroup.transform.childCount * x_gap;
		} else if (objName.Equals ("Enemy2")) {
			x = myPos.x - cardGroup.transform.childCount / 2 * x_gap;
		} else {
			x = myPos.x;
		}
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

	public override void Reset ()
	{
		moneyText.text = string.Empty;
		moneyText.gameObject.transform.localPosition = moneyTextPos;
		immediateWinImage.gameObject.SetActive (false);
		rankImage.enabled = false;
		sampleCard.SetActive (false);
		var offScreenPos = new Vector3 (-400, -400);
		// Children are copied first because reparenting them inside the foreach would change the
		// collection being walked.
		List<Transform> children = new List<Transform> ();
		foreach (Transform child in cardGroup.transform) {
			children.Add (child);
		}
		foreach (Transform child in children) {
			child.SetParent (controller.deck.transform);
			child.localScale = Vector3.one;
			child.localPosition = offScreenPos;
		}
	}



	public void ExitRoom ()
	{
		actived = false;
		enemyInfo.SetActive (false);
		sampleCard.SetActive (false);

		avatar.sprite = inviteIcon;
		displayName.text = string.Empty;
		moneyText.text = string.Empty;
		gold.text = string.Empty;
		sfsId = -1;
	}
}
