using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A chip on the Tài Xỉu table: its denomination's sprite and label.
/// </summary>
public class TaiXiuBetChip : MonoBehaviour
{
    public Image Icon;
    public Text Label;
}
