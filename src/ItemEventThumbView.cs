using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One event thumbnail of the events popup; a click reports its index, and the selected one shows
/// its frame.
/// </summary>
public class ItemEventThumbView : MonoBehaviour
{
    [SerializeField]
    private Image imgThumb;
    [SerializeField]
    private GameObject objSelected;
    [SerializeField]
    private Button btnItem;

    private int index;
    private BaseCallBack.onCallBackInt itemOnClick;

    public string UrlSpr { get; private set; }

    public bool IsSelected
    {
        set { objSelected.SetActive(value); }
    }

    public void Init(int _index, string _urlSpr, BaseCallBack.onCallBackInt _onClick)
    {
        index = _index;
        UrlSpr = _urlSpr;
        itemOnClick = _onClick;
        btnItem.onClick.AddListener(ItemOnClick);
    }

    public void ShowSprite(Sprite _spr)
    {
        imgThumb.sprite = _spr;
    }

    private void ItemOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        itemOnClick(index);
    }
}
