using System.Collections.Generic;

/// <summary>
/// The rank of a row of five cards, as Xì Tố ranks it.
/// </summary>
public static class MBUtils
{
    public static XTType getTypeRow(List<BaseCardInfo> _cards)
    {
        return XTUtils.getCardsType(_cards);
    }
}
