/*
 * Holds one parsed entry from PhomUtil.ConvertStringToSentGroups: the target slot id and four card
 * lists.
 */
using System.Collections.Generic;

public class SentGroup
{
    public SentGroup()
    {
        // -1 marks "no slot yet", and the lists start empty, so readers need no null checks before
        // parsing fills them.
        TakenSlotId = -1;
        UpperSentCards = new List<PhomCard>();
        LowerSentCards = new List<PhomCard>();
        NewUpperLaidDownCards = new List<PhomCard>();
        NewLowerLaidDownCards = new List<PhomCard>();
    }

    public int TakenSlotId { get; set; }
    public List<PhomCard> UpperSentCards { get; set; }
    public List<PhomCard> LowerSentCards { get; set; }
    public List<PhomCard> NewUpperLaidDownCards { get; set; }
    public List<PhomCard> NewLowerLaidDownCards { get; set; }
}
