/*
 * Draws one weekly-event leaderboard row with win and lose counts. Init binds six children by
 * position and must run before Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTopWinEventView : MonoBehaviour {
    private GameObject bg;
    private Text txtOrder;
    private Text txtName;
    private Text txtWin;
    private Text txtLose;
    private Image imgOrder;

    public void Init()
    {
        bg = transform.GetChild(0).gameObject;
        txtOrder = transform.GetChild(1).GetComponent<Text>();        
        txtName = transform.GetChild(2).GetComponent<Text>();
        txtWin = transform.GetChild(3).GetComponent<Text>();
        txtLose = transform.GetChild(4).GetComponent<Text>();
        imgOrder = transform.GetChild(5).GetComponent<Image>();
    }

    /// <summary>
    /// Rows 0 to 2 show achievement icons 1 to 3, and later rows print the index plus one. Only
    /// even indexes turn the background on, which alternates the rows, so index 3 prints "4" with
    /// no background.
    /// </summary>
    public void Show(int _index, string _name, int _win, int _lose)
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
        txtWin.text = _win.ToString();
        txtLose.text = _lose.ToString();
    }
}
