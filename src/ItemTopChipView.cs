/*
 * Draws one richest-players row. Init must run before Show because it binds the fields by child
 * order: background, order text, name, chip text, order image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTopChipView : MonoBehaviour {
    private GameObject bg;
    private Text txtOrder;
    private Text txtName;
    private Text txtChip;
    private Image imgOrder;

    public void Init()
    {
        bg = transform.GetChild(0).gameObject;
        txtOrder = transform.GetChild(1).GetComponent<Text>();        
        txtName = transform.GetChild(2).GetComponent<Text>();
        txtChip = transform.GetChild(3).GetComponent<Text>();
        imgOrder = transform.GetChild(4).GetComponent<Image>();
    }

    /// <summary>
    /// _index is 0-based. Even rows show their background, rows 0 to 2 get icons 1 to 3, and later
    /// rows print the index plus one, so index 4 shows "5" with its background on.
    /// </summary>
    public void Show(int _index, string _name, long _chip)
    {
        bg.SetActive(_index % 2 == 0);

        if (_index < 3)
        {
            txtOrder.gameObject.SetActive(false);
            imgOrder.gameObject.SetActive(true);
            imgOrder.sprite = DataHelper.GetIconAchive(_index + 1);
        }
        else
        {
            txtOrder.gameObject.SetActive(true);
            imgOrder.gameObject.SetActive(false);
            txtOrder.text = (_index + 1).ToString();
        }
        txtName.text = _name;
        txtChip.text = Utilities.GetStringMoneyByLong(_chip);
    }
}
