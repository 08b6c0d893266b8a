/*
 * Drives the lobby screen, a Unity UI view that turns button and toggle events into calls on a
 * LobbyController and shows what that controller sends back. Init must run first: it stores the
 * controller, wires every listener and resets the three room-row lists. The Fresher, Junior and
 * Senior tiers each keep their own pool of ItemRoomView rows: AddItemRoom*View fills or reuses
 * rows by index, and ClearEmptyRooms trims the pool from a given index. The rest of the class
 * writes user info, chip and gold amounts, the avatar and the unread-inbox badge into serialized
 * UI fields.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyView : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Init; every click and toggle handler dereferences it, so any handler firing
    /// before Init throws a NullReferenceException.
    /// </summary>
    private LobbyController Controller;
    [SerializeField]
    GameObject panelUI;

    /// <summary>
    /// The lists for all three tiers are serialized, but Init replaces each with a new empty list,
    /// so rows assigned in the Inspector are not tracked.
    /// </summary>
    [SerializeField]
    List<ItemRoomView> lstRoomFresher;
    [SerializeField]
    List<ItemRoomView> lstRoomJunior;
    [SerializeField]
    List<ItemRoomView> lstRoomSenior;

    /// <summary>
    /// Template copied by Instantiate whenever a tier needs a row it does not have yet; all three
    /// tiers share it.
    /// </summary>
    [SerializeField]
    GameObject objItemRoom;

    [SerializeField]
    Image imgName;

    [SerializeField]
    Button btnQuickGame, btnCreateRoom, btnExit, btnVip,btnNap,btnUuDai;
    /// <summary>
    /// Shared background behind the room lists; whichever SetEnablePanel* call last passed true
    /// decides its tint.
    /// </summary>
    [SerializeField]
    Image imgBgRoomList;
    [SerializeField]
    GameObject panelRoomFresher, panelRoomJunior, panelRoomSenior;
    [SerializeField]
    Transform trsfItemRoomFresherParent, trsfItemRoomJuniorParent, trsfItemRoomSeniorParent;
    [SerializeField]
    Toggle toggleFresher, toggleJunior, toggleSenior;
    /// <summary>
    /// Outline effects on the tier labels; each is enabled only while its tier's panel is shown.
    /// </summary>
    [SerializeField]
    Outline txtFresher, txtJunior, txtSenior;
    //userinfo
    [SerializeField]
    Image imgAvatar;
    [SerializeField]
    Image imgBorderAvt;
    [SerializeField]
    Text txtNameUser, txtChipUser, txtGoldUser, txtWinUser, txtLoseUser, txtDrawUser;
    [SerializeField]
    Button btnEnter;
    [SerializeField]
    InputField inputRoomIdJoinRoom;
    [SerializeField]
    Button btnRefresh;
    [SerializeField]
    Button btnAchivement;
    [SerializeField]
    Button btnShop;
    [SerializeField]
    Button btnEvent;
    [SerializeField]
    Button btnInbox;
    [SerializeField]
    Button btnAvatar;
    [SerializeField]
    GameObject Loading;
    [SerializeField]
    Image ImgUnreadInbox;
    [SerializeField]
    Text TxtUnreadInbox;
    [SerializeField]
    Button btnModule;



    private void ModuleOnClick()
    {
        Controller.ModuleOnClick();
    }

    private void VipInfoOnClick()
    {
        Controller.VipInfoOnClick();
    }

    private void NapOnClick()
    {
        Controller.NapOnClick();
    }

    private void UuDaiOnClick()
    {
        Controller.UuDaiOnClick();
    }

    /// <summary>
    /// Init the first time
    /// </summary>
    /// <param name="_controller"></param>
    public void Init(LobbyController _controller)
    {
        // Controller must be set before the listeners are added, because the btnAvatar listener reads
        // Controller directly and would throw if it were still null.
        Controller = _controller;

        btnExit.onClick.AddListener(ExitOnClick);
        btnEnter.onClick.AddListener(BtnEnterOnClick);
        btnQuickGame.onClick.AddListener(QuickGameOnClick);
        btnCreateRoom.onClick.AddListener(CreateRoomOnClick);
        btnEvent.onClick.AddListener(EventOnClick);
        btnInbox.onClick.AddListener(InboxOnClick);
        btnShop.onClick.AddListener(ShopOnClick);
        btnRefresh.onClick.AddListener(BtnRefreshOnClick);
        toggleFresher.onValueChanged.AddListener(ToggleFresher);
        toggleJunior.onValueChanged.AddListener(ToggleJunior);
        toggleSenior.onValueChanged.AddListener(ToggleSenior);
        btnAvatar.onClick.AddListener(Controller.BtnAvatarOnClick);
        btnAchivement.onClick.AddListener(BtnAchivementOnClick);
        btnModule.onClick.AddListener(ModuleOnClick);
        btnVip.onClick.AddListener(VipInfoOnClick);
        btnNap.onClick.AddListener(NapOnClick);
        btnUuDai.onClick.AddListener(UuDaiOnClick);

        lstRoomFresher = new List<ItemRoomView>();
        lstRoomJunior = new List<ItemRoomView>();
        lstRoomSenior = new List<ItemRoomView>();
        InitLanguage();
    }

    private void ShopOnClick()
    {
        Controller.ShopOnClick();
    }

    /// <summary>
    /// Write-only: true shows the Loading object, false hides it.
    /// </summary>
    public bool LOADING
    {
        set { Loading.SetActive(value); }
    }

    /// <summary>
    /// Exit App
    /// </summary>
    private void ExitOnClick()
    {
        Controller.ExitOnClick();
    }

    /// <summary>
    /// Show achievement
    /// </summary>
    private void BtnAchivementOnClick()
    {
        Controller.BtnAchivementOnClick();
    }

    /// <summary>
    /// ENable panel UI
    /// </summary>
    /// <param name="_enable"></param>
    public void SetEnablePanelUI(bool _enable)
    {
        panelUI.SetActive(_enable);
    }


    /// <summary>
    /// Index i maps to pooled row i. An existing row is reused; otherwise a row is instantiated
    /// under the Fresher container and appended. In both cases the row is re-initialised and shown,
    /// so the caller can refill a list without rebuilding it.
    /// </summary>
    public void AddItemRoomFresherView(int _index, ItemRoomInfo _room, bool _isPass, BaseCallBack.onCallBackInt _onClick)
    {
        ItemRoomView _itemRoom;
        // A row is created only when the pool has no entry at this index yet.
        if (_index >= lstRoomFresher.Count)
        {
            GameObject _objItemRoom = GameObject.Instantiate(objItemRoom);
            _objItemRoom.transform.SetParent(trsfItemRoomFresherParent);
            // Places the new row at the same position in the layout as its index in the list.
            _objItemRoom.transform.SetSiblingIndex(_index);
            _objItemRoom.transform.localScale = Vector3.one;
            // Resets scale and position after SetParent, so the row does not keep the prefab's own
            // values.
            _objItemRoom.transform.position = Vector3.zero;

            _itemRoom = _objItemRoom.GetComponent<ItemRoomView>();
            lstRoomFresher.Add(_itemRoom);
        }
        else
        {
            _itemRoom = lstRoomFresher[_index];
        }
        _itemRoom.Init();
        // The second argument alternates by index: index 3 gives true and index 4 gives false, so
        // neighbouring rows get different flags.
        _itemRoom.Show(_room, _index % 2 == 1, _isPass, _onClick);
    }


    /// <summary>
    /// Works like AddItemRoomFresherView, but uses the Junior list and container.
    /// </summary>
    public void AddItemRoomJuniorView(int _index, ItemRoomInfo _room, bool _isPass, BaseCallBack.onCallBackInt _onClick)
    {
        ItemRoomView _itemRoom;
        if (_index >= lstRoomJunior.Count)
        {
            GameObject _objItemRoom = GameObject.Instantiate(objItemRoom);
            _objItemRoom.transform.SetParent(trsfItemRoomJuniorParent);
            _objItemRoom.transform.SetSiblingIndex(_index);
            _objItemRoom.transform.localScale = Vector3.one;
            _objItemRoom.transform.position = Vector3.zero;

            _itemRoom = _objItemRoom.GetComponent<ItemRoomView>();
            lstRoomJunior.Add(_itemRoom);
        }
        else
        {
            _itemRoom = lstRoomJunior[_index];
        }
        _itemRoom.Init();
        _itemRoom.Show(_room, _index % 2 == 1, _isPass, _onClick);
    }

    /// <summary>
    /// Works like AddItemRoomFresherView, but uses the Senior list and container.
    /// </summary>
    public void AddItemRoomSeniorView(int _index, ItemRoomInfo _room, bool _isPass, BaseCallBack.onCallBackInt _onClick)
    {
        ItemRoomView _itemRoom;
        if (_index >= lstRoomSenior.Count)
        {
            GameObject _objItemRoom = GameObject.Instantiate(objItemRoom);
            _objItemRoom.transform.SetParent(trsfItemRoomSeniorParent);
            _objItemRoom.transform.SetSiblingIndex(_index);
            _objItemRoom.transform.localScale = Vector3.one;
            _objItemRoom.transform.position = Vector3.zero;

            _itemRoom = _objItemRoom.GetComponent<ItemRoomView>();
            lstRoomSenior.Add(_itemRoom);
        }
        else
        {
            _itemRoom = lstRoomSenior[_index];
        }
        _itemRoom.Init();
        _itemRoom.Show(_room, _index % 2 == 1, _isPass, _onClick);
    }

    /// <summary>
    /// _level 1, 2 and 3 select Fresher, Junior and Senior; any other value does nothing. Every
    /// child from _indexBegin to the end is destroyed. Example: with 5 children and _indexBegin 3,
    /// children 4 and 3 are destroyed and list entries 4 and 3 are removed.
    /// </summary>
    public void ClearEmptyRooms(int _level, int _indexBegin)
    {
        if (_level == 1)
        {
            // Runs from the last child down, so RemoveAt(i) never shifts an index the loop has yet
            // to visit. Destroy is deferred, so childCount and GetChild stay valid while the loop
            // runs.
            for (int i = trsfItemRoomFresherParent.childCount - 1; i >= _indexBegin; i--)
            {
                Destroy(trsfItemRoomFresherParent.GetChild(i).gameObject);
                // The container can hold more children than the list tracks, so removal happens
                // only when the list has an entry at i.
                if (lstRoomFresher.Count > i)
                {
                    lstRoomFresher.RemoveAt(i);
                }

            }
        }
        else if (_level == 2)
        {
            for (int i = trsfItemRoomJuniorParent.childCount - 1; i >= _indexBegin; i--)
            {
                Destroy(trsfItemRoomJuniorParent.GetChild(i).gameObject);
                if (lstRoomJunior.Count > i)
                {
                    lstRoomJunior.RemoveAt(i);
                }

            }
        }
        else if (_level == 3)
        {
            for (int i = trsfItemRoomSeniorParent.childCount - 1; i >= _indexBegin; i--)
            {
                Destroy(trsfItemRoomSeniorParent.GetChild(i).gameObject);
                if (lstRoomSenior.Count > i)
                {
                    lstRoomSenior.RemoveAt(i);
                }

            }
        }
    }

    /// <summary>
    /// Show chip
    /// </summary>
    /// <param name="_chip"></param>
    public void ShowChip(long _chip)
    {
        // Formats the raw amount with Utilities.GetStringMoneyByLong, unlike ShowInfoUser, which
        // receives strings that are already formatted.
        txtChipUser.text = Utilities.GetStringMoneyByLong( _chip);
    }

    public void ShowName(Sprite _spr)
    {
        imgName.sprite = _spr;
    }

    /// <summary>
    /// Create Room
    /// </summary>
    private void CreateRoomOnClick()
    {
        Controller.CreateRoomOnClick();
    }

    /// <summary>
    /// Quick game
    /// </summary>
    private void QuickGameOnClick()
    {
        Controller.QuickGameOnClick();
    }

    /// <summary>
    /// Event
    /// </summary>
    private void EventOnClick()
    {
        Controller.EventOnClick();
    }

    /// <summary>
    /// Inbox
    /// </summary>
    private void InboxOnClick()
    {
        Controller.InboxOnClick();
    }

    /// <summary>
    /// Show info user
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="_chip"></param>
    /// <param name="_gold"></param>
    /// <param name="_win"></param>
    /// <param name="_lose"></param>
    /// <param name="_draw"></param>
    /// <param name="_spr"></param>
    public void ShowInfoUser(string _name, string _chip, string _gold, string _win, string _lose, string _draw, Sprite _spr, Sprite _sprBorder)
    {
        txtNameUser.text = _name;
        // Every value arrives as a finished string, so this method does no formatting of its own.
        txtChipUser.text = _chip;
        txtGoldUser.text = _gold;
        txtWinUser.text = _win;
        txtLoseUser.text = _lose;
        txtDrawUser.text = _draw;
        imgAvatar.sprite = _spr;
        imgBorderAvt.sprite = _sprBorder;
    }

    /// <summary>
    /// Update Chip User by Info of user
    /// </summary>
    public void UpdateChipUser()
    {
        // Reads the current amount from MyInfo.CHIP rather than from a parameter.
        txtChipUser.text = Utilities.GetStringMoneyByLong( MyInfo.CHIP);
    }

    /// <summary>
    /// Update Chip User
    /// </summary>
    /// <param name="_chip"></param>
    /// <param name="_gold"></param>
    public void UpdateChipUser(long _chip, long _gold)
    {
        txtChipUser.text = Utilities.GetStringMoneyByLong( _chip);
        txtGoldUser.text = Utilities.GetStringMoneyByLong(_gold);
    }

    /// <summary>
    /// Update avatar
    /// </summary>
    public void UpdateAvatar()
    {
        // Looks the sprite up by the avatar name stored in MyInfo.
        imgAvatar.sprite = DataHelper.GetAvatar(MyInfo.AvatarName);
    }

    /// <summary>
    /// Show Achivement
    /// </summary>
    /// <param name="_win"></param>
    /// <param name="_lose"></param>
    /// <param name="_draw"></param>
    public void ShowAchivement(string _win, string _lose, string _draw)
    {
        txtWinUser.text = _win;
        txtLoseUser.text = _lose;
        txtDrawUser.text = _draw;
    }

    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine. It loads the image at _url and
    /// replaces the avatar once the download succeeds. The sprite pivot is the centre, (0.5, 0.5).
    /// </summary>
    public IEnumerator UpdateAvatarThread(string _url)
    {
        WWW www = new WWW(_url);
        yield return www;
        Texture2D mainImage = www.texture;
        Sprite spr = Sprite.Create(mainImage, new Rect(0, 0, mainImage.width, mainImage.height), new Vector2(0.5f, 0.5f));
        // The sprite is built whatever the result, but it is applied only when the download
        // reported no error.
        if (string.IsNullOrEmpty(www.error))
            imgAvatar.sprite = spr;
        // Releases the request once its texture has been read.
        www.Dispose();
    }


    /// <summary>
    /// Enter Room By Id
    /// </summary>
    private void BtnEnterOnClick()
    {
        // Sends the field text unchanged; any parsing or validation of the room id happens in the
        // controller.
        Controller.BtnEnterOnClick(inputRoomIdJoinRoom.text);
    }

    /// <summary>
    /// Refresh list room
    /// </summary>
    private void BtnRefreshOnClick()
    {
        Controller.BtnRefreshOnClick();
    }

    /// <summary>
    /// On Change Toggle 
    /// </summary>
    /// <param name="_enable"></param>
    private void ToggleFresher(bool _enable)
    {
        Controller.ToggleFresher(_enable);
    }

    private void ToggleJunior(bool _enable)
    {
        Controller.ToggleJunior(_enable);
    }

    private void ToggleSenior(bool _enable)
    {
        Controller.ToggleSenior(_enable);
    }

    public void SetEnablePanelFresher(bool _enable)
    {
        panelRoomFresher.SetActive(_enable);
        // Stretches the container's parent to fill its own parent, anchored from (0,0) to (1,1);
        // the same is done on both show and hide.
        RectTransform _trans = trsfItemRoomFresherParent.parent.GetComponent<RectTransform>();
        _trans.anchorMin = new Vector2(0, 0);
        _trans.anchorMax = new Vector2(1, 1);
        txtFresher.enabled = _enable;
        // The background tint changes only when the panel is shown; hiding a panel leaves the
        // previous tint in place.
        if(_enable) imgBgRoomList.color = new Color32(82, 165, 82,255);
    }

    public void SetEnablePanelJunior(bool _enable)
    {
        panelRoomJunior.SetActive(_enable);
        RectTransform _trans = trsfItemRoomJuniorParent.parent.GetComponent<RectTransform>();
        _trans.anchorMin = new Vector2(0, 0);
        _trans.anchorMax = new Vector2(1, 1);
        txtJunior.enabled = _enable;
        if (_enable) imgBgRoomList.color = new Color32(222, 239, 16, 255);
    }

    public void SetEnablePanelSenior(bool _enable)
    {
        panelRoomSenior.SetActive(_enable);
        RectTransform _trans = trsfItemRoomSeniorParent.parent.GetComponent<RectTransform>();
        _trans.anchorMin = new Vector2(0, 0);
        _trans.anchorMax = new Vector2(1, 1);
        txtSenior.enabled = _enable;
        if (_enable)
            imgBgRoomList.color = new Color32(247, 0, 0, 255);
    }

    #region language
    private void InitLanguage()
    {
        // Each label is the Text on the transform's first child. If that child has no Text,
        // GetComponent returns null and setting text throws.
        btnCreateRoom.transform.GetChild(0).GetComponent<Text>().text = "Tạo bàn";
        btnQuickGame.transform.GetChild(0).GetComponent<Text>().text = "Chơi ngay";
        inputRoomIdJoinRoom.transform.GetChild(0).GetComponent<Text>().text = "Vào bàn số...";
    }
    #endregion

    #region inbox

    public void ShowOrHideUnreadInbox()
    {
        // Zero hides both badge parts. Any other value, negative ones included, is shown as its
        // number.
        if(MyInfo.UNREAD_INBOX == 0)
        {
            TxtUnreadInbox.gameObject.SetActive(false);
            ImgUnreadInbox.gameObject.SetActive(false);
        }else
        {
            // Concatenating with string.Empty turns the count into its decimal text.
            TxtUnreadInbox.text = MyInfo.UNREAD_INBOX + string.Empty;
            TxtUnreadInbox.gameObject.SetActive(true);
            ImgUnreadInbox.gameObject.SetActive(true);
        }    
    }
    #endregion
}
