/// <summary>
/// Game ids as the server sends them.
/// </summary>
public enum GAMEID
{
    XiTo = 1,
    MauBinh = 2,
    TaiXiu = 3,
    Phom = 4,
    TLMN = 5
}
