/*
 * Shows the panel for exchanging gold for phone cards or chips, and keeps its dropdowns in step
 * with the server's exchange data. Init binds the buttons, hides the panel and requests the data.
 * RspExchangeData rebuilds three lists and three dropdowns in parallel, so a dropdown index picks
 * the same row in its list. The exchange buttons send the chosen provider and card value, or the
 * chosen gold amount, and RspExchange updates MyInfo.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Exchange popup: gold for a phone card of a provider and value, or gold for chips, at the rates of
/// the player's VIP level that the server sends. The server's reply gives the new balances and its
/// message goes to the done callback.
/// </summary>
public class PopupExchangeManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Text txtGold;
    [SerializeField]
    private Dropdown dropProvider;
    [SerializeField]
    private Dropdown dropCard;
    [SerializeField]
    private Dropdown dropChip;
    [SerializeField]
    private Button btnExchangeCard;
    [SerializeField]
    private Button btnExchangeChip;
    [SerializeField]
    private Button btnBack;

    private BaseCallBack.onCallBackString doneClick;
    private BaseCallBack.onCallBack backClick;
    /// <summary>
    /// Each list lines up with the dropdown of the same kind: option i shows row i, and the click
    /// handlers read the row at that dropdown's value.
    /// </summary>
    private List<string> lstProvider = new List<string>();
    private List<int> lstCardValue = new List<int>();
    private List<int> lstChipGold = new List<int>();

    public void Init(BaseCallBack.onCallBackString _done, BaseCallBack.onCallBack _back)
    {
        doneClick = _done;
        backClick = _back;
        btnExchangeCard.onClick.AddListener(ExchangeCardOnClick);
        btnExchangeChip.onClick.AddListener(ExchangeChipOnClick);
        btnBack.onClick.AddListener(BackOnClick);
        panel.SetActive(false);
        // The rates are requested as soon as Init runs, so the dropdowns stay empty until the
        // reply arrives.
        ResponseAPI();
    }

    /// <summary>
    /// Loads the rates again; they depend on the VIP level.
    /// </summary>
    public void ResponseAPI()
    {
        API.Instance.RequestExchangeData(RspExchangeData);
    }

    public void Show()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // The gold label shows MyInfo.GOLD as it is when the panel opens.
        txtGold.text = Utilities.GetStringMoneyByLong(MyInfo.GOLD);
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    private void RspExchangeData(string _json)
    {
        JSONNode node = JSONNode.Parse(_json);
        // The lists and options are cleared first, so a repeated response replaces the rows
        // instead of adding to them.
        lstProvider.Clear();
        lstCardValue.Clear();
        lstChipGold.Clear();
        dropProvider.options.Clear();
        dropCard.options.Clear();
        dropChip.options.Clear();
        for (int i = 0; i < node["provider"].Count; i++)
        {
            string provider = node["provider"][i].Value;
            lstProvider.Add(provider);
            // The option shows the provider in upper case, while lstProvider keeps the server's
            // spelling, which is what the request sends.
            dropProvider.options.Add(new Dropdown.OptionData(provider.ToUpper()));
        }
        for (int i = 0; i < node["card"].Count; i++)
        {
            int value = node["card"][i]["value"].AsInt;
            lstCardValue.Add(value);
            // A card row with value 100000 and gold 120000 shows "Thẻ ", then both amounts as
            // formatted by Utilities, then " Gold". Only the value is kept for the request.
            dropCard.options.Add(new Dropdown.OptionData("Thẻ " + Utilities.GetStringMoneyByLong(value) + " = " + Utilities.GetStringMoneyByLong(node["card"][i]["gold"].AsInt) + " Gold"));
        }
        for (int i = 0; i < node["chip"].Count; i++)
        {
            int gold = node["chip"][i]["gold"].AsInt;
            lstChipGold.Add(gold);
            // The chip amount is parsed as a long from its string value, while gold is read as an
            // int.
            dropChip.options.Add(new Dropdown.OptionData(Utilities.GetStringMoneyByLong(gold) + " Gold = " + Utilities.GetStringMoneyByLong(long.Parse(node["chip"][i]["chip"].Value)) + " Chip"));
        }
        // Every dropdown goes back to its first option after a reload.
        dropProvider.value = dropCard.value = dropChip.value = 0;
    }

    private void ExchangeCardOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // This reads the rows at the dropdowns' current indices. The lists must already hold the
        // server data, because an index into an empty list throws.
        API.Instance.RequestExchangeCard(lstProvider[dropProvider.value], lstCardValue[dropCard.value], RspExchange);
    }

    private void ExchangeChipOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        API.Instance.RequestExchangeChip(lstChipGold[dropChip.value], RspExchange);
    }

    /// <summary>
    /// A refused exchange carries no "items", and the balances stay.
    /// </summary>
    private void RspExchange(string _json)
    {
        JSONNode node = JSONNode.Parse(_json);
        if (node["items"] != null)
        {
            // chip and gold are parsed as longs from their string values, and vippoint is read as
            // an int.
            MyInfo.CHIP = long.Parse(node["items"]["chip"].Value);
            MyInfo.GOLD = long.Parse(node["items"]["gold"].Value);
            MyInfo.VIPPOINT = node["items"]["vippoint"].AsInt;
        }
        // The gold label and the done callback run in both cases, so a refused exchange still
        // shows its msg.
        txtGold.text = Utilities.GetStringMoneyByLong(MyInfo.GOLD);
        doneClick(node["msg"].Value);
    }

    private void BackOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        backClick();
    }
}
