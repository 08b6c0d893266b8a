/*
 * Drives one seat's widgets: ShowPlayer fills the info panel, and the action badge, hand-rank
 * label, chip result and win or lose marks are each switched on and off by their own calls.
 * ShowCountDown arms a countdown that Update runs each frame, draining the timer image and showing
 * whole seconds rounded up. When it reaches zero the timer hides and the callback given to
 * ShowCountDown runs once; OnCompleteCountDown ends it early without the callback.
 */
using ConstXT;
using UnityEngine;
using UnityEngine.UI;

namespace ViewXT
{
    /// <summary>
    /// One seat at the Xì Tố table: the player's name, chips, avatar and VIP frame, action badge, turn timer, hand
    /// rank and result.
    /// </summary>
    public class XTPlayerView : MonoBehaviour
    {
        private const float TIME_CHIP_RESULT = 5f;
        // Indexed by XTAction and XTType.
        private static readonly string[] ActionNames = { "Úp bài", "Tố", "Tố x2", "Tố 1/4", "Tố 1/2", "Tố tất", "Nhường tố", "Theo" };
        private static readonly string[] TypeNames = { "Mậu thầu", "Đôi", "Thú", "Sám cô", "Sảnh", "Cù lũ", "Thùng", "Tứ quý", "Thùng phá sảnh" };

        [SerializeField]
        private GameObject objInfo;
        [SerializeField]
        private Text txtName;
        [SerializeField]
        private Text txtChip;
        [SerializeField]
        private Image imgAvatar;
        [SerializeField]
        private Image imgVip;
        [SerializeField]
        private Text txtAction;
        [SerializeField]
        private Image imgTimer;
        [SerializeField]
        private Text txtTimer;
        [SerializeField]
        private Text txtValueHandCards;
        [SerializeField]
        private Text txtChipResult;
        [SerializeField]
        private GameObject objWin;
        [SerializeField]
        private GameObject objLose;

        /// <summary>
        /// Seconds left in the countdown; zero or less means none is running, which is what Update
        /// tests first.
        /// </summary>
        private float timer;
        private float timeTotal;
        private BaseCallBack.onCallBack onTimeOut;

        public void ShowPlayer(BaseUserInfo _info)
        {
            objInfo.SetActive(true);
            txtName.text = _info.Name;
            UpdateChip(_info.Chip);
            imgAvatar.sprite = DataHelper.GetAvatar(_info.Avatar);
            imgVip.sprite = DataHelper.GetVip(_info.VipPoint);
        }

        public void HidePlayer()
        {
            objInfo.SetActive(false);
        }

        public void UpdateChip(long _chip)
        {
            txtChip.text = Utilities.GetStringMoneyByLong(_chip);
        }

        public void ShowAction(XTAction _action)
        {
            txtAction.gameObject.SetActive(true);
            // ActionNames has 8 entries, so an XTAction outside 0 to 7 throws
            // IndexOutOfRangeException.
            txtAction.text = ActionNames[(int)_action];
        }

        public void HideAction()
        {
            txtAction.gameObject.SetActive(false);
        }

        public void ShowCountDown(int _seconds, BaseCallBack.onCallBack _onTimeOut)
        {
            // With _seconds of 0 or less Update never counts, so the timeout callback never fires
            // although the timer image is shown.
            timer = timeTotal = _seconds;
            onTimeOut = _onTimeOut;
            imgTimer.fillAmount = 1;
            txtTimer.text = _seconds.ToString();
            imgTimer.gameObject.SetActive(true);
        }

        public void OnCompleteCountDown()
        {
            timer = 0;
            imgTimer.gameObject.SetActive(false);
        }

        void Update()
        {
            if (timer <= 0)
                return;
            timer -= Time.deltaTime;
            // With timeTotal 10 and timer 7.5, the fill is 0.75 and the label reads 8.
            imgTimer.fillAmount = timer / timeTotal;
            txtTimer.text = ((int)System.Math.Ceiling(timer)).ToString();
            if (timer <= 0)
            {
                // The timer is reset before the callback, so a callback that calls ShowCountDown
                // again starts a fresh countdown that is not cleared afterward.
                OnCompleteCountDown();
                if (onTimeOut != null)
                    onTimeOut();
            }
        }

        public void ShowValueHandCards(XTType _type)
        {
            txtValueHandCards.gameObject.SetActive(true);
            txtValueHandCards.text = TypeNames[(int)_type];
        }

        public void HideValueHandCards()
        {
            txtValueHandCards.gameObject.SetActive(false);
        }

        /// <summary>
        /// The signed change floats over the seat in the win or lose colour; its ItemChipResultAnimation hides it.
        /// </summary>
        public void ShowChipResult(bool _isWin, long _chip)
        {
            txtChipResult.gameObject.SetActive(true);
            txtChipResult.text = (_chip >= 0 ? "+" : string.Empty) + Utilities.GetStringMoneyByLong(_chip);
            txtChipResult.color = _isWin ? Color.yellow : Color.gray;
            // Hide is called by name after 5 seconds; each call schedules its own Hide, so a
            // second result shown within that time can be hidden early by the first call's Invoke.
            txtChipResult.GetComponent<ItemChipResultAnimation>().Invoke("Hide", TIME_CHIP_RESULT);
        }

        public void SetEnableWin(bool _enable)
        {
            objWin.SetActive(_enable);
        }

        public void SetEnableLose(bool _enable)
        {
            objLose.SetActive(_enable);
        }
    }
}
