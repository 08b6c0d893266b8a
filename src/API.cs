/*
 * Client for the game's HTTP backend. Each public Request method builds a WWWForm with its fields,
 * takes that form's headers, adds the apikey header and, for most calls, the token header read
 * from MyInfo.TOKEN. It then starts the APIThread coroutine on this component. The coroutine posts
 * to a path under domainAPI, waits for the reply, logs it and passes the raw response text to the
 * caller's callback, which does all the parsing. One instance is kept across scene loads, and
 * Awake copies the avatar and vip-point file prefixes into static fields for other code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class API : MonoBehaviour
{
    /// <summary>
    /// Read once, when the class is first used, from the GAME_API_DOMAIN environment variable, with
    /// the built-in default used when it is unset. Every URL and prefix below is built from this
    /// value, so changing the environment after startup has no effect.
    /// </summary>
    private static readonly string MAIN_DOMAIN = System.Environment.GetEnvironmentVariable("GAME_API_DOMAIN") ?? "https://api.game-portal.example:8081";
    public const int Version = 15;

    /// <summary>
    /// Recomputed on each access. For example, sign-in posts to MAIN_DOMAIN + "/api/v1" +
    /// "/users/login".
    /// </summary>
    public string domainAPI { get { return MAIN_DOMAIN + "/api/v1"; } }

    /// <summary>
    /// The file prefixes end with a slash, so callers can append a file name directly.
    /// </summary>
    public string prefixAVT { get { return MAIN_DOMAIN + "/files/avatar/"; } }

    public string prefixVipPoint { get { return MAIN_DOMAIN + "/files/vippoint/"; } }

    /// <summary>
    /// Serialized, so a value set in the Inspector on a scene object replaces this initializer. A
    /// component created by the Instance getter has no serialized data and keeps the initializer.
    /// The value is sent as the apikey header on every request.
    /// </summary>
    [SerializeField]
    private string API_KEY = "YOUR_API_KEY";

    #region FIELD

    /// <summary>
    /// Header name under which API_KEY is sent. The constants below are the form field names the
    /// server reads.
    /// </summary>
    public const string ApiKey = "apikey";

    public const string AVATAR = "avatar";
    public const string EMAIL = "email";
    public const string EXPIRED = "expired_at";
    public const string FULL_NAME = "fullname";
    public const string ID = "id";
    public const string INFO = "info";
    public const string KEY = "key";
    public const string PHONE = "phone";
    public const string UNAME = "username";
    public const string OLD_PASS = "old_pwd";
    public const string PASS = "pwd";
    public const string ITEM = "items";
    public const string GOLD = "gold";
    public const string CHIP = "chip";
    public const string VIPPOINT = "vippoint";
    public const string TOKEN = "token";
    public const string CMND = "cmnd";
    public const string UNREAD_INBOX = "unread_inbox";
    public const string PROVIDER = "provider";
    public const string AMOUNT = "amount";
    public const string PIN = "pin";
    public const string SERIAL = "serial";

    #endregion FIELD


    /// <summary>
    /// Static so other code can read them without the instance. The two prefix fields are filled by
    /// Awake and stay empty until some API component has awoken.
    /// </summary>
    public static string DomainSFS = string.Empty;
    public static string PREFIX_AVT = string.Empty;
    public static string PREFIX_VIPPOINT = string.Empty;
    public static int PortSFS;

    /// <summary>
    /// Backing field for Instance. It is set in Awake, which also runs when the Instance getter
    /// adds the component.
    /// </summary>
    private static API instance;

    private string prefixImage
    {
        get
        {
            return MAIN_DOMAIN;
        }
    }

    public string DOMAIN
    {
        get
        {
            return MAIN_DOMAIN;
        }
    }

    /// <summary>
    /// Lazily creates a GameObject named API carrying this component when none exists. AddComponent
    /// runs Awake at once, which registers the instance and keeps it alive across scene loads.
    /// Unity's overloaded == treats a destroyed component as null, so a destroyed instance is also
    /// replaced.
    /// </summary>
    public static API Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject apiObject = new GameObject("API");
                instance = apiObject.AddComponent<API>();
            }
            return instance;
        }
    }

    public string PrefixImage
    {
        get
        {
            return prefixImage;
        }
    }

    /// <summary>
    /// Read fresh from MyInfo.TOKEN on every request, so each call sends whatever MyInfo holds at
    /// that moment; token calls therefore depend on a prior sign-in having stored it.
    /// </summary>
    private string Token
    {
        get
        {
            return MyInfo.TOKEN;
        }
    }

    /// <summary>
    /// A second API component, for example one placed in a later scene, destroys its own GameObject
    /// and returns before touching the statics. The first instance and its prefixes stay in effect.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        GameObject.DontDestroyOnLoad(this.gameObject);
        PREFIX_AVT = prefixAVT;
        PREFIX_VIPPOINT = prefixVipPoint;
    }

    public void RequestSaveInfo(string _fullName, string _phone, string _email)
    {
    }

    /// <summary>
    /// Sends username and pwd with only the apikey header; unlike most calls below, no token is
    /// added. Like every Request method it returns at once, and the callback runs later from the
    /// coroutine.
    /// </summary>
    public void RequestSignIn(string _uname, string _pass, BaseCallBack.onCallBackString _callBack)
    {
        Debug.Log("Request SignIn");

        // Every endpoint is relative to domainAPI, so the sign-in path becomes MAIN_DOMAIN +
        // "/api/v1/users/login".
        string url = domainAPI + "/users/login";

        WWWForm form = new WWWForm();
        form.AddField(UNAME, _uname);
        form.AddField(PASS, _pass);

        Dictionary<string, string> headers = form.headers;
        // Dictionary.Add throws if the key already exists, so each request adds apikey, and token
        // where used, exactly once to the dictionary taken from its own form.
        headers.Add(ApiKey, API_KEY);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Same fields and headers as sign-in, but posted to /users/create.
    /// </summary>
    public void RequestSignUp(string _uname, string _pass, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/users/create";

        WWWForm form = new WWWForm();
        form.AddField(UNAME, _uname);
        form.AddField(PASS, _pass);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Appends the game id to the path, so id 3 posts to .../top/achievement/3. RequestTopWin
    /// builds the same path.
    /// </summary>
    public void RequestAchivementUser(int _gameID, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/top/achievement/" + _gameID.ToString();

        var form = new WWWForm();
        // The body carries one field with an empty name and value; the request's meaning comes
        // from the path and headers alone.
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);
        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestEvent(BaseCallBack.onCallBackString _callBack)
    {
        // Every parameterless call from here on follows the same pattern: a fixed path, one empty
        // field, and the apikey and token headers.
        string url = domainAPI + "/game/events/";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestTopChip(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/top/chip";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestTopWin(int _gameID, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/top/achievement/" + _gameID.ToString();

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestTopWinEvent(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/event/topweek";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestShop(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/game/paymentrate";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Sends provider, pin and serial together with the token. Only the provider is written to the
    /// log, not the pin or serial.
    /// </summary>
    public void RequestShopCard(string _provider, string _pin, string _serial, BaseCallBack.onCallBackString _callBack)
    {
        Debug.Log("On Charging - " + _provider);
        string url = domainAPI + "/payment/cardcharging";

        WWWForm form = new WWWForm();
        form.AddField(PROVIDER, _provider);
        form.AddField(PIN, _pin);
        form.AddField(SERIAL, _serial);


        var headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);
        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestLuckyWheelData(BaseCallBack.onCallBackString _callBack)
    {
        // Fetches the free-wheel data from /event/data/freewheel; RequestStartWheel posts the spin
        // itself to /event/freewheel.
        string url = domainAPI + "/event/data/freewheel";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestStartWheel(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/event/freewheel";

        WWWForm form = new WWWForm();
        // Sends type as the integer 0, whereas RequestStartCardWheel passes the caller's string as
        // type.
        form.AddField("type", 0);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }


    public void RequestCardWheelData(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/event/data/cardwheel";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestStartCardWheel(string _type, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/event/cardwheel";

        WWWForm form = new WWWForm();
        form.AddField("type", _type);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// All four profile fields are posted to /users/update in one request.
    /// </summary>
    public void RequestUpdateUserInfo(string _cmnd, string _phone, string _email, string _nameAvt, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/users/update";

        WWWForm form = new WWWForm();
        form.AddField(CMND, _cmnd);
        form.AddField(PHONE, _phone);
        form.AddField(EMAIL, _email);
        form.AddField(AVATAR, _nameAvt);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Also posts to /users/update. The current cmnd, phone and email from MyInfo are resent
    /// unchanged alongside the new avatar name, so only the avatar differs from the stored profile.
    /// </summary>
    public void RequestUpdateUserAvatar(string _nameAvt, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/users/update";

        WWWForm form = new WWWForm();
        form.AddField(CMND, MyInfo.CMND);
        form.AddField(PHONE, MyInfo.PHONE);
        form.AddField(EMAIL, MyInfo.EMAIL);
        form.AddField(AVATAR, _nameAvt);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Same /users/update endpoint, but it sends only old_pwd and the new pwd.
    /// </summary>
    public void RequestUpdatePassword(string _oldPwd, string _newPass, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/users/update";

        WWWForm form = new WWWForm();
        form.AddField(OLD_PASS, _oldPwd);
        form.AddField(PASS, _newPass);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestInbox(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/users/inbox";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestDeleteInbox(string id, BaseCallBack.onCallBackString _callBack)
    {
        // The message to delete is identified by the remove_id field.
        string url = domainAPI + "/users/removeinbox";

        WWWForm form = new WWWForm();
        form.AddField("remove_id", id);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);
        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Sends the app's bundle identifier as pkg with only the apikey header, so no session is
    /// needed. RequestCheckMaintenance sends the same pkg field with the token added.
    /// </summary>
    public void RequestInit(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/game/init";

        WWWForm form = new WWWForm();
        form.AddField("pkg", Application.bundleIdentifier);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestVippointConfig(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/game/vippoint";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Sends the email field with the token header, using whatever MyInfo.TOKEN holds at call time.
    /// </summary>
    public void RequestFogetPassword(string _mail, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/game/forgotpass";

        WWWForm form = new WWWForm();
        form.AddField(EMAIL, _mail);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestExchangeData(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/game/exchange";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// The card value is posted as an integer in the amount field; a value of 50000 is sent as
    /// amount=50000.
    /// </summary>
    public void RequestExchangeCard(string _provider, int _cardValue, BaseCallBack.onCallBackString _callBack)
    {
        Debug.Log("__ EXCHANGE _ " + _provider + " + " + _cardValue);
        string url = domainAPI + "/event/exchangecard";

        WWWForm form = new WWWForm();
        form.AddField(PROVIDER, _provider);
        form.AddField(AMOUNT, _cardValue);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// The gold value to exchange is posted in the gold field.
    /// </summary>
    public void RequestExchangeChip(int _goldValue, BaseCallBack.onCallBackString _callBack)
    {
        Debug.Log("___ EXCHANGE _ " + _goldValue);
        string url = domainAPI + "/event/exchangechip";

        WWWForm form = new WWWForm();
        form.AddField(GOLD, _goldValue);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestConfigPayment(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/game/paymentcond";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestCheckMaintenance(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/game/check";

        WWWForm form = new WWWForm();
        form.AddField("pkg", Application.bundleIdentifier);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    /// <summary>
    /// Android purchases send store, package_id and purchase_token. The iOS method posts to the
    /// same /payment/inapp path with store and receipt instead, so the server tells them apart by
    /// their fields.
    /// </summary>
    public void RequestPaymentInAppAndroid(string _store, string _productID, string _productToken, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/payment/inapp";

        WWWForm form = new WWWForm();
        form.AddField("store", _store);
        form.AddField("package_id", _productID);
        form.AddField("purchase_token", _productToken);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestPaymentInAppIOS(string _store, string _receipt, BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/payment/inapp";

        WWWForm form = new WWWForm();
        form.AddField("store", _store);
        form.AddField("receipt", _receipt);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestArenaData(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/arena/data";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    public void RequestArenaRegister(BaseCallBack.onCallBackString _callBack)
    {
        string url = domainAPI + "/arena/regis";

        WWWForm form = new WWWForm();
        form.AddField(string.Empty, string.Empty);

        Dictionary<string, string> headers = form.headers;
        headers.Add(ApiKey, API_KEY);
        headers.Add(TOKEN, Token);

        StartCoroutine(APIThread(url, form.data, headers, _callBack));
    }

    private IEnumerator APIThread(string _url, byte[] _data, Dictionary<string, string> _header, BaseCallBack.onCallBackString _callBack)
    {
        WWW www = new WWW(_url, _data, _header);
        yield return www;
        Debug.Log("Rsp API - " + _url + "\n" + www.text);

        _callBack(www.text);
    }

    /// <summary>
    /// Overload that posts a WWWForm directly, so WWW takes its headers from the form. No apikey or
    /// token is added, and only the response text is logged.
    /// </summary>
    private IEnumerator APIThread(string _url, WWWForm _form, BaseCallBack.onCallBackString _callBack)
    {
        WWW www = new WWW(_url, _form);
        yield return www;
        Debug.Log("Rsp API - " + www.text);

        _callBack(www.text);
    }
}
