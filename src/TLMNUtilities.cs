using System.Collections.Generic;

/// <summary>
/// Tiến Lên's rules on Card.Value (3 … K, A = 14, 2 = 15) and Card.Type (♠ &lt; ♣ &lt; ♦ &lt; ♥).
/// </summary>
public class TLMNUtilities
{
    private const int TWO = 15;
    private const int THREE_SPADE_ID = 2;

    /// <summary>
    /// Sorts by value, then by suit.
    /// </summary>
    public static void SortCardsList(List<Card> _cards)
    {
        _cards.Sort(Compare);
    }

    private static int Compare(Card _x, Card _y)
    {
        if (_x.Value == _y.Value)
            return ((int)_x.Type).CompareTo((int)_y.Type);
        return _x.Value.CompareTo(_y.Value);
    }

    public static TLMNCardType GetCardType(List<Card> _cards)
    {
        if (_cards == null || _cards.Count == 0)
            return TLMNCardType.None;
        List<Card> cards = new List<Card>(_cards);
        SortCardsList(cards);
        int count = cards.Count;
        bool sameValue = cards[0].Value == cards[count - 1].Value;
        if (count == 1)
            return TLMNCardType.Single;
        if (sameValue && count == 2)
            return TLMNCardType.Pair;
        if (sameValue && count == 3)
            return TLMNCardType.Triple;
        if (sameValue && count == 4)
            return TLMNCardType.FourOfAKind;
        if (count >= 3 && IsSequence(cards, 1))
            return TLMNCardType.Straight;
        if (count == 6 && IsSequence(cards, 2))
            return TLMNCardType.ThreePairSequence;
        if (count == 8 && IsSequence(cards, 2))
            return TLMNCardType.FourPairSequence;
        return TLMNCardType.None;
    }

    /// <summary>
    /// Sorted cards made of groups of _size equal values whose values follow each other, without a 2.
    /// </summary>
    private static bool IsSequence(List<Card> _sorted, int _size)
    {
        if (_sorted.Count % _size != 0 || _sorted[_sorted.Count - 1].Value == TWO)
            return false;
        for (int i = 0; i < _sorted.Count; i++)
        {
            if (_sorted[i].Value != _sorted[0].Value + i / _size)
                return false;
        }
        return true;
    }

    /// <summary>
    /// The selection is a combination held in the hand. On a new round any combination goes, and the opening play
    /// of a table's first game must hold the 3♠. Otherwise it beats the table: the same kind and length with a
    /// higher top card, or a cut (three consecutive pairs cut a 2; four of a kind cuts a 2, a pair of 2s or three
    /// consecutive pairs; four consecutive pairs cut all of these and four of a kind).
    /// </summary>
    public static bool CheckSendAbility(Dictionary<int, Card> _hand, List<Card> _tableCards, List<Card> _selected, bool _isNewRound, bool _isFirstGame)
    {
        TLMNCardType type = GetCardType(_selected);
        if (type == TLMNCardType.None)
            return false;
        foreach (Card c in _selected)
        {
            if (!_hand.ContainsKey(c.Id))
                return false;
        }

        if (_isNewRound || _tableCards == null || _tableCards.Count == 0)
        {
            if (_isFirstGame)
                return _selected.Exists(c => c.Id == THREE_SPADE_ID);
            return true;
        }

        TLMNCardType tableType = GetCardType(_tableCards);
        if (type == tableType && _selected.Count == _tableCards.Count)
            return Compare(Highest(_selected), Highest(_tableCards)) > 0;

        bool tableIsTwo = Highest(_tableCards).Value == TWO;
        switch (type)
        {
            case TLMNCardType.ThreePairSequence:
                return tableIsTwo && tableType == TLMNCardType.Single;
            case TLMNCardType.FourOfAKind:
                return (tableIsTwo && (tableType == TLMNCardType.Single || tableType == TLMNCardType.Pair))
                    || tableType == TLMNCardType.ThreePairSequence;
            case TLMNCardType.FourPairSequence:
                return (tableIsTwo && (tableType == TLMNCardType.Single || tableType == TLMNCardType.Pair))
                    || tableType == TLMNCardType.ThreePairSequence || tableType == TLMNCardType.FourOfAKind;
        }
        return false;
    }

    private static Card Highest(List<Card> _cards)
    {
        Card highest = _cards[0];
        foreach (Card c in _cards)
        {
            if (Compare(c, highest) > 0)
                highest = c;
        }
        return highest;
    }

    /// <summary>
    /// The cards of every value held four times.
    /// </summary>
    public static List<Card> FindFourOfAKind(List<Card> _cards)
    {
        List<Card> res = new List<Card>();
        foreach (List<Card> group in GroupByValue(_cards))
        {
            if (group.Count == 4)
                res.AddRange(group);
        }
        return res;
    }

    public static List<Card> FindThreePairInSequence(List<Card> _cards)
    {
        return FindPairsInSequence(_cards, 3);
    }

    public static List<Card> FindFourPairInSequence(List<Card> _cards)
    {
        return FindPairsInSequence(_cards, 4);
    }

    /// <summary>
    /// Two cards of each of the first _pairs values in a row that are held at least twice (no 2).
    /// </summary>
    private static List<Card> FindPairsInSequence(List<Card> _cards, int _pairs)
    {
        List<List<Card>> groups = GroupByValue(_cards);
        for (int start = 0; start + _pairs <= groups.Count; start++)
        {
            List<Card> res = new List<Card>();
            for (int i = start; i < start + _pairs; i++)
            {
                List<Card> group = groups[i];
                if (group.Count < 2 || group[0].Value == TWO || group[0].Value != groups[start][0].Value + i - start)
                    break;
                res.Add(group[0]);
                res.Add(group[1]);
            }
            if (res.Count == _pairs * 2)
                return res;
        }
        return new List<Card>();
    }

    public static List<Card> FindTwo(List<Card> _cards)
    {
        return _cards.FindAll(c => c.Value == TWO);
    }

    public static bool IsThreePairSequence(List<Card> _cards)
    {
        return GetCardType(_cards) == TLMNCardType.ThreePairSequence;
    }

    public static bool IsFourOfAKind(List<Card> _cards)
    {
        return GetCardType(_cards) == TLMNCardType.FourOfAKind;
    }

    public static bool IsFourPairSequence(List<Card> _cards)
    {
        return GetCardType(_cards) == TLMNCardType.FourPairSequence;
    }

    /// <summary>
    /// The cards grouped by value, lowest value first.
    /// </summary>
    private static List<List<Card>> GroupByValue(List<Card> _cards)
    {
        List<Card> sorted = new List<Card>(_cards);
        SortCardsList(sorted);
        List<List<Card>> groups = new List<List<Card>>();
        foreach (Card c in sorted)
        {
            if (groups.Count == 0 || groups[groups.Count - 1][0].Value != c.Value)
                groups.Add(new List<Card>());
            groups[groups.Count - 1].Add(c);
        }
        return groups;
    }
}
