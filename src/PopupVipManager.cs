/*
 * Shows the player's VIP popup: avatar, level border, level text and progress toward the next
 * level. Awake publishes the instance through a static property, and Init routes the exit button
 * to the caller's callback. Show fills the fields from MyInfo and tweens the popup open; Hide
 * tweens it closed and deactivates the panel once the tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupVipManager : MonoBehaviour
{
    private static PopupVipManager instance;
    [SerializeField] GameObject panel;
    [SerializeField] Transform trsfPopup;
    [SerializeField] Button btnExit;
    private BaseCallBack.onCallBack _exitOnClick;

    [SerializeField] Image imgAvatar, imgAvatarBorder, imgProgress;
    [SerializeField] Text txtVip, txtRatio;
    [SerializeField] Slider slider;

    public static PopupVipManager     Instance
    {
        get {
            return instance;
        }
    }

    void Awake () {
        instance = this;
    }

    public void Init (BaseCallBack.onCallBack _back)
    {
        btnExit.onClick.AddListener (BtnExitOnClick);

        _exitOnClick = _back;
    }

    void BtnExitOnClick ()
    {
        SoundManager.PlaySound ("Sounds/Common/Click");

        _exitOnClick ();
    }

    public void Show ()
    {
        imgAvatar.sprite = MyInfo.sprAvatar;
        imgAvatarBorder.sprite = DataHelper.GetVip(MyInfo.VIPPOINT);
        int vip = GameHelper.GetVipLevel(MyInfo.VIPPOINT);
        txtVip.text = "Vip " + vip;
        int pointCurVip = GameHelper.GetMinVipPoint(vip);
        int pointNextVip = GameHelper.GetMinVipPoint(vip + 1);
        // The label shows total points over the next threshold, not progress within the current
        // level.
        txtRatio.text = Utilities.GetStringMoneyByLong (MyInfo.VIPPOINT) + "/" + Utilities.GetStringMoneyByLong (pointNextVip);
        // With thresholds 100 and 300 and 200 points, this gives (200-100)/(300-100) = 0.5. The
        // float cast avoids integer division; equal thresholds give infinity or NaN rather than an
        // exception.
        slider.value = (float)(MyInfo.VIPPOINT - pointCurVip)/(pointNextVip - pointCurVip);
        
        panel.SetActive (true);
        GameHelper.DoOpen (trsfPopup, OnShow);
    }

    public void Hide ()
    {
        GameHelper.DoClose (trsfPopup, OnHide);
    }

    void OnShow ()
    {
    	
    }

    void OnHide ()
    {
        // Deactivation runs only after the close tween completes, through the DoClose callback.
        panel.SetActive (false);
    }
}
