using System.Collections.Generic;

/// <summary>
/// A hand as the server analyses it: all its cards, the chosen meld, the runs and sets, the cards one card
/// short of a meld (waits) and the rest (trashs).
/// </summary>
public class Combination
{
    public List<PhomCard> All { get; set; }
    public List<PhomCard> ChosenMeld { get; set; }
    public List<List<PhomCard>> Runs { get; set; }
    public List<List<PhomCard>> Sets { get; set; }
    public List<PhomCard> Waits { get; set; }
    public List<PhomCard> Trashs { get; set; }

    public Combination()
    {
        All = new List<PhomCard>();
        ChosenMeld = new List<PhomCard>();
        Runs = new List<List<PhomCard>>();
        Sets = new List<List<PhomCard>>();
        Waits = new List<PhomCard>();
        Trashs = new List<PhomCard>();
    }

    /// <summary>
    /// Every card of the hand in meld order: the chosen meld, each set, each run, then the rest.
    /// </summary>
    public List<PhomCard> GetSortedCards()
    {
        List<PhomCard> sorted = new List<PhomCard>();
        List<List<PhomCard>> groups = new List<List<PhomCard>>();
        groups.Add(ChosenMeld);
        groups.AddRange(Sets);
        groups.AddRange(Runs);
        groups.Add(Waits);
        groups.Add(Trashs);
        foreach (List<PhomCard> group in groups)
        {
            if (group == null)
                continue;
            foreach (PhomCard card in group)
            {
                if (!sorted.Contains(card))
                    sorted.Add(card);
            }
        }
        foreach (PhomCard card in All)
        {
            if (!sorted.Contains(card))
                sorted.Add(card);
        }
        return sorted;
    }
}
