/*
 * Fills one arena leaderboard row from a 1-based rank, showing a rank icon for small ranks and the
 * chip text exactly as passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTopArenaView : MonoBehaviour {
    [SerializeField]
    private Image imgRank;

    [SerializeField]
    private Text txtRank;

    [SerializeField]
    private Text txtName;

    [SerializeField]
    private Text txtChip;

    public void Show(int _rank, string _name, string _chip)
    {
        Debug.Log(_rank + " _ " + _name + " __ " + _chip);
        // Any rank under 4 takes the icon path, including 0 or negative values; rank 4 and up
        // prints the number.
        if (_rank < 4)
        {
            txtRank.gameObject.SetActive(false);
            imgRank.gameObject.SetActive(true);
            imgRank.sprite = DataHelper.GetIconAchive(_rank);
        }
        else
        {
            txtRank.gameObject.SetActive(true);
            imgRank.gameObject.SetActive(false);
            txtRank.text = _rank.ToString();
        }

        txtName.text = _name;
        txtChip.text = _chip;
    }
}
