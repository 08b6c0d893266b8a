using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A chat row (emoticon or quick phrase): clicking it reports its id.
/// </summary>
public class ItemIdView : MonoBehaviour
{
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Text txtLabel;

    private int id;
    private BaseCallBack.onCallBackInt itemOnClick;

    public void Init(int _id, BaseCallBack.onCallBackInt _onClick)
    {
        id = _id;
        itemOnClick = _onClick;
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(ItemOnClick);
    }

    public void InitText(string _text)
    {
        txtLabel.text = _text;
    }

    private void ItemOnClick()
    {
        itemOnClick(id);
    }
}
