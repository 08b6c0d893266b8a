/*
 * Runs the leaderboard popup, with tabs for the richest players, top winners in four games and an
 * optional weekly event. Init wires the toggles, and each SetEnable(true) clears the per-game
 * cache and sends every request at once. Each per-game reply is stored with a flag, so a game
 * toggle redraws from the stored JSON and sends a request only when that game has no reply yet.
 * Rows sit under one parent per tab and are reused by index, created when missing, with extras at
 * the end destroyed. Requests show a loading overlay and replies hide it.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PopupAchivementManager : MonoBehaviour {

    #region VARIABLE

    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Toggle toggleTopRich;
    [SerializeField]
    private Toggle toggleTopWin;
    [SerializeField]
    private Toggle toggleTopWinEvent;
    [SerializeField]
    private Toggle toggleTLNM;
    [SerializeField]
    private Toggle toggleXiTo;
    [SerializeField]
    private Toggle toggleMB;
    [SerializeField]
    private Toggle togglePhom;
    [SerializeField]
    private GameObject panelTopRich;
    [SerializeField]
    private GameObject panelTopWin;
    [SerializeField]
    private GameObject panelTopEvent;
    [SerializeField]
    private GameObject objItemTopRich;
    [SerializeField]
    private GameObject objItemTopWin;
    [SerializeField]
    private GameObject objItemTopEvent;
    [SerializeField]
    private GameObject ToggleTopEvent;
    [SerializeField]
    private Text txtToggleTopEvent;
    [SerializeField]
    private Transform trsfRichParent;
    [SerializeField]
    private Transform trsfWinParent;
    [SerializeField]
    private Transform trsfEventParent;
    [SerializeField]
    private Button btnExit;
    [SerializeField]
    private GameObject Loading;

    private bool isFirst = false;
    /// <summary>
    /// Each flag turns true once that game's first reply is stored, and later replies for the game
    /// are ignored until SetEnable(true) clears it.
    /// </summary>
    private bool isRspXT = false;
    private bool isRspMB = false;
    private bool isRspPhom = false;
    private bool isRspTLMN = false;

    private string json = string.Empty;
    /// <summary>
    /// Holds the raw reply JSON for each game, so the game toggles can redraw without a new
    /// request.
    /// </summary>
    private string jsonXT, jsonMB, jsonPhom, jsonTLMN;

    private BaseCallBack.onCallBack _backOnClick;
    #endregion
    #region PUBLIC METHOD
    /// <summary>
    /// Must be called before the popup is shown, because the toggles and exit button have no
    /// handlers until then.
    /// </summary>
    public void Init(BaseCallBack.onCallBack _back)
    {
        isFirst = true;
        toggleTopRich.onValueChanged.AddListener(TogglePanelOnChange);
        toggleTopWin.onValueChanged.AddListener(TogglePanelOnChange);
        toggleTopWinEvent.onValueChanged.AddListener(TogglePanelOnChange);

        toggleTLNM.onValueChanged.AddListener(ToggleTLMNOnChange);
        toggleXiTo.onValueChanged.AddListener(ToggleXiToOnChange);
        toggleMB.onValueChanged.AddListener(ToggleMBOnChange);
        togglePhom.onValueChanged.AddListener(TogglePhomOnChange);

        btnExit.onClick.AddListener(BtnExitOnClick);

        _backOnClick = _back;
    }

    public bool LOADING
    {
        set { Loading.SetActive(value); }
    }

    private void BtnExitOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        _backOnClick();
    }

    public void SetEnable(bool _enable)
    {
        panel.SetActive(_enable);
        if (_enable)
        {
            // The flags are reset before the requests go out, so replies to this opening are
            // accepted instead of being dropped by flags left from the last one.
            isRspXT = isRspMB = isRspTLMN = isRspPhom = false;
            jsonXT = jsonMB = jsonTLMN = jsonPhom = string.Empty;
            RequestTopRich();
            RequestTopWin(GAMEID.XiTo);
            RequestTopWin(GAMEID.MauBinh);
            RequestTopWin(GAMEID.TLMN);
            RequestTopWin(GAMEID.Phom);

            if (GameHelper.EnableTopWeekEvent)
            {
                RequestTopWinEvent();
            }
            else
            {
                ToggleTopEvent.SetActive(false);
            }
            // If the rich toggle was off, this raises TogglePanelOnChange, which shows the rich
            // panel. If it was already on, no event fires and the panels stay as they were.
            toggleTopRich.isOn = true;
            Loading.SetActive(true);
        }
    }
    #endregion
    #region METHOD
    private void ShowItemTopRich(int _index, string _name, long _chip)
    {
        ItemTopChipView item = null;

        // Rows are pooled by index: with 3 existing children and 5 rows, indexes 0 to 2 reuse
        // children and 3 and 4 are created at those sibling positions.
        if (_index >= trsfRichParent.childCount)
        {
            GameObject itemTop = Instantiate(objItemTopRich);
            itemTop.transform.SetParent(trsfRichParent);
            itemTop.transform.SetSiblingIndex(_index);
            // The scale is reset because SetParent keeps the world transform, which can leave the
            // local scale changed.
            itemTop.transform.localScale = Vector3.one;
            itemTop.transform.position = Vector3.zero;

            item = itemTop.GetComponent<ItemTopChipView>();
        }
        else
        {
            item = trsfRichParent.GetChild(_index).GetComponent<ItemTopChipView>();
        }

        // Init runs on every call because a reused child may never have had its fields bound.
        item.Init();
        item.Show(_index, _name, _chip);
    }

    private void ShowItemTopWin(int _index, string _name, int _win, int _lose, int _draw)
    {
        ItemTopWinView item = null;

        if (_index >= trsfWinParent.childCount)
        {
            GameObject itemTop = Instantiate(objItemTopWin);
            itemTop.transform.SetParent(trsfWinParent);
            itemTop.transform.SetSiblingIndex(_index);
            itemTop.transform.localScale = Vector3.one;
            itemTop.transform.position = Vector3.zero;

            item = itemTop.GetComponent<ItemTopWinView>();
        }
        else
        {
            item = trsfWinParent.GetChild(_index).GetComponent<ItemTopWinView>();
        }

        item.Init();
        item.Show(_index, _name, _win, _lose, _draw);
    }
    private void ShowItemTopWinEvent(int _index, string _name, int _win, int _lose)
    {
        ItemTopWinEventView item = null;

        if (_index >= trsfEventParent.childCount)
        {
            GameObject itemTop = Instantiate(objItemTopEvent);
            itemTop.transform.SetParent(trsfEventParent);
            itemTop.transform.SetSiblingIndex(_index);
            itemTop.transform.localScale = Vector3.one;
            itemTop.transform.position = Vector3.zero;

            item = itemTop.GetComponent<ItemTopWinEventView>();
        }
        else
        {
            item = trsfEventParent.GetChild(_index).GetComponent<ItemTopWinEventView>();
        }

        item.Init();
        item.Show(_index, _name, _win, _lose);
    }
    private void ClearitemTopRich(int _indexFrom)
    {
        // Destroy takes effect at the end of the frame, so childCount does not drop during the
        // loop. With 10 children and _indexFrom 6, children 6 to 9 are removed.
        for (int i = _indexFrom; i < trsfRichParent.childCount; i++)
        {
            Destroy(trsfRichParent.GetChild(i).gameObject);
        }
    }

    private void ClearitemTopWin(int _indexFrom)
    {
        for (int i = _indexFrom; i < trsfWinParent.childCount; i++)
        {
            Destroy(trsfWinParent.GetChild(i).gameObject);
        }
    }

    private void ClearitemTopWinEvent(int _indexFrom)
    {
        for (int i = _indexFrom; i < trsfEventParent.childCount; i++)
        {
            Destroy(trsfEventParent.GetChild(i).gameObject);
        }
    }

    #region TOGGLE
    private void TogglePanelOnChange(bool _enable)
    {
        // Turn-off events are ignored. When a toggle turns on, the visibility of all three panels
        // is read from all three toggles.
        if (!_enable)
            return;
        SoundManager.PlaySound("Sounds/Common/Click");
        panelTopRich.SetActive(toggleTopRich.isOn);
        panelTopWin.SetActive(toggleTopWin.isOn);
        panelTopEvent.SetActive(toggleTopWinEvent.isOn);

        // Opening the win tab always selects XiTo. The handler is also called directly, because
        // setting isOn raises no event when XiTo was already on.
        if (toggleTopWin.isOn)
        {
            toggleXiTo.isOn = true;
            ToggleXiToOnChange(true);
        }
    }

    /// <summary>
    /// Each game toggle draws its stored reply if one exists, and otherwise sends a request for it.
    /// </summary>
    private void ToggleTLMNOnChange(bool _enable)
    {
        if (_enable)
        {
            if (isRspTLMN)
            {
                ShowTopWin(jsonTLMN);
            }
            else
            {
                RequestTopWin(GAMEID.TLMN);
            }
        }
    }

    private void ToggleXiToOnChange(bool _enable)
    {
        if (_enable)
        {
            if (isRspXT)
            {
                ShowTopWin(jsonXT);
            }
            else
            {
                RequestTopWin(GAMEID.XiTo);
            }
        }
    }

    private void ToggleMBOnChange(bool _enable)
    {
        if (_enable)
        {
            if (isRspMB)
            {
                ShowTopWin(jsonMB);
            }
            else
            {
                RequestTopWin(GAMEID.MauBinh);
            }
        }
    }

    private void TogglePhomOnChange(bool _enable)
    {
        if (_enable)
        {
            if (isRspPhom)
            {
                ShowTopWin(jsonPhom);
            }
            else
            {
                RequestTopWin(GAMEID.Phom);
            }
        }
    }
    #endregion
    #region SOCKET REQUEST-RESPONSE

    private void RequestTopRich()
    {
        API.Instance.RequestTopChip(RspTopRich);
        LOADING = true;
    }

    /// <summary>
    /// Only these four games have a reply handler. Any other ID sends nothing but still shows the
    /// loading overlay.
    /// </summary>
    private void RequestTopWin(GAMEID _gameID)
    {
        switch (_gameID)
        {
            case GAMEID.XiTo:
                API.Instance.RequestTopWin((int)_gameID, RspTopWinXT);
                break;
            case GAMEID.TLMN:
                API.Instance.RequestTopWin((int)_gameID, RspTopWinTLMN);
                break;
            case GAMEID.Phom:
                API.Instance.RequestTopWin((int)_gameID, RspTopWinPhom);
                break;
            case GAMEID.MauBinh:
                API.Instance.RequestTopWin((int)_gameID, RspTopWinMB);
                break;
        }
        LOADING = true;
    }

    private void RequestTopWinEvent()
    {
        API.Instance.RequestTopWinEvent(RspTopWinEvent);
    }

    private void RspTopWinEvent(string _json)
    {
        JSONNode node = JSONNode.Parse(_json);
        // A null or empty parse result returns early and leaves the event tab untouched.
        if (node == null || string.IsNullOrEmpty(node.ToString())) return;
        Debug.Log("RSP ___ EVENT TOP:\n" + node.ToString());

        // The tab label takes the game name from the reply, and each entry of the data array
        // becomes a row. Rows past the array's length are removed.
        string gameName = node["game"];
        txtToggleTopEvent.text = gameName;

        JSONNode metaData = node["data"];
        for (int i = 0; i < metaData.Count; i++)
        {
            string name = metaData[i]["username"].Value;
            int win = metaData[i]["win"].AsInt;
            int lose = metaData[i]["lose"].AsInt;
            ShowItemTopWinEvent(i, name, win, lose);
        }
        ClearitemTopWinEvent(metaData.Count);
    }


    private void RspTopRich(string _json)
    {
        JSONNode node = JSONNode.Parse(_json);
        JSONNode metaData = node["data"];
        Debug.Log(metaData.Count + " - " + metaData.ToString());

        for (int i = 0; i < metaData.Count; i++)
        {
            string name = metaData[i]["username"].Value;
            // The chip value is read from items.chip with long.Parse, which throws on a missing or
            // non-numeric value, and the overlay then stays on.
            long chip = long.Parse(metaData[i]["items"]["chip"].Value);
            ShowItemTopRich(i, name, chip);
        }
        ClearitemTopRich(metaData.Count);
        // Any reply, rich or per-game, hides the overlay, so it can disappear while other requests
        // are still pending.
        LOADING = false;
    }

    /// <summary>
    /// Both fresh and stored replies come through here, so the click sound also plays when a reply
    /// arrives for the game on screen.
    /// </summary>
    private void ShowTopWin(string _json)
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        JSONNode node = JSONNode.Parse(_json);

        JSONNode metaData = node["data"];
        // Rows are written from index 0 and any past metaData.Count are removed, so switching from
        // a 10-row game to a 7-row game leaves exactly 7 rows.
        for (int i = 0; i < metaData.Count; i++)
        {
            string name = metaData[i]["username"].Value;
            int win = metaData[i]["win"].AsInt;
            int lose = metaData[i]["lose"].AsInt;
            int draw = metaData[i]["draw"].AsInt;
            ShowItemTopWin(i, name, win, lose, draw);
        }
        ClearitemTopWin(metaData.Count);
    }

    private void RspTopWinXT(string _json)
    {
        // Only the first reply after SetEnable(true) is stored. Later replies are dropped but
        // still hide the overlay.
        if (!isRspXT)
        {
            jsonXT = _json;
            // Drawn only while this game's toggle is on; otherwise its toggle shows the cached
            // reply later.
            if (toggleXiTo.isOn)
                ShowTopWin(_json);
            isRspXT = true;
        }
        LOADING = false;
    }

    private void RspTopWinMB(string _json)
    {
        if (!isRspMB)
        {
            jsonMB = _json;
            // Same store-then-draw rule as the XiTo handler.
            if (toggleMB.isOn)
                ShowTopWin(_json);
            isRspMB = true;
        }
        LOADING = false;
    }

    private void RspTopWinTLMN(string _json)
    {
        if (!isRspTLMN)
        {
            jsonTLMN = _json;
            if (toggleTLNM.isOn)
                ShowTopWin(_json);
            isRspTLMN = true;
        }
        LOADING = false;
    }

    private void RspTopWinPhom(string _json)
    {
        if (!isRspPhom)
        {
            jsonPhom = _json;
            if (togglePhom.isOn)
                ShowTopWin(_json);
            isRspPhom = true;
        }
        LOADING = false;
    }

    #endregion
    #endregion
}
