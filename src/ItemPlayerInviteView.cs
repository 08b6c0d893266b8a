/*
 * Shows one player row in an invite list. Init fills in the name, the formatted chip amount, the
 * VIP border and the avatar sprite, then stores the row id and a callback that receives that id
 * when the row's button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPlayerInviteView : MonoBehaviour
{
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Text txtName;
    [SerializeField]
    private Text txtChip;
    [SerializeField]
    private Image imgAvatar;
    [SerializeField]
    private Image imgBorderAvt;

    private BaseCallBack.onCallBackInt _itemOnClick;
    private int id;

    public void Init(bool _odd, int _id, string _avtName, string _name, long _chip, int _vipPoint, BaseCallBack.onCallBackInt _onClick)
    {
        // Listeners are cleared first, so a row reused for another player fires only the latest
        // handler, and fires it once.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(ItemOnClick);

        id = _id;

        txtName.text = _name;
        txtChip.text = Utilities.GetStringMoneyByLong(_chip);
        imgBorderAvt.sprite = DataHelper.GetVip(_vipPoint);

        this.GetSpriteSuccess(DataHelper.GetAvatar(_avtName));

        _itemOnClick = null;
        _itemOnClick = _onClick;
    }

    private void ItemOnClick()
    {
        _itemOnClick(id);
    }

    private void GetSpriteSuccess(Sprite _spr)
    {
        imgAvatar.sprite = _spr;
    }
}
