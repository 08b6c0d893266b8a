using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One in-app package of the shop: price, chips, gold and icon; a click reports the store product id.
/// The amounts arrive already formatted.
/// </summary>
public class ItemInAppView : MonoBehaviour
{
    [SerializeField]
    private Text txtCost;
    [SerializeField]
    private Text txtChip;
    [SerializeField]
    private Text txtGold;
    [SerializeField]
    private Image imgIcon;
    [SerializeField]
    private Button btnItem;

    private string productId;
    private BaseCallBack.onCallBackString itemOnClick;

    public void Init(int _index, string _cost, string _chip, string _gold, string _productId, BaseCallBack.onCallBackString _onClick)
    {
        txtCost.text = _cost + " VNĐ";
        txtChip.text = _chip;
        txtGold.text = _gold;
        imgIcon.sprite = DataHelper.GetGoldItem(_index);
        productId = _productId;
        itemOnClick = _onClick;
        btnItem.onClick.AddListener(ItemOnClick);
    }

    private void ItemOnClick()
    {
        itemOnClick(productId);
    }
}
