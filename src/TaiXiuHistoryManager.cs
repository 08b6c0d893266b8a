using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Tài Xỉu history panel: the last rounds' dice, sum and the player's result, newest first.
/// </summary>
public class TaiXiuHistoryManager : MonoBehaviour
{
    private const int MAX_ROWS = 10;

    public static TaiXiuHistoryManager Instance;

    public GameObject Panel;
    public Transform Rows;
    // A row: three dice Images, then the sum Text and the player's result Text.
    public GameObject RowPrefab;
    public Sprite[] DiceSprites;

    private void Awake()
    {
        Instance = this;
    }

    public void Show()
    {
        Panel.SetActive(true);
    }

    public void Hide()
    {
        Panel.SetActive(false);
    }

    /// <summary>
    /// _gameResult is "gr" ("type:stake:payout$…#won#balance"), empty when the player did not bet.
    /// </summary>
    public void UpdateHistory(int[] _dice, string _gameResult)
    {
        Transform row = Instantiate(RowPrefab).transform;
        row.SetParent(Rows, false);
        row.SetSiblingIndex(0);
        int sum = 0;
        for (int i = 0; i < 3; i++)
        {
            row.GetChild(i).GetComponent<Image>().sprite = DiceSprites[_dice[i] - 1];
            sum += _dice[i];
        }
        string kind = _dice[0] == _dice[1] && _dice[0] == _dice[2] ? "Bộ ba" : sum <= 10 ? "Xỉu" : "Tài";
        row.GetChild(3).GetComponent<Text>().text = sum + " " + kind;
        string result = "Không đặt";
        if (!string.IsNullOrEmpty(_gameResult))
        {
            string[] parts = _gameResult.Split('#');
            long net = long.Parse(parts[1]);
            foreach (string item in parts[0].Split('$'))
                net -= long.Parse(item.Split(':')[1]);
            result = (net > 0 ? "+" : "") + TXUtil.ConvertMoneyToText(net);
        }
        row.GetChild(4).GetComponent<Text>().text = result;
        for (int i = Rows.childCount - 1; i >= MAX_ROWS; i--)
            Destroy(Rows.GetChild(i).gameObject);
    }
}
