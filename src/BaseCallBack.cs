/*
 * The delegate names list their parameter types in order. onCallBackIntString takes an int and
 * then a string, onCallBackStringInt takes them the other way round, and onCallBack takes none.
 */
using UnityEngine;

/// <summary>
/// Callback types shared by the controllers, views and popups.
/// </summary>
public class BaseCallBack
{
    public delegate void onCallBack();
    public delegate void onCallBackString(string _value);
    public delegate void onCallBackInt(int _value);
    public delegate void onCallBackSprite(Sprite _spr);
    public delegate void onCallBackStringSprite(string _value, Sprite _spr);
    public delegate void onCallBackIntSprite(int _value, Sprite _spr);
    public delegate void onCallBackIntString(int _value, string _text);
    public delegate void onCallBackStringInt(string _text, int _value);
}
