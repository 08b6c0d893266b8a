/*
 * Provides static helpers shared across scenes. They cover loading a scene by enum or game id,
 * game display names, coroutines that wait or fetch an image through ApiHelper, and a scale tween
 * for opening and closing popups. They also read and save the username and password in
 * PlayerPrefs, and look up VIP levels in a table set at run time. The public static fields hold
 * session flags and event data that other code sets. Until SetVipPointConfig is called,
 * GetVipLevel returns level 0 and GetMinVipPoint returns 0.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Session state set from the server's config, scene changes, saved sign-in and shared coroutines.
/// </summary>
public class GameHelper
{
    private const string KEY_USERNAME = "Username";
    private const string KEY_PASSWORD = "Password";
    private const float TIME_POPUP = 0.2f;

    public static int currentGid;
    public static JSONNode nodeEventData;

    public static bool EnableTopWeekEvent, IsHaveArena, EnableCardWheel, EnablePayment, EnableExchange;
    public static bool IsChangeVippoint;
    public static long IsHaveBonusDaily;
    public static string IsUpgradeVip = string.Empty;

    private static List<int> vipPointConfig = new List<int>();

    public static void ChangeScene(GameScene _scene)
    {
        // The scene is loaded by the enum member's name, so each GameScene member has to match the
        // name of a scene in the build.
        SceneManager.LoadScene(_scene.ToString());
    }

    /// <summary>
    /// Loads the table scene of a game id: 1 Xì Tố, 3 Tài Xỉu, 4 Phỏm, 5 Tiến Lên.
    /// </summary>
    public static void ChangeScene(int _gid)
    {
        // Id 2 and any other unlisted id fall to the default case, which only logs an error and
        // loads nothing.
        switch (_gid)
        {
            case 1:
                ChangeScene(GameScene.XiToScene);
                break;
            case 3:
                ChangeScene(GameScene.TaiXiuScene);
                break;
            case 4:
                ChangeScene(GameScene.PhomScene);
                break;
            case 5:
                ChangeScene(GameScene.TLMNScene);
                break;
            default:
                Debug.LogError("No scene for game " + _gid);
                break;
        }
    }

    /// <summary>
    /// Ids without a case return an empty string.
    /// </summary>
    public static string GetNameGame(GAMEID _id)
    {
        switch (_id)
        {
            case GAMEID.XiTo:
                return "Xì Tố";
            case GAMEID.MauBinh:
                return "Mậu Binh";
            case GAMEID.TaiXiu:
                return "Tài Xỉu";
            case GAMEID.Phom:
                return "Phỏm";
            case GAMEID.TLMN:
                return "Tiến Lên Miền Nam";
        }
        return string.Empty;
    }

    public static IEnumerator Thread(float _time, BaseCallBack.onCallBack _callBack)
    {
        // WaitForSeconds uses scaled time, so the wait stretches when Time.timeScale is below 1.
        // The method only runs when started as a coroutine.
        yield return new WaitForSeconds(_time);
        _callBack();
    }

    /// <summary>
    /// Downloads the image as ApiHelper does and hands on its sprite.
    /// </summary>
    public static IEnumerator Thread(string _url, BaseCallBack.onCallBackSprite _callBack)
    {
        // The URL is passed as both arguments. The name handed back is dropped, and only the
        // sprite goes on.
        return ApiHelper.Instance.Thread(_url, _url, (_name, _spr) => _callBack(_spr));
    }

    public static IEnumerator Thread(int _index, string _url, BaseCallBack.onCallBackIntSprite _callBack)
    {
        return ApiHelper.Instance.Thread(_index, _url, _callBack);
    }

    public static void DoOpen(Transform _popup, TweenCallback _onDone)
    {
        // The popup snaps to half size, then grows to full size over TIME_POPUP, which is 0.2 s.
        // The OutBack ease overshoots slightly before settling, and _onDone runs when the tween
        // ends.
        _popup.localScale = new Vector3(0.5f, 0.5f, 1);
        _popup.DOScale(Vector3.one, TIME_POPUP).SetEase(Ease.OutBack).OnComplete(_onDone);
    }

    public static void DoClose(Transform _popup, TweenCallback _onDone)
    {
        // The popup shrinks from its current scale to half size in 0.2 s with the default ease.
        // Hiding it is left to _onDone.
        _popup.DOScale(new Vector3(0.5f, 0.5f, 1), TIME_POPUP).OnComplete(_onDone);
    }

    public static string GetUsername()
    {
        // Returns an empty string when nothing has been saved.
        return PlayerPrefs.GetString(KEY_USERNAME, string.Empty);
    }

    public static string GetPass()
    {
        return PlayerPrefs.GetString(KEY_PASSWORD, string.Empty);
    }

    public static void SaveUsername(string _username)
    {
        PlayerPrefs.SetString(KEY_USERNAME, _username);
    }

    public static void SavePass(string _pass)
    {
        PlayerPrefs.SetString(KEY_PASSWORD, _pass);
    }

    /// <summary>
    /// The minimum VIP points of each level, level 0 first.
    /// </summary>
    public static void SetVipPointConfig(List<int> _config)
    {
        // The list is kept by reference, so later changes to the caller's list change the lookups.
        vipPointConfig = _config;
    }

    public static int GetVipLevel(int _vipPoint)
    {
        int level = 0;
        // The loop keeps the last index whose minimum is at most the points. With [0, 100, 500],
        // 250 points gives level 1 and 500 gives level 2. Points below every entry, or an empty
        // table, give level 0. Because the loop never stops early, an unsorted table yields the
        // highest qualifying index.
        for (int i = 0; i < vipPointConfig.Count; i++)
        {
            if (vipPointConfig[i] <= _vipPoint)
                level = i;
        }
        return level;
    }

    /// <summary>
    /// Above the top level the top level's minimum is returned.
    /// </summary>
    public static int GetMinVipPoint(int _level)
    {
        if (vipPointConfig.Count == 0)
            return 0;
        // The level is clamped to the range 0 to Count-1. With [0, 100, 500], level -1 gives 0 and
        // level 7 gives 500.
        return vipPointConfig[System.Math.Max(0, System.Math.Min(_level, vipPointConfig.Count - 1))];
    }

    public static void OpenWebView(string _url)
    {
        InAppBrowser.OpenURL(_url);
    }
}
