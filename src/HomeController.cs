/*
 * Drives the home screen: on Awake it hands each popup the handlers it calls back into, shows the
 * player's name and balances, and raises one-time alerts. Button handlers open and close popups,
 * usually hiding the main panel while a full-screen popup is up. Server replies arrive through
 * OnSFSResponse, which switches on the packet command, while arena data comes back as JSON through
 * API callbacks. Balances live in MyInfo, and the CHIP, GOLD and VIPPOINT properties read and
 * write it directly, so every redraw shows the shared values. GameHelper.currentGid must be set
 * before a join request, because the reply only changes scene by that stored id.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Home controller.
/// </summary>
public class HomeController : MonoBehaviour {
    /// <summary>
    /// The view.
    /// </summary>
    [SerializeField] HomeView View;
    /// <summary>
    /// The popup alert.
    /// </summary>
    [SerializeField] PopupAlertManager popupAlert;
    /// <summary>
    /// The popup full.
    /// </summary>
    [SerializeField] PopupFullManager popupFull;
    /// <summary>
    /// The popup invited.
    /// </summary>
    [SerializeField] PopupInvited popupInvited;
    /// <summary>
    /// The achivement.
    /// </summary>
    [SerializeField] PopupAchivementManager Achivement;
    /// <summary>
    /// The info user.
    /// </summary>
    [SerializeField] PopupInfomationManager InfoUser;
    /// <summary>
    /// The module.
    /// </summary>
    [SerializeField] PopupModuleManager Module;
    /// <summary>
    /// The shop.
    /// </summary>
    [SerializeField] PopupShopManager Shop;
    /// <summary>
    /// The event.
    /// </summary>
    [SerializeField] PopupEventManager Event;
    /// <summary>
    /// The inbox.
    /// </summary>
    [SerializeField] PopupInboxManager Inbox;
    /// <summary>
    /// The vip.
    /// </summary>
    [SerializeField] PopupVipManager Vip;
    /// <summary>
    /// The card wheel.
    /// </summary>
    [SerializeField] PopupCardWheelManager CardWheel;
    /// <summary>
    /// The exchange.
    /// </summary>
    [SerializeField] PopupExchangeManager Exchange;
    /// <summary>
    /// The arena.
    /// </summary>
    [SerializeField] PopupArenaManager Arena;

    #region Return Function
    /// <summary>
    /// The screen.
    /// </summary>
    ScreenHome _screen;

    /// <summary>
    /// Shorthand for the SFS singleton, used to send zone requests.
    /// </summary>
    SFS sfs
    {
        get
        {
            return SFS.Instance;
        }
    }
    #endregion

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        Init();
    }

    /// <summary>
    /// These fields only cache the last value; the properties below reload them from MyInfo on
    /// every read.
    /// </summary>
    long chip;
    long gold;
    int vippoint;
    /// <summary>
    /// Setting CHIP to 500 also sets MyInfo.CHIP to 500, so other screens reading MyInfo see the
    /// new balance.
    /// </summary>
    long CHIP
    {
        get
        {
            chip = MyInfo.CHIP;
            return chip;
        }
        set
        {
            chip = MyInfo.CHIP = value;
        }
    }

    long GOLD
    {
        get
        {
            gold = MyInfo.GOLD;
            return gold;
        }
        set
        {
            gold = MyInfo.GOLD = value;
        }
    }
    int VIPPOINT
    {
        get
        {
            vippoint = MyInfo.VIPPOINT;
            return vippoint;
        }
        set
        {
            vippoint = MyInfo.VIPPOINT = value;
        }
    }

    /// <summary>
    /// Formats the cash.
    /// </summary>
    /// <returns>The cash.</returns>
    /// <param name="_value">Value.</param>
    private string FormatCash(long _value)
    {
        return Utilities.GetStringMoneyByLong(_value);
    }

    /// <summary>
    /// Plaies the sound.
    /// </summary>
    /// <param name="_sound">Sound.</param>
    private void PlaySound(string _sound)
    {
        SoundManager.PlaySound(_sound);
    }

    #region Init
    /// <summary>
    /// Each popup is given its callbacks here, before any of them can be shown by a button.
    /// </summary>
    private void Init()
    {
        this._screen = ScreenHome.Home;

        this.View.Init(this);
        this.View.ShowOrHideUnreadInbox();
        this.View.ShowInfoUser(MyInfo.NAME, this.FormatCash(this.CHIP), this.FormatCash(this.GOLD), MyInfo.AvatarName, MyInfo.VIPPOINT);
        this.popupInvited.Init(this.BtnCancelInvitedOnClick, this.BtnOkInvitedOnClick);
        this.Achivement.Init(this.BackAchivementOnClick);
        this.popupAlert.Init();
        this.popupFull.Init();
        this.Module.InitHome(this.LogOutOnClick);
        this.Shop.Init(UpdateInfoUser, this.BtnBackShopOnClick);
        this.Event.Init(BackEventOnClick);
        this.Exchange.Init(OnExChanged, OnBackExchange);
        // The arena close action is the popup's own Hide, so closing it needs no handler in this
        // class.
        this.Arena.Init(Arena.Hide, BtnRegisterArenaOnClick, BtnStartArenaOnClick, BtnFinishArenaOnClick);
        this.InfoUser.Init(BtnSaveInfoOnClick, BtnCloseInfoOnClick);
        this.CardWheel.Init(BtnBackCardWheelOnClick);
        // The "First" key defaults to 0, so this prompt appears only until the flag is stored as 1
        // on this device; its button opens the user info popup.
        if (PlayerPrefs.GetInt("First", 0) == 0)
        {
            popupAlert.Show("Cập nhật thông tin để bảo mật tài khoản của bạn.", () =>
            {
                this.InfoUser.Show();
                this.popupAlert.Hide();
            });
            PlayerPrefs.SetInt("First", 1);
        }
        // Turns off the loading overlay that join and arena requests turn on.
        LoadingManager.Instance.ENABLE = false;
        this.View.SetEnableArena(GameHelper.IsHaveArena);
        // RspRefreshUserInfo sets this flag when the VIP point total changes, so the exchange data
        // is reloaded when the home screen starts.
        if (GameHelper.IsChangeVippoint)
        {
            this.Exchange.ResponseAPI();
        }
        // IsHaveBonusDaily holds the bonus chip amount; resetting it to 0 after showing keeps the
        // alert from appearing again on the next visit.
        if (GameHelper.IsHaveBonusDaily > 0 )
        {
            //Hiển thị nhận quà hàng ngày
            popupAlert.Show($"Quà tặng VIP mỗi ngày\n{GameHelper.IsHaveBonusDaily} chip",popupAlert.Hide);
            GameHelper.IsHaveBonusDaily = 0;
        }
       
        this.View.SetEnableExchange(GameHelper.EnableExchange);
        this.View.SetEnableCardWheel(GameHelper.EnableCardWheel);
    }
    public void BtnExchangeOnClick()
    {
        this.Exchange.Show();
    }
    /// <summary>
    /// Called by the exchange popup after an exchange; the two-argument ShowInfoUser redraws only
    /// chip and gold from MyInfo.
    /// </summary>
    void OnExChanged(string _msg)
    {
        this.popupAlert.Show(_msg, () =>
        {
            this.popupAlert.Hide();
        });
        this.View.ShowInfoUser(Utilities.GetStringMoneyByLong(CHIP), Utilities.GetStringMoneyByLong(GOLD));
    }
    void OnBackExchange()
    {
        this.Exchange.Hide();
    }
    void BtnBackShopOnClick()
    {
        PlaySound("Sounds/Common/Click");
        this.Shop.Hide();
        this.View.SetEnablePanelUI(true);
    }
    /// <summary>
    /// Swaps the info popup for the shop and hides the main panel, which BtnBackShopOnClick shows
    /// again.
    /// </summary>
    void BtnShopInfoOnClick()
    {
        PlaySound("Sounds/Common/Click");
        this.InfoUser.Hide();
        Shop.Show();
        this.View.SetEnablePanelUI(false);
    }
    /// <summary>
    /// The card wheel can change balances, so they are redrawn before the popup closes.
    /// </summary>
    void BtnBackCardWheelOnClick()
    {
        PlaySound("Sounds/Common/Click");
        UpdateInfoUser();
        this.CardWheel.Hide();
    }
    #endregion

    /// <summary>
    /// Requests the join game lobby room.
    /// </summary>
    /// <param name="gid">Gid.</param>
    public void RequestJoinGameLobbyRoom(int gid)
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // The gid is stored first because the "7" reply changes scene by GameHelper.currentGid.
        GameHelper.currentGid = gid;
        SFS.Instance.RequestJoinGameLobbyRoom(gid);
        LoadingManager.Instance.ENABLE = true;
    }

    #region Achivement
    public void BtnAchivementOnClick()
    {
        this.PlaySound("Sounds/Common/Click");

        this.Achivement.SetEnable(true);
        // The main panel stays hidden while achievements show, until BackAchivementOnClick
        // restores it.
        SetEnableContent(false);

        this._screen = ScreenHome.Achivement;
    }
    private void BackAchivementOnClick()
    {
        this.View.SetEnablePanelUI(true);
        this.Achivement.SetEnable(false);
    }
	#endregion


	private void SetEnableContent(bool _enable)
	{
		this.View.SetEnablePanelUI(_enable);
	}

	/// <summary>
	/// Redraws from the current MyInfo values without changing them.
	/// </summary>
	private void UpdateInfoUser()
	{
		this.View.ShowInfoUser(MyInfo.NAME, FormatCash(this.CHIP), FormatCash(this.GOLD), MyInfo.AvatarName, VIPPOINT);
	}

    /// <summary>
    /// Writes the new balances into MyInfo through the properties, then redraws.
    /// </summary>
    private void UpdateInfoUser(long _chip, long _gold, int _vippoint)
    {
        this.CHIP = _chip;
        this.GOLD = _gold;
        this.VIPPOINT = _vippoint;
        this.View.ShowInfoUser(MyInfo.NAME, FormatCash(this.CHIP), FormatCash(this.GOLD), MyInfo.AvatarName, VIPPOINT);
    }
	#region Logout
	public void LogOutOnClick()
	{
		PlaySound("Sounds/Common/Click");
		SFS.Instance.LogOut();
	}
	#endregion

	#region Shop
	public void ShopOnClick()
	{
        PlaySound("Sounds/Common/Click");
        this.Shop.Show();
        this.View.SetEnablePanelUI(false);
	}
	#endregion

	#region Module
	public void ModuleOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.Module.Show();
	}
	#endregion

	#region Event
	public void EventOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.Event.Show();
        this.View.SetEnablePanelUI(false);
	}
	void BackEventOnClick()
	{
		this.Event.Hide();
        this.View.SetEnablePanelUI(true);
        UpdateInfoUser();
	}
	#endregion

	#region Inbox

	public void InboxOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.Inbox.Init(this.InboxExitOnClick);
		this.Inbox.Show();
	}

	void InboxExitOnClick()
	{
		this.Inbox.Hide();
		this.View.ShowOrHideUnreadInbox();
	}

	#endregion

	#region Vip

	public void VipInfoOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.Vip.Init(this.VipExitOnClick);
		this.Vip.Show();
	}

	void VipExitOnClick()
	{
		this.Vip.Hide();
	}

	#endregion

	#region Nap

	/// <summary>
	/// Closes the VIP popup first, then opens the shop with the main panel hidden.
	/// </summary>
	public void NapOnClick()
	{
		PlaySound("Sounds/Common/Click");
		VipExitOnClick();
		ShopOnClick();
	}

	#endregion

	#region Uu Dai

	public void UuDaiOnClick()
	{
		print("UuDaiOnClick");
		PlaySound("Sounds/Common/Click");
		// Opens DataHelper.LinkVipPoint in the in-app browser with a fixed page title instead of
		// the address.
		InAppBrowser.DisplayOptions displayOptions = new InAppBrowser.DisplayOptions();
		displayOptions.displayURLAsPageTitle = false;
		displayOptions.pageTitle = "RenbeTix";
		InAppBrowser.OpenURL(DataHelper.LinkVipPoint, displayOptions);
	}
	#endregion
	#region Luckywheel
	public void BtnCardWheelOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.CardWheel.Show();
	}
	#endregion

	#region Invited

	void BtnCancelInvitedOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.popupInvited.Hide();
	}

	/// <summary>
	/// A room id of -1 from the invite popup means the player lacks chips, so an alert replaces the
	/// join request.
	/// </summary>
	void BtnOkInvitedOnClick(int _roomID, string _pass)
	{
		PlaySound("Sounds/Common/Click");

		if (_roomID == -1)
		{
			this.popupAlert.Show("Số Chip không đủ. Vui lòng nạp thêm!", () =>
			{
				this.popupAlert.Hide();
			});
			this.popupInvited.Hide();
			return;
		}

		RqJoinGameRoom(_roomID, _pass);
		LoadingManager.Instance.ENABLE = true;
	}

	/// <summary>
	/// Rqs the join game room.
	/// </summary>
	/// <param name="roomId">Room identifier.</param>
	/// <param name="_pass">Pass.</param>
	void RqJoinGameRoom(int roomId, string _pass)
	{
		// Command "7" asks to join a room; the password key is added only when one was typed, and
		// the game id comes from currentGid, which RspInvited set.
		GamePacket data = new GamePacket("7");
		if (!string.IsNullOrEmpty(_pass))
			data.Put("pwr", _pass);

		data.Put("rid", roomId);
		data.Put("gid", GameHelper.currentGid);
		sfs.SendZoneRequest(data);
	}

	/// <summary>
	/// Rsps the invited.
	/// </summary>
	/// <param name="_param">Parameter.</param>
	void RspInvited(GamePacket _param)
	{
		// The "ivn" value holds seven '#'-separated fields: inviter, room id, game id, bet,
		// minimum chip, maximum chip and text. For example "A#12#3#100#1000#50000#hi" gives room
		// 12 and game 3.
		string dataInvited = _param.GetString("ivn");

		string[] invitedFields = dataInvited.Split('#');
		string _userInviteName = invitedFields[0];
		int _roomID = int.Parse(invitedFields[1]);
		int _gid = int.Parse(invitedFields[2]);
		int _bet = int.Parse(invitedFields[3]);
		long _minChip = long.Parse(invitedFields[4]);
		long _maxChip = long.Parse(invitedFields[5]);
		string _textInvite = invitedFields[6];

		GameHelper.currentGid = _gid;
		this.popupInvited.Show(_userInviteName, _roomID, _gid, _bet, _minChip, _maxChip, _textInvite);
	}
	#endregion

	#region Info User
	public void BtnAvatarOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.InfoUser.Show();
	}

	private void BtnSaveInfoOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.InfoUser.Hide();
        this.View.UpdateAvatar();
	}

	void BtnCloseInfoOnClick()
	{
		PlaySound("Sounds/Common/Click");
		this.InfoUser.Hide();
		this.View.UpdateAvatar();
	}

    #endregion

    #region Wheel
    /// <summary>
    /// Only the chip label is refreshed here.
    /// </summary>
    void OnResultLuckyWheel()
    {
        this.View.UpdateChip(FormatCash(CHIP));
    }
    #endregion
    #region Arena
    /// <summary>
    /// The loading overlay stays on until RspArenaData opens the arena popup and turns it off.
    /// </summary>
    public void BtnArenaOnClick()
    {
        LoadingManager.Instance.ENABLE = true;

        RequestArenaData();
	}

	void RequestArenaData()
	{
        API.Instance.RequestArenaData(RspArenaData);
	}

	/// <summary>
	/// The chip check uses Arena.COST, which holds the chip_regis value from the latest arena data.
	/// The first callback only closes the confirmation, and the second sends the registration
	/// request.
	/// </summary>
	void BtnRegisterArenaOnClick()
	{
		if (MyInfo.CHIP < Arena.COST)
		{
            popupAlert.Show("Không đủ CHIP đăng ký đấu trường.", popupAlert.Hide);
            return;
		}
        popupFull.Show($"Xác nhận phí đăng ký tham gia thi đấu\n{Utilities.GetStringMoneyByLong(this.Arena.COST)}", () =>
         {
             popupFull.Hide();
         }, () =>
         {
             API.Instance.RequestArenaRegister(RspArenaRegister);
         });
      
	}

	/// <summary>
	/// The reply carries new balances under "items"; chip and gold are parsed as long from their
	/// text values. Arena data is then requested again so the popup reflects the registration.
	/// </summary>
	void RspArenaRegister(string _json)
	{
        popupFull.Hide();
		JSONNode node = JSONNode.Parse(_json);
		long _chip = long.Parse(node["items"]["chip"].Value);
		long _gold = long.Parse(node["items"]["gold"].Value);
		int _vippoint = node["items"]["vippoint"].AsInt;
		this.UpdateInfoUser(_chip, _gold, _vippoint);
		this.Arena.SetEnableBtnRegister(false);
		this.Arena.SetEnableBtnStart(true, false);
		RequestArenaData();
	}
    void BtnStartArenaOnClick()
    {
        // Command "124" asks to start a match; the reply comes back through OnSFSResponse to
        // RspStartArena.
        GamePacket _packet = new GamePacket("124");
        this.sfs.SendZoneRequest(_packet);
    }
    void RspStartArena(GamePacket _packet)
    {
        int _result = _packet.GetInt("result");

        // Result 1 opens the matching popup, 2 to 4 show alerts, 5 changes scene to the packet's
        // gid, and other values do nothing.
        switch (_result)
        {
            case 1://SUCCESS
                this.Arena.ShowPopupMatching();
                break;
            case 2://NOT_ENOUGH_CHIP
                popupAlert.Show("Không đủ chip tối thiểu tham gia thi đấu.", popupAlert.Hide);
                break;
            case 3://NOT_TIME
				popupAlert.Show("Chưa tới giờ thi đấu.", popupAlert.Hide);
                break;
            case 4://NOT_REQ_ARENA
				popupAlert.Show("Bạn chưa đăng ký tham gia.", popupAlert.Hide);
                break;
            case 5://JOIN
                GameHelper.ChangeScene(_packet.GetInt("gid"));
                break;
        }
    }
    void BtnFinishArenaOnClick()
    {
    }
    void RequestFinishArena()
    {

    }

    /// <summary>
    /// A nonzero status means the arena is running. Registering is offered only while it is not
    /// running and the player is not registered; start is enabled only for registered players, with
    /// its second flag false only when registered and not running.
    /// </summary>
    void RspArenaData(string _json)
    {
        Arena.Show();
        LoadingManager.Instance.ENABLE = false;
        JSONNode node = JSONNode.Parse(_json);
        Debug.Log("Rsp ARENA:\n" + node.Value);
        this.Arena.ShowStatus(node["status"].AsInt);

        bool _isPlaying = node["status"].AsInt != 0;
        if (_isPlaying)
        {
            if (node["is_regis"].AsInt == 0)
            {
                this.Arena.SetEnableBtnRegister(false);
                this.Arena.SetEnableBtnStart(false, true);
            }
            else
            {
				this.Arena.SetEnableBtnRegister(false);
				this.Arena.SetEnableBtnStart(true, true);
            }
        }
        else
        {
            if (node["is_regis"].AsInt == 0)
            {
                this.Arena.SetEnableBtnRegister(true);
                this.Arena.SetEnableBtnStart(false, true);
            }
            else
            {
                this.Arena.SetEnableBtnRegister(false);
                this.Arena.SetEnableBtnStart(true, false);
            }
        }
        this.Arena.InitTopAchivement(node["top_day"], node["top_week"]);
        this.Arena.ShowAchivement();
        this.Arena.ShowUserCount(node["user_regis"].AsInt);
        this.Arena.ShowRemainTime(node["remain_time"].AsInt);
        // COST is set last from chip_regis, and BtnRegisterArenaOnClick uses it for the next chip
        // check.
        this.Arena.COST = long.Parse(node["chip_regis"].Value);
    }
    void RspFinishArena(GamePacket param)
    {

    }
    #endregion

    #region SFS Handle

    /// <summary>
    /// Ons the sfss the response.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void OnSFSResponse(GamePacket param)
    {
        Debug.Log("Home rsp - " + param.ToString());
        Debug.Log("Home cmd - " + param.cmd);
        // Commands without a case are ignored.
        switch (param.cmd)
        {
            // A join reply moves to the scene of the game stored in currentGid.
            case "7"://rq room
				GameHelper.ChangeScene(GameHelper.currentGid);
                break;
            case "45"://Invited
                this.RspInvited(param);
                break;
            case "5"://before join game room
                this.LoadWaitingRoom(param);
                break;
            // Error replies also turn off the loading overlay raised by join requests.
            case "-1":
                this.RspError(param);
                LoadingManager.Instance.ENABLE = false;
                break;
            case "122":
                RspRefreshUserInfo(param);
                break;
            case "124":
                RspStartArena(param);
                break;
            case "125":
                RspFinishArena(param);
                break;
            case "129":
                print("Message: " + param.GetString("Message"));
                popupAlert.Show(param.GetString("Message"), popupAlert.Hide);
                // Command "129" carries a message together with the new chip, gold and VIP point
                // totals.
                UpdateInfoUser(param.GetLong("chip"), param.GetLong("gold"), param.GetInt("vp"));
                break;
        }
    }

    /// <summary>
    /// Chip and gold are always stored, but the exchange data is reloaded and the flag for Init is
    /// set only when the VIP point total differs from MyInfo.
    /// </summary>
    void RspRefreshUserInfo(GamePacket param)
    {
        this.CHIP = param.GetLong("chip");
        this.GOLD = param.GetLong("gold");
        if (MyInfo.VIPPOINT != param.GetInt("vp"))
        {
            MyInfo.VIPPOINT = param.GetInt("vp");
            //Refresh lại exchange
            Exchange.ResponseAPI();
            GameHelper.IsChangeVippoint = true;
        }

        this.UpdateInfoUser();
    }

    /// <summary>
    /// Called with false when the app returns to the foreground, and then asks the server to
    /// refresh zone data.
    /// </summary>
    void OnApplicationPause(bool _pause)
    {
        if (!_pause)
        {
            sfs.SendZoneRefreshData();
        }
    }

    /// <summary>
    /// Rsps the error.
    /// </summary>
    /// <param name="_param">Parameter.</param>
    void RspError(GamePacket _param)
    {
        // Codes 1 to 4 show an alert whose button closes both the alert and the invite popup;
        // other codes show nothing.
        int errorCode = _param.GetInt("rs");
        switch (errorCode)
        {
            case 1://Bàn chơi đã đầy
                this.popupAlert.Show("Bàn chơi đã đầy", () =>
                {
                    HidePopupAlert();
                    HidePopupInvited();
                });
                break;
            case 2://Bàn chơi không tồn tại
                this.popupAlert.Show("Bàn chơi không tồn tại", () =>
                {
                    HidePopupAlert();
                    HidePopupInvited();
                });
                break;
            case 3://Không đủ Chip
                this.popupAlert.Show("Số Chip không đủ. Vui lòng nạp thêm!", () =>
                {
                    HidePopupAlert();
                    HidePopupInvited();
                });
                break;
            case 4://Không tìm thấy bàn chơi phù hợp
                this.popupAlert.Show("Không tìm thấy bàn chơi phù hợp", () =>
                {
                    HidePopupAlert();
                    HidePopupInvited();
                });
                break;
        }
    }

    /// <summary>
    /// Hides the popup alert.
    /// </summary>
    void HidePopupAlert()
    {
        this.popupAlert.Hide();
    }

    /// <summary>
    /// Hides the popup invited.
    /// </summary>
    void HidePopupInvited()
    {
        this.popupInvited.Hide();
    }

    /// <summary>
    /// Loads the waiting room.
    /// </summary>
    /// <param name="param">Parameter.</param>
    void LoadWaitingRoom(GamePacket param)
    {
        // The TaiXiu game opens its own scene directly, and every other game goes through the
        // waiting room.
        int idGameChange = param.GetInt("gid");
        GameHelper.currentGid = idGameChange;
        if (idGameChange == (int)GAMEID.TaiXiu)
        {
            GameHelper.ChangeScene(GameScene.TaiXiuScene);
        }
        else
            SceneManager.LoadScene(GameScene.WaitingRoom.ToString());
    }
    #endregion

    #region OnConnectionLost
    /// <summary>
    /// The alert's button returns to the login scene.
    /// </summary>
    public void OnConnectionLost()
    {
        this.popupAlert.Show("Kết nối chưa ổn định, vui lòng đăng nhập lại", () =>
        {
            GameHelper.ChangeScene(GameScene.LoginScene);
        });
    }
    #endregion

    #region Class and Emum
    /// <summary>
    /// Screen home.
    /// </summary>
    enum ScreenHome
    {
        /// <summary>
        /// The home.
        /// </summary>
        Home,
        /// <summary>
        /// The achivement.
        /// </summary>
        Achivement,
    }
    #endregion
}
