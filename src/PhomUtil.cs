/*
 * Static helpers for the card table. They turn server strings into slots, combinations, sent
 * groups and card lists, test card groups for meld shapes, compare and copy combinations, map seat
 * positions to enemy slot indices, and reset card visuals. Parsing runs from ConvertStringToSlots
 * through ToCombination and ConvertStringToCardLists down to ToCards. ToCards resolves each
 * numeric id through getCardById against the shared deck's card objects. Because of that, parsed
 * and cloned lists hold references to those same PhomCard objects rather than copies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class PhomUtil : MonoBehaviour {
	/// <summary>
	/// Returns the index of the group containing cardId, counting a non-empty ChosenMeld as group
	/// 0, then the sets, then the runs. For example, with a chosen meld and two sets, a card in the
	/// second set gives 2; a card found nowhere gives -1.
	/// </summary>
	public static int GetMeldOrder(int cardId, Combination combination) {
		int order = 0;
		
		if (combination.ChosenMeld != null && combination.ChosenMeld.Count > 0) {
			foreach (PhomCard card in combination.ChosenMeld) {
				if (cardId == card.Id) {
					return order;
				}
			}
			order += 1;
		}
		
		foreach (List<PhomCard> set in combination.Sets) {
			foreach (PhomCard card in set) {
				if (cardId == card.Id) {
					return order;
				}
			}
			order += 1;
		}
		
		foreach (List<PhomCard> run in combination.Runs) {
			foreach (PhomCard card in run) {
				if (cardId == card.Id) {
					return order;
				}
			}
			order += 1;
		}

        return -1;
	}
	
	/// <summary>
	/// The table equals (enemyPos - playerPos + 3) mod 4 for seats 0–3. For example, player 1 and
	/// enemy 0 give (0-1+3) mod 4 = 2. Equal positions or values outside 0–3 give -1.
	/// </summary>
	public static int GetEnemySlotIndexByPosition(int playerPos, int enemyPos) {
		switch (playerPos) {
		case 0: // self pos = 0
			switch (enemyPos) {
			case 1:
				return 0;
			case 2:
				return 1;
			case 3:
				return 2;
			}
			break;
		case 1: // self pos = 1
			switch (enemyPos) {
			case 0:
				return 2;
			case 2:
				return 0;
			case 3:
				return 1;
			}
			break;
		case 2: // self pos = 2
			switch (enemyPos) {
			case 0:
				return 1;
			case 1:
				return 2;
			case 3:
				return 0;
			}
			break;
		case 3: // self pos = 3
			switch (enemyPos) {
			case 0:
				return 0;
			case 1:
				return 1;
			case 2:
				return 2;
			}
			break;
		}
		
		return -1;
	}
	
	public static PhomEnemySlot GetEnemySlotByPosition(List<PhomEnemySlot> enemies, int playerPos, int enemyPos) {
		int index = GetEnemySlotIndexByPosition(playerPos, enemyPos);
		// An index of -1 makes the list indexer throw ArgumentOutOfRangeException.
		return enemies[index];
	}

	/// <summary>
	/// Null entries, such as those ToCards produces for unknown ids, are skipped. Child 7 is the
	/// background mark, as in PhomSlot.AnimateSortDiscardZone.
	/// </summary>
	public static void ResetCardsState(List<PhomCard> cards) {
		foreach (PhomCard card in cards) {
            if (card == null)
            {
                continue;
            }

			Image bgCardMark = card.transform.GetChild(7).gameObject.GetComponent<Image>();
			bgCardMark.color = PhomColor.TransparentColor;
			card.MeldMarkImg.gameObject.SetActive(false);
			card.transform.localScale = new Vector3(0.7f, 0.7f, 1);
		}
	}

	public static bool isSomeoneRummy(List<PhomSlot> slots) {
		foreach (PhomSlot slot in slots) {
			if (isRummy(slot)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only codes 5, 6, 7 and 8 count here; EndGameStatusInfo must not be null, or Equals throws.
	/// </summary>
	public static bool isRummy(PhomSlot slot) {
		if (slot.EndGameStatusInfo.Equals("5") ||
			slot.EndGameStatusInfo.Equals("6") ||
			slot.EndGameStatusInfo.Equals("7") ||
			slot.EndGameStatusInfo.Equals("8")) {
			return true;
		}
		return false;
	}

	public static bool isRummyOrLoseForAll(PhomSlot slot) {
		if (isRummy(slot) || slot.EndGameStatusInfo.Equals("3")) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the first set, or the first run if there are no sets, or null if both are empty.
	/// </summary>
	public static List<PhomCard> GetUpperLaidDownCards(Combination laidDownCombination) {
		foreach (List<PhomCard> set in laidDownCombination.Sets) {
			return set;
		}
		
		foreach (List<PhomCard> run in laidDownCombination.Runs) {
			return run;
		}
		
		return null;
	}

	/// <summary>
	/// Returns the second group in the same sets-then-runs order. For example, one set plus one run
	/// gives the run, and two sets give the second set; fewer than two groups give null.
	/// </summary>
	public static List<PhomCard> GetLowerLaidDownCards(Combination laidDownCombination) {
		if (GetUpperLaidDownCards(laidDownCombination) == null) {
			return null;
		}
	
		bool isUpperCombination = true;
		
		foreach (List<PhomCard> set in laidDownCombination.Sets) {
			if (!isUpperCombination) {
				return set;
			}
			isUpperCombination = false;
		}
		
		foreach (List<PhomCard> run in laidDownCombination.Runs) {
			if (!isUpperCombination) {
				return run;
			}
			isUpperCombination = false;
		}

		return null;
	}

	/// <summary>
	/// For each card, in list order, its matching child is moved to the end. The listed cards
	/// therefore end up last among the zone's children, in list order. Every child must carry a
	/// PhomCard component, or GetComponent returns null and the Id access throws.
	/// </summary>
	public static void SortCardsOrderInZone(List<PhomCard> cards, GameObject zone) {
		foreach (PhomCard card in cards) {
			foreach (Transform tf in zone.transform) {
				if (tf.GetComponent<PhomCard>().Id == card.Id) {
					tf.SetAsLastSibling();
				}
			}
		}
	}

	public static bool IsMeld(List<PhomCard> cards) {
		return IsRun(cards) || IsSet(cards);
	}
	
	/// <summary>
	/// Sorts the caller's list in place by Id. It then requires each card's Value to be one more
	/// than the previous card's, with the same Type, over at least three cards.
	/// </summary>
	public static bool IsRun(List<PhomCard> cards) {
		if (cards.Count < 3) {
			return false;
		}
		SortById(cards);
		PhomCard beforeCard = cards[0];
		for (int i = 1; i < cards.Count; i++) {
			if (cards[i].Value == beforeCard.Value + 1 &&
				cards[i].Type.Equals(beforeCard.Type)) {
				beforeCard = cards[i];
			} else {
				return false;
			}
		}

		return true;
	}

	public static bool IsSet(List<PhomCard> cards) {
		return IsThreeOfAKind(cards) || IsFourOfAKind(cards);
	}

	/// <summary>
	/// Only Value is compared, and exactly three cards are required; IsFourOfAKind likewise
	/// requires exactly four.
	/// </summary>
	public static bool IsThreeOfAKind(List<PhomCard> cards) {
		if (cards.Count != 3) {
			return false;
		}
		if (cards[0].Value == cards[1].Value && 
			cards[1].Value == cards[2].Value) {
			return true;
		}
		return false;
	}

	public static bool IsFourOfAKind(List<PhomCard> cards) {
		if (cards.Count != 4) {
			return false;
		}
		if (cards[0].Value == cards[1].Value && 
			cards[1].Value == cards[2].Value &&
			cards[2].Value == cards[3].Value) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Groups are compared as sets of card Ids, so order does not matter. ChosenMeld is checked
	/// first, then runs, then sets.
	/// </summary>
	public static bool IsMeldInCombination(List<PhomCard> meld, Combination combination) {
		if (IsSameCards(meld, combination.ChosenMeld)) {
			return true;
		}
		
		foreach (List<PhomCard> run in combination.Runs) {
			if (IsSameCards(meld, run)) {
				return true;
			}
		}
		
		foreach (List<PhomCard> set in combination.Sets) {
			if (IsSameCards(meld, set)) {
				return true;
			}
		}
		
		return false;
	}

	private static bool IsSameCards(List<PhomCard> cards1, List<PhomCard> cards2) {
		if (cards1.Count != cards2.Count) {
			return false;
		}

		// Copies are sorted so the Id comparison ignores order without reordering the caller's
		// lists.
		List<PhomCard> clonedCards1 = Clone(cards1);
		List<PhomCard> clonedCards2 = Clone(cards2);

		SortById(clonedCards1);
		SortById(clonedCards2);

		for (int i = 0; i < clonedCards1.Count; i++) {
			if (clonedCards1[i].Id != clonedCards2[i].Id) {
				return false;
			}
		}

		return true;
	}
	
	/// <summary>
	/// Linear search of the deck's card objects; an unknown id returns null, which callers add to
	/// their lists as is.
	/// </summary>
	public static PhomCard getCardById(int id) {
		List<PhomCard> deck = PhomRoomController.Instance.Deck.Cards;
        foreach (PhomCard card in deck) {
            if (card.Id == id) {
                return card;
            }
        }
        return null;
	}
	
	private static void SortById(List<PhomCard> cards) {
		cards.Sort(delegate(PhomCard x, PhomCard y) {
			return x.Id.CompareTo(y.Id);
		});
	}
	
	public static PhomSlot Clone(PhomSlot slot) {
		PhomSlot clone;
		
		// Copies only win flag, money change, end-game code and a shallow copy of the combination;
		// other fields keep their defaults.
		if (slot is PhomPlayerSlot) {
			clone = new PhomPlayerSlot();
		} else {
			clone = new PhomEnemySlot();
		}
		
		clone.IsWin = slot.IsWin;
		clone.ChangedMoneyInfo = slot.ChangedMoneyInfo;
		clone.EndGameStatusInfo = slot.EndGameStatusInfo;
		clone.Combination = Clone(slot.Combination);

		return clone;
	}
	
	/// <summary>
	/// Shallow copy: a new list holding the same PhomCard references.
	/// </summary>
	public static List<PhomCard> Clone(List<PhomCard> cards) {
		List<PhomCard> clone = new List<PhomCard>();
		foreach (PhomCard card in cards) {
			clone.Add(card);
		}
		return clone;
	}
	
	private static List<List<PhomCard>> Clone(List<List<PhomCard>> cardLists) {
		List<List<PhomCard>> clone = new List<List<PhomCard>>();
		foreach (List<PhomCard> cardList in cardLists) {
			clone.Add(Clone(cardList));
		}
		return clone;
	}

	public static Combination Clone(Combination combination) {
		return new Combination {
			All = Clone(combination.All),
			ChosenMeld = Clone(combination.ChosenMeld),
			Runs = Clone(combination.Runs),
			Sets = Clone(combination.Sets),
			Waits = Clone(combination.Waits),
			Trashs = Clone(combination.Trashs)
		};
	}

	/// <summary>
	/// Converts a ','-separated list of codes into '_'-separated ids, removing the trailing '_'.
	/// For example, "52,121" gives "30_24", and an empty input gives an empty result.
	/// </summary>
	public static string ConvertCardCodesToCardIds(string strCodes) {
		StringBuilder strBuilderIds = new StringBuilder();

		List<string> strCodesArr = strCodes.Split(new char[] { ',' }).ToList();
		foreach (string strCode in strCodesArr) {
			string strId = ConvertCardCodeToCardId(strCode);
			
			strBuilderIds.Append(strId);
			strBuilderIds.Append('_');
		}

		if (strBuilderIds.Length >= 1) {
			strBuilderIds.Remove(strBuilderIds.Length - 1, 1);
		}

		return strBuilderIds.ToString();
	}

	public static string ConvertCardCodeToCardId(string strCode) {
		if (string.IsNullOrEmpty(strCode)) {
			return string.Empty;
		}
		
		// The last character is the type digit and the rest is the value: "52" gives type 2 and
		// value 5, so the id is 13*2+5-1 = 30. A non-numeric value makes int.Parse throw.
		char type = strCode[strCode.Length - 1];
		int iType = (int) char.GetNumericValue(type);
		string value = strCode.Remove(strCode.Length - 1);
		int iValue = int.Parse(value);
		
		return ((13 * iType + iValue) - 1).ToString();
	}
	
	public static List<PhomSlot> ConvertStringToSlots(string strSlots) {
		List<PhomSlot> slots = new List<PhomSlot>();
		
		if (string.IsNullOrEmpty(strSlots)) {
			return slots;
		}
		
		// Slots are separated by '$' and fields by '|'. Fields 0, 3 and 5–14 are read, so each
		// slot needs at least 15 fields. Empty slot segments are skipped.
		List<string> strSlotsDetail = strSlots.Split('$').ToList();
		
		foreach (string strSlotDetail in strSlotsDetail) {
			if (string.IsNullOrEmpty(strSlotDetail)) {
				continue;
			}
			
			List<string> strSlotDetailArr = strSlotDetail.Split('|').ToList();

			int sfsId = int.Parse(strSlotDetailArr[0]);
           

			bool isWin = bool.Parse(strSlotDetailArr[5]);
            long gold = long.Parse(strSlotDetailArr[3]);
			long changedMoney = long.Parse(strSlotDetailArr[6]);
			string endGameStatus = strSlotDetailArr[7];
			string combination = strSlotDetailArr[8];
			string discardedCards = strSlotDetailArr[9];
			string eatenCards = strSlotDetailArr[10];
			string upperLaidCards = strSlotDetailArr[11];
			string lowerLaidCards = strSlotDetailArr[12];
			bool isWatcher = bool.Parse(strSlotDetailArr[13]);
            int vipPoint = int.Parse(strSlotDetailArr[14]);

			PhomSlot slot = null;
			
			// The slot type depends on whether the id matches the local user's SFS_ID; both
			// branches parse the combination the same way.
			if (sfsId == MyInfo.SFS_ID) {
				slot = new PhomPlayerSlot();
				slot.Combination = ToCombination(combination);
			} else{
				slot = new PhomEnemySlot();
				slot.Combination = ToCombination(combination);
			}
			
			slot.SfsId = sfsId;
			slot.IsWin = isWin;
			slot.GoldInfo = gold;
			slot.ChangedMoneyInfo = changedMoney;
			slot.EndGameStatusInfo = endGameStatus;
			slot.DiscardedCards = ToCards(discardedCards);
			slot.EatenCards = ToCards(eatenCards);
			slot.UpperLaidDownCards = ToCards(upperLaidCards);
			slot.LowerLaidDownCards = ToCards(lowerLaidCards);
			slot.IsWatcher = isWatcher;
            slot.VipPoint = vipPoint;

			slots.Add(slot);
		}
		
		return slots;
	}
	
	public static List<SentGroup> ConvertStringToSentGroups(string strSentGroups) {
		if (string.IsNullOrEmpty(strSentGroups)) {
			return new List<SentGroup>();
		}
		
		List<SentGroup> sentGroups = new List<SentGroup>();
		
		// Groups are separated by ':' and fields by ';', with five fields each: taken slot id,
		// then four '_'-separated card lists. Empty segments are not skipped, so an empty group
		// throws in int.Parse.
		List<string> strSentGroupsDetail = strSentGroups.Split(':').ToList();
		foreach (string strSentGroupDetail in strSentGroupsDetail) {
			SentGroup sentGroup = new SentGroup();
			
			List<string> strSentGroupDetailArr = strSentGroupDetail.Split(';').ToList();
			sentGroup.TakenSlotId = int.Parse(strSentGroupDetailArr[0]);
			sentGroup.UpperSentCards = ToCards(strSentGroupDetailArr[1]);
			sentGroup.LowerSentCards = ToCards(strSentGroupDetailArr[2]);
			sentGroup.NewUpperLaidDownCards = ToCards(strSentGroupDetailArr[3]);
			sentGroup.NewLowerLaidDownCards = ToCards(strSentGroupDetailArr[4]);

			sentGroups.Add(sentGroup);
		}
		
		return sentGroups;
	}

	public static Combination ToCombination(string strCombination) {
		if (string.IsNullOrEmpty(strCombination)) {
			return new Combination();
		}
		
		Combination combination = new Combination();
		
		// Six '#'-separated sections in a fixed order: All, ChosenMeld, Runs, Sets, Waits, Trashs.
		// Fewer than six sections throws ArgumentOutOfRangeException.
		List<string> strCombinationArr = strCombination.Split('#').ToList();

		combination.All = ToCards(strCombinationArr[0]);
		combination.ChosenMeld = ToCards(strCombinationArr[1]);
		combination.Runs = ConvertStringToCardLists(strCombinationArr[2]);
		combination.Sets = ConvertStringToCardLists(strCombinationArr[3]);
		combination.Waits = ToCards(strCombinationArr[4]);
		combination.Trashs = ToCards(strCombinationArr[5]);
		
		return combination;
	}

	public static List<PhomCard> ToCards(string strCards) {
		List<PhomCard> cards = new List<PhomCard>();
		
		if (string.IsNullOrEmpty(strCards)) {
			return cards;
		}
		
		// Ids are '_'-separated, and each is resolved through getCardById. An unknown id adds
		// null, and a non-numeric id throws.
		List<string> strCardIds = strCards.Split('_').ToList();
		foreach (string strCardId in strCardIds) {
			PhomCard card = getCardById(int.Parse(strCardId));
			cards.Add(card);
		}

		return cards;
	}
	
	public static List<List<PhomCard>> ConvertStringToCardLists(string str) {
		List<List<PhomCard>> cardLists = new List<List<PhomCard>>();
		
		if (string.IsNullOrEmpty(str)) {
			return cardLists;
		}
		
		// Lists are separated by ',' and ids within a list by '_'. For example, "1_2_3,4_5_6"
		// gives two three-card lists.
		List<string> strCardLists = str.Split(',').ToList();
		foreach (string strCardList in strCardLists) {
			List<PhomCard> cardList = ToCards(strCardList);
			cardLists.Add(cardList);
		}
		
		return cardLists;
	}

	public static List<int> ConvertCardsToIds(List<PhomCard> cards) {
		List<int> ids = new List<int>();
		foreach (PhomCard card in cards) {
			ids.Add(card.Id);
		}
		return ids;
	}
	
	/// <summary>
	/// Debug logging through MonoBehaviour.print.
	/// </summary>
	public static void Print(PhomCard card) {
		if (card == null) {
			print("Null card!");
			return;
		}
		print("Id: " + card.Id + "; Value: " + card.Value + "; Type: " + card.Type);
	}
	
	public static void PrintList(List<PhomCard> cards) {
		if (cards == null) {
			print("Null cards!");
			return;
		}
		foreach (PhomCard card in cards) {
			Print(card);
		}
	}
	
	public static void PrintLists(List<List<PhomCard>> cardLists) {
		if (cardLists == null) {
			print("Null card lists!");
			return;
		}
		
		if (cardLists.Count == 0) {
			print("Card lists count = 0");
			return;
		}
			
		for (int i = 0; i < cardLists.Count; i++) {
			print("Card List " + i);
			PrintList(cardLists[i]);
		}
	}
	
	public static void Print(Combination combination) {
		print("Sorted Cards");
		PrintList(combination.GetSortedCards());
	}
}
