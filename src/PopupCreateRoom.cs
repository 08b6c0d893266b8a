/*
 * A room-creation dialog that reports cancel, OK with the password and bet, and every bet slider
 * change to the callbacks given to Init. It only shows text the owner pushes in through
 * ShowBetCurrent and ShowError.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCreateRoom : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Slider sliderbet;
    [SerializeField]
    private Text txtBetCurrent;
    [SerializeField]
    private InputField inputPassword;
    [SerializeField]
    private Button btnCancel;
    [SerializeField]
    private Button btnOK;
    [SerializeField]
    private Text txtError;
    private BaseCallBack.onCallBack cancelOnClick;
    private BaseCallBack.onCallBackStringInt okOnClick;
    private BaseCallBack.onCallBackInt valueBetChange;

    /// <summary>
    /// Mirrors whether Show or Hide ran last.
    /// </summary>
    public bool IsEnable = false;

    /// <summary>
    /// Must run before any click, since the handlers call these callbacks directly.
    /// </summary>
    public void Init(BaseCallBack.onCallBack _cancel, BaseCallBack.onCallBackStringInt _ok, BaseCallBack.onCallBackInt _betChange)
    {
        IsEnable = false;
        btnCancel.onClick.AddListener(CancelOnClick);
        btnOK.onClick.AddListener(OkOnClick);
        sliderbet.onValueChanged.AddListener(OnBetChange);
        cancelOnClick = _cancel;
        okOnClick = _ok;
        valueBetChange = _betChange;
    }

    public void Show()
    {
        IsEnable = true;
        panel.SetActive(true);
        // Resetting the slider fires onValueChanged when the value actually changes, so the bet
        // callback then receives 0.
        sliderbet.value = 0;
        inputPassword.text = string.Empty;
    }

    public void ShowError(string _text)
    {
        txtError.text = _text;
    }

    public void Hide()
    {
        IsEnable = false;
        panel.SetActive(false);
    }

    public void ShowBetCurrent(string _text)
    {
        txtBetCurrent.text = _text;
    }
    private void CancelOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        cancelOnClick();
    }
    private void OkOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // The slider's float is truncated toward zero, so 2.7 reports 2.
        okOnClick(inputPassword.text, (int)(sliderbet.value));
    }

    private void OnBetChange(float _value)
    {
        valueBetChange((int)(_value));
    }
}
