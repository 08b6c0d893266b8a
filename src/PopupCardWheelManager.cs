/*
 * Runs a prize wheel popup. Show loads the price, the free-turn count and the wheel image from the
 * server. A click reloads the turn count, spends a free turn or gold, and sends a spin request.
 * The server's reply gives the winning slice, which becomes a random angle inside that slice plus
 * several full turns. The wheel rotates there while a coroutine blinks the border lamps ever more
 * slowly. IsIdle is shared by the click handler, the request and both reply paths, so that only
 * one spin runs at a time. Balances go through properties that write to MyInfo.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupCardWheelManager : MonoBehaviour {
    /// <summary>
    /// Margin in degrees that GetRotationZ trims from both edges of the winning slice.
    /// </summary>
    private const int Distant = 5;
    /// <summary>
    /// Extra full turns added to every spin's target angle.
    /// </summary>
    private const int Loop = 10;
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Transform trsfLuckyWheel;
    [SerializeField]
    private Button btnStart;
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Text txtChipUser;
    [SerializeField]
    private Text txtGoldUser;
    [SerializeField]
    private Text txtError;
    [SerializeField]
    private Text txtTurn;
    [SerializeField]
    private Text txtCostGold;
    [SerializeField]
    private Image imgWheel;
    [SerializeField]
    private Sprite sprLightTrue;
    [SerializeField]
    private Sprite sprLightFalse;
    /// <summary>
    /// Static, so it is shared by every instance: the wheel image is downloaded only while this is
    /// null and is reused after that.
    /// </summary>
    private static Sprite sprWheel = null;
    [SerializeField]
    private Particle[] particles;
    [SerializeField]
    private PopupFullManager popupFull;
    [SerializeField]
    private ParticleSystem Particle;
    [SerializeField]
    private List<Image> lstImgLight;
    public Ease easeType = Ease.InOutCubic;
    public float TimeWheel = 7;
    /// <summary>
    /// Slice width in degrees, recomputed by RspCardWheelData as 360 divided by the number of prize
    /// entries.
    /// </summary>
    private int Part = 36;
    private float timeRemainSecond;
    private int HourResetTime;
    private long CostChip;
    private long CostGold;
    private BaseCallBack.onCallBack backClick;
    private int FreeTurn;
    private int currentSecond;
    private bool IsIdle = true;
    private string spinType;
    private Coroutine lightThread;
    private long chip;
    private long gold;

    public float deltaTimeWheel = 0.1f;
    public float distantTime = 0.1f;
    private StateError stateError;
    private bool isLight = true;

    public void Init(BaseCallBack.onCallBack _backClick) {
        btnStart.onClick.AddListener(StartWheelOnClick);
        backClick = _backClick;
        popupFull.Init();
    }

    /// <summary>
    /// Reading refreshes the local field from MyInfo, and writing updates both, so MyInfo stays the
    /// balance every other reader sees.
    /// </summary>
    private long CHIP {
        get {
            return chip = MyInfo.CHIP;
        }
        set {
            MyInfo.CHIP = chip = value;
        }
    }

    private long GOLD {
        get {
            return gold = MyInfo.GOLD;
        }
        set {
            MyInfo.GOLD = gold = value;
        }
    }

    /// <summary>
    /// Sets the lamps to their starting alternating pattern before any spin.
    /// </summary>
    void Awake() {
        btnBack.onClick.AddListener(BtnBackOnClick);
        isLight = true;
        for (int i = 0; i < lstImgLight.Count; i++) {
            ShowLight(i, isLight);
        }
    }

    private void BtnBackOnClick() {
        backClick();
    }

    /// <summary>
    /// IsIdle blocks new spins from the turn reload until the current spin's completion callback,
    /// a refusal or a lack of gold sets it back. With no free turns the player confirms the gold
    /// price first. Turns are always reloaded from the server before spending, and gold is
    /// deducted locally before the request is sent.
    /// </summary>
    private void StartWheelOnClick() {
        if (!IsIdle) {
            return;
        }
        SoundManager.PlaySound("Sounds/Common/Click");
        // With no free turn left, the player first confirms the gold price. The first delegate
        // only closes the dialog; the second runs the same reload-and-spend path as the else
        // branch.
        if (FreeTurn < 1) {
            popupFull.Show("Dùng " + CostGold + " Gold/lượt quay.", delegate {
                popupFull.Hide();
            }, delegate {
                popupFull.Hide();
                IsIdle = false;
                API.Instance.RequestCardWheelData(delegate (string json) {
                    Debug.Log("Data card wheel:\n" + json);
                    var node = SimpleJSON.JSONNode.Parse(json);
                    FreeTurn = node["turn"].AsInt;
                    ShowTurnRemain();
                    // The server's fresh turn count decides: a free turn is used before gold, and
                    // gold is used only when the balance covers CostGold.
                    if (FreeTurn > 0) {
                        RequestStartCardWheel("turn", RspStartCardWheel);
                    }
                    else if (GOLD < CostGold) {
                        ShowError(StateError.NoMoney);
                        IsIdle = true;
                    }
                    else {
                        GOLD -= CostGold;
                        ShowCashUser();
                        RequestStartCardWheel("gold", RspStartCardWheel);
                    }
                });
            });
        }
        else {
            IsIdle = false;
            API.Instance.RequestCardWheelData(delegate (string json) {
                Debug.Log("Data card wheel:\n" + json);
                var node = SimpleJSON.JSONNode.Parse(json);
                FreeTurn = node["turn"].AsInt;
                ShowTurnRemain();
                if (FreeTurn > 0) {
                    RequestStartCardWheel("turn", RspStartCardWheel);
                }
                else if (GOLD < CostGold) {
                    ShowError(StateError.NoMoney);
                    IsIdle = true;
                }
                else {
                    GOLD -= CostGold;
                    ShowCashUser();
                    RequestStartCardWheel("gold", RspStartCardWheel);
                }
            });
        }
    }

    /// <summary>
    /// IsIdle is cleared here and set again when the spin animation completes or the server
    /// refuses the spin; the type tells a refusal whether gold was taken for it.
    /// </summary>
    private void RequestStartCardWheel(string _type, BaseCallBack.onCallBackString _callBack) {
        IsIdle = false;
        spinType = _type;
        API.Instance.RequestStartCardWheel(_type, RspStartCardWheel);
    }

    public void Show() {
        panel.SetActive(true);
        ShowCashUser();
        // Reopening clears IsIdle and hides any message still showing, then refreshes the price,
        // turns and image.
        IsIdle = true;
        txtError.transform.parent.gameObject.SetActive(false);
        RequestCardWheelData();
    }

    private void ShowCashUser() {
        txtChipUser.text = Utilities.GetStringMoneyByLong(CHIP);
        txtGoldUser.text = Utilities.GetStringMoneyByLong(GOLD);
    }

    public void Hide() {
        panel.SetActive(false);
    }

    public void RequestCardWheelData() {
        API.Instance.RequestCardWheelData(RspCardWheelData);
    }

    private void RspCardWheelData(string _json) {
        Debug.Log(_json);
        var node = SimpleJSON.JSONNode.Parse(_json);
        var data = node["data"];
        // Integer division: 12 entries give 30-degree slices, and 7 entries give 51 with 3 degrees
        // left over.
        Part = 360 / data.Count;
        CostGold = long.Parse(node["gold"].Value);
        txtCostGold.text = Utilities.GetStringMoneyByLong(CostGold) + "/lượt";
        FreeTurn = node["turn"].AsInt;
        ShowTurnRemain();
        string path = API.Instance.PrefixImage + node["wheel_image"].Value;
        if (sprWheel == null) {
            StartCoroutine(GameHelper.Thread(path, ShowWheel));
        }
        else {
            ShowWheel(sprWheel);
        }
    }

    private void ShowTurnRemain() {
        txtTurn.text = FreeTurn.ToString() + " lượt quay";
    }

    private void ShowWheel(Sprite _spr) {
        Debug.Log("Show CardWheel");
        imgWheel.sprite = _spr;
        sprWheel = _spr;
    }

    private void RspStartCardWheel(string _json) {
        Debug.Log(_json);
        var node = SimpleJSON.JSONNode.Parse(_json);
        FreeTurn = node["turn"].AsInt;
        ShowTurnRemain();
        if (node["code"].AsInt == -1) {
            ShowError(node["message"].Value);
            // A refused spin costs nothing: the gold taken for it is given back.
            if (spinType == "gold") {
                GOLD += CostGold;
                ShowCashUser();
            }
            IsIdle = true;
            return;
        }
        var rewards = node["rewards"];
        string type = string.Empty;
        long value = 0;
        // If the reward type is empty, type stays empty and the spin ends without a prize message.
        if (!string.IsNullOrEmpty(rewards["type"])) {
            type = rewards["type"].Value;
            value = long.Parse(rewards["value"].Value);
        }
        // The server's index is 1-based and is turned into a 0-based slice number.
        int index = node["index"].AsInt - 1;
        // When present, the server's balances overwrite the local ones, including gold that was
        // taken locally before the request, and the zone is asked to refresh.
        if(node["items"] != null) {
            var items = node["items"];
            if (items["chip"] != null) {
                CHIP = long.Parse(items["chip"].Value);
            }
            if (items["gold"] != null) {
                GOLD = long.Parse(items["gold"].Value);
            }
            if (items["vippoint"] != null) {
                MyInfo.VIPPOINT = int.Parse(items["vippoint"].Value);
            }
            SFS.Instance.SendZoneRefreshData();
        }

        // The prize message, the balance refresh and the release of IsIdle all wait until the
        // wheel stops.
        StartLuckyWheel(index, delegate {
            if (type.Equals("chip")) {
                ShowError(StateError.ResultChip, value);
            }
            else if (type.Equals("card")) {
                ShowError(StateError.ResultCard, value);
            }
            ShowCashUser();
            IsIdle = true;
        });
    }

    /// <summary>
    /// FastBeyond360 keeps every whole turn in the target angle instead of taking the shortest
    /// path. The lamp coroutine runs alongside and is stopped when the tween completes.
    /// </summary>
    private void StartLuckyWheel(int _index, BaseCallBack.onCallBack _callBack = null) {
        Vector3 rotation = GetRotationZ(_index);
        trsfLuckyWheel.DORotate(rotation, TimeWheel, RotateMode.FastBeyond360).SetEase(easeType).OnComplete(delegate {
            if (_callBack != null) {
                _callBack();
            }
            if (lightThread != null) {
                StopCoroutine(lightThread);
            }
        });
        lightThread = StartCoroutine(LightThread(TimeWheel));
    }

    /// <summary>
    /// The message box closes itself after 3 s. A state without a case shows an empty message.
    /// </summary>
    private void ShowError(StateError _state, long _value = 0) {
        string msg = string.Empty;
        switch (_state) {
            case StateError.NoMoney:
                msg = "Số Gold không đủ. Vui lòng nạp thêm.";
                break;
            case StateError.ResultChip:
                string postfix = " chip";
                string prefix = "Chúc mừng bạn may mắn nhận được\n";
                msg = prefix + Utilities.GetStringMoneyByLong(_value) + postfix;
                break;
            case StateError.ResultCard:
                prefix = "Chúc mừng bạn may mắn nhận được\nthẻ cào ";
                string postfixCard = "\nVui lòng kiểm tra hộp thư.";
                msg = prefix + Utilities.GetStringMoneyByLong(_value) + postfixCard;
                break;
            default:
                break;
        }
        txtError.text = msg;
        txtError.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GameHelper.Thread(3, delegate {
            txtError.transform.parent.gameObject.SetActive(false);
        }));
    }

    /// <summary>
    /// Shows the server's refusal text exactly as received, with the same 3 s auto-hide.
    /// </summary>
    private void ShowError(string _msg) {
        txtError.text = _msg;
        txtError.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GameHelper.Thread(3, delegate {
            txtError.transform.parent.gameObject.SetActive(false);
        }));
    }

    /// <summary>
    /// Each step flips every lamp. Steps last deltaTimeWheel until fewer than 3 s remain, then each
    /// step doubles (0.1, 0.2, 0.4, 0.8 with the default), so the blinking slows as the wheel eases
    /// out. The loop runs until _time drops to -1 or lower and can outlast the tween, which is why
    /// the tween's completion stops it.
    /// </summary>
    private IEnumerator LightThread(float _time) {
        Debug.Log("TIME - " + _time);
        float deltaTime = deltaTimeWheel;
        while (_time > -1) {
            for (int i = 0; i < lstImgLight.Count; i++) {
                ShowLight(i, isLight);
            }
            isLight = !isLight;
            deltaTime += _time < 3 ? deltaTime : 0;
            yield return new WaitForSeconds(deltaTime);
            _time -= deltaTime;
        }
    }

    /// <summary>
    /// Even lamps get sprLightTrue when _isOdd is true and odd lamps when it is false, so flipping
    /// the flag swaps the alternating pattern.
    /// </summary>
    private void ShowLight(int _index, bool _isOdd) {
        lstImgLight[_index].sprite = (_index % 2 == 0) == _isOdd ? sprLightTrue : sprLightFalse;
    }

    /// <summary>
    /// Worked example with Part 36 and index 2: the range is 77 to 103. Integer Random.Range
    /// excludes the top value, so the result is 77 to 102, which becomes -283 to -258 after
    /// subtracting 360 and -3883 to -3858 after the ten extra turns.
    /// </summary>
    private Vector3 GetRotationZ(int _index) {
        int fromAngle = Part * _index + Distant;
        int toAngle = Part * (_index + 1) - Distant;
        Debug.Log(fromAngle + " - " + toAngle);
        int randZ = UnityEngine.Random.Range(fromAngle, toAngle) - 360;
        float resultZ = randZ - Loop * 360;
        return new Vector3(0, 0, resultZ);
    }

    private enum StateError {
        NoMoney, ResultChip, ResultCard
    }
}
