using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One avatar of the profile's avatar picker; a click reports the avatar's name.
/// </summary>
public class ItemAvatarInfoView : MonoBehaviour
{
    [SerializeField]
    private Image imgAvatar;
    [SerializeField]
    private Button btnItem;

    private string avatarName;
    private BaseCallBack.onCallBackString itemOnClick;

    public void Init(string _name, Sprite _spr, BaseCallBack.onCallBackString _onClick)
    {
        avatarName = _name;
        imgAvatar.sprite = _spr;
        itemOnClick = _onClick;
        btnItem.onClick.AddListener(ItemOnClick);
    }

    private void ItemOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        itemOnClick(avatarName);
    }
}
