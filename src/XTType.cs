/// <summary>
/// Xì Tố's hand ranks, weakest first; on the 32-card deck a flush beats a full house.
/// </summary>
public enum XTType
{
    HighCard,
    Pair,
    TwoPairs,
    ThreeOfAKind,
    Straight,
    FullHouse,
    Flush,
    FourOfAKind,
    StraightFlush
}
