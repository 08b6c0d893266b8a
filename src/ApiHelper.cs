/*
 * Downloads images from URLs and hands each caller a Sprite, keyed either by a string name or by
 * an int level. Instance creates a GameObject carrying this component on first read. CallBack
 * starts the matching Thread coroutine on it. The coroutine waits for the WWW request and builds a
 * full-texture sprite with a centred pivot, then disposes the request and invokes the callback
 * with the key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApiHelper : MonoBehaviour
{
	private static ApiHelper instance;

	public static ApiHelper Instance
	{
        get
        {
            if (instance == null)
            {
                GameObject helperObject = new GameObject("ApiHelper");
                instance = helperObject.AddComponent<ApiHelper>();
            }
            return instance;
        }
	}

	public void CallBack(string _name, string _url, BaseCallBack.onCallBackStringSprite _callBack)
	{
		StartCoroutine(Thread(_name, _url, _callBack));
	}

    public void CallBack(int _level, string _url, BaseCallBack.onCallBackIntSprite _callBack)
    {
        StartCoroutine(Thread(_level, _url, _callBack));
    }

    public IEnumerator Thread(string _name, string _url, BaseCallBack.onCallBackStringSprite _callBack)
	{
		WWW www = new WWW(_url);
		yield return www;
		Texture2D mainImage = www.texture;
		// On error the callback still fires, with a null sprite, so callers counting completed
		// downloads still advance.
		Sprite spr = string.IsNullOrEmpty(www.error) ? Sprite.Create(mainImage, new Rect(0, 0, mainImage.width, mainImage.height), new Vector2(0.5f, 0.5f)) : null;
		www.Dispose();
		_callBack(_name, spr);
	}

    public IEnumerator Thread(int _level, string _url, BaseCallBack.onCallBackIntSprite _callBack)
    {
        WWW www = new WWW(_url);
        yield return www;
        Texture2D mainImage = www.texture;
        Sprite spr = string.IsNullOrEmpty(www.error) ? Sprite.Create(mainImage, new Rect(0, 0, mainImage.width, mainImage.height), new Vector2(0.5f, 0.5f)) : null;
        www.Dispose();
        _callBack(_level, spr);
    }

}
