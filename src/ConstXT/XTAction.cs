namespace ConstXT
{
    /// <summary>
    /// A player's action at the Xì Tố table; 1 to 5 are the "i" of request "112" (bet or call, ×2, ¼, ½, all-in).
    /// </summary>
    public enum XTAction
    {
        Fold = 0,
        Raise = 1,
        RaiseMulti2 = 2,
        RaisePart4 = 3,
        RaisePart2 = 4,
        RaiseAll = 5,
        Check = 6,
        Call = 7
    }
}
