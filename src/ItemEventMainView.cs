using UnityEngine;

/// <summary>
/// What the events popup keeps for one event: its big picture, its wheel and action flags, and the
/// action picture and link.
/// </summary>
public class ItemEventMainView
{
    public string UrlSpr;
    public bool IsWheel;
    public bool IsAction;
    public string UrlAction;
    public string UrlSprAction;
    public Sprite SprBig;
    public Sprite SprAction;
}
