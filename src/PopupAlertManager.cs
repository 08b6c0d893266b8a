/*
 * Drives one overlay that shows one of two views at a time: a modal alert with text and an OK
 * button, or a short toast that rises and fades out by itself. Init must run once to wire the OK
 * button, and each Show call replaces the stored OK callback that OkOnClick invokes after a click
 * sound. ShowNoti stops any pending delay and running tweens first, so a new message always
 * replays the whole animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopupAlertManager : MonoBehaviour {
    private const float TIME_NOTI = 1.0f;
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private GameObject panelAlert;
    [SerializeField]
    private GameObject panelNoti;
    [SerializeField]
    private CanvasGroup canvasNoti;
    [SerializeField]
    private RectTransform trsfNoti;
    [SerializeField]
    private Text txtContent;
    [SerializeField]
    private Text txtNoti;
    [SerializeField]
    private Button btnOk;
    private BaseCallBack.onCallBack okOnClick;
    /// <summary>
    /// Holds the delay coroutine started by CallBack so a later ShowNoti can stop it before its
    /// fade begins.
    /// </summary>
    private Coroutine notiThread;
    private Tweener tweenNotiMove;
    private Tweener tweenNotiFade;

    public void Init() {
        btnOk.onClick.AddListener(OkOnClick);
    }

    public void Show(string _title, string _content, BaseCallBack.onCallBack _okClick) {
        panel.SetActive(true);
        panelAlert.SetActive(true);
        panelNoti.SetActive(false);
        txtContent.text = _content;
        okOnClick = _okClick;
    }

    public void Show(string _content, BaseCallBack.onCallBack _okClick) {
        panel.SetActive(true);
        panelAlert.SetActive(true);
        panelNoti.SetActive(false);
        txtContent.text = _content;
        okOnClick = _okClick;
    }

    public void ShowNoti(string _msg) {
        if (notiThread != null) {
            StopCoroutine(notiThread);
        }
        if (tweenNotiMove != null) {
            tweenNotiMove.Kill();
        }
        if (tweenNotiFade != null) {
            tweenNotiFade.Kill();
        }
        panel.SetActive(true);
        panelNoti.SetActive(true);
        panelAlert.SetActive(false);
        // Position and alpha are reset so an interrupted toast restarts at the bottom and fully
        // visible. It moves 50 units up over TIME_NOTI (1 s), and after 0.5 s a 0.5 s fade starts,
        // so both end at about 1 s before HideNoti runs.
        trsfNoti.localPosition = Vector3.zero;
        tweenNotiMove = trsfNoti.DOAnchorPos(new Vector2(0, 50), TIME_NOTI);
        txtNoti.text = _msg;
        canvasNoti.alpha = 1;
        CallBack(0.5f, delegate {
            tweenNotiFade = canvasNoti.DOFade(0, 0.5f).OnComplete(HideNoti);
        });
    }

    private void CallBack(float _time, BaseCallBack.onCallBack _callBack) {
        notiThread = StartCoroutine(GameHelper.Thread(_time, _callBack));
    }

    public void Hide() {
        panelAlert.SetActive(false);
    }

    public void HideNoti() {
        panelNoti.SetActive(false);
    }

    private void OkOnClick() {
        SoundManager.PlaySound("Sounds/Common/Click");
        okOnClick();
    }
}
