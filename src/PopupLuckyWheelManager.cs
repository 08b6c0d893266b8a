/*
 * Runs a lucky-wheel popup. RequestLuckyWheelData loads the slot list, the slot angle, the cost,
 * the free turns and the countdown from a JSON reply. Update then counts that wait down and asks
 * for fresh data when it ends. A start tap refreshes turn and time, then requests a spin, and the
 * spin reply names the winning slot, overwrites MyInfo balances and drives a DOTween rotation with
 * a blinking light coroutine. IsRolling, shared by all of these, blocks repeat taps and the
 * countdown refresh until the reward message closes.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLuckyWheelManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Transform trsfLuckyWheel;

    [SerializeField]
    private Button btnStart;

    [SerializeField]
    private Button btnBack;

    [SerializeField]
    private Text txtChip;

    [SerializeField]
    private Text txtRule;

    [SerializeField]
    private Text txtTimeReaminHour;

    [SerializeField]
    private Text txtTimeRemainMinute;

    [SerializeField]
    private Text txtTimeRemainSecond;

    [SerializeField]
    private Text txtTimeRemainVirtual;

    [SerializeField]
    private Text txtError;

    [SerializeField]
    private Image imgWheel;

    [SerializeField]
    private Image imgFree;

    [SerializeField]
    private Sprite sprLightTrue;

    [SerializeField]
    private Sprite sprLightFalse;

    [SerializeField]
    private List<Image> lstImgLight;

    [SerializeField]
    private List<GameObject> lstAnimChip;

    [SerializeField]
    private Image imgBtnPlay;

    [SerializeField]
    private Image imgIconPlay;

    [SerializeField]
    private GameObject CountDown;

    /// <summary>
    /// Seconds of wait left, set from the server's remain_time and lowered each frame by Update;
    /// zero or less means no countdown runs.
    /// </summary>
    private float timeRemainSecond;

    private List<string> lstType;

    private List<long> lstValue;

    private int HourResetTime;

    private long Cost;

    private int Turn;

    private int RemainTimeSecond;

    private BaseCallBack.onCallBack backClick;

    /// <summary>
    /// True from the start tap until the reward message closes or the spin is refused.
    /// </summary>
    [HideInInspector]
    public bool IsRolling;

    private bool IsInited;

    private int currentSecond;

    /// <summary>
    /// Degrees per slot; the 36 is replaced by 360 divided by the slot count, in integer division,
    /// once data arrives.
    /// </summary>
    private int Part = 36;

    private const int Distant = 10;

    private const int Loop = 10;

    public Ease easeType = Ease.InOutCubic;

    public float TimeWheel = 7f;

    private Coroutine lightThread;

    private bool isLight = true;


    public float deltaTimeWheel = 0.1f;

    public float distantTime = 0.1f;

    /// <summary>
    /// Guarded by IsInited so the start listener is added only once; it draws the first light
    /// pattern and keeps the play button off until data says the wait is over.
    /// </summary>
    public void Init()
    {
        if (IsInited)
        {
            return;
        }
        Debug.Log(" ======= INIT LUCKY WHEEL");
        btnStart.onClick.AddListener(StartWheelOnClick);
        isLight = true;
        for (int i = 0; i < lstImgLight.Count; i++)
        {
            ShowLight(i, isLight);
        }
        IsInited = true;
        SetActiveBtnPlay(false);
    }

    private void SetActiveBtnPlay(bool _enable)
    {
        imgBtnPlay.raycastTarget = _enable;
        imgIconPlay.enabled = _enable;
        CountDown.SetActive(!_enable);
    }

    private void BtnBackOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        backClick();
    }

    /// <summary>
    /// The refresh fires only on the frame the value crosses below zero, since the outer check
    /// fails after that; if a spin is running then, no request goes out here and the post-spin
    /// refresh brings the new state instead.
    /// </summary>
    private void Update()
    {
        if (timeRemainSecond > 0f)
        {
            currentSecond = (int)timeRemainSecond;
            timeRemainSecond -= Time.deltaTime;
            ShowTimeRemain(timeRemainSecond);
            if (timeRemainSecond < 0f && !IsRolling)
            {
                Debug.Log("Request Update in Update");
                RequestLuckyWheelUpdateTime();
            }
        }
    }

    private void ShowChip()
    {
	txtChip.text = Utilities.GetStringMoneyByLong(MyInfo.CHIP);
    }

    /// <summary>
    /// Only two fields are filled: with an hour or more they hold hours and minutes, otherwise
    /// minutes and seconds; 3725 seconds shows 01 and 02, 125 seconds shows 02 and 05.
    /// </summary>
    private void ShowTimeRemain(float _second)
    {
        int second = ((int)_second) % 60;
        int minute = (((int)_second) / 60) % 60;
        int hour = ((int)_second) / 3600;

        if (hour > 0)
        {
            txtTimeRemainMinute.text = hour.ToString("D2");
            txtTimeRemainSecond.text = minute.ToString("D2");
        }
        else
        {
            txtTimeRemainMinute.text = minute.ToString("D2");
            txtTimeRemainSecond.text = second.ToString("D2");
        }
    }

    public void Show()
    {
        panel.SetActive(true);
        ShowChip();
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    private void StartWheelOnClick()
    {
        if (IsRolling)
        {
            return;
        }
        // Set at the tap, so a second tap before the replies sends no second spin.
        IsRolling = true;
        SoundManager.PlaySound("Sounds/Common/Click");
        // The spin request is sent from inside this reply, so it always follows the refresh of
        // turn count and countdown.
        API.Instance.RequestLuckyWheelData(delegate(string json)
        {
            JSONNode node = JSON.Parse(json);
            Turn = node["turn"].AsInt;
            SetEnableImgFree(Turn > 0);
            timeRemainSecond = (RemainTimeSecond = node["remain_time"].AsInt);
	    ShowTimeRemain(timeRemainSecond);
            API.Instance.RequestStartWheel(RspStartLuckyWheel);
        });
    }

    /// <summary>
    /// Slot types and values keep the server's order, which is the order GetRotationZ counts slots
    /// in; long.Parse throws if a value or chip field is not a whole number.
    /// </summary>
    public void RequestLuckyWheelData()
    {
        API.Instance.RequestLuckyWheelData(delegate(string _json)
        {
            Debug.Log("LuckyWheel Data: " + _json);
            JSONNode node = JSON.Parse(_json);
            JSONNode slots = node["data"];
            lstType = new List<string>();
            lstValue = new List<long>();
            for (int i = 0; i < slots.Count; i++)
            {
                lstType.Add(slots[i]["type"].Value);
                lstValue.Add(long.Parse(slots[i]["value"].Value));
            }
            Part = 360 / slots.Count;
            HourResetTime = node["reset_time"].AsInt;
            Cost = long.Parse(node["chip"].Value);
            Turn = node["turn"].AsInt;
            timeRemainSecond = (RemainTimeSecond = node["remain_time"].AsInt);
            SetActiveBtnPlay(node["remain_time"].AsInt < 1);
            string wheelImageUrl = API.Instance.PrefixImage + node["wheel_image"].Value;
            SetEnableImgFree(Turn > 0);
            // sprWheel is static, so once any instance holds a sprite it is reused; otherwise
            // GameHelper.Thread runs with the URL and ShowWheel as its callback.
            if (sprWheel == null)
            {
                StartCoroutine(GameHelper.Thread(wheelImageUrl, ShowWheel));
            }
            else
            {
                ShowWheel(sprWheel);
            }
        });
    }

    public void RequestLuckyWheelUpdateTime()
    {
        Debug.Log("Request Update Time");
        API.Instance.RequestLuckyWheelData(RspLuckyWheelUpdateTime);
    }

    private void RspLuckyWheelUpdateTime(string _json)
    {
        JSONNode node = JSON.Parse(_json);
        Turn = node["turn"].AsInt;
        SetEnableImgFree(Turn > 0);
        timeRemainSecond = (RemainTimeSecond = node["remain_time"].AsInt);
        SetActiveBtnPlay(node["remain_time"].AsInt < 1);

        ShowChip();
    }

    /// <summary>
    /// With free turns the image stays untinted and the rule shows the free label, otherwise it is
    /// greyed slightly and shows the per-spin cost; the start button's image takes clicks only when
    /// Turn is above zero.
    /// </summary>
    private void SetEnableImgFree(bool _enable)
    {
        imgFree.color = _enable ? Color.white : new Color(0.9f, 0.9f, 0.9f, 1f);
	txtRule.text = _enable ? "MIỄN PHÍ" : Utilities.GetStringMoneyByLong(Cost) + " chip/lần quay.";
        btnStart.GetComponent<Image>().raycastTarget = _enable;
    }

    private static Sprite sprWheel = null;

    private void ShowWheel(Sprite _spr)
    {
        imgWheel.sprite = _spr;
        sprWheel = _spr;
    }

    /// <summary>
    /// A code of -1 shows the server message and frees the wheel; any other reply is handled as a
    /// win, and fresh data is requested and IsRolling cleared only after the reward message closes.
    /// </summary>
    private void RspStartLuckyWheel(string _json)
    {
        Debug.Log(_json);
        JSONNode node = JSON.Parse(_json);
        if (node["code"].AsInt == -1)
        {
            ShowError(node["message"].Value);
            IsRolling = false;
        }
        else
        {
            JSONNode rewards = node["rewards"];
            long chip = long.Parse(rewards["value"].Value);
            string type = rewards["type"].Value;
            // The reply's slot number is shifted down by one before GetRotationZ uses it as a slot
            // position.
            int index = node["index"].AsInt - 1;
            JSONNode items = node["items"];
            MyInfo.CHIP = long.Parse(items["chip"].Value);
            MyInfo.GOLD = long.Parse(items["gold"].Value);
            MyInfo.VIPPOINT = int.Parse(items["vippoint"].Value);
            IsRolling = true;
            StartLuckyWheel(index, delegate
            {
                ShowError("Chúc mừng bạn đã nhận được\n" + Utilities.GetStringMoneyByLong(chip) + " " + type, delegate
                {
                    RequestLuckyWheelUpdateTime();
                    IsRolling = false;
                });
            });
        }
    }

    private IEnumerator ShowAnimChipThread()
    {
        int i = 0;
        while (i < lstAnimChip.Count)
        {
            lstAnimChip[i].SetActive(true);
            yield return new WaitForSeconds(0.1f);
            i++;
        }
        yield return new WaitForSeconds(2f);
        RequestLuckyWheelUpdateTime();
        yield return new WaitForSeconds(1f);
        IsRolling = false;
    }

    private void Show(GameObject _obj)
    {
        _obj.SetActive(true);
        _obj.GetComponent<Animation>().Play();
    }

    public void Hide(GameObject _obj)
    {
        _obj.SetActive(false);
    }

    /// <summary>
    /// Rotates to an absolute Z angle over TimeWheel seconds while the lights blink; on completion
    /// the callback runs and the blink coroutine is stopped.
    /// </summary>
    private void StartLuckyWheel(int _index, BaseCallBack.onCallBack _callBack = null)
    {
        Vector3 rotationZ = GetRotationZ(_index);
        trsfLuckyWheel.DORotate(rotationZ, TimeWheel, RotateMode.FastBeyond360).SetEase(easeType).OnComplete(delegate
        {
            if (_callBack != null)
            {
                _callBack();
            }
            if (lightThread != null)
            {
                StopCoroutine(lightThread);
            }
        });
        lightThread = StartCoroutine(LightThread(TimeWheel));
    }

    private void ShowError(string _msg)
    {
        txtError.text = _msg;
        txtError.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GameHelper.Thread(3f, delegate
        {
            txtError.transform.parent.gameObject.SetActive(false);
        }));
    }

    private void ShowError(string _msg, BaseCallBack.onCallBack _callBack)
    {
        txtError.text = _msg;
        txtError.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GameHelper.Thread(3f, delegate
        {
            txtError.transform.parent.gameObject.SetActive(false);
            _callBack();
        }));
    }

    /// <summary>
    /// Each step swaps the light pattern; steps last deltaTimeWheel seconds until _time is under 3,
    /// then each wait doubles (0.2, 0.4, 0.8, 1.6 with the default 0.1), so the blinking slows
    /// toward the end of the spin.
    /// </summary>
    private IEnumerator LightThread(float _time)
    {
        Debug.Log("TIME - " + _time);
        float deltaTime = deltaTimeWheel;
        while (_time > -1f)
        {
            for (int i = 0; i < lstImgLight.Count; i++)
            {
                ShowLight(i, isLight);
            }
            isLight = !isLight;
            deltaTime += ((_time < 3f) ? deltaTime : 0f);
            yield return new WaitForSeconds(deltaTime);
            _time -= deltaTime;
        }
    }

    /// <summary>
    /// With _isOdd true the even-indexed lights get sprLightTrue and the odd ones sprLightFalse,
    /// the reverse when false, so flipping isLight swaps the two groups.
    /// </summary>
    private void ShowLight(int _index, bool _isOdd)
    {
        lstImgLight[_index].sprite = (((_index % 2 == 0) == _isOdd) ? sprLightTrue : sprLightFalse);
    }

    /// <summary>
    /// Picks a whole-degree angle inside slot _index, Distant degrees from each edge, then
    /// subtracts 360 and 3600 so FastBeyond360 spins through many full turns; with 12 slots and
    /// index 2 the range is 70 to 79 (the int Random.Range excludes its upper bound), giving Z from
    /// -3890 to -3881.
    /// </summary>
    private Vector3 GetRotationZ(int _index)
    {
        int fromAngle = Part * _index + Distant;
        int toAngle = Part * (_index + 1) - Distant;
        int angle = UnityEngine.Random.Range(fromAngle, toAngle) - 360;
        float z = angle - 3600f;
        return new Vector3(0f, 0f, z);
    }
}
