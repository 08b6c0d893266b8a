/// <summary>
/// One table of the lobby's list: id, bet, chips required, players seated, seats of its game, password flag
/// and host.
/// </summary>
public class ItemRoomInfo
{
    public int ID { get; private set; }
    public long Bet { get; private set; }
    public long ChipRequire { get; private set; }
    public int PlayerCurrent { get; private set; }
    public int PlayerMax { get; private set; }
    public bool IsPass { get; private set; }
    public string Host { get; private set; }

    public ItemRoomInfo(int _id, long _bet, long _chipRequire, int _playerCurrent, int _gid, bool _isPass, string _host)
    {
        ID = _id;
        Bet = _bet;
        ChipRequire = _chipRequire;
        PlayerCurrent = _playerCurrent;
        // Xì Tố seats five players; Tiến Lên, Phỏm and Mậu Binh four.
        PlayerMax = _gid == (int)GAMEID.XiTo ? 5 : 4;
        IsPass = _isPass;
        Host = _host;
    }
}
