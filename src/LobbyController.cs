/*
 * Runs the lobby scene for the current game. On Awake it wires the popup callbacks, asks the
 * server for the room lists of all three tiers and shows the player's profile from MyInfo. Player
 * actions become GamePackets sent through SFS.Instance as room requests. Server replies come back
 * by name to OnSFSResponse, which dispatches on the command string. Room lists fill dictIdRoom and
 * the view, and a click on a room checks chips and password against that cache before a join is
 * sent. currentLevel, set by the tier toggles, decides which list a refresh asks for and the bet
 * range of new rooms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LobbyController : MonoBehaviour
{

    #region VARIABLE

    [SerializeField]
    private LobbyView View;
    [SerializeField]
    private PopupCreateRoom popupCreateRoom;
    [SerializeField]
    private PopupAlertManager popupAlert;
    [SerializeField]
    private PopupInvited popupInvited;
    [SerializeField]
    private PopupAchivementManager Achivement;
    [SerializeField]
    private PopupJoinGameManager popupJoinGame;
    [SerializeField]
    private LobbyDataHelper lobbyDataHelper;
    [SerializeField]
    private PopupModuleManager Module;
    [SerializeField]
    private PopupShopManager Shop;
    [SerializeField]
    private PopupEventManager Event;
    [SerializeField]
    private PopupInboxManager Inbox;
    [SerializeField]
    private PopupVipManager Vip;
    [SerializeField]
    private PopupInfomationManager popupInfoUser;

    [SerializeField] private BrowserOpener Browser;

    /// <summary>
    /// Filled by InitWebView from the game id and opened by the tutorial button that Module calls
    /// back.
    /// </summary>
    private string linkTutorial = string.Empty;

    /// <summary>
    /// Tier whose panel is shown: 1, 2 or 3, or 0 after a toggle turns off. It picks the list a
    /// refresh asks for and the bet ladder used when creating a room.
    /// </summary>
    private int currentLevel;
    /// <summary>
    /// Room id to room model, gathered from every tier's list. Entries are replaced but never
    /// removed, so ids from other tiers and earlier lists stay known to ItemRoomOnClick.
    /// </summary>
    private Dictionary<int, ItemRoomInfo> dictIdRoom;

    /// <summary>
    /// Current game id is showing in view.
    /// </summary>
    private int currentGid;

    #endregion

    private SFS sfs
    {
        get
        {
            return SFS.Instance;
        }
    }

    private void PlaySound(string _sound)
    {
        SoundManager.PlaySound(_sound);
    }

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // Cleared again only when a room-list reply (command "4") arrives.
        View.LOADING = true;
        currentLevel = 1;
        // Captured once here, so later scene changes after create or join go to the game chosen
        // before the lobby loaded.
        currentGid = GameHelper.currentGid;
        _screen = ScreenLobby.Lobby;

        dictIdRoom = new Dictionary<int, ItemRoomInfo>();

        // The create-room popup reports a slider index, not an amount; OnValueBetChange and
        // OkCreateRoom turn it into a bet through ValueBet.
        popupCreateRoom.Init(CancelCreateRoom, OkCreateRoom, OnValueBetChange);
        View.Init(this);

        View.ShowOrHideUnreadInbox();

        // Empties all three tier lists before any reply arrives, so each panel starts with no room
        // items.
        View.ClearEmptyRooms(1, 0);
        View.ClearEmptyRooms(2, 0);
        View.ClearEmptyRooms(3, 0);

        SetEnablePanelLevel(1);

        ShowNameLobby();
        // Each call sends its own "4" request, and each reply carries its own "rlv", so
        // LoadRoomsList fills the matching panel whatever order the replies arrive in. The first
        // reply to arrive clears the loading flag.
        RqRoomInfo(3);
        RqRoomInfo(2);
        RqRoomInfo(1);

        View.ShowInfoUser(MyInfo.NAME, Utilities.GetStringMoneyByLong(MyInfo.CHIP), Utilities.GetStringMoneyByLong(MyInfo.GOLD), MyInfo.WIN.ToString(), MyInfo.LOSE.ToString(), MyInfo.DRAW.ToString(), MyInfo.sprAvatar, DataHelper.GetVip(MyInfo.VIPPOINT));


        popupJoinGame.Init();
        popupAlert.Init();
        popupInvited.Init(BtnCancelInvitedOnClick, BtnOkInvitedOnClick);
        Achivement.Init(BackAchivementOnClick);
        Module.InitLobby(BtnTutorialOnClick);
        Shop.Init(UpdateInfoUser, BtnBackShopOnClick);
        Event.Init(BackEventOnClick);
        popupInfoUser.Init(BtnSaveInfoOnClick, BtnCloseInfoOnClick);

        View.SetEnablePanelFresher(true);

        // Hides the shared loading overlay now that the lobby is ready. The request methods below
        // turn it on again, and it goes off after an error reply or stays up until the scene
        // changes.
        LoadingManager.Instance.ENABLE = false;

        InitWebView();
    }

    private void InitWebView()
    {
        linkTutorial = DataHelper.GetLinkWebView(currentGid);
    }

    /// <summary>
    /// Passed to Module as a callback rather than wired to a button here.
    /// </summary>
    private void BtnTutorialOnClick()
    {
        GameHelper.OpenWebView(linkTutorial);
    }

    public void BtnAvatarOnClick()
    {
        PlaySound("Sounds/Common/Click");
        popupInfoUser.Show();
    }

    private void BtnSaveInfoOnClick()
    {
        PlaySound("Sounds/Common/Click");
        popupInfoUser.Hide();
        View.UpdateAvatar();
    }

    private void BtnCloseInfoOnClick()
    {
        PlaySound("Sounds/Common/Click");
        popupInfoUser.Hide();
        View.UpdateAvatar();
    }
    /// <summary>
    /// Also reached from NapOnClick after the VIP popup closes.
    /// </summary>
    private void BtnBackShopOnClick()
    {
        PlaySound("Sounds/Common/Click");
        View.SetEnablePanelUI(true);
        Shop.Hide();
    }

    /// <summary>
    /// Called back by the shop and on leaving the event popup, and after a "122" refresh, so chips,
    /// gold and VIP level are redrawn from MyInfo each time.
    /// </summary>
    private void UpdateInfoUser()
    {
        View.UpdateChipUser(MyInfo.CHIP, MyInfo.GOLD);
        View.ShowInfoUser(MyInfo.NAME, Utilities.GetStringMoneyByLong(MyInfo.CHIP), Utilities.GetStringMoneyByLong(MyInfo.GOLD), MyInfo.WIN.ToString(), MyInfo.LOSE.ToString(), MyInfo.DRAW.ToString(), MyInfo.sprAvatar, DataHelper.GetVip(MyInfo.VIPPOINT));
    }

    public void ModuleOnClick()
    {
        PlaySound("Sounds/Common/Click");
        Module.Show();
    }

    public void ExitOnClick()
    {
        PlaySound("Sounds/Common/Click");
        LoadingManager.Instance.ENABLE = true;
        // The loading overlay stays on until the "110" reply switches to the home scene, or until
        // an error reply turns it off.
        sfs.SendRoomRequest(new GamePacket("110"));
    }
    public void ShopOnClick()
    {
        PlaySound("Sounds/Common/Click");
        Shop.Show();
        View.SetEnablePanelUI(false);
    }

    public void BtnAchivementOnClick()
    {
        PlaySound("Sounds/Common/Click");
        Achivement.SetEnable(true);
        SetEnableContent(false);
        // The screen marker is set here, but BackAchivementOnClick does not change it back.
        _screen = ScreenLobby.Achivement;
    }

    private void BackAchivementOnClick()
    {
        View.SetEnablePanelUI(true);
        Achivement.SetEnable(false);
    }

    private void SetEnableContent(bool _enable)
    {
        View.SetEnablePanelUI(_enable);
    }
    /// <summary>
    /// Cancel Button on inviting pop-up is clicked
    /// </summary>
    private void BtnCancelInvitedOnClick()
    {
        PlaySound("Sounds/Common/Click");
        popupInvited.Hide();
    }

    /// <summary>
    /// Ok Button on inviting pop-up is clicked
    /// </summary>
    private void BtnOkInvitedOnClick(int _roomID, string _pass)
    {
        PlaySound("Sounds/Common/Click");
        // The invite popup signals a lack of chips with a room id of -1 instead of a real id, so
        // no join is sent.
        if (_roomID == -1)
        {
            popupAlert.Show("Số Chip không đủ. Vui lòng nạp thêm!", popupAlert.Hide);
            popupInvited.Hide();
        }
        else
        {
            RqJoinGameRoom(_roomID, _pass);
            LoadingManager.Instance.ENABLE = true;
        }
    }

    /// <summary>
    /// Parses an invite pushed by the server (command "45").
    /// </summary>
    private void RspInvited(GamePacket _param)
    {
        string _inviteData = _param.GetString("ivn");
        // The "ivn" string holds '#'-separated fields in this order: inviter name, room id,
        // password flag, host, required chips, chip balance and game name. With fewer than seven
        // fields the indexing below throws.
        string[] _arrData = _inviteData.Split('#');

        string _inviterName = _arrData[0];
        int _roomID = int.Parse(_arrData[1]);
        int _isPass = int.Parse(_arrData[2]);
        int _host = int.Parse(_arrData[3]);
        long _chipRequired = long.Parse(_arrData[4]);
        long _chipBalance = long.Parse(_arrData[5]);
        string _gameName = _arrData[6];

        popupInvited.Show(_inviterName, _roomID, _isPass, _host, _chipRequired, _chipBalance, _gameName);

    }

    private void ShowNameLobby()
    {
        View.ShowName(lobbyDataHelper.GetSpriteNameGame((GAMEID)GameHelper.currentGid));
    }

    /// <summary>
    /// Sends the same request as RqRoomInfo(currentLevel).
    /// </summary>
    private void GetListRoom()
    {
        GamePacket _packet = new GamePacket("4");
        _packet.Put("rlv", currentLevel);
        sfs.SendRoomRequest(_packet);
    }

    /// <summary>
    /// Click on Event buton
    /// </summary>
    public void EventOnClick()
    {
        PlaySound("Sounds/Common/Click");
        Event.Show();
        View.SetEnablePanelUI(false);
    }

    private void BackEventOnClick()
    {
        UpdateInfoUser();
        Event.Hide();
        View.SetEnablePanelUI(true);
    }



    /*
     Inbox
     */

    public void InboxOnClick()
    {
        PlaySound("Sounds/Common/Click");
        Inbox.Init(InboxExitOnClick);
        Inbox.Show();
    }

    private void InboxExitOnClick()
    {
        Inbox.Hide();
    }

    public void VipInfoOnClick()
    {
        PlaySound("Sounds/Common/Click");
        Vip.Init(VipExitOnClick);
        Vip.Show();
    }

    private void VipExitOnClick()
    {
        Vip.Hide();
    }

    /// <summary>
    /// Closes the VIP popup and opens the shop in its place, which also hides the lobby UI.
    /// </summary>
    public void NapOnClick()
    {
        PlaySound("Sounds/Common/Click");
        VipExitOnClick();
        ShopOnClick();
    }

    public void UuDaiOnClick()
    {
        print("UuDaiOnClick");
        PlaySound("Sounds/Common/Click");
        GameHelper.OpenWebView(DataHelper.LinkVipPoint);
    }

    /// <summary>
    /// Asks for one tier's room list. The reply is handled by OnSFSResponse under command "4".
    /// </summary>
    private void RqRoomInfo(int _level)
    {
        GamePacket _packet = new GamePacket("4");
        _packet.Put("rlv", _level);
        sfs.SendRoomRequest(_packet);
    }

    /// <summary>
    /// Turning a toggle off passes 0, which hides all three panels and sets currentLevel to 0.
    /// </summary>
    public void ToggleFresher(bool _enable)
    {
        SetEnablePanelLevel(_enable ? 1 : 0);
    }

    public void ToggleJunior(bool _enable)
    {
        SetEnablePanelLevel(_enable ? 2 : 0);
    }

    public void ToggleSenior(bool _enable)
    {
        SetEnablePanelLevel(_enable ? 3 : 0);
    }

    /// <summary>
    /// Set the current level. And show panel in view
    /// </summary>
    private void SetEnablePanelLevel(int _level)
    {
        View.SetEnablePanelFresher(_level == 1);
        View.SetEnablePanelJunior(_level == 2);
        View.SetEnablePanelSenior(_level == 3);
        // currentLevel is updated after the panels change, so RqRoomInfo, ValueBet and
        // RqCreateRoom all use the newly chosen tier.
        currentLevel = _level;
    }

    private void AddRoom(ItemRoomInfo _room)
    {
        // Replaces an existing entry, so a room seen again on a refresh gets its newer bet, player
        // count and password flag.
        if (dictIdRoom.ContainsKey(_room.ID))
        {
            dictIdRoom[_room.ID] = _room;
        }
        else
        {
            dictIdRoom.Add(_room.ID, _room);
        }
    }

    /// <summary>
    /// "pbl" holds rooms separated by '$', and each room has fields separated by '#': id, bet,
    /// required chips, playing count, password flag ("1" means yes), player name. An empty "pbl"
    /// is a tier with no rooms.
    /// </summary>
    private void LoadRoomsList(GamePacket param)
    {
        // Each room-list reply also carries the current chip balance, which overwrites MyInfo.CHIP
        // before any chip check in ItemRoomOnClick.
        long _chip = param.GetLong("chip");
        MyInfo.CHIP = _chip;
        View.ShowChip(_chip);

        int _roomLevel = param.GetInt("rlv");
        string _roomInfo = param.GetString("pbl");
        // RemoveEmptyEntries makes an empty "pbl" give zero rooms instead of one empty entry that
        // would fail to parse.
        string[] _arrRoomInfo = _roomInfo.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);

        // The tier is cleared before adding, so rooms missing from the new list disappear from the
        // view. Their entries stay in dictIdRoom.
        View.ClearEmptyRooms(_roomLevel, 0);

        for (int i = 0; i < _arrRoomInfo.Length; i++)
        {
            // A room needs at least six fields. For example "12#1000#5000#2#1#Nam" gives id 12,
            // bet 1000, required chips 5000, 2 playing, a password and player name Nam.
            string[] _roomData = _arrRoomInfo[i].Split('#');
            //create a model, add to dictionary  
            int roomId = int.Parse(_roomData[0]);
            long _roomBet = long.Parse(_roomData[1]);
            long _roomRequire = long.Parse(_roomData[2]);
            int _roomPlaying = int.Parse(_roomData[3]);
            bool _requirePassword = _roomData[4].Equals("1");
            string _playerName = _roomData[5];

            ItemRoomInfo room = new ItemRoomInfo(roomId, _roomBet, _roomRequire, _roomPlaying, GameHelper.currentGid, _requirePassword, _playerName);

            AddRoom(room);

            // The loop index is the item's position in the panel. A tier other than 1, 2 or 3 is
            // still cached but not shown.
            if (_roomLevel == 1)
            {
                View.AddItemRoomFresherView(i, room, _requirePassword, ItemRoomOnClick);
            }
            else if (_roomLevel == 2)
            {
                View.AddItemRoomJuniorView(i, room, _requirePassword, ItemRoomOnClick);
            }
            else if (_roomLevel == 3)
            {
                View.AddItemRoomSeniorView(i, room, _requirePassword, ItemRoomOnClick);
            }
        }
    }

    /// <summary>
    /// Shared by clicks on room items and by room ids typed into BtnEnterOnClick.
    /// </summary>
    private void ItemRoomOnClick(int _roomID)
    {
        if (dictIdRoom.ContainsKey(_roomID))
        {
            // A cached room is refused locally when the player's chips are below its requirement,
            // so no request is sent.
            if (MyInfo.CHIP < dictIdRoom[_roomID].ChipRequire)
            {
                popupAlert.Show("Số Chip không đủ. Vui lòng nạp thêm!", popupAlert.Hide);
            }
            else
            {
                if (dictIdRoom[_roomID].IsPass)
                {
                    //if room is pass, show popup password
                    popupJoinGame.Show(dictIdRoom[_roomID].ID, dictIdRoom[_roomID].Bet, dictIdRoom[_roomID].Host, RqJoinGameRoom);
                }
                else
                {
                    //create a request and send to sever  

                    RqJoinGameRoom(_roomID);
                }
            }
        }
        else
        {
            // An id not in the cache, such as one typed by hand, is sent as a join without any
            // check. The server answers with an error code, handled in RspError.
            RqJoinGameRoom(_roomID);
        }
    }

    /// <summary>
    /// Recomputes the displayed bet for the current tier each time the create-room slider index
    /// changes.
    /// </summary>
    private void OnValueBetChange(int _indexValue)
    {
        long valueBet = ValueBet(currentLevel, _indexValue);
        popupCreateRoom.ShowBetCurrent(Utilities.GetStringMoneyByLong(valueBet));
    }

    public void CreateRoomOnClick()
    {
        PlaySound("Sounds/Common/Click");
        popupCreateRoom.Show();
        // The popup opens at index 0, for example 1000 on tier 1.
        long valueBet = ValueBet(currentLevel, 0);
        popupCreateRoom.ShowBetCurrent(Utilities.GetStringMoneyByLong(valueBet));
    }

    private void CancelCreateRoom()
    {
        popupCreateRoom.Hide();
    }

    private void OkCreateRoom(string _password, int _indexValueBet)
    {
        // The bet comes from the slider index and currentLevel at the moment of confirming, not
        // from the text shown.
        RqCreateRoom(currentLevel, _password, ValueBet(currentLevel, _indexValueBet));
    }

    private void RqCreateRoom(int _level, string _password, long _bet)
    {
        GamePacket _packet = new GamePacket("3");
        _packet.Put("rlv", _level);
        _packet.Put("bm", _bet);
        // The password is sent even when empty, unlike a join.
        _packet.Put("pwr", _password);
        sfs.SendRoomRequest(_packet);
        LoadingManager.Instance.ENABLE = true;
    }

    /// <summary>
    /// Quick Game Button is clicked
    /// </summary>
    public void QuickGameOnClick()
    {
        PlaySound("Sounds/Common/Click");
        RqQuickGame();
    }

    private void RqQuickGame()
    {

        LoadingManager.Instance.ENABLE = true;
        GamePacket _packet = new GamePacket("121");
        sfs.SendRoomRequest(_packet);
    }

    private void RqJoinGameRoom(int roomId, string _pass = "")
    {
        // Logs only whether a password was given, masking its text.
        Debug.Log("PASS: " + (string.IsNullOrEmpty(_pass) ? string.Empty : "******"));
        GamePacket _packet = new GamePacket("7");
        _packet.Put("rid", roomId);
        // An empty password leaves out the "pwr" key entirely.
        if (!string.IsNullOrEmpty(_pass))
        {
            _packet.Put("pwr", _pass);
        }
        sfs.SendRoomRequest(_packet);
        LoadingManager.Instance.ENABLE = true;
    }

    /// <summary>
    /// Handles an id typed by the player.
    /// </summary>
    public void BtnEnterOnClick(string _roomID)
    {
        if (string.IsNullOrEmpty(_roomID))
        {
            return;
        }
        // Spaces are removed first, so "12 34" parses as 1234. Text that is not a number is only
        // logged.
        _roomID = _roomID.Replace(" ", string.Empty);

        Debug.Log("Text: " + _roomID);

        int roomID;

        bool parsed = int.TryParse(_roomID, out roomID);

        if (parsed)
        {
            ItemRoomOnClick(roomID);
        }
        else
        {
            Debug.Log("RoomID must be number");
        }
    }

    public void BtnRefreshOnClick()
    {
        PlaySound("Sounds/Common/Click");
        RqRoomInfo(currentLevel);
        // Set after the request is sent, and cleared when the "4" reply arrives.
        View.LOADING = true;
    }

    /// <summary>
    /// Invoked by name through SendMessage from SFS.OnExtensionResponse on the object tagged
    /// GameController.
    /// </summary>
    public void OnSFSResponse(GamePacket param)
    {
        Debug.Log("RSP - Lobby - CMD _ " + param.cmd + " - " + param.param.ToJson());
        switch (param.cmd)
        {
            case "4":
                LoadRoomsList(param);
                // "acv" needs three '#'-separated fields, or the indexing throws.
                string _achivement = param.GetString("acv");
                string[] _arrAchivement = _achivement.Split('#');
                View.ShowAchivement(_arrAchivement[0], _arrAchivement[1], _arrAchivement[2]);
                View.LOADING = false;
                break;

            case "3":
                // Create and join use the game id captured in Init. Only the server's success
                // reply leaves the lobby.
                GameHelper.ChangeScene(currentGid);
                break;

            case "7":
                GameHelper.ChangeScene(currentGid);
                break;

            // Quick game needs no handling here when it succeeds.
            case "121":
                break;

            case "45":
                RspInvited(param);
                break;

            // The overlay is turned off only here and in Init. Successful replies replace the
            // scene instead.
            case "-1":
                RspError(param);
                LoadingManager.Instance.ENABLE = false;
                break;
            case "110":
                GameHelper.ChangeScene(GameScene.HomeScene);
                break;
            case "122":
                RspRefreshUserInfo(param);
                break;
        }
    }

    private void RspRefreshUserInfo(GamePacket param)
    {
        MyInfo.CHIP = param.GetLong("chip");
        MyInfo.GOLD = param.GetLong("gold");
        // The VIP flag is raised only when the points actually differ, and then the new value is
        // stored.
        if (MyInfo.VIPPOINT != param.GetInt("vp"))
        {
            MyInfo.VIPPOINT = param.GetInt("vp");
            Debug.LogError("Rsp Refresh - CHANGE");
            GameHelper.IsChangeVippoint = true;
        }
        // Redraws the profile even when nothing changed.
        UpdateInfoUser();
    }

    /// <summary>
    /// Maps the "rs" code of a "-1" reply to a message. Any code other than 1 to 5 shows nothing,
    /// though the caller still hides the loading overlay.
    /// </summary>
    private void RspError(GamePacket _param)
    {
        int _errorCode = _param.GetInt("rs");
        switch (_errorCode)
        {
            case 1:
                // For codes 1 to 4, closing the alert also closes the join and invite popups and
                // reloads the current tier's list, so stale rooms go away.
                popupAlert.Show("Bàn chơi đã đầy", () =>
                {
                    HidePopupAlert();
                    popupJoinGame.Hide();
                    popupInvited.Hide();
                    RqRoomInfo(currentLevel);
                });
                // The password popup is hidden at once, without waiting for the alert to close.
                popupJoinGame.Hide();
                break;

            case 2:
                popupAlert.Show("Bàn chơi không tồn tại", () =>
                {
                    HidePopupAlert();
                    popupJoinGame.Hide();
                    popupInvited.Hide();
                    RqRoomInfo(currentLevel);
                });
                popupJoinGame.Hide();
                break;

            case 3:
                // When the create-room popup is open, the chip error is shown inside it and the
                // popup stays up for another bet.
                if (popupCreateRoom.IsEnable)
                {
                    popupCreateRoom.ShowError("Số Chip không đủ. Vui lòng nạp thêm!");
                }
                else
                {
                    popupAlert.Show("Số Chip không đủ. Vui lòng nạp thêm!", () =>
                    {
                        HidePopupAlert();
                        popupJoinGame.Hide();
                        popupInvited.Hide();
                        RqRoomInfo(currentLevel);
                    });
                }
                popupJoinGame.Hide();
                break;

            case 4:
                popupAlert.Show("Không tìm thấy bàn chơi phù hợp", () =>
                {
                    HidePopupAlert();
                    popupJoinGame.Hide();
                    popupInvited.Hide();
                    RqRoomInfo(currentLevel);
                });
                popupJoinGame.Hide();
                break;

            case 5:
                // A wrong password keeps the join popup open with the error, so the player can
                // retry without an alert.
                popupJoinGame.ShowError("Mật khẩu không chính xác");
                break;
        }
    }

    private void HidePopupAlert()
    {
        popupAlert.Hide();
    }

    /// <summary>
    /// Called by name from SFS when the connection drops. The only way out of the alert is back to
    /// the login scene.
    /// </summary>
    public void OnConnectionLost()
    {
        popupAlert.Show("Kết nối chưa ổn định, vui lòng đăng nhập lại", () => { GameHelper.ChangeScene(GameScene.LoginScene); });
    }

    /// <summary>
    /// On resume, asks the zone for fresh data. The "122" reply updates chips, gold and VIP points
    /// through RspRefreshUserInfo.
    /// </summary>
    private void OnApplicationPause(bool _pause)
    {
        if (!_pause)
        {
            sfs.SendZoneRefreshData();
        }
    }

    /// <summary>
    /// Turns a tier and a slider index into a bet amount. Tier 1 starts at 1000 for index 0, then
    /// steps by 2000 (20000/10), so index 3 gives 6000. Tier 2 steps by 3000 from 20000, so index 5
    /// gives 35000. Tier 3 steps by 5000 from 50000, so index 2 gives 60000. Any other tier,
    /// including 0, gives 0.
    /// </summary>
    private long ValueBet(int _level, int _valueIndex)
    {
        int ValueBegin = 0;
        int ValueFresher = 20000;
        int ValueJunior = 50000;

        if (_level == 1)
        {
            // Index 0 is special-cased because ValueBegin + step × 0 would be 0.
            if (_valueIndex == 0)
            {
                return 1000;
            }
            int _step = (ValueFresher - ValueBegin) / 10;
            return (ValueBegin + (_step * _valueIndex));
        }
        if (_level == 2)
        {
            int _step = (ValueJunior - ValueFresher) / 10;
            return (ValueFresher + (_step * _valueIndex));
        }
        if (_level == 3)
        {
            int _step = 5000;
            return (ValueJunior + (_step * _valueIndex));
        }
        return 0;
    }

    private enum ScreenLobby
    {
        Lobby,
        Achivement
    }

    private ScreenLobby _screen;
}
