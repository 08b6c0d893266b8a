/*
 * Drives the on-screen seat of an opponent: it reparents that seat's cards into its hand, eaten
 * and laid-down zones and tweens them into place with iTween. SlotIndex picks the geometry. A
 * value of 1 gives horizontal rows centred on the zone; any other value gives vertical columns for
 * hand and eaten cards and left-aligned rows for laid-down cards. Spacing is scaled by
 * PhomRoomController.CanvasScale, and each layout walks the zone's children in sibling order, so
 * the card order is set before the tweens run. AnimateExit hides the seat's UI, returns its cards
 * under the deck and clears IsActive.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class PhomEnemySlot : PhomSlot
{
    /// <summary>
    /// Parent for this seat's eaten cards; AnimateSortEatenZone moves each card of EatenCards here
    /// at 70% scale before laying them out.
    /// </summary>
    public GameObject EatenZone;
    public GameObject enemyInfo;
    /// <summary>
    /// Set by ProcessSetInfo once the base handling of the slot info is done, and cleared by
    /// AnimateExit.
    /// </summary>
    public bool IsActive;
    /// <summary>
    /// Chooses the layout branch: only 1 selects the horizontal layouts, so 0, 2 and the unassigned
    /// -1 all fall to the column and left-aligned branches.
    /// </summary>
    public int SlotIndex = -1;

    private void Awake()
    {
        SfsId = -1;
    }

    public override void ProcessSetInfo(string slotInfo)
    {
        base.ProcessSetInfo(slotInfo);
        IsActive = true;
    }

    public override void Reset()
    {
        base.Reset();
    }

    #region Animation
    /// <summary>
    /// Declared without override, so this version, which also shows the info and gold objects, runs
    /// only when called through a PhomEnemySlot reference.
    /// </summary>
    public void AnimateSetInfo(string slotInfo)
    {
        base.AnimateSetInfo(slotInfo);
        enemyInfo.SetActive(true);
        GoldObject.SetActive(true);
    }

    /// <summary>
    /// Both arguments are ignored; an opponent's turn only starts the countdown that AnimateEndTurn
    /// stops.
    /// </summary>
    public override void AnimateStartTurn(bool isStartGame, List<PhomCard> recommendedEatenCards)
    {
        CountDownTime();
    }

    public override void AnimateEndTurn()
    {
        StopCountDownTime();
    }

    /// <summary>
    /// Looks each combination card up in deck.Cards by its Id, so that array must be indexed by
    /// card Id; cards are only parked at the hand's origin here, and AnimateSortHandZone spreads
    /// them out later.
    /// </summary>
    public void AnimateShowCombination(PhomDeck deck)
    {
        foreach (PhomCard card in Combination.GetSortedCards())
        {
            int cardId = card.Id;
            deck.Cards[cardId].transform.SetParent(HandZone.transform);
            deck.Cards[cardId].transform.localPosition = Vector3.zero;
        }
    }

    public void AnimateSortEatenZone()
    {
        // Each eaten card is reparented, zeroed and shrunk to 70%, so the tweens below start from
        // the zone's origin at the final size.
        foreach (PhomCard c in EatenCards)
        {
            c.transform.SetParent(EatenZone.transform);
            c.transform.localPosition = Vector3.zero;
            c.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }

        // The tint goes on the Image of child 7 of every object under EatenZone, so cards eaten on
        // earlier calls are tinted again too.
        foreach (Transform child in EatenZone.transform)
        {
            child.GetChild(7).gameObject.GetComponent<Image>().color = PhomColor.EatenCardColor;
        }

        // The sibling order set here is the order in which the per-index methods place the cards.
        PhomUtil.SortCardsOrderInZone(EatenCards, EatenZone);

        if (SlotIndex == 0)
        {
            AnimateSortEatenZoneForIndex0();
        } else if (SlotIndex == 1)
        {
            AnimateSortEatenZoneForIndex1();
        } else
        {
            AnimateSortEatenZoneForIndex2();
        }
    }

    public void AnimateSortHandZone()
    {
        // Card state and sibling order are reset before the per-index method tweens HandZone's
        // children.
        PhomUtil.ResetCardsState(Combination.GetSortedCards());
        PhomUtil.SortCardsOrderInZone(Combination.GetSortedCards(), HandZone);

        if (SlotIndex == 0)
        {
            AnimateSortHandZoneForIndex0();
        } else if (SlotIndex == 1)
        {
            AnimateSortHandZoneForIndex1();
        } else
        {
            AnimateSortHandZoneForIndex2();
        }
    }

    public void AnimateSortLayDownZone(List<PhomCard> cards, GameObject zone)
    {
        if (SlotIndex == 1)
        {
            AnimateSortLayDownZoneForIndex1(cards, zone);
        } else
        {
            AnimateSortLayDownZoneForIndex0And2(cards, zone);
        }
    }

    public void AnimateSortLayDownZoneForIndex1(List<PhomCard> cards, GameObject zone)
    {
        // A null list leaves the zone untouched; an empty list still re-lays any cards already in
        // the zone.
        if (cards == null)
        {
            return;
        }

        PhomUtil.ResetCardsState(cards);
        foreach (PhomCard c in cards)
        {
            c.transform.SetParent(zone.transform);
            c.transform.localPosition = Vector3.zero;
            c.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }

        PhomUtil.SortCardsOrderInZone(cards, zone);

        float interval = PhomRoomController.CanvasScale * 40f;
        Vector3 parentPos = zone.transform.position;
        // x starts (count / 2, integer division) intervals left of centre and moves half an
        // interval right when the count is even; at scale 1, four cards land at -60, -20, 20 and
        // 60 from centre, and three at -40, 0 and 40.
        float x = parentPos.x - zone.transform.childCount / 2 * interval;
        if (zone.transform.childCount % 2 == 0)
        {
            x += interval / 2;
        }

        // One argument table is reused; only its position entry is replaced before each MoveTo
        // call, each a 0.1-second linear move.
        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in zone.transform)
        {
            args["position"] = new Vector3(x, parentPos.y);
            iTween.MoveTo(child.gameObject, args);
            x += interval;
        }
    }

    public void AnimateSortLayDownZoneForIndex0And2(List<PhomCard> cards, GameObject zone)
    {
        if (cards == null)
        {
            return;
        }

        PhomUtil.ResetCardsState(cards);
        foreach (PhomCard c in cards)
        {
            c.transform.SetParent(zone.transform);
            c.transform.localPosition = Vector3.zero;
            c.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }

        PhomUtil.SortCardsOrderInZone(cards, zone);

        float interval = PhomRoomController.CanvasScale * 40f;
        Vector3 parentPos = zone.transform.position;
        // Unlike the centred row, cards start at the zone's own x and run right, so at scale 1
        // three cards land at x, x + 40 and x + 80.
        float x = parentPos.x;

        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in zone.transform)
        {
            args["position"] = new Vector3(x, parentPos.y);
            iTween.MoveTo(child.gameObject, args);
            x += interval;
        }
    }

    public void AnimateSortEatenZoneForIndex0()
    {
        float interval = PhomRoomController.CanvasScale * 60;
        Vector3 parentPos = HandZone.transform.position;
        // The column is anchored at the hand zone's position and raised by (hand child count / 2)
        // × 60 × scale, then each EatenZone child steps 60 × scale down; at scale 1 with 4 hand
        // children the first eaten card sits 120 above the hand's centre.
        float y = parentPos.y + HandZone.transform.childCount / 2 * interval;

        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in EatenZone.transform)
        {
            args["position"] = new Vector3(parentPos.x, y);
            iTween.MoveTo(child.gameObject, args);
            y -= interval;
        }
    }

    public void AnimateSortEatenZoneForIndex1()
    {
        float interval = PhomRoomController.CanvasScale * 40f;
        Vector3 parentPos = HandZone.transform.position;
        // Eaten cards form a row that starts (hand child count / 2) × 40 × scale left of the hand
        // zone's centre and runs right in 40 × scale steps.
        float x = parentPos.x - HandZone.transform.childCount / 2 * interval;

        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in EatenZone.transform)
        {
            args["position"] = new Vector3(x, parentPos.y);
            iTween.MoveTo(child.gameObject, args);
            x += interval;
        }
    }

    public void AnimateSortEatenZoneForIndex2()
    {
        float interval = PhomRoomController.CanvasScale * 60;
        Vector3 parentPos = HandZone.transform.position;
        // Same geometry as the index-0 column: anchored on the hand zone and stepping down by 60 ×
        // scale per eaten card.
        float y = parentPos.y + HandZone.transform.childCount / 2 * interval;

        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in EatenZone.transform)
        {
            args["position"] = new Vector3(parentPos.x, y);
            iTween.MoveTo(child.gameObject, args);
            y -= interval;
        }
    }

    public void AnimateSortHandZoneForIndex0()
    {
        // Spacing is 60 × 0.7 = 42 at scale 1; with 5 hand cards, y starts 5 / 2 = 2 intervals
        // (84) above centre and steps down to 84 below, centring an odd count.
        float interval = PhomRoomController.CanvasScale * 60 * 0.7f;
        Vector3 parentPos = HandZone.transform.position;
        float y = parentPos.y + HandZone.transform.childCount / 2 * interval;

        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in HandZone.transform)
        {
            args["position"] = new Vector3(parentPos.x, y);
            iTween.MoveTo(child.gameObject, args);
            y -= interval;
        }
    }

    public void AnimateSortHandZoneForIndex1()
    {
        float interval = PhomRoomController.CanvasScale * 40f;
        Vector3 parentPos = HandZone.transform.position;
        // With 6 cards at scale 1, x starts 120 left and gains 20, giving -100 to 100 in steps of
        // 40.
        float x = parentPos.x - HandZone.transform.childCount / 2 * interval;
        if (HandZone.transform.childCount % 2 == 0)
        {
            x += interval / 2;
        }

        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in HandZone.transform)
        {
            args["position"] = new Vector3(x, parentPos.y);
            iTween.MoveTo(child.gameObject, args);
            x += interval;
        }
    }

    public void AnimateSortHandZoneForIndex2()
    {
        // Mirrors the index-0 hand column at 42 units per card at scale 1, so seats 0 and 2 share
        // one vertical layout.
        float interval = PhomRoomController.CanvasScale * 60 * 0.7f;
        Vector3 parentPos = HandZone.transform.position;
        float y = parentPos.y + HandZone.transform.childCount / 2 * interval;

        Hashtable args = new Hashtable();
        args.Add("time", 0.1f);
        args.Add("position", null);
        args.Add("easetype", iTween.EaseType.linear);

        foreach (Transform child in HandZone.transform)
        {
            args["position"] = new Vector3(parentPos.x, y);
            iTween.MoveTo(child.gameObject, args);
            y -= interval;
        }
    }

    public void AnimateExit(PhomDeck deck)
    {
        UserName.gameObject.SetActive(false);
        Gold.gameObject.SetActive(false);
        GoldObject.SetActive(false);
        Avatar.gameObject.SetActive(false);
        AvatarBorder.gameObject.SetActive(false);
        TimerImage.gameObject.SetActive(false);
        RoundStarterImage.gameObject.SetActive(false);

        // Every card the seat held, whether eaten, discarded, laid down in either zone or still in
        // hand, is reparented to the deck at its origin, so none stays under this seat's zones.
        foreach (PhomCard c in EatenCards)
        {
            c.transform.SetParent(deck.transform);
            c.transform.localPosition = Vector3.zero;
        }

        foreach (PhomCard c in DiscardedCards)
        {
            c.transform.SetParent(deck.transform);
            c.transform.localPosition = Vector3.zero;
        }

        foreach (PhomCard c in UpperLaidDownCards)
        {
            c.transform.SetParent(deck.transform);
            c.transform.localPosition = Vector3.zero;
        }

        foreach (PhomCard c in LowerLaidDownCards)
        {
            c.transform.SetParent(deck.transform);
            c.transform.localPosition = Vector3.zero;
        }

        // Only the combination is null-checked here; the four card lists above are iterated
        // directly and must not be null.
        if (Combination != null && Combination.GetSortedCards() != null)
        {
            foreach (PhomCard c in Combination.GetSortedCards())
            {
                c.transform.SetParent(deck.transform);
                c.transform.localPosition = Vector3.zero;
            }
        }

        // Clearing IsActive pairs with ProcessSetInfo setting it.
        IsActive = false;
    }
    #endregion
}
