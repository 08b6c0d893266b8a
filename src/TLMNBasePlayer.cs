/*
 * Common base for a seat at the card table. It holds the seat's server id, user id, chips, UI
 * parts and room controller, and declares the turn timer, card play, info and reset steps that
 * each kind of seat implements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class TLMNBasePlayer : MonoBehaviour, ITLMNPlayer
{
	[HideInInspector]
	public int sfsId;
	[HideInInspector]
	public string userId;
	[HideInInspector]
	public long chip;

	//reference
	public GameObject cardGroup;
	public Text displayName;
	public Image avatar;
	public Image avatarBoder;
	public Text gold;
	public Image timerBackground;
	public Image timerImage;
	public GameObject sampleCard;
	public Text moneyText;
	public Image rankImage;
	public Image immediateWinImage;

	public TLMNRoomController controller;
	public abstract void CountDownTime ();

	public abstract void StopCountDownTime ();

	public abstract void SendCard (List<Card> hitCards);

	public abstract void SetInfo (string[] info);

	public abstract void Reset ();
}
