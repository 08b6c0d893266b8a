using System.Collections.Generic;

/// <summary>
/// The Phỏm deck: Deck's 52 cards (Ace = 1 in the Phỏm scene), as PhomCards indexed by id.
/// </summary>
public class PhomDeck : Deck
{
    private List<PhomCard> phomCards;

    public List<PhomCard> Cards
    {
        get
        {
            if (phomCards == null)
            {
                phomCards = new List<PhomCard>();
                foreach (Card card in cards)
                    phomCards.Add((PhomCard)card);
            }
            return phomCards;
        }
    }
}
