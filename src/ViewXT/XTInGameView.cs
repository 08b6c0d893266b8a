using ControllerXT;
using UnityEngine;
using UnityEngine.UI;

namespace ViewXT
{
    /// <summary>
    /// The Xì Tố table's panel: room and bet, state banner, pot, the host's start button, and the action bar whose
    /// raise button opens the ×2, ½, ¼ and all-in panel; every button calls the controller.
    /// </summary>
    public class XTInGameView : MonoBehaviour
    {
        [SerializeField]
        private Text txtRoom;
        [SerializeField]
        private Text txtBet;
        [SerializeField]
        private Text txtTableState;
        [SerializeField]
        private GameObject objBetGame;
        [SerializeField]
        private Text txtBetTotal;
        [SerializeField]
        private Text txtBetCurrent;
        [SerializeField]
        private Button btnStartGame;
        [SerializeField]
        private GameObject objActions;
        [SerializeField]
        private Button btnFold;
        [SerializeField]
        private Button btnCheck;
        [SerializeField]
        private Button btnCall;
        [SerializeField]
        private Button btnRaise;
        [SerializeField]
        private Button btnRaiseUp;
        [SerializeField]
        private GameObject objRaiseParent;
        [SerializeField]
        private Button btnRaiseMulti2;
        [SerializeField]
        private Button btnRaisePart4;
        [SerializeField]
        private Button btnRaisePart2;
        [SerializeField]
        private Button btnRaiseAll;

        public void Init(XTInGameController _controller)
        {
            btnStartGame.onClick.AddListener(() =>
            {
                SoundManager.PlaySound("Sounds/Common/Click");
                _controller.RqStartGame();
            });
            btnFold.onClick.AddListener(_controller.FoldOnClick);
            btnCheck.onClick.AddListener(_controller.CheckOnClick);
            btnCall.onClick.AddListener(_controller.CallOnClick);
            btnRaise.onClick.AddListener(_controller.RaiseOnClick);
            btnRaiseUp.onClick.AddListener(RaiseUpOnClick);
            btnRaiseMulti2.onClick.AddListener(_controller.RaiseMulti2OnClick);
            btnRaisePart4.onClick.AddListener(_controller.RaisePart4OnClick);
            btnRaisePart2.onClick.AddListener(_controller.RaisePart2OnClick);
            btnRaiseAll.onClick.AddListener(_controller.RaiseAllOnClick);
        }

        private void RaiseUpOnClick()
        {
            SoundManager.PlaySound("Sounds/Common/Click");
            objRaiseParent.SetActive(!objRaiseParent.activeSelf);
        }

        public void ShowTableInfo(int _roomId, int _hostId, long _bet)
        {
            txtRoom.text = "Bàn số: " + _roomId;
            txtBet.text = "Mức cược: " + Utilities.GetStringMoneyByLong(_bet);
        }

        public void ShowTableState(string _msg)
        {
            txtTableState.gameObject.SetActive(true);
            txtTableState.text = _msg;
        }

        public void HideTableState()
        {
            txtTableState.gameObject.SetActive(false);
        }

        public void ShowBetGameCurrent(long _total, long _current)
        {
            objBetGame.SetActive(true);
            txtBetTotal.text = "Tổng cược: " + Utilities.GetStringMoneyByLong(_total);
            txtBetCurrent.text = "Cược: " + Utilities.GetStringMoneyByLong(_current);
        }

        public void HideBetGameCurrent()
        {
            objBetGame.SetActive(false);
        }

        public void SetEnableBtnStartGame(bool _enable)
        {
            btnStartGame.gameObject.SetActive(_enable);
        }

        public void SetEnableBtnActions(bool _enable)
        {
            objActions.SetActive(_enable);
        }

        public void HideRaiseParent()
        {
            objRaiseParent.SetActive(false);
        }

        public void SetActiveBtnCall(bool _active, bool _interactable)
        {
            btnCall.gameObject.SetActive(_active);
            btnCall.interactable = _interactable;
        }

        /// <summary>
        /// Only the first to act in a round may check ("nhường tố"); later players see it off.
        /// </summary>
        public void SetActiveBtnCheck(bool _active, bool _interactable)
        {
            btnCheck.gameObject.SetActive(_active);
            btnCheck.interactable = _interactable;
        }

        /// <summary>
        /// The base bet is open only while nobody has bet in the round; facing a bet it is the call.
        /// </summary>
        public void SetActiveBtnRaise(bool _active, bool _interactable)
        {
            btnRaise.gameObject.SetActive(_active);
            btnRaise.interactable = _interactable;
        }

        public void SetActiveBtnPart4(bool _active)
        {
            btnRaisePart4.gameObject.SetActive(_active);
        }

        /// <summary>
        /// The raise panel opens only while the player has not bet yet in this round.
        /// </summary>
        public void SetActiveRaiseUp(bool _interactable)
        {
            btnRaiseUp.interactable = _interactable;
        }
    }
}
