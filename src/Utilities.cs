/*
 * Formats money amounts as text, either in full with thousands separators or shortened with a B, M
 * or K suffix.
 */
using UnityEngine;

public class Utilities
{
    private static long BILLION = 1000000000;
    private static long MILLION = 1000000;
    private static long THOUSAND = 1000;

    public static string GetStringMoneyByLong(long money)
    {
        // For example 1234567 becomes "1,234,567", using the current culture's group separator.
        return string.Format("{0:#,##0}", money);
    }
    public static string GetStringMoneyByLong(int money)
    {
        return string.Format("{0:#,##0}", money);
    }

    /// <summary>
    /// Comparisons are strict and division truncates. So 1500000 gives "1M", exactly 1000000 gives
    /// "1000K", and 1000 or less, including negatives, is shown in full.
    /// </summary>
    public static string GetFormatChip(long _chip)
    {
        if (_chip > BILLION)
        {
            return _chip / BILLION + "B";
        }
        if (_chip > MILLION)
        {
            return _chip / MILLION + "M";
        }
        if (_chip > THOUSAND)
        {
            return _chip / THOUSAND + "K";
        }
        return _chip.ToString();
    }
}
