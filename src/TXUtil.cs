using System.Collections.Generic;

/// <summary>
/// Tài Xỉu formats. Strings from the server use '$' between items, ':' between fields and '#' between parts:
/// bets ("bd", "tlbd") "type:amount$type:amount", dice ("dr") "d1#d2#d3". Server bet types: 0 big (tài), 1 small
/// (xỉu), face f → f + 1, sum s → s + 4; client bet types: small -1, big 0, face f → f, sum s → s + 3 (client type
/// + 1 is the bet place's index). Chips: 1K, 5K, 10K, 50K, 100K, 500K (index = chip button and sprite).
/// </summary>
public static class TXUtil
{
    private static readonly long[] CHIPS = { 1000, 5000, 10000, 50000, 100000, 500000 };

    public static string ConvertMoneyToText(long _money)
    {
        return Utilities.GetStringMoneyByLong(_money);
    }

    public static string ConvertMoneyToShortText(long _money)
    {
        if (_money >= 1000000 && _money % 1000000 == 0)
            return _money / 1000000 + "M";
        if (_money >= 1000 && _money % 1000 == 0)
            return _money / 1000 + "K";
        return _money.ToString();
    }

    public static long ConvertShortTextToMoney(string _text)
    {
        string text = _text.Trim().ToUpperInvariant();
        if (text.EndsWith("M"))
            return long.Parse(text.TrimEnd('M')) * 1000000;
        if (text.EndsWith("K"))
            return long.Parse(text.TrimEnd('K')) * 1000;
        return long.Parse(text);
    }

    public static int ToServerBetType(int _clientType)
    {
        return _clientType == -1 ? 1 : _clientType == 0 ? 0 : _clientType + 1;
    }

    public static int ToClientBetType(int _serverType)
    {
        return _serverType == 1 ? -1 : _serverType == 0 ? 0 : _serverType - 1;
    }

    public static Dictionary<int, long> ConvertStringToBets(string _bets)
    {
        Dictionary<int, long> bets = new Dictionary<int, long>();
        if (string.IsNullOrEmpty(_bets))
            return bets;
        foreach (string item in _bets.Split('$'))
        {
            string[] fields = item.Split(':');
            bets[int.Parse(fields[0])] = long.Parse(fields[1]);
        }
        return bets;
    }

    public static int[] ConvertStringToDiceResult(string _dice)
    {
        string[] parts = _dice.Split('#');
        int[] dice = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            dice[i] = int.Parse(parts[i]);
        return dice;
    }

    /// <summary>
    /// What the bet type gained from _old to _new (a type missing from _old had 0).
    /// </summary>
    public static long GetDifferenceMoney(Dictionary<int, long> _old, Dictionary<int, long> _new, int _type)
    {
        long before, after;
        _old.TryGetValue(_type, out before);
        _new.TryGetValue(_type, out after);
        return after - before;
    }

    /// <summary>
    /// The number of chips per denomination (index as CHIPS) that make up the amount, biggest chips first; what is
    /// below the smallest chip is left out, and so is a negative amount.
    /// </summary>
    public static long[] ConvertMoneyToNumOfAllChipTypes(long _money)
    {
        long[] counts = new long[CHIPS.Length];
        for (int i = CHIPS.Length - 1; i >= 0 && _money > 0; i--)
        {
            counts[i] = _money / CHIPS[i];
            _money %= CHIPS[i];
        }
        return counts;
    }

    public static string ConvertIndexToChipText(int _index)
    {
        return ConvertMoneyToShortText(CHIPS[_index]);
    }

    /// <summary>
    /// The index of the biggest chip not above the amount.
    /// </summary>
    public static int ConvertBetMoneyToSpriteIndex(long _money)
    {
        int index = 0;
        while (index + 1 < CHIPS.Length && CHIPS[index + 1] <= _money)
            index++;
        return index;
    }
}
