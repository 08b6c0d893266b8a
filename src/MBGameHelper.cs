/// <summary>
/// Card codes: the typed code rank * 10 + suit (rank 1 is the ace, suit as CardType) and the server's id
/// suit * 13 + rank - 1. For example 71 (7 of clubs) is id 19, and 130 (K of spades) is id 12.
/// </summary>
public static class MBGameHelper
{
    public static int BadID(int _goodId)
    {
        return _goodId % 10 * 13 + _goodId / 10 % 14 - 1;
    }

    public static int GoodID(int _badId)
    {
        return (_badId % 13 + 1) * 10 + _badId / 13;
    }
}
