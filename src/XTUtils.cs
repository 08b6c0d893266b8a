using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Xì Tố's hand ranks on the 32-card deck (7 to K and the ace, which is high, or low below the 7 in A-7-8-9-10):
/// the rank of five cards and the cards that make it.
/// </summary>
public static class XTUtils
{
    public static XTType getCardsType(List<BaseCardInfo> _cards)
    {
        List<int> counts = _cards.GroupBy(c => c.Value).Select(g => g.Count()).OrderByDescending(n => n).ToList();
        List<int> values = _cards.Select(c => c.Value).Distinct().OrderBy(v => v).ToList();
        bool flush = _cards.All(c => c.Type == _cards[0].Type);
        bool straight = values.Count == 5 && (values[4] - values[0] == 4 || values.SequenceEqual(new[] { 7, 8, 9, 10, 14 }));
        if (straight && flush)
            return XTType.StraightFlush;
        if (counts[0] == 4)
            return XTType.FourOfAKind;
        if (flush)
            return XTType.Flush;
        if (counts[0] == 3 && counts[1] == 2)
            return XTType.FullHouse;
        if (straight)
            return XTType.Straight;
        if (counts[0] == 3)
            return XTType.ThreeOfAKind;
        if (counts[0] == 2)
            return counts[1] == 2 ? XTType.TwoPairs : XTType.Pair;
        return XTType.HighCard;
    }

    /// <summary>
    /// One flag per card, true for the cards that make the rank: the highest card of a high card, the cards of the
    /// pairs, three or four of a kind, and all five of a straight, flush or full house.
    /// </summary>
    public static bool[] GetIndexSuccess(XTType _type, List<BaseCardInfo> _cards)
    {
        int high = _cards.Max(c => c.Value);
        bool[] marks = new bool[_cards.Count];
        for (int i = 0; i < marks.Length; i++)
        {
            int same = _cards.Count(c => c.Value == _cards[i].Value);
            if (_type == XTType.HighCard)
                marks[i] = _cards[i].Value == high;
            else if (_type == XTType.Pair || _type == XTType.TwoPairs || _type == XTType.ThreeOfAKind || _type == XTType.FourOfAKind)
                marks[i] = same > 1;
            else
                marks[i] = true;
        }
        return marks;
    }
}
