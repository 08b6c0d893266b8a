/*
 * Runs an in-game shop popup with three tabs: scratch-card top-up, SMS top-up and store in-app
 * purchases. Init wires the buttons and toggles and asks the server for the shop catalog. The
 * reply is cached in static fields, and once it has arrived, the first Show on an instance parses
 * it and builds each tab from its "card", "sms" and "inapp" sections. Card and in-app data are
 * gathered into '#'-joined strings that are split again so rows line up by index. Purchases go to
 * the server through API callbacks, which replace the MyInfo balances, invoke the shop callback
 * and report through the alert popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using SimpleJSON;

public class PopupShopManager : MonoBehaviour {
	[SerializeField] GameObject panel, panelCard, panelIAP, panelSMS;
	[SerializeField] Button btnBack;
	[SerializeField] Toggle toggleCard, toggleSMS, toggleIAP;

	[SerializeField] PopupAlertManager Alert;
	bool isInited;
	[SerializeField] Text txtNoti;
	[SerializeField] Text txtCardCost, txtCardChip, txtCardGold;
	[SerializeField] Button btnChargingCard;
	[SerializeField] InputField inputCardPin, inputCardSerial;
	[SerializeField] Dropdown dropProvider;
	/// <summary>
	/// SMS recipient parsed from the "headline" entry of the sms section and used as the target of
	/// the sms: URI.
	/// </summary>
	static int HeadLine;
	[SerializeField] GameObject objItemProvider;
	[SerializeField] GameObject objItemSMS;
	/// <summary>
	/// Holds every key of the sms section, headline included; a value that isn't a dictionary is
	/// stored as null, which is how later loops skip the headline.
	/// </summary>
	static Dictionary<string, IDictionary> dictProviderData;
	static Dictionary<string, ItemSmsProviderView> dictProvider;
	/// <summary>
	/// Selected SMS provider key; it stays empty until a provider is clicked or the SMS tab falls
	/// back to the first provider.
	/// </summary>
	static string CurrentProvider = string.Empty;

	[SerializeField] GameObject objItemInApp;
	[SerializeField] List<Text> lstTxtInAppValueChip, lstTxtInAppValueCost, lstTxtSMSValueChip, lstTxtSMSValueCost;
	[SerializeField] Transform trsfInAppParent, trsfSmsParentProvider, trsfSmsParentItem;
	/// <summary>
	/// Static, so this flag and the cached JSON are shared by every shop instance.
	/// </summary>
	static bool isRequested;
	/// <summary>
	/// Within each group of lists, position i in every list describes the same entry.
	/// </summary>
	static string lstCardCost = string.Empty,
	lstCardChip = string.Empty,
	lstCardGold = string.Empty,
	lstCardProvider = string.Empty,
	lstInAppCost = string.Empty,
	lstInAppChip = string.Empty,
	lstInAppGold = string.Empty,
	lstInAppIdAndroid = string.Empty,
	lstInAppIdIos = string.Empty,
	lstSmsCost = string.Empty,
	lstSmsChip = string.Empty,
	lstSmsGold = string.Empty,
	lstSmsContentViettel = string.Empty,
	lstSmsContentMobi = string.Empty,
	lstSmsContentVina = string.Empty,
	jsonInit = string.Empty;
	BaseCallBack.onCallBack callBackShopCard, backClick;
	bool isShowedCurrentScene;
	bool isClickedItemSms;
	[SerializeField] Text txtTest;

	/// <summary>
	/// Call once per instance, since each call adds the listeners again. The catalog request is
	/// asynchronous, so Show does nothing until ResponseAPI has stored the JSON.
	/// </summary>
	public void Init (BaseCallBack.onCallBack _callBackShopCard, BaseCallBack.onCallBack _backClick) {
		btnBack.onClick.AddListener(BtnBackOnClick);
		toggleCard.onValueChanged.AddListener(ToggleOnChange);
		toggleIAP.onValueChanged.AddListener(ToggleOnChange);
		toggleSMS.onValueChanged.AddListener(ToggleOnChange);
		btnChargingCard.onClick.AddListener(ChargingCardOnClick);

		callBackShopCard = _callBackShopCard;
		backClick = _backClick;

		isClickedItemSms = false;

		RequestAPI();

		// Without payment enabled, only the in-app toggle stays visible.
		toggleCard.gameObject.SetActive(GameHelper.EnablePayment);
		toggleSMS.gameObject.SetActive(GameHelper.EnablePayment);

		Alert.Init();
	}

	void BtnBackOnClick () {
		backClick();
	}

	void RequestAPI () {
		API.Instance.RequestShop (ResponseAPI);
	}

	/// <summary>
	/// Only stores the raw JSON; parsing waits for Show, where InitCard rebuilds the card lists
	/// cleared here.
	/// </summary>
	void ResponseAPI (string _json) {
		Debug.Log("JSON shop:\n"+_json);
		jsonInit = _json;
		isRequested = true;
		lstCardCost = string.Empty;
		lstCardChip = string.Empty;
		lstCardGold = string.Empty;
	}

	public void Show () {
		// The subscription happens before the early returns, so the purchase handler is attached
		// even when the panel doesn't open; Hide removes it.
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPuchased;			
		
		if (!isRequested)
		{
			return;
		}

		if (string.IsNullOrEmpty(jsonInit))
		{
			return;
		}

		// Parsing happens once per instance; later calls only reactivate the panel. Top-level keys
		// other than the three are ignored.
		if (!isShowedCurrentScene) {
			IDictionary jsonDict = MiniJSON.Json.Deserialize(jsonInit) as IDictionary;
			Debug.Log("INIT SHOP ________");
			foreach (DictionaryEntry entry in jsonDict) {
				if (entry.Key.ToString().Equals("card")) {
					IDictionary dictCard = entry.Value as IDictionary;
					
					InitCard(dictCard);
				} else if (entry.Key.ToString().Equals("sms")) {
					IDictionary dictSms = entry.Value as IDictionary;
					
					InitSms(dictSms);
				} else if (entry.Key.ToString().Equals("inapp")) {
					IDictionary dictInApp = entry.Value as IDictionary;
					
					InitInApp(dictInApp);
				}
			}

			isShowedCurrentScene = true;
		}

		panel.SetActive (true);
	}

	public void Hide () {
		Alert.Hide();
		
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPuchased;
		
		panel.SetActive (false);
	}

	#region CARD

	/// <summary>
	/// Card data is keyed by provider, and each provider maps face values to chip and gold. Only
	/// the first provider's values fill the table, and every provider key is appended to
	/// lstCardProvider. For example, providers A and B give "A#B#", so dropdown index 1 selects B.
	/// A missing or non-numeric chip or gold value makes long.Parse throw.
	/// </summary>
	void InitCard (IDictionary _dataCard) {
		lstCardProvider = lstCardGold = lstCardChip = lstCardCost = string.Empty;
		
		bool isDone = true;
		foreach (DictionaryEntry cardValue in _dataCard) {
			if (isDone) {
				IDictionary cardValueChild = cardValue.Value as IDictionary;
				foreach (DictionaryEntry cardValueChild2 in cardValueChild) {
					IDictionary cardValueChild3 = cardValueChild2.Value as IDictionary;
					string chip = GetValue ("chip", cardValueChild3);
					string gold = GetValue ("gold", cardValueChild3);
					
					lstCardCost += "Thẻ cào "+Utilities.GetStringMoneyByLong(long.Parse(cardValueChild2.Key.ToString()))+"#";
					lstCardChip += Utilities.GetStringMoneyByLong(long.Parse(chip))+"#";
					lstCardGold += Utilities.GetStringMoneyByLong(long.Parse(gold))+"#";
				}
				// Trimming the trailing '#' keeps Split from yielding an empty last row; a first
				// provider with no values leaves the string empty, and Remove(-1) throws.
				lstCardCost = lstCardCost.Remove(lstCardCost.Length-1);
				lstCardChip = lstCardChip.Remove(lstCardChip.Length-1);
				lstCardGold = lstCardGold.Remove(lstCardGold.Length-1);
				isDone = false;
			}

			lstCardProvider += cardValue.Key.ToString()+"#";
		}

		Debug.Log("List Provider: "+lstCardProvider);

		string[] costs = lstCardCost.Split ('#');
		string[] chips = lstCardChip.Split ('#');
		string[] golds = lstCardGold.Split ('#');
		txtCardChip.text = string.Empty;
		txtCardGold.text = string.Empty;
		txtCardCost.text = string.Empty;
		// The three Text fields show one line per face value, aligned by index.
		for (int i = 0; i < costs.Length; ++i) {
			txtCardCost.text +=    costs[i] + "\n";
			txtCardChip.text += chips[i] + "\n";
			txtCardGold.text += golds[i] + "\n";
		}
	}

	void ChargingCardOnClick () {
		SoundManager.PlaySound ("Sounds/Common/Click");

		// Returns silently, with no alert, when either field is empty.
		if (string.IsNullOrEmpty(inputCardPin.text) || string.IsNullOrEmpty(inputCardSerial.text)) {
			return;
		}
		// Relies on the dropdown options being in the same order as the provider keys of the card
		// section.
		string[] chooseProvider = lstCardProvider.Split('#');
		
		API.Instance.RequestShopCard (chooseProvider[dropProvider.value], inputCardPin.text, inputCardSerial.text, RspShopCard);
	}

	void RspShopCard (string _json) {
		Debug.Log("Nap card: "+_json);
		JSONNode results = JSON.Parse (_json);

		// Stored globally so later alerts can show the VIP message.
		GameHelper.IsUpgradeVip = results["msg_upgrade_vip"].Value;
		
		// The VIP upgrade message is chained after the result alert, so the player sees the two
		// one after the other; without one, OK closes the alert.
		Alert.Show(results["msg"].Value, ()=>{
			if (!string.IsNullOrEmpty(GameHelper.IsUpgradeVip))
			{
				Alert.Show(GameHelper.IsUpgradeVip, ()=>{ Alert.Hide() ; });
			}
			else
			{
				Alert.Hide();
			}
		});

		// Status is compared as the string "1"; on success the returned chip, gold and vippoint
		// replace the balances rather than add to them.
		bool isSuccess = results["status"].Value.ToString().Equals("1");
		if (isSuccess) {
			UpdateChip (long.Parse(results["items"]["chip"].Value), long.Parse(results["items"]["gold"].Value), int.Parse(results["items"]["vippoint"].Value));
			callBackShopCard ();
		}
		callBackShopCard ();
	}
	#endregion

	#region SMS

	/// <summary>
	/// Old rows are destroyed first; Destroy takes effect at the end of the frame, so the new rows
	/// are added alongside them until then.
	/// </summary>
	void InitSms (IDictionary _dataSms) {
		foreach (Transform o in trsfSmsParentItem) {
			Destroy (o.gameObject);
		}
		foreach (Transform o in trsfSmsParentProvider) {
			Destroy (o.gameObject);
		}

		// A missing headline gives an empty string, and int.Parse throws.
		HeadLine = int.Parse (GetValue("headline", _dataSms));
		dictProviderData = new Dictionary<string, IDictionary>();
		dictProvider = new Dictionary<string, ItemSmsProviderView>();

		foreach (DictionaryEntry de in _dataSms) {
			dictProviderData.Add (de.Key.ToString(), de.Value as IDictionary);	// PROVIDER VALUE
		}
		foreach (string provider in dictProviderData.Keys) {
			IDictionary providerData = dictProviderData[provider];
			// Entries that aren't dictionaries, such as headline, get no provider button.
			if (providerData == null) {
				
			} else {
				GameObject goProvider = Instantiate (objItemProvider);
				goProvider.transform.SetParent (trsfSmsParentProvider);
				goProvider.transform.localScale = Vector3.one;
				goProvider.GetComponent<ItemSmsProviderView>().Init (provider, ItemSmsProviderOnClick);
				dictProvider.Add(provider, goProvider.GetComponent<ItemSmsProviderView>());
			}
		}

		// Item rows come only from the first provider key in dictProviderData (note the break);
		// the headline, which is no dictionary, is skipped. The rows are assumed to match for
		// every provider, since a click looks its cost up under CurrentProvider.
		int index = 1;
		foreach (string provider in dictProviderData.Keys) {
			if (dictProviderData[provider] == null) {
				continue;
			}
			// Each cost key becomes one row, and the row indexes count up from 1.
			foreach (DictionaryEntry entryValue in dictProviderData[provider]) {
				GameObject goItemSms = Instantiate (objItemSMS);
				goItemSms.transform.SetParent (trsfSmsParentItem);
				goItemSms.transform.localScale = Vector3.one;
				goItemSms.GetComponent<ItemSmsView>().Init ((index),	// INDEX
					entryValue.Key.ToString(),	// COST
					GetValue ("chip", entryValue.Value as IDictionary),	// CHIP
					GetValue ("gold", entryValue.Value as IDictionary),	// GOLD
					GetValue ("sms", entryValue.Value as IDictionary),	// SMS
					ItemSmsOnClick);
				index++;
			}
			break;
		}
	}

	/// <summary>
	/// Storing the provider and then re-running the tab logic highlights that provider's toggle.
	/// </summary>
	void ItemSmsProviderOnClick (string _provider) {
		SoundManager.PlaySound ("Sounds/Common/Click");

		CurrentProvider = _provider;
		ToggleOnChange(true);
	}

	/// <summary>
	/// Looks up the clicked cost under CurrentProvider. If that provider has no such cost,
	/// GetDictChild returns null and GetValue throws. Spaces become %20 for the URI, so "X Y" is
	/// sent as "X%20Y".
	/// </summary>
	void ItemSmsOnClick (string _cost) {
		SoundManager.PlaySound ("Sounds/Common/Click");

		IDictionary providerData = dictProviderData[CurrentProvider];
		IDictionary childItemDict = GetDictChild (_cost, providerData);

		string syncCode = GetValue ("sms", childItemDict);
		syncCode = syncCode.Replace(" ", "%20");
		
		Debug.Log(syncCode + " TO " + HeadLine);

		isClickedItemSms = true;
		
		// The OS opens its messaging app with a URI of the form sms:<HeadLine>?&body=<text>.
		Application.OpenURL("sms:"+HeadLine+"?&body="+syncCode);
	}
	#endregion

	#region IN_APP
	/// <summary>
	/// Each in-app key is a price, and its value holds chip, gold, android and ios. A bundle that
	/// lacks one of these fields shortens only that list, so later rows pair values from different
	/// bundles.
	/// </summary>
	void InitInApp (IDictionary _dataInApp) {
		lstInAppIdIos = lstInAppIdAndroid = lstInAppGold = lstInAppChip = lstInAppCost = string.Empty;

		foreach (Transform o in trsfInAppParent) {
			Destroy (o.gameObject);
		}
		foreach (DictionaryEntry inAppValue in _dataInApp) {
			IDictionary dictBundle = inAppValue.Value as IDictionary;

			lstInAppCost += Utilities.GetStringMoneyByLong(long.Parse(inAppValue.Key.ToString())) + "#";

			foreach (DictionaryEntry Bundle in dictBundle) {
				if (Bundle.Key.ToString().Equals("chip")) {
					lstInAppChip += Utilities.GetStringMoneyByLong(long.Parse(Bundle.Value.ToString()))+"#";
				} else if (Bundle.Key.ToString().Equals("gold")) {
					lstInAppGold += Utilities.GetStringMoneyByLong(long.Parse(Bundle.Value.ToString()))+"#";
				} else if (Bundle.Key.ToString().Equals("android")) {
					lstInAppIdAndroid += Bundle.Value+"#";
				} else if (Bundle.Key.ToString().Equals("ios")) {
					lstInAppIdIos += Bundle.Value+"#";
				}
			}
		}

		// Each of the five lists needs at least one entry; an empty one makes Remove(-1) throw.
		lstInAppCost = lstInAppCost.Remove (lstInAppCost.Length-1);
		lstInAppChip = lstInAppChip.Remove (lstInAppChip.Length-1);
		lstInAppGold = lstInAppGold.Remove (lstInAppGold.Length-1);
		lstInAppIdAndroid = lstInAppIdAndroid.Remove (lstInAppIdAndroid.Length-1);
		lstInAppIdIos = lstInAppIdIos.Remove (lstInAppIdIos.Length-1);

		string[] ss = lstInAppChip.Split ('#');
		string[] ss1 = lstInAppGold.Split ('#');
		string[] ss2 = lstInAppCost.Split ('#');
		string[] ss3 = lstInAppIdAndroid.Split ('#');
		string[] ss4 = lstInAppIdIos.Split ('#');

		// The store product list is rebuilt from scratch on every parse, and the store manager is
		// initialized again afterwards.
		SA_Singleton<UM_InAppPurchaseManager>.Instance.InAppProducts.Clear();
		// One row is made per Android id; indexes past the end of the chip, gold or cost lists get
		// no row.
		for (int i = 0; i < ss3.Length; i++) {
			if (i >= ss.Length || i >= ss1.Length || i >= ss2.Length) {
				
			} else {
				GameObject goInApp = Instantiate (objItemInApp);
				goInApp.transform.SetParent (trsfInAppParent);
				goInApp.transform.localScale = Vector3.one;
				goInApp.GetComponent<ItemInAppView>().Init (i+1, ss2[i], ss[i], ss1[i], ss3[i], ItemInAppOnClick);

				UM_InAppProduct product = new UM_InAppProduct ();
				// The same Android id serves as the generic, iOS and Android product id.
				product.id = ss3[i];
				product.IOSId = ss3[i];
				product.AndroidId = ss3[i];
				product.IsConsumable = true;
				SA_Singleton<UM_InAppPurchaseManager>.Instance.InAppProducts.Add(product);
			}
		}
		SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
	}

	void ItemInAppOnClick (string _productId) {
		SoundManager.PlaySound("Sounds/Common/Click");

		Debug.Log(_productId);

		SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(_productId);
	}

	/// <summary>
	/// On success, the productId and purchaseToken are read from the Google purchase JSON and sent
	/// to the server as a "googleplay" purchase. On failure, closing the alert shows any pending
	/// VIP message.
	/// </summary>
	void OnPuchased (UM_PurchaseResult result) {
		if (result.isSuccess) {
			if(result.Google_PurchaseInfo != null) {
				Debug.LogError(result.Google_PurchaseInfo);
			} else if( result.IOS_PurchaseInfo != null) {
				Debug.LogError(result.IOS_PurchaseInfo);
			}

			JSONNode aNode = JSON.Parse(result.Google_PurchaseInfo.originalJson);

			string market = "googleplay";
			string productId = aNode["productId"].Value;
			string token = aNode["purchaseToken"].Value;

			API.Instance.RequestPaymentInAppAndroid (market, productId, token, RspPaymentInApp);
		} else {// Failt
			Alert.Show ("Giao dịch không thành công.", ()=>{
				if (!string.IsNullOrEmpty(GameHelper.IsUpgradeVip))
				{
					ShowPopupUpgradeVippoint ();
				}
				else{
					Alert.Hide();
				}
			});
		}
	}

	/// <summary>
	/// Balances sit under items.items here, one level deeper than in the card reply. Status 0 shows
	/// the message, and any other status shows nothing.
	/// </summary>
	void RspPaymentInApp (string _json) {
		JSONNode results = JSON.Parse (_json);
		if (results["status"].AsInt == 1) {
			MyInfo.CHIP = long.Parse(results["items"]["items"]["chip"].Value);
			MyInfo.GOLD = long.Parse(results["items"]["items"]["gold"].Value);
			MyInfo.VIPPOINT = int.Parse(results["items"]["items"]["vippoint"].Value);

			callBackShopCard ();

			GameHelper.IsUpgradeVip = results["msg_upgrade_vip"].Value;

			Alert.Show (results["msg"].Value, ()=>{
				if (!string.IsNullOrEmpty(GameHelper.IsUpgradeVip))
				{
					ShowPopupUpgradeVippoint ();
				}
				else{
					Alert.Hide();
				}
			});
		} else if (results["status"].AsInt == 0) {
			Alert.Show ((string) results["msg"], Alert.Hide);
		}
	}
	#endregion

	/// <summary>
	/// The arguments overwrite the balances; nothing is added.
	/// </summary>
	void UpdateChip (long _chip, long _gold, int _vippoint) {
		MyInfo.CHIP = _chip;
		MyInfo.GOLD = _gold;
		MyInfo.VIPPOINT = _vippoint;
	}

	/// <summary>
	/// Clearing IsUpgradeVip after OK keeps this message from appearing again.
	/// </summary>
	void ShowPopupUpgradeVippoint () {
		string msg = GameHelper.IsUpgradeVip;
		if (!string.IsNullOrEmpty(msg))
		{
			Alert.Show (msg, ()=>{
				Alert.Hide();
				GameHelper.IsUpgradeVip = string.Empty;
			});
		}
	}

	/// <summary>
	/// Toggles fire for both on and off; only the on call applies the state of all three toggles.
	/// </summary>
	void ToggleOnChange (bool _value) {
		if (!_value) {
			return;
		}

		SoundManager.PlaySound ("Sounds/Common/Click");

		SetEnablePanelContent (toggleCard.isOn, toggleIAP.isOn, toggleSMS.isOn);
	}

	void SetEnablePanelContent (bool _isCard, bool _isIAP, bool _isSMS) {
		panelCard.SetActive (_isCard);
		panelIAP.SetActive (_isIAP);
		panelSMS.SetActive (_isSMS);

		if (_isSMS) {
			// Falls back to the first provider key. InitSms must have filled dictProvider before
			// the SMS tab is shown, or the lookup below fails.
			if (string.IsNullOrEmpty(CurrentProvider)) {
				foreach (string provider in dictProvider.Keys) {
					CurrentProvider = provider;
					break;
				}
			}
			dictProvider[CurrentProvider].EnableToggle = true;
		}
	}

	#region SERVICE

	/// <summary>
	/// Linear scan on the string form of each key; returns an empty string when the key is absent
	/// and throws on null data or a null value.
	/// </summary>
	string GetValue (string _key, IDictionary _data) {
		foreach (DictionaryEntry dict in _data) {
			if (dict.Key.ToString ().Equals (_key)) {
				return dict.Value.ToString ();
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Same lookup as GetValue, on the dictionary held by an entry's value.
	/// </summary>
	string GetValueChild (string _keyChild, DictionaryEntry _entry) {
		IDictionary dictChild = _entry.Value as IDictionary;
		foreach (DictionaryEntry entryKey in dictChild) {
			if (entryKey.Key.ToString ().Equals (_keyChild)) {
				return entryKey.Value.ToString ();
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns null when the key is absent or its value is not a dictionary.
	/// </summary>
	IDictionary GetDictChild (string _key, IDictionary _data) {
		foreach (DictionaryEntry dict in _data) {
			if (dict.Key.ToString ().Equals (_key)) {
				return dict.Value as IDictionary;
			}
		}

		return null;
	}

	#endregion

	// A shop destroyed without Hide leaves the purchase event too.
	void OnDestroy () {
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPuchased;
	}

	void OnApplicationPause(bool _resume) {
		
	}
}

public class ShopInfo {
	public static Dictionary<long, long> dictSMS;
}
