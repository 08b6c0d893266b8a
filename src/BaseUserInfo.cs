/// <summary>
/// A player at a table seat: SmartFox and account ids, name, chips, avatar, VIP points, client seat, and whether
/// they sit there (IsJoined) and play the current hand (IsReady).
/// </summary>
public class BaseUserInfo
{
    public int IdSFS;
    public string IdUser;
    public string Name;
    public long Chip;
    public string Avatar;
    public int ClientPos;
    public int VipPoint;
    public bool IsReady;
    public bool IsJoined;
}
