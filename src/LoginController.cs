/*
 * Drives the sign-in and sign-up screen. It validates credentials, fetches the server's init
 * config and downloads the avatar and VIP images. It connects to the game server only once all of
 * these are done and a sign-in has succeeded. Sign-in, init and each download can finish in any
 * order, so every completion checks IsOkLogin and the pending-login flag and triggers the next
 * step itself. The init response fills shared settings on GameHelper, DataHelper and API, and the
 * sign-in response fills MyInfo. Sign-up uses the same field rules and, on success, returns to the
 * sign-in panel with the new credentials filled in.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class LoginController : MonoBehaviour
{
    /// <summary>
    /// RequestSignIn and SignUp both apply these limits, bounds included: a username of 6 to 18
    /// characters and a password of 6 to 20 characters pass.
    /// </summary>
    public const int MIN_CHAR_USERNAME = 6;
    public const int MAX_CHAR_USERNAME = 18;
    public const int MIN_CHAR_PASSWORD = 6;
    public const int MAX_CHAR_PASSWORD = 20;

    /// <summary>
    /// Status field of the server's responses. In sign-in, 0 means success, 401 and 601 get fixed
    /// messages, and any other value shows the server's own message.
    /// </summary>
    private const string KEY_CODE = "code";

    [SerializeField]
    private LoginView View;

    [SerializeField]
    private PopupAlertManager popupAlert;

    [SerializeField]
    private GameObject objDontDestroy;

    [SerializeField]
    private PopupFogetPasswordManager FogetPassword;

    private SFS sfs;
    /// <summary>
    /// Set while a sign-in request is in flight and cleared by RspSignIn. RequestSignIn refuses to
    /// send a second request while it is set, and the download callbacks check it before retrying.
    /// </summary>
    private bool isRequestingSignIn;

    /// <summary>
    /// Username and Password keep the last values submitted for sign-in, so RspInit and the
    /// download callbacks can retry sign-in later without the view.
    /// </summary>
    private string JsonAssets = string.Empty,
        Username = string.Empty,
        Password = string.Empty;

    /// <summary>
    /// isPanelSignIn tracks which panel BtnParentOnClick shows. RspConfigPayment overwrites
    /// EnablePayment.
    /// </summary>
    private bool isPanelSignIn = true, EnablePayment = true;

    /// <summary>
    /// Passed to InitSmartfox when connecting.
    /// </summary>
    [SerializeField]
    private bool IsOnline = true;

    private void Start()
    {
        Init();
    }

    #region InitConfig
    [SerializeField]
    private InputField input1;

    /// <summary>
    /// True only when both image sets have finished downloading and the init config has been
    /// applied. Sign-in goes on to Login only while this holds.
    /// </summary>
    private bool IsOkLogin
    {
        get
        {
            return isFinishSpriteAvt && isFinishSpriteVip && IsFinishInitConfig;
        }
    }

    private bool IsFinishInitConfig;
    /// <summary>
    /// isRequestLogin records that the user has asked to sign in, so finished downloads know to
    /// continue the sign-in.
    /// </summary>
    private bool isRequestLogin, isFinishSpriteAvt, isFinishSpriteVip, isRequestingInit;
    private int EnablePaymentVippoint;
    private JSONNode NodeVersionPayment;

    private void RequestInit()
    {
        isRequestingInit = true;
        Debug.Log("+++ REQUEST INIT +++");

        API.Instance.RequestInit(RspInit);
    }

    private void RspInit(string _json)
    {
        Debug.Log("Da Init");
        isRequestingInit = false;
        // Parsing happens before the empty check, and only a non-empty body is acted on. An empty
        // response leaves IsFinishInitConfig false, so the next sign-in click requests init again.
        JSONNode nodeRsp = JSONNode.Parse(_json);
        Debug.Log("_RSP ASSETS_\n" + _json);
        if (string.IsNullOrEmpty(_json) == false)
        {
            // An off value of 1 shows the maintenance alert instead, and none of the config is
            // applied.
            if (nodeRsp["off"].AsInt == 1)
            {
                ShowMaintenance();
            }
            else
            {
                // Every setting is stored before IsFinishInitConfig is set, so IsOkLogin is never
                // true while the config is only half applied.
                RspConfigServer(nodeRsp["sfs"]);
                RspConfigExchange(nodeRsp);

                RspConfigPayment(
                    nodeRsp["payment_status"].AsInt == 1,
                    nodeRsp["version"],
                    nodeRsp["payment_vippoint"].AsInt
                );

                RspVippointSystem(nodeRsp["vippoint"]);
                // Each feature flag is on for any nonzero android value.
                GameHelper.EnableTopWeekEvent = (nodeRsp["show_config"]["topweek"]["android"].AsInt != 0);
                GameHelper.IsHaveArena = (nodeRsp["show_config"]["arena"]["android"].AsInt != 0);
                GameHelper.EnableCardWheel = (nodeRsp["show_config"]["card_wheel"]["android"].AsInt != 0);

                // SUKIEN - danh cho 1.5
                JSONNode nodeEvent = nodeRsp["show_config"]["events"];
                JSONNode nodeEvent_Count = new JSONNode();
                // Enumerating the keys of a separate MiniJSON copy lets entries be removed from
                // nodeEvent during the loop. An event is kept only if its android value is at
                // least API.Version. For example, with API.Version 15 an entry of 14 is removed
                // and an entry of 15 is kept.
                System.Collections.IDictionary events = MiniJSON.Json.Deserialize(nodeEvent.ToString()) as System.Collections.IDictionary;

                foreach (System.Collections.DictionaryEntry eventEntry in events)
                {
                    string key = eventEntry.Key.ToString();
                    if (nodeEvent[key]["android"].AsInt < API.Version)
                        nodeEvent.Remove(key);
                }

                GameHelper.nodeEventData = nodeEvent;

                IsFinishInitConfig = true;

                // If either image set is incomplete, the downloads start, and their callbacks
                // continue the sign-in. If both are already done, sign-in is requested straight
                // away with the stored credentials.
                if (isFinishSpriteAvt == false || isFinishSpriteVip == false)
                    RspAssets(nodeRsp["assets"]);
                else if (IsOkLogin)
                    RequestSignIn(Username, Password);
            }
        }
    }

    private void RspConfigServer(JSONNode _nodeSFS)
    {
        API.DomainSFS = _nodeSFS["ip"].Value;
        API.PortSFS = _nodeSFS["port"].AsInt;
    }

    /// <summary>
    /// Only stores the values. CheckConfigPayment makes the decision later, once sign-in has
    /// supplied the player's VIP points.
    /// </summary>
    private void RspConfigPayment(bool _enable, JSONNode _nodeVersion, int _vippoint)
    {
        EnablePayment = _enable;
        EnablePaymentVippoint = _vippoint;
        NodeVersionPayment = _nodeVersion;
        Debug.Log("ENABLE Payment: " + _enable + " _ VIPPOINT: " + _vippoint);
    }

    /// <summary>
    /// Payment is enabled only if each check passes in turn: the server switch is on, VIPPOINT
    /// reaches the required minimum, the android payment flag is 1, and the android version is at
    /// least API.Version. For example, a required 10 with VIPPOINT 8 disables it, and the later
    /// checks are skipped.
    /// </summary>
    private void CheckConfigPayment()
    {
        bool isPayment = EnablePayment;
        Debug.Log("ENABLE PAYMENT: " + isPayment);

        if (isPayment)
        {
            isPayment &= (EnablePaymentVippoint <= MyInfo.VIPPOINT);
            Debug.Log("ENABLE PAYMENT VIPPOINT: " + isPayment);

            if (isPayment)
            {
                JSONNode nodeVersion = NodeVersionPayment["android"];

                isPayment = nodeVersion["payment"].AsInt == 1;
                Debug.Log("ENABLE PAYMENT PLATFORM: " + isPayment);

                if (isPayment)
                    isPayment = nodeVersion["version"].AsInt >= API.Version;
            }
        }
        GameHelper.EnablePayment = isPayment;
    }

    /// <summary>
    /// Exchange is on only when exchange_status is 1 and the android version inside the version
    /// node is at least API.Version. Any other status leaves it off.
    /// </summary>
    private void RspConfigExchange(JSONNode _node)
    {
        bool exchangeIsOn = false;

        if (_node["exchange_status"].AsInt == 1)
        {
            JSONNode nodeVersion = _node["version"];
            exchangeIsOn = nodeVersion["android"]["version"].AsInt >= API.Version;
        }

        GameHelper.EnableExchange = exchangeIsOn;
    }

    private void RspAssets(JSONNode _nodeAssets)
    {
        Debug.Log("RSP ASSETS");

        // LINK
        // VIPPOINT
        JSONNode nodeStatic = _nodeAssets["static_content"];
        // Each link is the API domain joined to its relative path with a slash.
        DataHelper.LinkVipPoint = API.Instance.DOMAIN + "/" + nodeStatic["vippoint"].Value;
        DataHelper.LinkExchange = API.Instance.DOMAIN + "/" + nodeStatic["doithuong"].Value;
        DataHelper.AddLinkWebView((int)GAMEID.TLMN, nodeStatic["game_tienlen"].Value);
        DataHelper.AddLinkWebView((int)GAMEID.XiTo, nodeStatic["game_xito"].Value);
        DataHelper.AddLinkWebView((int)GAMEID.MauBinh, nodeStatic["game_binh"].Value);
        DataHelper.AddLinkWebView((int)GAMEID.Phom, nodeStatic["game_phom"].Value);
        DataHelper.AddLinkWebView((int)GAMEID.TaiXiu, nodeStatic["game_taixiu"].Value);

        // AVATAR
        JSONNode nodeAvatar = _nodeAssets["avatar"];
        // Every download callback increments this shared counter. Whichever callback brings it to
        // the list length marks the avatars done, whatever order they arrive in. Failed downloads
        // count too, because their callback receives a null sprite. An empty list starts no
        // downloads, so isFinishSpriteAvt stays false.
        int countAvatar = 0;
        for (int i = 0; i < nodeAvatar.Count; i++)
        {
            string _nameAvatar = nodeAvatar[i].Value;
            ApiHelper.Instance.CallBack(_nameAvatar, API.PREFIX_AVT + _nameAvatar, (_name, _spr) =>
            {
                countAvatar++;
                DataHelper.AddAvatar(_name, _spr);

                if (countAvatar == nodeAvatar.Count)
                {
                    isFinishSpriteAvt = true;

                    // A sign-in that was waiting on images resumes here. The isRequestingSignIn
                    // check keeps a second request from going out while one is pending.
                    if (isRequestLogin && IsOkLogin)
                    {
                        Debug.Log("=== Avatar => Login ===");
                        if (isRequestingSignIn == false)
                            RequestSignIn(Username, Password);
                    }
                }
            });
        }

        // VIPPOINT
        JSONNode nodeVippoint = _nodeAssets["vippoint"];
        int countVip = 0;
        for (int i = 0; i < nodeVippoint.Count; i++)
        {
            string _url = nodeVippoint[i].Value;
            // Copying i into _level gives each callback its own index, since the for-loop variable
            // is shared across iterations. VIP level n therefore gets the nth URL.
            int _level = i;
            ApiHelper.Instance.CallBack(_level, API.PREFIX_VIPPOINT + _url, (_vipLevel, _spr) =>
            {
                countVip++;

                DataHelper.AddVip(_vipLevel, _spr);

                // Same completion rule as the avatars: the last download to arrive, not the last
                // one requested, completes the set.
                if (countVip == nodeVippoint.Count)
                {
                    isFinishSpriteVip = true;

                    if (isRequestLogin && IsOkLogin)
                    {
                        Debug.Log("=== Vippoint => Login ===");
                        if (isRequestingSignIn == false)
                            RequestSignIn(Username, Password);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Collects each entry's min in server order, so index i of the list holds the threshold of
    /// entry i.
    /// </summary>
    private void RspVippointSystem(JSONNode _nodeVippoint)
    {
        List<int> vipPointConfig = new List<int>();

        for (int i = 0; i < _nodeVippoint.Count; i++)
        {
            int min = _nodeVippoint[i]["min"].AsInt;
            vipPointConfig.Add(min);
        }

        GameHelper.SetVipPointConfig(vipPointConfig);
    }

    private void ShowMaintenance()
    {
        // Shared by the init, sign-up and forgot-password paths. The alert is given
        // Application.Quit as its callback.
        popupAlert.Show("Máy chủ đang được bảo trì. Vui lòng quay lại sau.", Application.Quit);
    }
    #endregion

    /// <summary>
    /// Runs from Start. It resets the image flags, fills the sign-in fields with the saved
    /// credentials and initialises the popups. The rest runs only while DontDestroyManager.instance
    /// is unset, so returning to this scene after it is set skips instantiating objDontDestroy and
    /// the notification setup.
    /// </summary>
    private void Init()
    {
        isFinishSpriteAvt = isFinishSpriteVip = false;
        sfs = SFS.Instance;
        View.Init(this);
        View.ShowInfoSignIn(GameHelper.GetUsername(), GameHelper.GetPass());

        popupAlert.Init();
        FogetPassword.Init();

        if (DontDestroyManager.instance)
            return;

        GameObject dontDestroy = Instantiate(objDontDestroy);
        /*==================ONESIGNAL==================*/
        OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);

        string onesignalId = "YOUR_ONESIGNAL_APP_ID";

        // Both handlers are registered before EndInit. Notifications that arrive while the app is
        // in focus are shown as system notifications.
        OneSignal.StartInit(onesignalId)
          .HandleNotificationReceived(HandleNotificationReceived)
          .HandleNotificationOpened(HandleNotificationOpened)
          .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification)
          .EndInit();
        /*===============================================*/
    }

    /// <summary>
    /// Sends a fresh init request before opening the forgot-password popup. Only the response's off
    /// flag is read, and none of it is applied as config.
    /// </summary>
    public void BtnFogetPasswordOnClick()
    {
        PlaySound("Sounds/Common/Click");
        API.Instance.RequestInit(_json =>
        {
            JSONNode resNode = JSONNode.Parse(_json);
            if (resNode["off"].AsInt == 1)
            {
                ShowMaintenance();
            }
            else
            {
                FogetPassword.Show();
            }
        });
    }

    private void PlaySound(string _sound)
    {
        SoundManager.PlaySound(_sound);
    }

    private void SaveAvatar(string _name)
    {
        // LOAD - ASSETS
        string url = API.PREFIX_AVT + _name;

        StartCoroutine(GameHelper.Thread(url, _spr => DataHelper.AddAvatar(_name, _spr)));
    }

    public void OnLoginSFS()
    {
        GameHelper.ChangeScene(GameScene.HomeScene);
    }

    /// <summary>
    /// Toggles between the sign-in and sign-up panels. The caption names the other panel, so it
    /// offers sign-up while sign-in is showing.
    /// </summary>
    public void BtnParentOnClick()
    {
        isPanelSignIn = !isPanelSignIn;

        View.SetEnablePanel(isPanelSignIn);
        View.ShowTextParent(isPanelSignIn ? "- Đăng ký -" : "- Đăng nhập -");
        PlaySound("Sounds/Common/Click");
    }

    /// <summary>
    /// Stores the credentials for later retries and shows the loading overlay first. Without init
    /// config, sign-in waits for init and the image downloads. With it, the request goes out at
    /// once.
    /// </summary>
    public void BtnSignInOnClick(string _uname, string _pass)
    {
        Debug.Log("===== SignIn OnClick =====");
        Username = _uname;
        Password = _pass;

        PlaySound("Sounds/Common/Click");
        isRequestLogin = true;
        LoadingManager.Instance.ENABLE = true;

        if (IsFinishInitConfig == false)
        {
            Debug.Log("Chua Init, INIT thoi!");
            RequestInit();
        }
        else
        {
            Debug.Log("Init roi, dang nhap thoi");
            RequestSignIn(_uname, _pass);
        }
    }

    /// <summary>
    /// Reached only from RspSignIn once config, images and sign-in are all done. Payment is decided
    /// here because it needs the VIPPOINT that sign-in supplies.
    /// </summary>
    private void Login()
    {
        CheckConfigPayment();
        SFS.Instance.InitSmartfox(IsOnline);
    }

    /// <summary>
    /// Returns early while a request is outstanding. Otherwise it hides the overlay and checks the
    /// fields in order, showing only the first rule that fails. When all checks pass, it sends the
    /// request, saves the credentials through GameHelper and shows the overlay again. Example: a
    /// 5-character username fails the minimum check, and the password is never examined.
    /// </summary>
    private void RequestSignIn(string _uname, string _pass)
    {
        if (isRequestingSignIn)
        {
            Debug.Log("Ko dang nhap dc - IsRequestingSignIn");
            return;
        }

        View.ShowErrorSignIn(string.Empty);
        LoadingManager.Instance.ENABLE = false;

        if (string.IsNullOrEmpty(_uname))
        {
            View.ShowErrorSignIn("Chưa nhập tài khoản");
        }
        else if (_uname.Length < MIN_CHAR_USERNAME)
        {
            View.ShowErrorSignIn("Tên đăng nhập chứa ít nhất " + MIN_CHAR_USERNAME + " ký tự.");
        }
        else if (_uname.Length > MAX_CHAR_USERNAME)
        {
            View.ShowErrorSignIn("Tên đăng nhập chứa nhiều nhất " + MAX_CHAR_USERNAME + " ký tự.");
        }
        else if (_uname.Contains(" "))
        {
            View.ShowErrorSignIn("Tài khoản chứa ký tự đặc biệt");
        }
        else if (string.IsNullOrEmpty(_pass))
        {
            View.ShowErrorSignIn("Chưa nhập mật khẩu");
        }
        else if (_pass.Length < MIN_CHAR_PASSWORD)
        {
            View.ShowErrorSignIn("Mật khẩu chứa ít nhất " + MIN_CHAR_PASSWORD + " ký tự.");
        }
        else if (_pass.Length > MAX_CHAR_PASSWORD)
        {
            View.ShowErrorSignIn("Mật khẩu chứa nhiều nhất " + MAX_CHAR_PASSWORD + " ký tự.");
        }
        else
        {
            isRequestingSignIn = true;
            Debug.Log("**** Request API SignIn");
            Debug.Log(_uname);

            API.Instance.RequestSignIn(_uname, _pass, RspSignIn);

            GameHelper.SaveUsername(_uname);
            GameHelper.SavePass(_pass);
            LoadingManager.Instance.ENABLE = true;
        }
    }

    /// <summary>
    /// The in-flight flag is cleared first, so a retry is possible after any outcome. Errors hide
    /// the overlay and leave the user on the form. Success copies the profile into MyInfo and then
    /// continues according to the init state.
    /// </summary>
    private void RspSignIn(string _json)
    {
        //接口返回错误,平台判断账号重复, 形如： {"code":601,"message":"Tên đăng nhập đã đăng ký"}
        isRequestingSignIn = false;
        JSONNode nodeRsp = JSONNode.Parse(_json);
        View.ShowTest(nodeRsp.ToString());

        if (nodeRsp[KEY_CODE].AsInt == 601)
        {
            View.ShowErrorSignIn("Tài khoản đã tồn tại");
            LoadingManager.Instance.ENABLE = false;
        }

        else if (nodeRsp[KEY_CODE].AsInt == 401)
        {
            View.ShowErrorSignIn("Tên đăng nhập hoặc mật khẩu không đúng.");
            LoadingManager.Instance.ENABLE = false;
        }
        else if (nodeRsp[KEY_CODE].AsInt != 0)
        {
            View.ShowErrorSignIn(nodeRsp["message"].Value);
            LoadingManager.Instance.ENABLE = false;
        }
        else
        {
            // int.Parse and long.Parse throw on an empty or non-numeric value. A success response
            // that lacks any of these fields therefore ends the handler before Login.
            GameHelper.IsHaveBonusDaily = long.Parse(nodeRsp["bonus"]["daily_vip"]["chip"].Value);
            MyInfo.NAME = nodeRsp["username"].Value;
            MyInfo.CHIP = long.Parse(nodeRsp["items"]["chip"].Value);
            MyInfo.GOLD = long.Parse(nodeRsp["items"]["gold"].Value);
            MyInfo.VIPPOINT = int.Parse(nodeRsp["items"]["vippoint"].Value);
            MyInfo.AvatarName = nodeRsp["avatar"].Value;
            MyInfo.TOKEN = nodeRsp["token"]["key"].Value;
            MyInfo.EXPIRED = nodeRsp["token"]["expired_at"].Value;
            MyInfo.FULLNAME = nodeRsp["info"]["fullname"].Value;
            MyInfo.PHONE = nodeRsp["info"]["phone"].Value;
            MyInfo.EMAIL = nodeRsp["info"]["email"].Value;
            MyInfo.CMND = nodeRsp["info"]["cmnd"].Value;
            MyInfo.ID = nodeRsp["id"].Value;
            print("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX: " + MyInfo.ID);
            MyInfo.UNREAD_INBOX = int.Parse(nodeRsp["unread_inbox"].Value);
            print("MyInfo.UNREAD_INBOX: " + MyInfo.UNREAD_INBOX);
            isRequestLogin = true;

            // No config yet starts init, whose completion requests sign-in again. When everything
            // is ready, it connects. When the config is ready but images are pending, it waits,
            // and the last download callback requests sign-in again.
            if (IsFinishInitConfig == false)
            {
                Debug.Log("___ LOGIN => INIT ASSETS ___");
                RequestInit();
            }
            else if (IsOkLogin)
            {
                Login();
            }
            else
            {
                Debug.Log(" Init va chua tai hinh kip => Nothing, cho` tai hinh xong => AutoLogin");
            }

        }
    }

    /// <summary>
    /// Like the forgot-password button, it checks for maintenance with an init request before
    /// validating and submitting.
    /// </summary>
    public void BtnSignUpOnClick(string _uname, string _pass, string _passConfirm)
    {
        PlaySound("Sounds/Common/Click");
        API.Instance.RequestInit(_json =>
        {
            JSONNode resNode = JSONNode.Parse(_json);
            if (resNode["off"].AsInt == 1)
            {
                ShowMaintenance();
            }
            else
            {
                SignUp(_uname, _pass, _passConfirm);
            }
        });
    }

    /// <summary>
    /// Applies the same rules in the same order as RequestSignIn, plus a matching confirmation.
    /// Both 500 and 601 from the server mean the account already exists. A response with a
    /// non-empty id counts as success: the view toggles panels, fills in the new credentials and
    /// clears the sign-up fields. The loading overlay is hidden after any response.
    /// </summary>
    private void SignUp(string _uname, string _pass, string _passConfirm)
    {
        View.ShowErrorSignUp(string.Empty);

        if (string.IsNullOrEmpty(_uname))
        {
            View.ShowErrorSignUp("Chưa nhập tài khoản");
        }
        else if (_uname.Length < MIN_CHAR_USERNAME)
        {
            View.ShowErrorSignUp("Tên đăng nhập chứa ít nhất " + MIN_CHAR_USERNAME + " ký tự");
        }
        else if (_uname.Length > MAX_CHAR_USERNAME)
        {
            View.ShowErrorSignUp("Tên đăng nhập chứa nhiều nhất " + MAX_CHAR_USERNAME + " ký tự");
        }
        else if (_uname.Contains(" "))
        {
            View.ShowErrorSignUp("Tài khoản chứa ký tự đặc biệt");
        }
        else if (string.IsNullOrEmpty(_pass))
        {
            View.ShowErrorSignUp("Chưa nhập mật khẩu");
        }
        else if (_pass.Length < MIN_CHAR_PASSWORD)
        {
            View.ShowErrorSignUp("Mật khẩu chứa ít nhất " + MIN_CHAR_PASSWORD + " ký tự");
        }
        else if (_pass.Length > MAX_CHAR_PASSWORD)
        {
            View.ShowErrorSignUp("Mật khẩu chứa nhiều nhất " + MAX_CHAR_PASSWORD + " ký tự");
        }
        else if (_pass.Equals(_passConfirm) == false)
        {
            View.ShowErrorSignUp("Xác thực mật khẩu sai");
        }
        else if (string.IsNullOrEmpty(_passConfirm))
        {
            View.ShowErrorSignUp("Xác thực mật khẩu sai");
        }
        else
        {
            API.Instance.RequestSignUp(_uname, _pass, _json =>
            {
                JSONNode nodeRsp = JSONNode.Parse(_json);

                //接口返回错误,平台方判断账号重复, 形如： {"code":601,"message":"Tên đăng nhập đã đăng ký"}
                if (nodeRsp[KEY_CODE].AsInt == 500)
                {
                    View.ShowErrorSignUp("Tài khoản đã tồn tại");
                }
                else if (nodeRsp[KEY_CODE].AsInt == 601)
                {
                    View.ShowErrorSignUp("Tài khoản đã tồn tại");
                }
                else if (!string.IsNullOrEmpty(nodeRsp["id"].Value))
                {
                    BtnParentOnClick();
                    View.ShowInfoSignIn(_uname, _pass);
                    View.ShowInfoSignUp(string.Empty, string.Empty, string.Empty);
                    View.ShowErrorSignIn("Đăng ký thành công");
                }
                LoadingManager.Instance.ENABLE = false;
            });
        }
    }

    /// <summary>
    /// Handles a sign-up response. A status of 500 shows that the account exists. A non-empty id
    /// clears the form and switches to the sign-in panel.
    /// </summary>
    private void RspSignUp(string _json)
    {
        //接口返回错误,平台方判断账号重复, 形如： {"code":601,"message":"Tên đăng nhập đã đăng ký"}
        JSONNode nodeRsp = JSONNode.Parse(_json);
        View.ShowTest(nodeRsp.ToString());

        if (nodeRsp[KEY_CODE].AsInt == 500)
        {
            View.ShowErrorSignUp("Tài khoản đã tồn tại!");
        }

        else if (!string.IsNullOrEmpty(nodeRsp["id"].Value))
        {
            View.ShowInfoSignUp(string.Empty, string.Empty, string.Empty);
            isPanelSignIn = true;
            View.SetEnablePanel(isPanelSignIn);
        }
    }

    /// <summary>
    /// Unlike BtnParentOnClick, this sets the panel from the toggle value, leaves isPanelSignIn
    /// unchanged and clears both error lines.
    /// </summary>
    public void ToggleSignInOnChange(bool _enable)
    {
        PlaySound("Sounds/Common/Click");
        View.SetEnablePanel(_enable);
        View.ShowErrorSignIn(string.Empty);
        View.ShowErrorSignUp(string.Empty);
    }

    /// <summary>
    /// Logs each server packet's command and parameters.
    /// </summary>
    public void OnSFSResponse(GamePacket param)
    {
        Debug.Log("RSP - Lobby - CMD _ " + param.cmd + " - " + param.param.ToJson());

        // CMD
        string cmd = param.cmd;

        switch (cmd)
        {
            case "4":
                break;
        }
    }

    #region =========ONESIGNAL===============
    /// <summary>
    /// Holds the last notification text or pressed button id, written by both handlers.
    /// </summary>
    static string extraMessage;

    // Gets called when the player opens the notification.
    public static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        OSNotificationPayload payload = result.notification.payload;
        string message = payload.body;
        string actionID = result.action.actionID;

        print("GameControllerExample:HandleNotificationOpened: " + message);
        extraMessage = "Notification opened with text: " + message;

        Dictionary<string, object> additionalData = payload.additionalData;

        if (additionalData != null)
        {
            Debug.Log("[HandleNotificationOpened] message " + message + ", additionalData: " + MiniJSON.Json.Serialize(additionalData));
        }
        else
        {
            Debug.Log("[HandleNotificationOpened] Additional Data == null");
        }


        // A pressed action button replaces the opened-text message.
        if (actionID != null)
            extraMessage = "Pressed ButtonId: " + actionID;
    }

    // Gets called when the player opens the app and receives a notification.
    // Gets called when your app is open and you receive a notification.
    // Gets called when your app is in the background or terminated and you receive a notification.
    static void HandleNotificationReceived(OSNotification notification)
    {
        OSNotificationPayload payload = notification.payload;
        string message = payload.body;
        print("GameControllerExample:HandleNotificationReceived: " + message);

        print("displayType: " + notification.displayType);

        extraMessage = "Notification received with text: " + message;
        Dictionary<string, object> additionalData = payload.additionalData;

        if (additionalData != null)
        {
            Debug.Log("[HandleNotificationReceived] message " + message + ", additionalData: " + MiniJSON.Json.Serialize(additionalData));
        }
        else
        {
            Debug.Log("[HandleNotificationReceived] Additional Data == null");
        }
    }
    #endregion

    #region Connect lost
    /// <summary>
    /// Shows a reconnect alert whose button only hides the alert.
    /// </summary>
    public void OnConnectionLost()
    {
        popupAlert.Show("Kết nối chưa ổn định, vui lòng đăng nhập lại", () =>
        {
            popupAlert.Hide();
        });
    }
    #endregion
}
