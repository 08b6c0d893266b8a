/*
 * Shows a list of events taken from GameHelper.nodeEventData: one thumbnail per event and, for the
 * selected one, a large image and an optional action image. The event under the "freewheel" key
 * also shows the wheel. On its first call, Show builds the views through RspEvent, then starts the
 * thumbnail downloads. Selecting a thumbnail downloads that event's images and caches the sprites
 * on its ItemEventMainView. Selection changes and the back button are ignored while the wheel is
 * rolling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class PopupEventManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Transform trsfItemParent;
    [SerializeField]
    private Image imgMain;
    [SerializeField]
    private Image imgAction;
    [SerializeField]
    private Button btnAction;
    [SerializeField]
    private Button btnWebView;

    [SerializeField]
    private Button btnBack;

    [SerializeField]
    private GameObject objEventThumb;

    private static List<Sprite> lstSprItem;

    private int EventCount { get { return GameHelper.nodeEventData.Count; } }


    private static bool isLoad = false;
    /// <summary>
    /// A per-instance guard, so the views are built only once however often Show runs.
    /// </summary>
    private bool isLoadCurrentScene = false;

    private static JSONNode nodeEvent { get { return GameHelper.nodeEventData; } }
    private BaseCallBack.onCallBack backClick;

    /// <summary>
    /// Index of the selected event; it is set to -1 after building so the first selection is not
    /// skipped.
    /// </summary>
    private int CurrentIndex;

    private ItemEventThumbView[] lstItemThumb;
    private ItemEventMainView[] lstItemMain;
    [SerializeField]
    private PopupLuckyWheelManager Wheel;

    #region Main
    public void Init(BaseCallBack.onCallBack _callBack)
    {
        btnBack.onClick.AddListener(BackOnClick);
        backClick = _callBack;
        btnAction.onClick.AddListener(BtnActionOnClick);

        CurrentIndex = 0;

        RequestEvent();
    }
    #endregion

    #region LOGIC

    private void RequestEvent()
    {
    }

    private int CurrentIndexEvent;
    private int IndexWheel = -1;
    private void RspEvent()
    {
        if (isLoadCurrentScene)
        {
            return;
        }

        // The wheel is found by key order in a MiniJSON dictionary, then matched by position in
        // nodeEvent, so both parsers must enumerate the events in the same order. With keys a,
        // freewheel, b, the wheel is event 1.
        var jsonobject = MiniJSON.Json.Deserialize(nodeEvent.ToString()) as System.Collections.IDictionary;
        int index = 0;
        foreach (DictionaryEntry entry in jsonobject)
        {
            if (entry.Key.ToString().Equals("freewheel"))
            {
                // If no "freewheel" key exists, IndexWheel stays -1 and no event is the wheel.
                IndexWheel = index;
                break;
            }
            index++;
        }

        isLoadCurrentScene = true;

        lstItemThumb = new ItemEventThumbView[EventCount];
        lstItemMain = new ItemEventMainView[EventCount];
        // Init left this at 0; without -1, ItemThumbOnClick(0) below would return early and show
        // nothing.
        CurrentIndex = -1;

        for (int i = 0; i < EventCount; i++)
        {
            var goThumb = Instantiate(objEventThumb);
            goThumb.transform.SetParent(trsfItemParent);
            // SetParent keeps world scale by default, so local scale is reset to 1 to fit the
            // parent's layout.
            goThumb.transform.localScale = Vector3.one;

            string urlSprThumb = API.Instance.PrefixImage + nodeEvent[i]["thumb"].Value;
            lstItemThumb[i] = goThumb.GetComponent<ItemEventThumbView>();
            lstItemThumb[i].Init(i, urlSprThumb, ItemThumbOnClick);

            string urlSprBg = API.Instance.PrefixImage + nodeEvent[i]["bg"].Value;
            lstItemMain[i] = new ItemEventMainView();
            lstItemMain[i].UrlSpr = urlSprBg;

            bool isWheel = i == IndexWheel;
            lstItemMain[i].IsWheel = isWheel;

            // An event has an action only if its data has a "button" entry; url_detail is read
            // only in that case.
            bool isAction = nodeEvent[i]["button"] != null;
            lstItemMain[i].IsAction = isAction;
            if (isAction)
            {
                lstItemMain[i].UrlAction = nodeEvent[i]["url_detail"].Value;
                lstItemMain[i].UrlSprAction = API.Instance.PrefixImage + nodeEvent[i]["button"].Value;
            }

            if (isWheel)
            {
                // Wheel data is requested as soon as the wheel event is built, before that event
                // is selected.
                Wheel.Init();
                Wheel.RequestLuckyWheelData();
                IndexWheel = i;
            }
        }

        if (nodeEvent.Count > 0)
        {
            ItemThumbOnClick(0);
        }
    }
    #endregion

    #region Sprite Load
    void OnSetEnableBtnBack(bool _enable)
    {
        btnBack.gameObject.SetActive(_enable);
    }
    void OnGetSprThumb(int i, Sprite spr)
    {
        lstItemThumb[i].ShowSprite(spr);
    }

    #endregion

    #region Action Display
    private void ItemThumbOnClick(int _index)
    {
        // Reselecting the current event, or switching while the wheel spins, does nothing.
        if (CurrentIndex == _index || Wheel.IsRolling)
        {
            return;
        }

        for (int i = 0; i < lstItemThumb.Length; i++)
        {
            lstItemThumb[i].IsSelected = (i == _index);
        }

        CurrentIndex = _index;

        // A null sprite means it has not been downloaded yet; the callback caches it, so later
        // selections reuse it.
        if (lstItemMain[_index].SprBig == null)
        {
            StartCoroutine(GameHelper.Thread(_index, lstItemMain[_index].UrlSpr, OnShowSprMain));
        }
        else
        {
            OnShowSprMain();
        }

        if (IndexWheel == _index)
        {
            Wheel.Show();
        }
        else
        {
            Wheel.Hide();
        }

        bool isAction = lstItemMain[_index].IsAction;
        if (isAction)
        {
            if (lstItemMain[_index].SprAction == null)
            {
                StartCoroutine(GameHelper.Thread(_index, lstItemMain[_index].UrlSprAction, OnShowSprAction));
            }
            else
            {
                OnShowSprAction();
            }
        }
        else
        {
            // Events without an action hide the button; the action image is shown only by the
            // action-sprite callbacks.
            btnAction.gameObject.SetActive(false);
        }
    }

    private void OnShowSprMain()
    {
        imgMain.sprite = lstItemMain[CurrentIndex].SprBig;
    }
    /// <summary>
    /// The sprite is cached on the event it was downloaded for, and shown only if that event is
    /// still the selected one.
    /// </summary>
    private void OnShowSprMain(int _index, Sprite _spr)
    {
        lstItemMain[_index].SprBig = _spr;
        if (_index == CurrentIndex)
        {
            imgMain.sprite = _spr;
        }
    }

    private void OnShowSprAction()
    {
        imgAction.gameObject.SetActive(true);
        imgAction.sprite = lstItemMain[CurrentIndex].SprAction;
    }
    /// <summary>
    /// Uses the same caching rule as the main-image overload, and also reveals imgAction when the
    /// event is still selected.
    /// </summary>
    private void OnShowSprAction(int _index, Sprite _spr)
    {
        lstItemMain[_index].SprAction = _spr;
        if (_index == CurrentIndex)
        {
            imgAction.gameObject.SetActive(true);
            imgAction.sprite = _spr;
        }
    }
    #endregion

    public void Show()
    {
        panel.SetActive(true);
        RspEvent();

        // RspEvent must run first to create lstItemThumb; thumbnails are downloaded again on every
        // Show.
        for (int i = 0; i < lstItemThumb.Length; i++)
        {
            StartCoroutine(GameHelper.Thread(i, lstItemThumb[i].UrlSpr, OnGetSprThumb));
        }
    }

    private void BtnActionOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        Debug.Log(lstItemMain[CurrentIndex].UrlAction);

        InAppBrowser.OpenURL(lstItemMain[CurrentIndex].UrlAction);

    }

    private void BtnWebViewOnClick(string _link)
    {
        InAppBrowser.OpenURL(_link);
    }

    private void BackOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // Leaving is blocked while the wheel is rolling.
        if (Wheel.IsRolling)
        {
            return;
        }
        backClick();
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    /// <summary>
    /// Downloads an image with WWW, wraps the whole texture in a centre-pivot sprite, disposes the
    /// WWW and then passes the sprite to the callback.
    /// </summary>
    public IEnumerator Thread(string _url, BaseCallBack.onCallBackSprite _callBack)
    {
        WWW www = new WWW(_url);
        yield return www;
        Texture2D mainImage = www.texture;
        Sprite spr = Sprite.Create(mainImage, new Rect(0, 0, mainImage.width, mainImage.height), new Vector2(0.5f, 0.5f));
        www.Dispose();
        _callBack(spr);
    }
}
