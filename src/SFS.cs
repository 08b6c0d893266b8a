/*
 * Keeps one persistent SmartFox client for the whole app. Instance finds or creates the only SFS
 * object, which survives scene loads, and Update pumps the client's queued events every frame.
 * InitSmartfox must run before any send, since it creates the client, registers the handlers and
 * connects. A successful connection sends the login, and the login turns on lag monitoring.
 * Extension replies, public messages and connection loss are forwarded by name to the object
 * tagged GameController, so each scene's controller receives them through methods such as
 * OnSFSResponse.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

public class SFS : MonoBehaviour
{
    [SerializeField]
    private const string ZONE_NAME = "GameCC";
    private static SFS instance;

    /// <summary>
    /// Null until InitSmartfox runs. Ping, LogOut and all the send methods use it without a check.
    /// </summary>
    private SmartFox sfs;

    private GameObject objModule;

    private string HOST
    {
        get
        {
            return API.DomainSFS;
        }
    }
    private int PORT
    {
        get
        {
            return API.PortSFS;
        }
    }

    /// <summary>
    /// Creates a new GameObject on first use when none exists. That object's Awake then registers
    /// it and keeps it across scenes.
    /// </summary>
    public static SFS Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SFS");
                instance = go.AddComponent<SFS>();
            }

            return instance;
        }
    }

    void Awake()
    {
        // Keeps the app and the screen awake so the connection keeps being serviced while in the
        // background.
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // A second SFS object destroys itself and leaves instance to the first.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(this.gameObject);
    }

    void Update()
    {
        if (sfs != null)
        {
            // SmartFox handlers run only inside ProcessEvents, so every callback below runs on
            // Unity's main thread, once per frame.
            sfs.ProcessEvents();
        }
    }

    private void OnApplicationQuit()
    {
        if ((sfs != null) && (sfs.IsConnected))
        {
            sfs.RemoveAllEventListeners();
            sfs.Disconnect();
        }
    }

    public void Ping()
    {
        sfs.Send(new PingPongRequest());
    }

    public void LogOut()
    {
        sfs.Send(new LogoutRequest());
    }

    /// <summary>
    /// Request to joins lobby room and enter a game room
    /// </summary>
    public void RequestJoinGameLobbyRoom(int gid)
    {
        // Set before sending, so the lobby scene reads the new game id when it starts.
        GameHelper.currentGid = gid;

        // TaiXiu uses its own command "1" without a game id. Other games send "5" with "gid".
        if (gid == (int)GAMEID.TaiXiu)
        {
            GamePacket _packet = new GamePacket("1");
            SendZoneRequest(_packet);
        }
        else
        {
            GamePacket _packet = new GamePacket("5");
            _packet.Put("gid", gid);
            SendZoneRequest(_packet);
        }
    }

    void OnDestroy()
    {
        if (sfs == null)
            return;
        sfs.RemoveAllEventListeners();
        sfs.Disconnect();
    }

    /*
     *
     * Handling event and Smart Fox respone
     * 
    */

    /// <summary>
    /// Connect to Server and login, need to call after init
    /// </summary>
    public void InitSmartfox(bool _isOnline = true)
    {
        // Each call builds a new client and registers the handlers again.
        sfs = new SmartFox(true);

        // Listen some core events  
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        sfs.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
        sfs.AddEventListener(SFSEvent.LOGOUT, OnLogOut);
        sfs.AddEventListener(SFSEvent.PING_PONG, OnPingPong);

        if (_isOnline)
        {
            Debug.Log(string.Format("{0} - {1}", HOST, PORT));

            //Connect online build
            sfs.Connect(HOST, PORT);
        }
        else
        {
            //Connect local host debug
            sfs.Connect("127.0.0.1", 9933);
        }
    }

    /// <summary>
    /// Lag updates exist only after EnableLagMonitor in OnLogin. The Module-tagged object is looked
    /// up once it exists, then cached, and gets the lag value as text through ShowPing.
    /// </summary>
    void OnPingPong(BaseEvent evt)
    {
        if (objModule == null)
        {
            objModule = GameObject.FindGameObjectWithTag("Module");
        }
        if (objModule != null)
        {
            objModule.SendMessage("ShowPing", evt.Params["lagValue"].ToString());
        }
    }

    void OnLogOut(BaseEvent evt)
    {
        GameHelper.ChangeScene(GameScene.LoginScene);
    }

    /// <summary>
    /// OnConnection callback
    /// </summary>
    /// <param name="evt">Evt.</param>
    private void OnConnection(BaseEvent evt)
    {
        Debug.Log("OnConnection " + (bool)evt.Params["success"]);
        if ((bool)evt.Params["success"])
        {
            //send to login with information
            sfs.Send(new LoginRequest(MyInfo.ID, MyInfo.TOKEN, ZONE_NAME));
        }
        else // When something goes wrong, like server is not listening.  
        {
            LoadingManager.Instance.ENABLE = false;
            print("Connect error, reason: " + evt.Params["errorMessage"]);
        }
    }

    /// <summary>
    /// OnConnectionLost callback
    /// </summary>
    /// <param name="evt">Evt.</param>
    private void OnConnectionLost(BaseEvent evt)
    {
        //show notice
        // reason returned in this event can be one of the following constants:
        // - ClientDisconnectionReason.IDLE
        // - ClientDisconnectionReason.KICK
        // - ClientDisconnectionReason.BAN
        // - ClientDisconnectionReason.MANUAL
        // - ClientDisconnectionReason.UNKNOWN
        print("Connect error, reason: " + evt.Params["reason"]);
        GameObject.FindGameObjectWithTag("GameController").SendMessage("OnConnectionLost");

        LoadingManager.Instance.ENABLE = false;
    }

    /// <summary>
    /// OnLogin
    /// </summary>
    private void OnLogin(BaseEvent evt)
    {
        Debug.Log("OnLogin");

        sfs.EnableLagMonitor(true);

        // Records the server-side user id before notifying the scene controller through
        // OnLoginSFS.
        MyInfo.SFS_ID = ((User)evt.Params["user"]).Id;

        GameObject.FindGameObjectWithTag("GameController").SendMessage("OnLoginSFS");

        print("Login Success with sfs id: " + MyInfo.SFS_ID);
    }

    /// <summary>
    /// OnLoginError
    /// </summary>
    private void OnLoginError(BaseEvent evt)
    {
        Debug.Log("Loggin fail");
        print("Connect error, reason: " + evt.Params["errorMessage"]);
    }

    /// <summary>
    /// OnExtensionResponse
    /// </summary>
    private void OnExtensionResponse(BaseEvent evt)
    {
        // Wraps the command and payload into a GamePacket, which is the only form the scene
        // controllers receive.
        string _cmd = (string)evt.Params["cmd"];

        SFSObject _data = (SFSObject)evt.Params["params"];

        GamePacket param = new GamePacket(_cmd, _data);

        GameObject.FindGameObjectWithTag("GameController").SendMessage("OnSFSResponse", param);
    }

    public void SendZoneRequest(GamePacket packet)
    {
        sfs.Send(new ExtensionRequest(packet.cmd, packet.param));
    }

    public void SendRoomRequest(GamePacket packet)
    {
        // Targets the last joined room, so the room's extension handles the command.
        // SendZoneRequest sends with no room for zone-level commands.
        sfs.Send(new ExtensionRequest(packet.cmd, packet.param, sfs.LastJoinedRoom));
    }

    public void SendZoneRefreshData()
    {
        // Command "122" with an empty payload. Its reply reaches the scene controller's
        // OnSFSResponse like any other.
        sfs.Send(new ExtensionRequest("122", new SFSObject()));
    }

    public void SendPublicMsg(string _msg)
    {
        sfs.Send(new PublicMessageRequest(_msg, new SFSObject(), sfs.LastJoinedRoom));
    }

    private void OnPublicMessage(BaseEvent evt)
    {
        string _msg = (string)evt.Params["message"];
        GameObject.FindGameObjectWithTag("GameController").SendMessage("OnPublicMsg", _msg);
    }

    void OnAdminMessage(BaseEvent evt)
    {
        string _data = (string)evt.Params["message"];

        // Admin messages are "type#text". The type must parse as an integer, and text after a
        // second '#' is dropped.
        string[] _arrInfo = _data.Split('#');
        int _type = int.Parse(_arrInfo[0]);

        PopupNotifyManager.Instance.Show(_type, _arrInfo[1]);
    }
}
