/*
 * Loads the player's messages from the server into MyInfo.INBOXES and draws one row per message
 * from a template. Show opens the panel, turns on the loading overlay and requests the inbox.
 * RspInbox refills the list, and ShowInbox rebuilds the rows and the unread count. Deleting a row
 * asks the server, then removes that message locally and redraws.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inbox popup: one row per message of MyInfo.INBOXES (title, time, content, a "new" mark and a
/// delete button); MyInfo.UNREAD_INBOX counts the unread ones of the list.
/// </summary>
public class PopupInboxManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Transform trsfItemParent;
    [SerializeField]
    private GameObject objItemInbox;
    [SerializeField]
    private Text txtEmpty;
    [SerializeField]
    private Button btnExit;

    private BaseCallBack.onCallBack exitOnClick;

    /// <summary>
    /// Called before every Show, so the exit listener is replaced rather than added again.
    /// </summary>
    public void Init(BaseCallBack.onCallBack _exit)
    {
        exitOnClick = _exit;
        btnExit.onClick.RemoveAllListeners();
        btnExit.onClick.AddListener(ExitOnClick);
    }

    public void Show()
    {
        panel.SetActive(true);
        // The overlay stays on until RspInbox turns it off.
        LoadingManager.Instance.ENABLE = true;
        API.Instance.RequestInbox(RspInbox);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    private void ExitOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        exitOnClick();
    }

    private void RspInbox(string _json)
    {
        LoadingManager.Instance.ENABLE = false;
        JSONNode data = JSONNode.Parse(_json)["data"];
        // The list is cleared before it is refilled, so it holds only the server's current
        // messages.
        MyInfo.INBOXES.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            Inbox inbox = new Inbox();
            inbox.ID = data[i]["id"].Value;
            inbox.Title = data[i]["title"].Value;
            inbox.Content = data[i]["content"].Value;
            inbox.Time = data[i]["created_at"].Value;
            // A status of 1 means read, and any other value means unread.
            inbox.IsRead = data[i]["status"].AsInt == 1;
            MyInfo.INBOXES.Add(inbox);
        }
        ShowInbox();
    }

    private void ShowInbox()
    {
        // Old rows are destroyed first. Unity's Destroy takes effect at the end of the frame, so
        // the old rows still sit under the parent while the new ones are added.
        foreach (Transform row in trsfItemParent)
        {
            Destroy(row.gameObject);
        }
        // The unread count is reset here and rebuilt from the list on every redraw.
        MyInfo.UNREAD_INBOX = 0;
        foreach (Inbox inbox in MyInfo.INBOXES)
        {
            Transform row = Instantiate(objItemInbox).transform;
            row.SetParent(trsfItemParent);
            row.localScale = Vector3.one;
            // The template's children 0 to 4 are, in order, the title, time, content, new mark and
            // delete button.
            row.GetChild(0).GetComponent<Text>().text = inbox.Title;
            row.GetChild(1).GetComponent<Text>().text = inbox.Time;
            row.GetChild(2).GetComponent<Text>().text = inbox.Content;
            row.GetChild(3).gameObject.SetActive(!inbox.IsRead);
            // Each row's delete listener captures its own message.
            Inbox item = inbox;
            row.GetChild(4).GetComponent<Button>().onClick.AddListener(() => DeleteOnClick(item));
            if (!inbox.IsRead)
            {
                MyInfo.UNREAD_INBOX++;
            }
        }
        txtEmpty.gameObject.SetActive(MyInfo.INBOXES.Count == 0);
    }

    private void DeleteOnClick(Inbox _inbox)
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // The reply is ignored, so the message is removed locally whatever the server answers.
        API.Instance.RequestDeleteInbox(_inbox.ID, _json =>
        {
            MyInfo.INBOXES.Remove(_inbox);
            ShowInbox();
        });
    }
}
