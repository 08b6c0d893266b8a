using UnityEngine;

namespace HelperXT
{
    /// <summary>
    /// Loads the faces of the 32 Xì Tố cards (7 to K and the ace of each suit) that the views draw, by server card id.
    /// </summary>
    public class XTDataHelper : MonoBehaviour
    {
        private static readonly string[] Ranks = { "A", "", "", "", "", "", "7", "8", "9", "10", "J", "Q", "K" };
        private static readonly string[] Suits = { "♠", "♣", "♦", "♥" };
        private static Sprite[] cards = new Sprite[52];

        public void Init()
        {
            for (int id = 0; id < 52; id++)
            {
                if (Ranks[id % 13].Length > 0)
                    cards[id] = Resources.Load<Sprite>("Images/XiTo/Cards/" + Ranks[id % 13] + Suits[id / 13]);
            }
        }

        public static Sprite GetCard(int _id)
        {
            return cards[_id];
        }
    }
}
