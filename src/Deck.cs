/*
 * Builds a full 52-card set of Card objects as soon as the deck object awakes. Each suit and rank
 * pair gets one instantiated Card parented under the deck, a unique id, a rank value that depends
 * on the active game scene, and its text colour and sprites. Because ids double as array indexes,
 * cards[id] later finds any card directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Deck card
/// </summary>
public class Deck : MonoBehaviour
{
    /// <summary>
    /// Card Object
    /// </summary>
    public Card cardObject;
    /// <summary>
    /// array card of Deck
    /// </summary>
    public Card[] cards;
    /// <summary>
    /// Value sprite of card
    /// </summary>
    public Sprite[] ValueSprites;
    /// <summary>
    /// Small type sprite of card
    /// </summary>
    public Sprite[] upperSprites;
    /// <summary>
    /// Main type sprite of card
    /// </summary>
    public Sprite[] mainSprites;
    public Sprite[] jqkSprites;


    #region Initialize
    void Awake()
    {
        cards = new Card[52];

        // sinh quan bai
        for (int type = 1; type <= 4; type++)
        {
            for (int value = 1; value <= 13; value++)
            {
                // Ids run 0 to 51 grouped by suit, for example type 3 and value 12 give 2 * 13 +
                // 11 = 37.
                int id = (type - 1) * 13 + value - 1;
                Card card = Instantiate(cardObject);
                card.transform.SetParent(transform, false);
                card.Id = id;

                SetValueByGame(card, value);

                card.Type = (CardType)(type - 1);
                // The first two CardType values are drawn black and the last two red.
                if ((int)(card.Type) < 2)
                {
                    card.ValueImage.color = Color.black;
                }
                else
                {
                    card.ValueImage.color = Color.red;
                }
                card.ValueImage.sprite = ValueSprites[value - 1];
                card.UpperTypeImage.sprite = upperSprites[type - 1];
                // Ranks 11 to 13 take their centre art from jqkSprites[value - 11], so that array
                // needs three entries; lower ranks reuse the suit sprite.
                if (value >= 11)
                {
                    card.MainTypeImage.sprite = jqkSprites[value - 11];
                }
                else
                {
                    card.MainTypeImage.sprite = mainSprites[type - 1];
                }
                cards[id] = card;
            }
        }
    }

    /// <summary>
    /// In other scenes Value keeps its default of 0.
    /// </summary>
    private void SetValueByGame(Card card, int value)
    {
        // set gia tri cho tung game
        if (SceneManager.GetActiveScene().name.Equals(GameScene.TLMNScene.ToString()))
        {
            // In the TLMN scene ace becomes 14 and two becomes 15, so both outrank king (13) when
            // values are compared; Phom keeps ace as 1.
            if (value == 1)
            {
                card.Value = 14;
            }
            else if (value == 2)
            {
                card.Value = 15;
            }
            else
            {
                card.Value = value;
            }
        }

        if (SceneManager.GetActiveScene().name.Equals(GameScene.PhomScene.ToString()))
        {
            card.Value = value;
        }
    }
    #endregion
}
