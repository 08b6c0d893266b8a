/*
 * Handles the forgot-password panel. Init binds Send and Close and hides the panel, and Show
 * clears the e-mail field and the message. Send turns on the loading overlay and posts the e-mail,
 * and the reply turns the overlay off and shows its message.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for the account's e-mail, sends it to the server and shows the server's reply.
/// </summary>
public class PopupFogetPasswordManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private InputField inputEmail;
    [SerializeField]
    private Text txtMessage;
    [SerializeField]
    private Button btnSend;
    [SerializeField]
    private Button btnClose;

    public void Init()
    {
        btnSend.onClick.AddListener(BtnSendOnClick);
        btnClose.onClick.AddListener(BtnCloseOnClick);
        panel.SetActive(false);
    }

    public void Show()
    {
        inputEmail.text = string.Empty;
        txtMessage.text = string.Empty;
        panel.SetActive(true);
    }

    private void BtnSendOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        LoadingManager.Instance.ENABLE = true;
        // The e-mail is sent exactly as typed, including when the field is empty.
        API.Instance.RequestFogetPassword(inputEmail.text, RspFogetPassword);
    }

    private void RspFogetPassword(string _json)
    {
        // The overlay is turned off before parsing, so it clears even if parsing fails.
        LoadingManager.Instance.ENABLE = false;
        txtMessage.text = JSONNode.Parse(_json)["message"].Value;
    }

    private void BtnCloseOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        panel.SetActive(false);
    }
}
