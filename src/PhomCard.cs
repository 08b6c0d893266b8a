using UnityEngine.UI;

/// <summary>
/// A Phỏm card: a Card with the mark shown on the cards of the chosen meld.
/// </summary>
public class PhomCard : Card
{
    public Image MeldMarkImg;
}
