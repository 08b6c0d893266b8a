/// <summary>
/// A card read from the server's id (suit * 13 + rank - 1): Value is the rank with the ace high (14), Type the suit.
/// </summary>
public class BaseCardInfo
{
    public int Id;
    public int Value;
    public CardType Type;

    public static BaseCardInfo Get(int _id)
    {
        int rank = _id % 13 + 1;
        return new BaseCardInfo { Id = _id, Value = rank == 1 ? 14 : rank, Type = (CardType)(_id / 13) };
    }
}
