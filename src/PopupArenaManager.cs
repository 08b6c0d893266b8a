/*
 * Runs the arena lobby screen. It shows a name image, a participant count, a status label and an
 * hh:mm:ss countdown that Update decrements every frame, and calls the register callback once the
 * countdown crosses zero. Init must be called first to store the four callbacks that the buttons
 * forward to, and to hook both leaderboard toggles to one handler. Leaderboard data is stored by
 * InitTopAchivement but is only drawn by ShowAchivement or a toggle change. The leaderboard
 * reuses, creates or destroys row objects so that there is exactly one row per entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupArenaManager : MonoBehaviour {
    [SerializeField]
    private Image imgName;
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Button btnRegister;
    [SerializeField]
    private Button btnStart;
    [SerializeField]
    private Button btnFinish;
    [SerializeField]
    private Text txtTimeRemain;
    [SerializeField]
    private Text txtUserCount;
    [SerializeField]
    private Text txtStatus;
    [SerializeField]
    private Toggle toggleDaily;
    [SerializeField]
    private Toggle toggleWeekly;
    [SerializeField]
    private Transform trsfAchivParent;
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private GameObject objItemTop;
    [SerializeField]
    private GameObject popupMatching;
    private SimpleJSON.JSONNode nodeTopDaily;
    private SimpleJSON.JSONNode nodeTopWeekly;
    private bool IsStarted = false;
    private float timeRemain;
    private BaseCallBack.onCallBack backClick;
    private BaseCallBack.onCallBack registerClick;
    private BaseCallBack.onCallBack startClick;
    private BaseCallBack.onCallBack finishClick;

    public long COST {
        get; set;
    }

    private SFS sfs {
        get {
            return SFS.Instance;
        }
    }

    /// <summary>
    /// Adds listeners without removing earlier ones, so calling it twice would run each handler
    /// twice per click.
    /// </summary>
    public void Init(BaseCallBack.onCallBack _onBackClick
                    , BaseCallBack.onCallBack _regisClick
                    , BaseCallBack.onCallBack _startClick
                    , BaseCallBack.onCallBack _finishClick) {
        btnBack.onClick.AddListener(BtnBackOnClick);
        backClick = _onBackClick;
        registerClick = _regisClick;
        startClick = _startClick;
        finishClick = _finishClick;
        btnRegister.onClick.AddListener(BtnRegisterOnClick);
        btnStart.onClick.AddListener(BtnStartOnClick);
        btnFinish.onClick.AddListener(BtnFinishOnClick);
        toggleDaily.onValueChanged.AddListener(OnToggleChange);
        toggleWeekly.onValueChanged.AddListener(OnToggleChange);
    }

    /// <summary>
    /// At zero or below the display is pinned to 00:00:00 and the countdown stops. registerClick
    /// runs only on the frame where timeRemain first drops below zero, and after that the first
    /// guard returns early every frame, so it fires once for each ShowRemainTime.
    /// </summary>
    private void Update() {
        if (timeRemain <= 0) {
            ShowTimeRemain(0);
            return;
        }
        timeRemain -= Time.deltaTime;
        ShowTimeRemain(timeRemain);
        if (timeRemain < 0) {
            IsStarted = false;
            registerClick();
        }
    }

    public void ShowName(Sprite _spr) {
        imgName.sprite = _spr;
    }

    public void ShowStatus(int _status) {
        if (_status == 0) {
            txtStatus.text = "Thi đấu sau:";
        }
        else {
            txtStatus.text = "Thi đấu kết thúc sau:";
        }
    }

    /// <summary>
    /// The count sits inside a rich-text color tag, which renders yellow when the Text component
    /// has rich text on.
    /// </summary>
    public void ShowUserCount(int _count) {
        txtUserCount.text = "Số người tham gia: <color=yellow>" + _count.ToString() + "</color>";
    }

    /// <summary>
    /// Only stores and logs the two lists, so nothing on screen changes until ShowAchivement or a
    /// toggle change.
    /// </summary>
    public void InitTopAchivement(SimpleJSON.JSONNode _nodeDaily, SimpleJSON.JSONNode _nodeWeekly) {
        nodeTopDaily = _nodeDaily;
        nodeTopWeekly = _nodeWeekly;
        Debug.Log("=======\n" + nodeTopDaily.Value);
        Debug.Log("=======\n" + (string)nodeTopDaily);
        Debug.Log("=======\n" + nodeTopWeekly.Value);
        Debug.Log("=======\n" + (string)nodeTopWeekly);
    }

    /// <summary>
    /// Rows under trsfAchivParent are pooled. Existing children are reused by index, missing ones
    /// are instantiated from objItemTop, and extra ones are destroyed. With 3 rows and 5 entries,
    /// rows 4 and 5 are created; with 5 rows and 2 entries, rows 3 to 5 are removed.
    /// </summary>
    private void ShowTopAchivement(SimpleJSON.JSONNode _node) {
        int index = 0;
        for (int i = 0; i < _node.Count; i++) {
            ItemTopArenaView itemTop;
            if (i < trsfAchivParent.childCount) {
                itemTop = trsfAchivParent.GetChild(i).GetComponent<ItemTopArenaView>();
            }
            else {
                GameObject goItemTop = GameObject.Instantiate(objItemTop);
                goItemTop.transform.SetParent(trsfAchivParent);
                goItemTop.transform.localScale = Vector3.one;
                itemTop = goItemTop.GetComponent<ItemTopArenaView>();
            }
            // The rank is 1-based, and the chip field must parse as a long before it is formatted
            // as money.
            itemTop.Show(i + 1, _node[i]["username"].Value, Utilities.GetStringMoneyByLong(long.Parse(_node[i]["chip"].Value)));
            index++;
        }
        // Unity defers Destroy to the end of the frame, so childCount does not shrink inside this
        // loop and each index stays valid.
        for (int i = index; i < trsfAchivParent.childCount; i++) {
            Destroy(trsfAchivParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Passes true so the list is rebuilt for whichever toggle is currently on.
    /// </summary>
    public void ShowAchivement() {
        OnToggleChange(true);
    }

    /// <summary>
    /// Both toggles call this. The one turning off passes false and is ignored, so switching tabs
    /// rebuilds the list only once, for the toggle that turned on.
    /// </summary>
    private void OnToggleChange(bool _enable) {
        if (!_enable) {
            return;
        }
        if (toggleDaily.isOn) {
            ShowTopAchivement(nodeTopDaily);
        }
        else if (toggleWeekly.isOn) {
            ShowTopAchivement(nodeTopWeekly);
        }
    }

    public void ShowPopupMatching() {
        popupMatching.SetActive(true);
    }

    public void HidePopupMatching() {
        popupMatching.SetActive(false);
    }

    /// <summary>
    /// Starts the countdown that Update runs. A value of zero or less just shows 00:00:00 and never
    /// fires registerClick.
    /// </summary>
    public void ShowRemainTime(int _secondRemain) {
        timeRemain = _secondRemain;
    }

    public void SetEnableBtnRegister(bool _enable) {
        btnRegister.gameObject.SetActive(_enable);
    }

    /// <summary>
    /// Visibility and clickability are set separately, so the button can be shown but not
    /// clickable.
    /// </summary>
    public void SetEnableBtnStart(bool _enable, bool _isActive = true) {
        btnStart.gameObject.SetActive(_enable);
        btnStart.interactable = _isActive;
    }

    /// <summary>
    /// The time is cut to whole seconds and split into hours, minutes and seconds. For example,
    /// 3725.6 gives 01:02:05. Hours do not wrap at 24, so 90000 shows 25:00:00.
    /// </summary>
    private void ShowTimeRemain(float _second) {
        int secs = (int)_second % 60;
        int mins = ((int)_second / 60) % 60;
        int hour = (int)_second / 3600;
        string str = string.Empty;
        str = hour.ToString("D2") + ":";
        str += mins.ToString("D2") + ":";
        str += secs.ToString("D2");
        txtTimeRemain.text = str;
    }

    private void BtnRegisterOnClick() {
        registerClick();
    }

    private void BtnStartOnClick() {
        startClick();
    }

    private void BtnFinishOnClick() {
    }

    private void BtnBackOnClick() {
        backClick();
    }

    public void Show() {
        panel.SetActive(true);
    }

    public void Hide() {
        panel.SetActive(false);
    }
}
