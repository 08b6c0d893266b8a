/*
 * Drives a confirm panel. Init resets each button to one listener and hides the panel, and Show
 * sets the title, the content and both callbacks before showing it. Each button plays the click
 * sound and then calls the callback stored by the most recent Show.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirm popup with a message, Cancel and OK. OK does not hide the popup; the caller decides.
/// </summary>
public class PopupFullManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Text txtTitle;
    [SerializeField]
    private Text txtContent;
    [SerializeField]
    private Button btnCancel;
    [SerializeField]
    private Button btnOk;

    private BaseCallBack.onCallBack cancelOnClick;
    private BaseCallBack.onCallBack okOnClick;

    public void Init()
    {
        // Removing the listeners first means calling Init again still leaves exactly one listener
        // per button.
        btnCancel.onClick.RemoveAllListeners();
        btnOk.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(BtnCancelOnClick);
        btnOk.onClick.AddListener(BtnOkOnClick);
        panel.SetActive(false);
    }

    public void Show(string _content, BaseCallBack.onCallBack _cancelClick, BaseCallBack.onCallBack _okClick)
    {
        // This uses the default title "Thông báo".
        Show("Thông báo", _content, _cancelClick, _okClick);
    }

    public void Show(string _title, string _content, BaseCallBack.onCallBack _cancelClick, BaseCallBack.onCallBack _okClick)
    {
        txtTitle.text = _title;
        txtContent.text = _content;
        cancelOnClick = _cancelClick;
        okOnClick = _okClick;
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    private void BtnCancelOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // Both callbacks are null until the first Show, and Cancel, like OK, leaves the panel
        // open.
        cancelOnClick();
    }

    private void BtnOkOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        okOnClick();
    }
}
