/*
 * Drives the in-game settings popup: Awake initialises SettingHelper, wires the four buttons and
 * draws the current sound and invite states, and each toggle flips the stored setting before
 * redrawing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupModuleInGameManager : MonoBehaviour
{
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
    private Button btnModule;

    [SerializeField]
    private Button btnSound;

    [SerializeField]
    private Button btnInvited;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private Text txtPingTime;

    [SerializeField]
    private Image imgPing;

    [SerializeField]
    private Sprite sprOn;

    [SerializeField]
    private Sprite sprOff;

    [SerializeField]
    private GameObject wifi1;

    [SerializeField]
    private GameObject wifi2;

    private void Awake()
    {
        SettingHelper.Instance.Init();
        btnModule.onClick.AddListener(BtnModuleOnClick);
        btnSound.onClick.AddListener(SoundOnClick);
        ShowSound(SettingHelper.SOUND.ENABLE);
        btnInvited.onClick.AddListener(InvitedOnClick);
        ShowInvited(SettingHelper.Instance.INVITED);
        btnClose.onClick.AddListener(CloseOnClick);
    }

    private void BtnModuleOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        Show();
    }

    /// <summary>
    /// Both wifi bars show under 300, only wifi2 from 300 to 699 and neither at 700 or more, so
    /// "450" leaves only wifi2 on; long.Parse throws if _value is not a whole number.
    /// </summary>
    public void ShowPing(string _value)
    {
        wifi1.SetActive(long.Parse(_value) < 300);
        wifi2.SetActive(long.Parse(_value) < 700);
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

    /// <summary>
    /// Unlike the module and close buttons, the sound and invite toggles here play no click sound.
    /// </summary>
    private void SoundOnClick()
    {
        SettingHelper.SOUND.ENABLE = !SettingHelper.SOUND.ENABLE;
        ShowSound(SettingHelper.SOUND.ENABLE);
    }

    private void InvitedOnClick()
    {
        SettingHelper.Instance.INVITED = !SettingHelper.Instance.INVITED;
        ShowInvited(SettingHelper.Instance.INVITED);
    }

    private void ShowSound(bool _enable)
    {
        SoundOff.SetActive(!_enable);
        SoundOn.SetActive(_enable);
    }

    /// <summary>
    /// The Off object shows when the flag is true and the On object when false, the reverse of the
    /// mapping in ShowSound.
    /// </summary>
    private void ShowInvited(bool _invited)
    {
        InvitedOff.SetActive(_invited);
        InvitedOn.SetActive(!_invited);
    }
}
