/*
 * Serves as a settings popup whose Inspector flags decide which buttons get wired: InitHome adds
 * sound, invite and logout handlers, InitLobby adds sound, invite and tutorial handlers, and both
 * wire the close button. Toggles play a click, flip the setting in SettingHelper and redraw the
 * matching on and off objects, while the logout and tutorial buttons forward to callbacks stored
 * at init.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupModuleManager : MonoBehaviour
{
    /// <summary>
    /// These switches are read only inside InitHome and InitLobby; a button whose flag is off gets
    /// no listener.
    /// </summary>
    [SerializeField]
    private bool SOUND;

    [SerializeField]
    private bool INVITED;

    [SerializeField]
    private bool LOGOUT;

    [SerializeField]
    private bool TUTORIAL;

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private GameObject SoundOn;

    [SerializeField]
    private GameObject SoundOff;

    [SerializeField]
    private GameObject InvitedOn;

    [SerializeField]
    private GameObject InvitedOff;

    [SerializeField]
    private Button btnSound;

    [SerializeField]
    private Button btnInvited;

    [SerializeField]
    private Button btnLogOut;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private Button btnTutorial;

    private BaseCallBack.onCallBack logOutClick;

    private BaseCallBack.onCallBack tutorialClick;

    /// <summary>
    /// Call one Init once: AddListener appends, so a second call makes each click run its handler
    /// twice; the logout callback is stored only when LOGOUT is set.
    /// </summary>
    public void InitHome(BaseCallBack.onCallBack _logOut)
    {
        SettingHelper.Instance.Init();
        if (SOUND)
        {
            btnSound.onClick.AddListener(SoundOnClick);
            ShowSound(SettingHelper.SOUND.ENABLE);
        }
        if (INVITED)
        {
            btnInvited.onClick.AddListener(InvitedOnClick);
            ShowInvited(SettingHelper.Instance.INVITED);
        }
        if (LOGOUT)
        {
            btnLogOut.onClick.AddListener(LogOutOnClick);
            logOutClick = _logOut;
        }
        btnClose.onClick.AddListener(CloseOnClick);
    }

    public void InitLobby(BaseCallBack.onCallBack _tutorial)
    {
        SettingHelper.Instance.Init();
        if (SOUND)
        {
            btnSound.onClick.AddListener(SoundOnClick);
            ShowSound(SettingHelper.SOUND.ENABLE);
        }
        if (INVITED)
        {
            btnInvited.onClick.AddListener(InvitedOnClick);
            ShowInvited(SettingHelper.Instance.INVITED);
        }
        if (TUTORIAL)
        {
            btnTutorial.onClick.AddListener(BtnTutorialOnClick);
            tutorialClick = _tutorial;
        }
        btnClose.onClick.AddListener(CloseOnClick);
    }

    /// <summary>
    /// Wired only by InitLobby when TUTORIAL is set, which is also the only case where
    /// tutorialClick is stored.
    /// </summary>
    private void BtnTutorialOnClick()
    {
        tutorialClick();
    }

    public void Show()
    {
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    private void CloseOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        Hide();
    }

    private void SoundOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        SettingHelper.SOUND.ENABLE = !SettingHelper.SOUND.ENABLE;
        ShowSound(SettingHelper.SOUND.ENABLE);
    }

    private void InvitedOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        SettingHelper.Instance.INVITED = !SettingHelper.Instance.INVITED;
        ShowInvited(SettingHelper.Instance.INVITED);
    }

    private void ShowSound(bool _enable)
    {
        SoundOff.SetActive(!_enable);
        SoundOn.SetActive(_enable);
    }

    /// <summary>
    /// As in the in-game popup, the Off object shows when the flag is true and On when it is false.
    /// </summary>
    private void ShowInvited(bool _invited)
    {
        InvitedOff.SetActive(_invited);
        InvitedOn.SetActive(!_invited);
    }

    private void LogOutOnClick()
    {
        logOutClick();
    }
}
