using System.Collections;
using ControllerXT;
using DG.Tweening;
using HelperXT;
using UnityEngine;
using UnityEngine.UI;

namespace ViewXT
{
    /// <summary>
    /// The cards at the Xì Tố table: the panel where the player picks the card to open, five slots per seat (each a
    /// face with its back as child 0 and its dimming as child 1), and the deals that fly a card from the deck to a seat.
    /// </summary>
    public class XTCardView : MonoBehaviour
    {
        private const float TIME_DEAL = 0.15f;

        [SerializeField]
        private GameObject objPickCard;
        [SerializeField]
        private Button[] btnPickCards;
        [SerializeField]
        private Transform[] trsfHandCards;
        [SerializeField]
        private Transform[] trsfCardDeals;
        [SerializeField]
        private Transform trsfDeck;

        public void Init(XTInGameController _controller)
        {
            for (int i = 0; i < btnPickCards.Length; i++)
            {
                int index = i;
                btnPickCards[i].onClick.AddListener(() =>
                {
                    SoundManager.PlaySound("Sounds/Common/Click");
                    _controller.PickCard(index);
                });
            }
        }

        private Transform Slot(int _pos, int _index)
        {
            return trsfHandCards[_pos].GetChild(_index);
        }

        public void SetEnablePickCard(bool _enable)
        {
            objPickCard.SetActive(_enable);
        }

        public void ShowPickCards(int[] _cards)
        {
            for (int i = 0; i < btnPickCards.Length; i++)
                btnPickCards[i].GetComponent<Image>().sprite = XTDataHelper.GetCard(_cards[i]);
        }

        public void SetEnableHandCards(int _pos, bool _enable)
        {
            trsfHandCards[_pos].gameObject.SetActive(_enable);
        }

        public void ShowHandCardPlayer(int _pos, int _index, int _card)
        {
            trsfHandCards[_pos].gameObject.SetActive(true);
            Slot(_pos, _index).gameObject.SetActive(true);
            Slot(_pos, _index).GetComponent<Image>().sprite = XTDataHelper.GetCard(_card);
        }

        public void ShowHandCardsPlayer(int[] _cards, int _pos)
        {
            for (int i = 0; i < _cards.Length; i++)
                ShowHandCardPlayer(_pos, i, _cards[i]);
        }

        public void SetEnableBackCard(int _pos, int _index, bool _back)
        {
            Slot(_pos, _index).GetChild(0).gameObject.SetActive(_back);
        }

        public void SetEnableBackCard(int _pos, bool _back)
        {
            for (int i = 0; i < 5; i++)
                SetEnableBackCard(_pos, i, _back);
        }

        /// <summary>
        /// Dims one card: the player's own cards that the others cannot see.
        /// </summary>
        public void ShowDarkLightCard(int _pos, int _index, bool _dark)
        {
            Slot(_pos, _index).GetChild(1).gameObject.SetActive(_dark);
        }

        /// <summary>
        /// Lights the cards flagged true and dims the others.
        /// </summary>
        public void ShowDarkLightCard(int _pos, bool[] _light)
        {
            for (int i = 0; i < _light.Length; i++)
                ShowDarkLightCard(_pos, i, !_light[i]);
        }

        public void SetEnableCardDeal(int _pos, bool _enable)
        {
            trsfCardDeals[_pos].gameObject.SetActive(_enable);
        }

        public void SetEnableCardDeal(bool _enable)
        {
            for (int i = 0; i < trsfCardDeals.Length; i++)
                SetEnableCardDeal(i, _enable);
        }

        /// <summary>
        /// Clears the seats' slots and deals two cards face down to each, one round at a time.
        /// </summary>
        public IEnumerator DealCard(int[] _poss, BaseCallBack.onCallBack _onDone)
        {
            foreach (int pos in _poss)
            {
                SetEnableHandCards(pos, true);
                for (int i = 0; i < 5; i++)
                    Slot(pos, i).gameObject.SetActive(false);
            }
            for (int i = 0; i < 2; i++)
            {
                foreach (int pos in _poss)
                    yield return Deal(pos, i);
            }
            _onDone();
        }

        /// <summary>
        /// Deals card number _count (3 to 5) face down to each seat.
        /// </summary>
        public IEnumerator DealACard(int[] _poss, int _count, BaseCallBack.onCallBack _onDone)
        {
            foreach (int pos in _poss)
                yield return Deal(pos, _count - 1);
            _onDone();
        }

        private IEnumerator Deal(int _pos, int _index)
        {
            Transform card = trsfCardDeals[_pos];
            card.gameObject.SetActive(true);
            card.position = trsfDeck.position;
            card.DOMove(Slot(_pos, _index).position, TIME_DEAL);
            yield return new WaitForSeconds(TIME_DEAL);
            Slot(_pos, _index).gameObject.SetActive(true);
            SetEnableBackCard(_pos, _index, true);
        }
    }
}
