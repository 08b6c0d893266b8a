/*
 * Handles the local player's seat: it lays out the hand in a centred row, frames up to three melds
 * with MeldBorders, and raises or lowers cards as they are selected. AnimateSortHandZone reorders
 * HandZone's children to the combination's sorted order, then uses each card's meld order to size
 * and place the borders. PickCard toggles a card in CurrentSelectedCards and moves it by 60 ×
 * CanvasScale; the auto-pick methods bracket their PickCard calls with
 * PhomRoomController.Instance.IsAutoPickingCard. The turn and decision methods switch the buttons
 * under ButtonsZone by child index.
 */
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class PhomPlayerSlot : PhomSlot
{
    /// <summary>
    /// One frame per meld order 0, 1 and 2 from PhomUtil.GetMeldOrder; HideMeldBorders expects at
    /// least these three entries.
    /// </summary>
    public GameObject[] MeldBorders;
    /// <summary>
    /// Buttons are addressed by child position through ShowButton and HideButton, so reordering the
    /// children changes which button each index toggles.
    /// </summary>
    public GameObject ButtonsZone;
    [HideInInspector]
    public List<PhomCard> CurrentSelectedCards;
    [HideInInspector]
    public List<SentGroup> SentGroups;

    private void Awake()
    {
        SfsId = -1;
        SentGroups = new List<SentGroup>();
    }

    public void ProcessEnemyGoFirst(string strCombination, PhomDeck deck)
    {
        Combination = PhomUtil.ToCombination(strCombination);
    }

    public override void Reset()
    {
        base.Reset();
        // Fresh lists, an empty combination and hidden borders, so nothing from the previous state
        // stays selected or framed.
        Combination = new Combination();
        CurrentSelectedCards = new List<PhomCard>();
        SentGroups = new List<SentGroup>();
        HideMeldBorders();
    }

    public void HideMeldBorders()
    {
        MeldBorders[0].SetActive(false);
        MeldBorders[1].SetActive(false);
        MeldBorders[2].SetActive(false);
    }

    #region Animations
    public void AnimateGetDealedCards(PhomDeck deck)
    {
        // Cards are fetched from deck.Cards by Id and parked at the hand's origin;
        // AnimateSortHandZone spreads them out.
        foreach (PhomCard card in Combination.GetSortedCards())
        {
            int cardId = card.Id;
            deck.Cards[cardId].transform.SetParent(HandZone.transform);
            deck.Cards[cardId].transform.localPosition = Vector3.zero;
        }
    }

    public void AnimateSortHandZone()
    {
        HideMeldBorders();
        PhomUtil.ResetCardsState(Combination.GetSortedCards());
        // Moving each combination card to the end in sorted order leaves those cards last in
        // HandZone in that order, after every other child.
        foreach (PhomCard card in Combination.GetSortedCards())
        {
            foreach (Transform child in HandZone.transform)
            {
                if (child.name.Contains("Card") && child.GetComponent<PhomCard>().Id == card.Id)
                {
                    child.SetAsLastSibling();
                }
            }
        }

        // Cards listed in EatenCards, matched by Id, get the eaten tint on the Image of their
        // child 7.
        foreach (Transform child in HandZone.transform)
        {
            foreach (PhomCard card in EatenCards)
            {
                if (child.name.Contains("Card") && child.GetComponent<PhomCard>().Id == card.Id)
                {
                    child.GetChild(7).gameObject.GetComponent<Image>().color = PhomColor.EatenCardColor;
                }
            }
        }

        int prevMeldOrder = -1;
        int meld1StarterIndex = -1;
        int meld2StarterIndex = -1;
        int meld3StarterIndex = -1;
        // The end of the melds: the hand's end unless a card outside them follows.
        int scrollIndex = HandZone.transform.childCount - 3;
        for (int i = 0; i < HandZone.transform.childCount - 3; i++)
        {
            // The first three children of HandZone are treated as non-card objects, so card i is
            // child i + 3 and the hand holds childCount - 3 cards.
            PhomCard phomCard = HandZone.transform.GetChild(i + 3).GetComponent<PhomCard>();
            phomCard.transform.localScale = new Vector3(1, 1, 1);
            int curMeldOrder = PhomUtil.GetMeldOrder(HandZone.transform.GetChild(i + 3).GetComponent<PhomCard>().Id, Combination);

            // A meld's start is recorded where the meld order changes, so each meld's cards must
            // be contiguous after the sort above.
            if (curMeldOrder != prevMeldOrder)
            {
                switch (curMeldOrder)
                {
                    case 0:
                        {
                            meld1StarterIndex = i;
                            break;
                        }
                    case 1:
                        {
                            meld2StarterIndex = i;
                            break;
                        }
                    case 2:
                        {
                            meld3StarterIndex = i;
                            break;
                        }
                    default:
                        {
                            // Any order other than 0, 1 or 2 marks cards outside the melds;
                            // scrollIndex records where such a change occurs.
                            scrollIndex = i;
                            break;
                        }
                }
                prevMeldOrder = curMeldOrder;
            }
        }

        //Animate
        float interval = 126f * PhomRoomController.CanvasScale;
        Vector3 parentPos = HandZone.transform.position;
        // With 8 children (5 cards) at scale 1, x starts 2 × 126 = 252 left and steps 126; with 7
        // children (4 cards) it starts 252 left plus 63, giving -189, -63, 63 and 189.
        float x = parentPos.x - (HandZone.transform.childCount - 3) / 2 * interval;
        if (HandZone.transform.childCount % 2 == 1)
        {
            x += interval / 2;
        }

        // The flag is set before the tweens, and each tween's completion calls AllowPickCard on
        // the controller.
        PhomRoomController.Instance.IsAutoPickingCard = true;
        foreach (Transform child in HandZone.transform)
        {
            if (child.name.Contains("Card"))
            {
                child.DOMove(new Vector3(x, parentPos.y), 0.1f).SetEase(Ease.Linear).OnComplete(PhomRoomController.Instance.AllowPickCard);
                x += interval;
                print("x: " + x);
            }
        }

        // With fewer than three cards, the borders stay hidden from the HideMeldBorders call
        // above.
        if (HandZone.transform.childCount < 6)
        {
            return;
        }

        // Each range is a meld's card count, from its start to the next meld's start or to
        // scrollIndex; melds starting at 0, 3 and 6 with scrollIndex 9 give 3, 3 and 3.
        float meld1Range = 0;
        float meld2Range = 0;
        float meld3Range = 0;
        if (meld1StarterIndex != -1)
        {
            if (meld2StarterIndex != -1)
            {
                meld1Range = meld2StarterIndex - meld1StarterIndex;
            }
            else
            {
                meld1Range = scrollIndex - meld1StarterIndex;
            }
        }
        if (meld2StarterIndex != -1)
        {
            if (meld3StarterIndex != -1)
            {
                meld2Range = meld3StarterIndex - meld2StarterIndex;
            }
            else
            {
                meld2Range = scrollIndex - meld2StarterIndex;
            }
        }
        if (meld3StarterIndex != -1)
        {
            // scrollIndex is the hand's end when no card followed the third meld, so that meld runs
            // to the end of the hand.
            meld3Range = scrollIndex - meld3StarterIndex;
        }
        float borderInterval = 126f;

        if (meld1StarterIndex != -1)
        {
            Vector3 pos = HandZone.transform.position;
            pos.x -= (HandZone.transform.childCount - 3) / 2 * interval;
            if (HandZone.transform.childCount % 2 == 1)
            {
                pos.x += interval / 2;
            }
            // The range is a float, so a 3-card meld adds 1.5 − 0.5 = 1 interval, centring the
            // frame on its middle card.
            pos.x += meld1Range / 2 * interval - interval / 2;
            MeldBorders[0].transform.position = pos;
            // Width is 126 per card plus 30 in the border's own UI units, not scaled by
            // CanvasScale; a 3-card meld gives 408 by 200.
            MeldBorders[0].GetComponent<RectTransform>().sizeDelta = new Vector2(meld1Range * borderInterval + 30, 200);
            MeldBorders[0].SetActive(true);
        }
        if (meld2StarterIndex != -1)
        {
            Vector3 pos = HandZone.transform.position;
            pos.x -= (HandZone.transform.childCount - 3) / 2 * interval;
            if (HandZone.transform.childCount % 2 == 1)
            {
                pos.x += interval / 2;
            }
            // The second frame sits past the first meld: with ranges 3 and 3 it lands 3 − 0.5 +
            // 1.5 = 4 intervals from the first card, the middle of cards 3 to 5.
            pos.x += meld1Range * interval - interval / 2;
            pos.x += meld2Range / 2 * interval;
            MeldBorders[1].transform.position = pos;
            MeldBorders[1].GetComponent<RectTransform>().sizeDelta = new Vector2(meld2Range * borderInterval + 30, 200);
            MeldBorders[1].SetActive(true);
        }
        if (meld3StarterIndex != -1)
        {
            Vector3 pos = HandZone.transform.position;
            pos.x -= (HandZone.transform.childCount - 3) / 2 * interval;
            if (HandZone.transform.childCount % 2 == 1)
            {
                pos.x += interval / 2;
            }
            // The third frame skips both earlier melds; with three 3-card melds it centres 6 + 1.5
            // − 0.5 = 7 intervals in.
            pos.x += (meld1Range + meld2Range) * interval;
            pos.x += meld3Range / 2 * interval - interval / 2;
            MeldBorders[2].transform.position = pos;
            MeldBorders[2].GetComponent<RectTransform>().sizeDelta = new Vector2(meld3Range * borderInterval + 30, 200);
            MeldBorders[2].SetActive(true);
        }
    }

    /// <summary>
    /// Declared without override; it resets the state of discarded cards before the base layout,
    /// and runs only when called through a PhomPlayerSlot reference.
    /// </summary>
    public void AnimateSortDiscardZone()
    {
        PhomUtil.ResetCardsState(DiscardedCards);
        base.AnimateSortDiscardZone();
    }

    /// <summary>
    /// A centred row as in the hand: a null list is ignored, and at scale 1 four cards land 60 and
    /// 20 either side of the zone's centre.
    /// </summary>
    public void AnimateSortLayDownZone(List<PhomCard> cards, GameObject zone)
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
        float x = parentPos.x - zone.transform.childCount / 2 * interval;
        if (zone.transform.childCount % 2 == 0)
        {
            x += interval / 2;
        }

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

    public override void AnimateStartTurn(bool isStartGame, List<PhomCard> recommendedEatenCards)
    {
        // Button 0 and button 2 swap depending on whether the turn opens the game.
        if (isStartGame)
        {
            HideButton(0);
            ShowButton(2);
        }
        else
        {
            ShowButton(0);
            HideButton(2);
        }

        // Two or more recommended cards are auto-selected with the flag raised and button 1 is
        // offered; fewer cards, or a null list, hides it.
        if (recommendedEatenCards == null || recommendedEatenCards.Count < 2)
        {
            HideButton(1);
        } else
        {
            PhomRoomController.Instance.IsAutoPickingCard = true;
            foreach (PhomCard card in recommendedEatenCards)
            {
                PickCard(card);
            }
            PhomRoomController.Instance.IsAutoPickingCard = false;
            ShowButton(1);
        }

        ButtonsZone.SetActive(true);
        CountDownTime();
    }

    public override void AnimateEndTurn()
    {
        ButtonsZone.SetActive(false);
        StopCountDownTime();
    }

    public void PickCard(PhomCard card)
    {
        SoundManager.PlaySound("Sounds/Common/ChonBai");
        // The sound plays first; a card outside the combination is then ignored without changing
        // the selection.
        if (!Combination.All.Contains(card))
        {
            return;
        }

        lock (this)
        {
            Vector3 currentCardPos = card.transform.position;
            float modifier = PhomRoomController.CanvasScale * 60f;
            // Selection is a toggle: a selected card drops by 60 × CanvasScale and leaves the
            // list, while an unselected one rises by the same amount.
            if (CurrentSelectedCards.Contains(card))
            {
                CurrentSelectedCards.Remove(card);
                card.transform.position = new Vector3(currentCardPos.x, currentCardPos.y - modifier);
            }
            else
            {
                CurrentSelectedCards.Add(card);
                card.transform.position = new Vector3(currentCardPos.x , currentCardPos.y + modifier);
            }

            // Button 5 appears only while the selection is a meld that is not already a meld of
            // the combination.
            if (PhomUtil.IsMeld(CurrentSelectedCards) && !PhomUtil.IsMeldInCombination(CurrentSelectedCards, Combination))
            {
                ShowButton(5);
            }
            else
            {
                HideButton(5);
            }
        }
    }

    public void PickRecommendedLaidDownCards()
    {
        PhomRoomController.Instance.IsAutoPickingCard = true;
        // Cards selected before this call are lowered first, so each picked card is raised once.
        foreach (PhomCard card in CurrentSelectedCards)
        {
            card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y - PhomRoomController.CanvasScale * 60f);
        }
        CurrentSelectedCards.Clear();
        // PickCard toggles, so each card must appear once across ChosenMeld, Runs and Sets to end
        // raised.
        foreach (PhomCard card in Combination.ChosenMeld)
        {
            PickCard(card);
        }
        foreach (List<PhomCard> run in Combination.Runs)
        {
            foreach (PhomCard card in run)
            {
                PickCard(card);
            }
        }
        foreach (List<PhomCard> set in Combination.Sets)
        {
            foreach (PhomCard card in set)
            {
                PickCard(card);
            }
        }
        PhomRoomController.Instance.IsAutoPickingCard = false;
        // Visible frames are lifted by the same 60 × CanvasScale as the raised cards, so they keep
        // framing them.
        float modifier = PhomRoomController.CanvasScale * 60f;
        if (MeldBorders[0].activeSelf)
        {
            MeldBorders[0].transform.position = new Vector3(MeldBorders[0].transform.position.x, MeldBorders[0].transform.position.y + modifier) ;
        }
        if (MeldBorders[1].activeSelf)
        {
            MeldBorders[1].transform.position = new Vector3(MeldBorders[1].transform.position.x, MeldBorders[1].transform.position.y + modifier);
        }
        if (MeldBorders[2].activeSelf)
        {
            MeldBorders[2].transform.position = new Vector3(MeldBorders[2].transform.position.x, MeldBorders[2].transform.position.y + modifier);
        }
    }

        public void DecideToShowLayDownOrDiscardButton()
    {
        // With exactly three discards and any meld in the combination, the melds are preselected
        // and button 3 is shown; otherwise button 2 is shown, and neither branch hides the other
        // button.
        if (DiscardedCards.Count == 3)
        {
            if (Combination.ChosenMeld.Count > 0 || Combination.Runs.Count > 0 || Combination.Sets.Count > 0)
            {
                PickRecommendedLaidDownCards();
                ShowButton(3);
            } else
            {
                ShowButton(2);
            }
        }
        else
        {
            ShowButton(2);
        }
    }

    public void DecideToShowSendCardOrDiscardButton(List<PhomCard> recommendedSentCards)
    {
        // A non-empty list is preselected with the flag raised and button 4 replaces button 2; an
        // empty list restores button 2.
        if (recommendedSentCards.Count > 0)
        {
            PhomRoomController.Instance.IsAutoPickingCard = true;
            foreach (PhomCard card in recommendedSentCards)
            {
                PickCard(card);
            }
            PhomRoomController.Instance.IsAutoPickingCard = false;
            ShowButton(4);
            HideButton(2);
        }
        else
        {
            HideButton(4);
            ShowButton(2);
        }
    }

    /// <summary>
    /// index is a child position under ButtonsZone, shared by the turn and decision methods above.
    /// </summary>
    public void HideButton(int index)
    {
        ButtonsZone.transform.GetChild(index).gameObject.SetActive(false);
    }

    public void ShowButton(int index)
    {
        ButtonsZone.transform.GetChild(index).gameObject.SetActive(true);
    }
    #endregion
}
