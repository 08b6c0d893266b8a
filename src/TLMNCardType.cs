/// <summary>
/// The kinds of Tiến Lên combinations; the numbers are the server's "t" codes.
/// </summary>
public enum TLMNCardType
{
    None = -1,
    Single = 0,
    Pair = 1,
    Triple = 2,
    Straight = 3,
    FourOfAKind = 4,
    ThreePairSequence = 5,
    FourPairSequence = 6
}
