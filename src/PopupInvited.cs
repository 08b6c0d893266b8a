/*
 * Shows a room invitation when invitations are enabled in settings and reports the player's answer
 * through the callbacks set in Init. OK passes the room id and password on to the caller, or -1
 * and an empty string when the player's chips are below the room's required bet.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class PopupInvited : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Text txtRoomID;

    [SerializeField]
    private Text txtPlayer;

    [SerializeField]
    private Text txtBet;

    [SerializeField]
    private Text txtGame;

    [SerializeField]
    private Button btnCancel;

    [SerializeField]
    private Button btnOK;

    private BaseCallBack.onCallBack cancelOnClick;

    private BaseCallBack.onCallBackIntString okOnClick;

    private int roomID;

    private long betRequire;

    private string pass = string.Empty;

    public void Init(BaseCallBack.onCallBack _cancel, BaseCallBack.onCallBackIntString _ok)
    {
        this.btnCancel.onClick.AddListener(new UnityEngine.Events.UnityAction(this.CancelOnClick));
        this.btnOK.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OkOnClick));
        this.cancelOnClick = _cancel;
        this.okOnClick = _ok;
    }

    public void Show(string _username, int _roomID, int _gameID, int _roomLevel, long _bet, long _betRequire, string _pass = "")
    {
        // With invitations off the call returns before anything is stored or shown, so the earlier
        // room id, bet and password stay.
        if (!SettingHelper.Instance.INVITED)
        {
            return;
        }
        this.roomID = _roomID;
        this.panel.SetActive(true);
        this.txtPlayer.text = _username;
        this.txtGame.text = GameHelper.GetNameGame((GAMEID)_gameID);
        this.txtRoomID.text = _roomID.ToString();
        this.txtBet.text = _bet.ToString();
        this.betRequire = _betRequire;
        this.pass = _pass;
    }

    public void Hide()
    {
        this.panel.SetActive(false);
    }

    private void CancelOnClick()
    {
        this.cancelOnClick();
    }

    private void OkOnClick()
    {
        // With 900 chips and a requirement of 1000 the callback gets -1; with exactly 1000 it gets
        // the room.
        if (MyInfo.CHIP < this.betRequire)
        {
            this.okOnClick(-1, string.Empty);
        }
        else
        {
            this.okOnClick(this.roomID, this.pass);
        }
    }
}
