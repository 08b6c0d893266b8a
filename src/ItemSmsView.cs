/*
 * Shows one SMS purchase pack. Init finds its labels, icon and button by child name and shows
 * chip, gold and cost as formatted money. A click passes the unformatted cost string to the
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSmsView : MonoBehaviour {
    private Text txtCost;
    private Text txtChip;
    private Text txtGold;
    private Image imgMain;
    private Button btnItem;

    private BaseCallBack.onCallBackString itemClick;

    private string cost = string.Empty;

    #region PUBLIC METHOD
    public void Init(int _index, string _cost, string _chip, string _gold, string _sms, BaseCallBack.onCallBackString _itemClick)
    {
        // These child names must exist under this object, or the GetComponent call on the missing
        // child fails.
        txtChip = transform.FindChild("TxtValueChip").GetComponent<Text>();
        txtGold = transform.FindChild("TxtValueGold").GetComponent<Text>();
        txtCost = transform.FindChild("TxtValueCost").GetComponent<Text>();
        imgMain = transform.FindChild("ImgIconMain").GetComponent<Image>();
        btnItem = GetComponent<Button>();

        btnItem.onClick.AddListener(ItemOnClick);

        cost = _cost;
        // All three amounts must be whole numbers in long range, because long.Parse throws
        // otherwise and the fields after the failing one stay unset.
        txtChip.text = Utilities.GetStringMoneyByLong(long.Parse(_chip));
        txtGold.text = Utilities.GetStringMoneyByLong(long.Parse(_gold));
        txtCost.text = Utilities.GetStringMoneyByLong(long.Parse(_cost));

        itemClick = _itemClick;

        imgMain.sprite = DataHelper.GetGoldItem(_index);
    }
    #endregion
    #region PRIVATE METHOD
    private void ItemOnClick()
    {
        itemClick(cost);
    }
    #endregion
}
