using UnityEngine;

/// <summary>
/// Makes the Tài Xỉu chips from the chip prefab, one sprite per denomination.
/// </summary>
public class TaiXiuBetChipManager : MonoBehaviour
{
    public TaiXiuBetChip ChipPrefab;
    public Sprite[] ChipSprites;

    public TaiXiuBetChip CreateBetChip(int _spriteIndex, string _chipText)
    {
        TaiXiuBetChip chip = Instantiate(ChipPrefab);
        chip.Icon.sprite = ChipSprites[_spriteIndex];
        chip.Label.text = _chipText;
        return chip;
    }
}
