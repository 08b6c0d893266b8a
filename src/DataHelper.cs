using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites and links loaded at sign-in: avatars by name, VIP frames by level, tutorial links by game id,
/// and the icons kept in Resources.
/// </summary>
public class DataHelper
{
    public static string LinkVipPoint = string.Empty;
    public static string LinkExchange = string.Empty;

    private static Dictionary<string, Sprite> avatars = new Dictionary<string, Sprite>();
    private static Dictionary<int, Sprite> vips = new Dictionary<int, Sprite>();
    private static Dictionary<int, string> linkWebViews = new Dictionary<int, string>();

    public static void AddAvatar(string _name, Sprite _spr)
    {
        avatars[_name] = _spr;
    }

    /// <summary>
    /// An unknown name gives null.
    /// </summary>
    public static Sprite GetAvatar(string _name)
    {
        Sprite spr;
        if (_name != null && avatars.TryGetValue(_name, out spr))
            return spr;
        return null;
    }

    public static Dictionary<string, Sprite> GetAvatars()
    {
        return avatars;
    }

    public static void AddVip(int _level, Sprite _spr)
    {
        vips[_level] = _spr;
    }

    /// <summary>
    /// The frame of the VIP level that these VIP points reach.
    /// </summary>
    public static Sprite GetVip(int _vipPoint)
    {
        Sprite spr;
        vips.TryGetValue(GameHelper.GetVipLevel(_vipPoint), out spr);
        return spr;
    }

    public static void AddLinkWebView(int _gid, string _link)
    {
        linkWebViews[_gid] = _link;
    }

    public static string GetLinkWebView(int _gid)
    {
        string link;
        linkWebViews.TryGetValue(_gid, out link);
        return link ?? string.Empty;
    }

    /// <summary>
    /// The medal of ranks 1 to 3.
    /// </summary>
    public static Sprite GetIconAchive(int _rank)
    {
        return Resources.Load<Sprite>("Images/Achive/Top" + _rank);
    }

    public static Sprite GetGoldItem(int _index)
    {
        return Resources.Load<Sprite>("Images/Shop/Gold" + _index);
    }
}
