/*
 * Home screen view. Init stores the HomeController and wires each button to a private handler that
 * forwards to the matching controller method; exchange is bound straight to the controller. Init
 * then runs Intro, which chooses between the 16:9 and 4:3 effect sets from the screen's aspect
 * ratio. Public setters toggle the panel, arena, exchange and card-wheel objects. The ShowInfoUser
 * overloads and the Update methods push user data into the texts and sprites, and
 * ShowOrHideUnreadInbox reflects MyInfo.UNREAD_INBOX. Init must run before any button is pressed.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeView : MonoBehaviour
{
    /// <summary>
    /// Set by Init and dereferenced by every click handler, so a press before Init fails.
    /// </summary>
    private HomeController Controller;

    [SerializeField]
    private GameObject panelUI;

    [SerializeField]
    private Text txtUsername;

    [SerializeField]
    private Text txtChip;

    [SerializeField]
    private Text txtGold;

    [SerializeField]
    private Image imgAvatar;

    [SerializeField]
    private Image imgBorderAvt;

    [SerializeField]
    private Button btnAchivement;

    [SerializeField]
    private Button btnShop;

    [SerializeField]
    private Button btnAvatar;

    [SerializeField]
    private Transform trsfItemGameParent;

    [SerializeField]
    private Button btnModule;

    [SerializeField]
    private Button btnEvent;

    [SerializeField]
    private Button btnCardWheel;

    [SerializeField]
    private Button btnInbox;

    [SerializeField]
    private Button btnVipInfo;

    [SerializeField]
    private Button btnNap;

    [SerializeField]
    private Button btnUuDai;

    [SerializeField]
    private Button btnExchange;

    /// <summary>
    /// Paired by index: Intro uses lstEffect169's count and the same index into lstEffect43, so
    /// lstEffect43 needs at least as many entries.
    /// </summary>
    [SerializeField]
    private List<GameObject> lstEffect169, lstEffect43;

    [SerializeField]
    private GameObject EffectHome;

    [SerializeField]
    private Image ImgUnreadInbox;

    [SerializeField]
    private Text TxtUnreadInbox;

    [SerializeField]
    private GameObject Arena;

    public void Init(HomeController _controller)
    {
        Controller = _controller;

        btnAchivement.onClick.AddListener(BtnAchivementOnClick);
        btnAvatar.onClick.AddListener(BtnAvatarOnClick);
        btnModule.onClick.AddListener(ModuleOnClick);
        btnShop.onClick.AddListener(ShopOnClick);
        btnEvent.onClick.AddListener(EventOnClick);
        btnInbox.onClick.AddListener(InboxOnClick);
        btnVipInfo.onClick.AddListener(VipInfoOnClick);
        btnNap.onClick.AddListener(NapOnClick);
        btnUuDai.onClick.AddListener(UuDaiOnClick);
        btnCardWheel.onClick.AddListener(CardWheelOnClick);
        // Bound straight to the controller's method rather than through a private forwarder. The
        // delegate is built from the Controller set just above, so replacing the controller later
        // does not rebind this button.
        btnExchange.onClick.AddListener(Controller.BtnExchangeOnClick);

        Intro();
    }

    public void SetEnableArena(bool _enable)
    {
        Arena.SetActive(_enable);
    }

    private void CardWheelOnClick()
    {
        Controller.BtnCardWheelOnClick();
    }

    private void LogOutOnClick()
    {
        Controller.LogOutOnClick();
    }

    private void ModuleOnClick()
    {
        Controller.ModuleOnClick();
    }

    private void EventOnClick()
    {
        Controller.EventOnClick();
    }

    private void InboxOnClick()
    {
        Controller.InboxOnClick();
    }

    private void VipInfoOnClick()
    {
        Controller.VipInfoOnClick();
    }

    private void NapOnClick()
    {
        Controller.NapOnClick();
    }

    private void UuDaiOnClick()
    {
        Controller.UuDaiOnClick();
    }

    /// <summary>
    /// Picks effects from width divided by height. 1920x1080 gives about 1.78, above the threshold,
    /// so the 16:9 set is shown; 1024x768 gives about 1.33, so the 4:3 set is shown. EffectHome is
    /// set inside the loop, so it is never activated when lstEffect169 is empty.
    /// </summary>
    private void Intro()
    {
        float height = Screen.height;
        float width = Screen.width;
        float screenRatio = width / height;

        float minRatio169 = 1.4545455f;

        bool is169 = screenRatio > minRatio169;
        for (int i = 0; i < lstEffect169.Count; i++)
        {
            lstEffect169[i].SetActive(is169);
            lstEffect43[i].SetActive(!is169);
            EffectHome.SetActive(true);
        }
    }

    /// <summary>
    /// Sets every game item to scale zero first, so none is visible before its turn. Each item is
    /// then tweened to full size over 0.3 s with an OutBack overshoot, started 0.05 s apart. With
    /// five items, the tweens start at 0, 0.05, 0.1, 0.15 and 0.2 s, and the effect selection below
    /// runs after 0.25 s.
    /// </summary>
    private IEnumerator IntroItemGameThread()
    {
        for (int i = 0; i < trsfItemGameParent.childCount; i++)
            trsfItemGameParent.GetChild(i).localScale = Vector3.zero;

        for (int i = 0; i < trsfItemGameParent.childCount; i++)
        {
            trsfItemGameParent.GetChild(i).DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.05f);
        }

        float height = Screen.height;
        float width = Screen.width;
        float screenRatio = width / height;

        float minRatio169 = 1.4545455f;

        bool is169 = screenRatio > minRatio169;

        for (int i = 0; i < lstEffect169.Count; i++)
        {
            lstEffect169[i].SetActive(is169);
            lstEffect43[i].SetActive(!is169);
            EffectHome.SetActive(true);
        }
    }

    private void ShopOnClick()
    {
        Controller.ShopOnClick();
    }

    private void BtnAchivementOnClick()
    {
        Controller.BtnAchivementOnClick();
    }

    private void BtnAvatarOnClick()
    {
        Controller.BtnAvatarOnClick();
    }

    public void SetEnablePanelUI(bool _enable)
    {
        panelUI.SetActive(_enable);
    }

    public void SetEnableExchange(bool _enable)
    {
        btnExchange.gameObject.SetActive(_enable);
    }

    public void SetEnableCardWheel(bool _enable)
    {
        btnCardWheel.gameObject.SetActive(_enable);
    }

    public void ShowInfoUser(string _chip, string _gold)
    {
        txtChip.text = _chip;
        txtGold.text = _gold;
    }

    public void ShowInfoUser(string _uname, string _chip, string _gold, string _avtName, int _vipPoint)
    {
        txtUsername.text = _uname;
        txtChip.text = _chip;
        txtGold.text = _gold;
        // ShowAvatar also stores the sprite in MyInfo.sprAvatar. The border sprite is chosen from
        // the vip point through DataHelper.
        ShowAvatar(DataHelper.GetAvatar(_avtName));
        imgBorderAvt.sprite = DataHelper.GetVip(_vipPoint);
    }

    public void UpdateAvatar()
    {
        // Reloads the sprite from MyInfo.AvatarName but, unlike ShowAvatar, does not update
        // MyInfo.sprAvatar.
        imgAvatar.sprite = DataHelper.GetAvatar(MyInfo.AvatarName);
    }

    public void UpdateChip(string _chip)
    {
        txtChip.text = _chip;
    }

    public void UpdateGold(string _gold)
    {
        txtGold.text = _gold;
    }

    private void ShowAvatar(Sprite _spr)
    {
        imgAvatar.sprite = _spr;
        MyInfo.sprAvatar = _spr;
    }



    /// <summary>
    /// Zero hides both the badge and the count. Any other value, including a negative one, shows
    /// both, and the number is turned into text by concatenation, so 3 displays "3".
    /// </summary>
    public void ShowOrHideUnreadInbox()
    {
        if (MyInfo.UNREAD_INBOX == 0)
        {
            TxtUnreadInbox.gameObject.SetActive(false);
            ImgUnreadInbox.gameObject.SetActive(false);
        }
        else
        {
            TxtUnreadInbox.text = MyInfo.UNREAD_INBOX + string.Empty;
            TxtUnreadInbox.gameObject.SetActive(true);
            ImgUnreadInbox.gameObject.SetActive(true);
        }
    }
}
