/// <summary>
/// Card suits in Tiến Lên's order, the two black first: ♠ BICH, ♣ TEP, ♦ RO, ♥ CO. A card's id is
/// suit * 13 + rank - 1.
/// </summary>
public enum CardType
{
    BICH = 0,
    TEP = 1,
    RO = 2,
    CO = 3
}
