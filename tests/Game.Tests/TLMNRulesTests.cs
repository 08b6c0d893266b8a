/*
 * Checks the TLMN rule helpers in TLMNUtilities without a running table. It covers how a set of
 * cards is classified, how a hand is sorted, whether a selection may be played on the table, and
 * what the finders pull out of a hand. Each case is written as card text that Cards turns into
 * Card components with the same ids and values the game uses, so results read back by name.
 * CanPlay builds the hand from the selection plus any extra cards before it asks CheckSendAbility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TLMNRulesTests : TestHost
    {
        /// <summary>
        /// Ranks in order. A rank's position plus one is its rank number, so "A" is 1 and "K" is
        /// 13.
        /// </summary>
        private const string RANKS = "A 2 3 4 5 6 7 8 9 10 J Q K";

        /// <summary>
        /// Cards written like "3S 10D AH 2C" (suits S ♠, C ♣, D ♦, H ♥), with the ids and values the deck gives them.
        /// </summary>
        private static List<Card> Cards(string _cards)
        {
            List<Card> cards = new List<Card>();
            // The last character of each token is the suit and the rest is the rank. For "10D",
            // rank is the index of "10" (9) plus 1, giving 10, and suit is the index of 'D' in
            // "SCDH", giving 2.
            foreach (string s in _cards.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int rank = Array.IndexOf(RANKS.Split(' '), s.Substring(0, s.Length - 1)) + 1;
                int suit = "SCDH".IndexOf(s[s.Length - 1]);
                // The GameObject takes the token as its name, which is what Names reads back.
                Card c = new GameObject(s).AddComponent<Card>();
                // Ids run in suit blocks of 13: "AS" is 0, "3S" is 2, "10D" is 2*13+10-1 = 35 and
                // "2H" is 3*13+2-1 = 40.
                c.Id = suit * 13 + rank - 1;
                c.Type = (CardType)suit;
                // Ace and two rank above the king (A gives 14, 2 gives 15), so 3 is the lowest
                // value and 2 the highest.
                c.Value = rank == 1 ? 14 : rank == 2 ? 15 : rank;
                cards.Add(c);
            }
            return cards;
        }

        private static string Names(List<Card> _cards)
        {
            return string.Join(" ", _cards.Select(c => c.name));
        }

        private static bool CanPlay(string _selected, string _table, bool _newRound = false, bool _firstGame = false, string _extraInHand = "")
        {
            List<Card> selected = Cards(_selected);
            // ToDictionary throws on a repeated id, so _extraInHand must not repeat a selected
            // card. The selection is always in the hand, so only the rule itself decides the
            // result.
            Dictionary<int, Card> hand = selected.Concat(Cards(_extraInHand)).ToDictionary(c => c.Id);
            return TLMNUtilities.CheckSendAbility(hand, Cards(_table), selected, _newRound, _firstGame);
        }

        [Fact]
        public void KindsAndOrder()
        {
            // A straight may be given unordered ("5D 3S 4C") and may end on an ace, but a run
            // containing a 2 is refused. Pair runs need consecutive ranks.
            Dictionary<string, TLMNCardType> kinds = new Dictionary<string, TLMNCardType>
            {
                { "", TLMNCardType.None },
                { "3S", TLMNCardType.Single },
                { "9S 9H", TLMNCardType.Pair },
                { "9S 10H", TLMNCardType.None },
                { "9S 9H 9C", TLMNCardType.Triple },
                { "9S 9H 9C 9D", TLMNCardType.FourOfAKind },
                { "5D 3S 4C", TLMNCardType.Straight },
                { "10S JD QH KC AS", TLMNCardType.Straight },
                { "QS KS AS 2S", TLMNCardType.None },
                { "AS 2S 3S", TLMNCardType.None },
                { "9S 9H 10S", TLMNCardType.None },
                { "5S 5C 3D 3H 4S 4C", TLMNCardType.ThreePairSequence },
                { "3S 3C 4D 4H 5S 5C 6S 6H", TLMNCardType.FourPairSequence },
                { "3S 3C 5D 5H 6S 6C", TLMNCardType.None },
                { "KS KH AS AH 2S 2H", TLMNCardType.None },
            };
            foreach (KeyValuePair<string, TLMNCardType> kind in kinds)
                Assert.True(kind.Value == TLMNUtilities.GetCardType(Cards(kind.Key)), kind.Key);
            // The numeric value matters on the wire: in TLMNTests a three-pair cut arrives with
            // 't':5.
            Assert.Equal(5, (int)TLMNCardType.ThreePairSequence);

            List<Card> cards = Cards("2S 3H 3S AD 3C KH");
            // Sorting is by value, then by suit in the order S, C, D, H. The three 3s come first
            // by suit, then K (13), A (14) and 2 (15).
            TLMNUtilities.SortCardsList(cards);
            Assert.Equal("3S 3C 3H KH AD 2S", Names(cards));
        }

        [Fact]
        public void PlaysBeatByKindLengthAndTopCardOrCut()
        {
            // Only cards held in the hand; on a new round any combination, the first game opening with the 3♠.
            Assert.False(TLMNUtilities.CheckSendAbility(new Dictionary<int, Card>(), new List<Card>(), Cards("3S"), true, false));
            Assert.True(CanPlay("7S 8S 9D", "", true));
            Assert.False(CanPlay("7S 9D", "", true));
            // In the first game, an opening without the 3♠ is refused while the 3♠ is held. The
            // straight that contains it passes.
            Assert.False(CanPlay("4S 4C", "", true, true, "3S"));
            Assert.True(CanPlay("3S 4C 5D", "", true, true));
            // On a new round the table cards are ignored, so a 9 may follow a king.
            Assert.True(CanPlay("9S", "KH", true));

            // The same kind and length with a higher top card, by value then suit.
            Assert.True(CanPlay("6S", "5H"));
            // When values tie, the suit decides: H beats D, and C loses to D.
            Assert.True(CanPlay("5H", "5D"));
            Assert.False(CanPlay("5C", "5D"));
            Assert.True(CanPlay("9D 9H", "9S 9C"));
            Assert.True(CanPlay("4C 5C 6C", "3S 4S 5S"));
            // The top cards are 5♣ and 5♦. C ranks below D, so the play is refused even though the
            // values tie.
            Assert.False(CanPlay("3C 4D 5C", "3S 4S 5D"));
            Assert.False(CanPlay("4C 5C 6C 7C", "3S 4S 5S"));
            Assert.False(CanPlay("9S 9H", "5S"));
            Assert.False(CanPlay("JS JH JD", "9S 9H"));

            // Cuts: three pairs in a row on a 2, four of a kind also on a pair of 2s and on three pairs, four pairs
            // in a row on all of these and on four of a kind.
            Assert.True(CanPlay("3S 3C 4D 4H 5S 5C", "2S"));
            // Three pairs cut only a single 2. A pair of 2s or a single ace stays unbeaten.
            Assert.False(CanPlay("3S 3C 4D 4H 5S 5C", "2S 2H"));
            Assert.False(CanPlay("3S 3C 4D 4H 5S 5C", "AS"));
            Assert.True(CanPlay("6S 6C 7D 7H 8S 8C", "3S 3C 4D 4H 5S 5C"));
            Assert.False(CanPlay("3S 3C 4D 4H 5S 5C", "6S 6C 7D 7H 8S 8C"));
            Assert.True(CanPlay("7S 7C 7D 7H", "2H"));
            Assert.True(CanPlay("7S 7C 7D 7H", "2S 2H"));
            Assert.True(CanPlay("7S 7C 7D 7H", "3S 3C 4D 4H 5S 5C"));
            // Four pairs beat four of a kind, but not the other way round.
            Assert.False(CanPlay("7S 7C 7D 7H", "3S 3C 4D 4H 5S 5C 6S 6H"));
            Assert.True(CanPlay("3S 3C 4D 4H 5S 5C 6S 6H", "7S 7C 7D 7H"));
            Assert.True(CanPlay("3S 3C 4D 4H 5S 5C 6S 6H", "2S 2H"));
            Assert.True(CanPlay("8S 8C 8D 8H", "7S 7C 7D 7H"));
        }

        [Fact]
        public void FindersPickTheSpecialCardsOrNothing()
        {
            // The hand is unsorted. FindTwo returns the twos in the hand's own order (2H before
            // 2S).
            List<Card> hand = Cards("9D 2H 7S 3S 4D 7C 5S 3C 7D 4H 5C 7H 2S");
            Assert.Equal("7S 7C 7D 7H", Names(TLMNUtilities.FindFourOfAKind(hand)));
            Assert.Equal("3S 3C 4D 4H 5S 5C", Names(TLMNUtilities.FindThreePairInSequence(hand)));
            Assert.Empty(TLMNUtilities.FindFourPairInSequence(hand));
            Assert.Equal("2H 2S", Names(TLMNUtilities.FindTwo(hand)));
            // The lone 3♠ is skipped, so the four pairs run from 4 to 7.
            Assert.Equal("4S 4C 5D 5H 6S 6C 7D 7H", Names(TLMNUtilities.FindFourPairInSequence(Cards("3S 4S 4C 5D 5H 6S 6C 7D 7H 9S"))));
            // K-A-2 is no sequence because a 2 never joins a run.
            Assert.Empty(TLMNUtilities.FindThreePairInSequence(Cards("KS KC AD AH 2S 2C")));

            // No rank repeats here, so every finder comes back empty.
            List<Card> none = Cards("3S 4C 6D 8H");
            Assert.Empty(TLMNUtilities.FindFourOfAKind(none));
            Assert.Empty(TLMNUtilities.FindThreePairInSequence(none));
            Assert.Empty(TLMNUtilities.FindTwo(none));
            Assert.True(TLMNUtilities.IsFourOfAKind(Cards("7S 7C 7D 7H")));
            Assert.True(TLMNUtilities.IsThreePairSequence(Cards("3S 3C 4D 4H 5S 5C")));
            Assert.True(TLMNUtilities.IsFourPairSequence(Cards("3S 3C 4D 4H 5S 5C 6S 6H")));
            Assert.False(TLMNUtilities.IsFourOfAKind(new List<Card>()));
        }
    }
}
