/*
 * Drives the player profile popup. Show copies the static MyInfo values into the profile texts,
 * inputs and gender toggles, then opens the popup with a tween. SetEnablePanelRight switches the
 * right side among the info, password and avatar panels, and each switch clears both error texts
 * and the three password inputs. Saving info, changing the password and changing the avatar each
 * send an API request whose JSON reply counts as a failure when its "code" field is non-empty; on
 * success the reply values are written back into MyInfo. Init must run before any button is
 * pressed, since it wires the listeners and stores the save and close callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupInfomationManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private GameObject panelInfo;

    [SerializeField]
    private GameObject panelChangePass;

    [SerializeField]
    private Transform trsfPopup;

    [SerializeField]
    private Button btnSave;

    [SerializeField]
    private Button btnChangePass;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private Image imgAvatar;

    [SerializeField]
    private Image imgBorderAvt;

    [SerializeField]
    private Text txtName;

    [SerializeField]
    private Text txtChip;

    [SerializeField]
    private Text txtGold;

    [SerializeField]
    private Text txtWin;

    [SerializeField]
    private Text txtLose;

    [SerializeField]
    private Text txtDraw;

    [SerializeField]
    private InputField inputUsername;

    [SerializeField]
    private InputField inputPhone;

    [SerializeField]
    private InputField inputEmail;

    [SerializeField]
    private InputField inputID;

    [SerializeField]
    private Toggle toggleMale;

    [SerializeField]
    private Toggle toggleFemale;

    [SerializeField]
    private Toggle toggleNone;

    /// <summary>
    /// Run after the server confirms a profile update; closeClick is run by the close button. Both
    /// are set only in Init.
    /// </summary>
    private BaseCallBack.onCallBack saveClick;

    private BaseCallBack.onCallBack closeClick;

    [SerializeField]
    private Text txtErrorInfo;

    [Header("CHANGE AVATAR"), SerializeField]
    private GameObject panelAvatar;

    [SerializeField]
    private Transform trsfAvatarParent;

    [SerializeField]
    private Button btnChangeAvatar;

    [SerializeField]
    private Button btnUpdateAvatar;

    [SerializeField]
    private Button btnCancelUpdateAvatar;

    [SerializeField]
    private GameObject objAvatar;

    /// <summary>
    /// Set once the avatar grid has been built, so the grid is built only on the first visit to the
    /// avatar panel and reused afterwards.
    /// </summary>
    private bool isInited;

    [SerializeField]
    private InputField inputOldPass;

    [SerializeField]
    private InputField inputNewPass1;

    [SerializeField]
    private InputField inputNewPass2;

    [SerializeField]
    private Button btnCancelPass;

    [SerializeField]
    private Button btnUpdatePass;

    [SerializeField]
    private Text txtErrorPass;

    /// <summary>
    /// Avatar last clicked in the grid and sent on update; after a successful update it is replaced
    /// by the avatar name from the server's reply.
    /// </summary>
    private string nameAvtCurrent = string.Empty;

    /// <summary>
    /// Each call adds every listener again, so calling Init twice would make each click run its
    /// handler twice.
    /// </summary>
    public void Init(BaseCallBack.onCallBack _saveClick, BaseCallBack.onCallBack _closeClick)
    {
        this.btnSave.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnSaveOnClick));
        this.btnChangePass.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnChangePassOnClick));
        this.btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnCloseOnClick));
        this.btnCancelPass.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnCancelPassOnClick));
        this.btnUpdatePass.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnUpdatePassOnClick));
        this.btnChangeAvatar.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnChangeAvatarOnClick));
        this.btnUpdateAvatar.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnUpdateAvatarOnClick));
        this.btnCancelUpdateAvatar.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnCancelUpdateAvatarOnClick));
        this.saveClick = _saveClick;
        this.closeClick = _closeClick;
    }

    private void BtnCloseOnClick()
    {
        this.closeClick();
    }

    public void Show()
    {
        this.panel.SetActive(true);
        this.txtName.text = MyInfo.NAME;
        this.imgAvatar.sprite = MyInfo.sprAvatar;
        // The avatar border is chosen from the VIP points rather than stored as a sprite.
        this.imgBorderAvt.sprite = DataHelper.GetVip(MyInfo.VIPPOINT);
        this.txtChip.text = Utilities.GetStringMoneyByLong(MyInfo.CHIP);
        this.txtGold.text = Utilities.GetStringMoneyByLong(MyInfo.GOLD);
        this.inputUsername.text = MyInfo.NAME;
        this.inputEmail.text = MyInfo.EMAIL;
        this.inputID.text = MyInfo.CMND;
        this.inputPhone.text = MyInfo.PHONE;
        // GENDER values -1, 0 and 1 select none, male and female; any other value leaves the
        // toggles as they were.
        if (MyInfo.GENDER == -1)
        {
            this.toggleNone.isOn = true;
        }
        else if (MyInfo.GENDER == 0)
        {
            this.toggleMale.isOn = true;
        }
        else if (MyInfo.GENDER == 1)
        {
            this.toggleFemale.isOn = true;
        }
        // The popup always opens on the info panel, which also clears the error texts and password
        // inputs.
        this.SetEnablePanelRight(true, false, false);
        // OnShow is the tween's end callback and does nothing.
        GameHelper.DoOpen(this.trsfPopup, new DG.Tweening.TweenCallback(this.OnShow));
    }

    private void OnShow()
    {
    }

    public void Hide()
    {
        // The panel is deactivated only in OnHide, after the close tween finishes, so the popup
        // stays visible while it animates out.
        GameHelper.DoClose(this.trsfPopup, new DG.Tweening.TweenCallback(this.OnHide));
    }

    private void OnHide()
    {
        this.panel.SetActive(false);
    }

    private void BtnSaveOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        this.ShowErrorInfo(string.Empty);
        // An email counts as valid if it holds both '@' and '.' anywhere, so "a.b@c" passes.
        bool isEmailValid = this.inputEmail.text.Contains("@") && this.inputEmail.text.Contains(".");
        // An empty email is still sent; only a non-empty address lacking either character shows
        // the error and sends nothing.
        if (!isEmailValid)
        {
            if (string.IsNullOrEmpty(this.inputEmail.text))
            {
                // The saved MyInfo.AvatarName is sent, not an avatar previewed in the grid, so
                // saving info leaves the avatar unchanged.
                API.Instance.RequestUpdateUserInfo(this.inputID.text, this.inputPhone.text, this.inputEmail.text, MyInfo.AvatarName, new BaseCallBack.onCallBackString(this.RspUpdateUserInfo));
            }
            else
            {
                this.ShowErrorInfo("Email không hợp lệ.");
            }
        }
        else
        {
            API.Instance.RequestUpdateUserInfo(this.inputID.text, this.inputPhone.text, this.inputEmail.text, MyInfo.AvatarName, new BaseCallBack.onCallBackString(this.RspUpdateUserInfo));
        }
    }

    private void ShowErrorInfo(string _msg = "")
    {
        this.txtErrorInfo.text = _msg;
    }

    private void BtnChangeAvatarOnClick()
    {
        this.ShowPanelAvatar();
    }

    private void BtnCancelUpdateAvatarOnClick()
    {
        // Restores the saved sprite over any preview left by clicking a grid item.
        this.imgAvatar.sprite = MyInfo.sprAvatar;
        this.SetEnablePanelRight(true, false, false);
    }

    /// <summary>
    /// Creates one objAvatar copy per entry of DataHelper.GetAvatars under trsfAvatarParent, resets
    /// its scale to one after reparenting and gives it its name, sprite and click handler. It then
    /// calls ShowPanelAvatar again, which now takes the isInited branch and shows the panel.
    /// </summary>
    private void InitAvatar()
    {
        Dictionary<string, Sprite> avatars = DataHelper.GetAvatars();
        foreach (string avatarName in avatars.Keys)
        {
            GameObject goAvatar = UnityEngine.Object.Instantiate<GameObject>(this.objAvatar);
            goAvatar.transform.SetParent(this.trsfAvatarParent);
            goAvatar.transform.localScale = Vector3.one;
            goAvatar.GetComponent<ItemAvatarInfoView>().Init(avatarName, avatars[avatarName], new BaseCallBack.onCallBackString(this.ItemAvatarInfoOnClick));
        }
        this.isInited = true;
        this.ShowPanelAvatar();
    }

    private void ItemAvatarInfoOnClick(string _name)
    {
        this.nameAvtCurrent = _name;
        // Only previews the choice; nothing is stored in MyInfo until the update request succeeds.
        this.imgAvatar.sprite = DataHelper.GetAvatar(_name);
    }

    private void BtnUpdateAvatarOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        API.Instance.RequestUpdateUserAvatar(this.nameAvtCurrent, new BaseCallBack.onCallBackString(this.RspUpdateAvatar));
        // The zone refresh is sent right after the request, without waiting for its reply.
        SFS.Instance.SendZoneRefreshData();
    }

    private void RspUpdateAvatar(string _json)
    {
        Debug.Log("Update AVATAR: " + SimpleJSON.JSONNode.Parse(_json).Value);
        SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(_json);
        // A non-empty "code" field means failure, as in RspUpdatePass: the saved avatar stays and
        // the server's message shows on the info panel.
        if (!string.IsNullOrEmpty(node["code"].Value))
        {
            this.BtnCancelUpdateAvatarOnClick();
            this.ShowErrorInfo(node["message"].Value);
            return;
        }
        // The name from the reply, not the one picked, becomes the saved avatar.
        this.nameAvtCurrent = node["avatar"].Value;
        MyInfo.AvatarName = this.nameAvtCurrent;
        MyInfo.sprAvatar = DataHelper.GetAvatar(this.nameAvtCurrent);
        this.SetEnablePanelRight(true, false, false);
    }

    private void ShowPanelAvatar()
    {
        Debug.Log("SHOW AVATAR - INITED - " + this.isInited);
        if (this.isInited)
        {
            this.SetEnablePanelRight(false, false, true);
        }
        else
        {
            this.InitAvatar();
        }
    }

    private void BtnChangePassOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        this.SetEnablePanelRight(false, true, false);
        string emptyText = string.Empty;
        this.inputNewPass2.text = emptyText;
        this.inputNewPass1.text = emptyText;
        this.inputOldPass.text = emptyText;
        this.ShowErrorPass(string.Empty);
    }

    private void BtnCancelPassOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        this.SetEnablePanelRight(true, false, false);
    }

    private void BtnUpdatePassOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        this.ShowErrorPass(string.Empty);
        // Checks run in order and stop at the first failure: empty old password, empty new or
        // confirm field, mismatch, then length below MIN_CHAR_PASSWORD or above MAX_CHAR_PASSWORD.
        // For example, with a minimum of 6, "abc" typed in both fields passes the match check and
        // fails the length check.
        if (string.IsNullOrEmpty(this.inputOldPass.text))
        {
            this.ShowErrorPass("Mật khẩu sai");
        }
        else if (string.IsNullOrEmpty(this.inputNewPass1.text) || string.IsNullOrEmpty(this.inputNewPass2.text))
        {
            this.ShowErrorPass("Mật khẩu chứa ít nhất " + LoginController.MIN_CHAR_PASSWORD + " ký tự.");
        }
        else if (!this.inputNewPass1.text.Equals(this.inputNewPass2.text))
        {
            this.ShowErrorPass("Xác nhận mật khẩu không trùng khớp.");
        }
        else if (this.inputNewPass1.text.Length < LoginController.MIN_CHAR_PASSWORD)
        {
            this.ShowErrorPass("Mật khẩu chứa ít nhất " + LoginController.MIN_CHAR_PASSWORD + " ký tự.");
        }
        else if (this.inputNewPass1.text.Length > LoginController.MAX_CHAR_PASSWORD)
        {
            this.ShowErrorPass("Mật khẩu chứa nhiều nhất " + LoginController.MAX_CHAR_PASSWORD + " ký tự.");
        }
        else
        {
            API.Instance.RequestUpdatePassword(this.inputOldPass.text, this.inputNewPass1.text, new BaseCallBack.onCallBackString(this.RspUpdatePass));
        }
    }

    private void RspUpdatePass(string _json)
    {
        Debug.Log(_json);
        SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(_json);
        // A failure with an empty message leaves the error text blank, as it was cleared when the
        // button was pressed.
        if (!string.IsNullOrEmpty(node["code"].Value))
        {
            if (!string.IsNullOrEmpty(node["message"].Value))
            {
                this.ShowErrorPass(node["message"].Value);
            }
        }
        else
        {
            // The new password is read from the input when the reply arrives and saved locally
            // only after the server accepts it; the inputs are not cleared here.
            GameHelper.SavePass(this.inputNewPass1.text);
            this.ShowErrorPass("Đổi mật khẩu thành công.");
        }
    }

    private void ShowErrorPass(string _msg = "")
    {
        this.txtErrorPass.text = _msg;
    }

    /// <summary>
    /// At each call in this class exactly one flag is true, so one panel shows at a time.
    /// </summary>
    private void SetEnablePanelRight(bool _isInfo, bool _isPass, bool _isAvatar)
    {
        this.panelInfo.SetActive(_isInfo);
        this.panelChangePass.SetActive(_isPass);
        this.panelAvatar.SetActive(_isAvatar);
        this.ShowErrorInfo(string.Empty);
        this.ShowErrorPass(string.Empty);
        this.ClearPassword();
    }

    private void ClearPassword()
    {
        string emptyText = string.Empty;
        this.inputNewPass2.text = emptyText;
        this.inputNewPass1.text = emptyText;
        this.inputOldPass.text = emptyText;
    }

    /// <summary>
    /// A reply with a non-empty "code" field is a failure: its message is shown and the saved phone,
    /// ID and email stay.
    /// </summary>
    private void RspUpdateUserInfo(string _json)
    {
        Debug.Log(_json);
        SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(_json);
        if (!string.IsNullOrEmpty(node["code"].Value))
        {
            this.ShowErrorInfo(node["message"].Value);
            return;
        }
        // The stored values come from the reply's "info" object, not from the inputs, and
        // saveClick runs only on success.
        SimpleJSON.JSONNode info = node["info"];
        MyInfo.PHONE = info["phone"].Value;
        MyInfo.CMND = info["cmnd"].Value;
        MyInfo.EMAIL = info["email"].Value;
        this.saveClick();
    }
}
