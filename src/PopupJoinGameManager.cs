/*
 * Asks for a room password before joining: Show fills the room details and stores the room id and
 * callback, and OK passes the id and typed password to that callback. The caller can then show or
 * clear an error on the same popup, while Cancel only hides the panel without notifying anyone.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupJoinGameManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Text txtID;

    [SerializeField]
    private Text txtHost;

    [SerializeField]
    private Text txtContent;

    [SerializeField]
    private Text txtError;

    [SerializeField]
    private InputField inputPass;

    [SerializeField]
    private Button btnCancel;

    [SerializeField]
    private Button btnOk;

    private BaseCallBack.onCallBackIntString _okOnClick;

    private int roomID;

    public void Init()
    {
        this.btnCancel.onClick.AddListener(new UnityEngine.Events.UnityAction(this.CancelOnClick));
        this.btnOk.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OkOnClick));
    }

    public void Show(int _id, long _bet, string _host, BaseCallBack.onCallBackIntString _okClick)
    {
        this.panel.SetActive(true);
        // txtID shows the bet, and the room number goes into txtContent.
        this.txtID.text = _bet.ToString();
        this.txtHost.text = _host;
        this.txtContent.text = "Số bàn: " + _id.ToString();
        this.txtError.text = string.Empty;
        this.roomID = _id;
        this._okOnClick = _okClick;
    }

    public void Hide()
    {
        this.panel.SetActive(false);
    }

    public void RefreshError()
    {
        this.txtError.text = string.Empty;
    }

    public void ShowError(string _msg)
    {
        this.txtError.text = _msg;
    }

    private void CancelOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        this.panel.SetActive(false);
    }

    private void OkOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        this._okOnClick(this.roomID, this.inputPass.text);
        // The error is cleared after the callback returns, so only errors shown later, such as
        // from a reply that arrives afterwards, stay visible.
        this.txtError.text = string.Empty;
    }
}
