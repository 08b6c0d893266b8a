/*
 * Runs the Phỏm table scene against scripted server packets and checks the hand, seats, buttons
 * and positions it shows, then calls PhomUtil's parsers and meld rules directly. Enter signs in,
 * scripts the join answer (cmd 10) and loads the scene; Deal pushes the dealt hand and waits for
 * it to be laid out. Card ids read as suit * 13 + rank, with rank 0 being the ace, as the comment
 * on the dealt hand shows. Raised, MyTurn, Click, Discard and Sent keep the turn flow short: a
 * card counts as selected when it is lifted to y -250, and Sent reads the card list of a command's
 * newest request.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Phỏm table's jobs, the server's packets pushed or answered as in scenario.json (whose invite list, meld
    /// choice and lobby answer these tests use as they are), then PhomUtil's rules.
    /// </summary>
    public class PhomTests : TestHost
    {
        private const string Hand = "Canvas/PlayerSlot/HandZone/";
        private const string Buttons = "Canvas/PlayerSlot/ButtonsZone/";
        // The local hand dealt: set of sevens, run 3-6 of suit 1, then 10 and A of suit 0.
        private const string Dealt = "6_19_32_15_16_17_18_9_0##15_16_17_18#6_19_32##9_0";

        /// <summary>
        /// Builds one seat record of fifteen '|'-separated fields: id, user name, display name,
        /// money, avatar, win flag and changed money, then six empty result fields, the watcher
        /// flag and VIP points. This is the same layout as the slot strings in ParsersAndSeatRules.
        /// </summary>
        private static string Record(string _id, string _name, long _money)
        {
            return _id + "|u" + _id + "|" + _name + "|" + _money + "|avatar_1.png|false|0|||||||false|0";
        }

        private static Vector3 Pos(string _path)
        {
            return Commands.Find(_path).transform.position;
        }

        /// <summary>
        /// Signs in and sits at seat 0 of table 7, with Lan (901) at seat 1 and, if asked, Hùng (902) at seat 2.
        /// </summary>
        private static void Enter(bool _withHung = true)
        {
            // Packets given to Reply and Push use ME for the signed-in user's id, which puts that
            // record in the player's own slot. The trailing '$' leaves an empty record, which
            // yields no seat, so the table has two or three players.
            SignIn();
            Reply("10", "[{'join':'phom-7','cmd':'10','data':{'rid':7,'bm':1000,'ui':'" + Record("ME", "player01", 50000) + "$"
                + Record("901", "Lan", 30000) + "$" + (_withHung ? Record("902", "Hùng", 20000) : "") + "$'}}]");
            Load("PhomScene");
            Assert.True(Shows("Canvas/EnemySlot0/UserName", "Lan"));
        }

        private static void Deal(string _starter = "901")
        {
            // The starter's id goes in 'ua'. The hand zone holds three meld borders plus nine
            // cards, hence 12 children, and the short wait lets the cards reach their final
            // places.
            Push("8", "{'cb':'" + Dealt + "','ua':" + _starter + "}");
            Assert.True(Until(() => Commands.Find("Canvas/PlayerSlot/HandZone").transform.childCount == 12));
            Do("wait 0.3");
        }

        [Fact]
        public void EnterSeatsJoinLeaveAndCountdown()
        {
            Enter(false);
            // Loading the scene sends the join request (cmd 10), whose scripted answer seats the
            // players.
            Assert.Contains(Server.Received, r => r.Cmd == "10");
            Assert.Equal("Bàn số: 7", TextAt("Canvas/roomIdText"));
            Assert.Equal("Mức cược: 1,000", TextAt("Canvas/bettingMoneyText"));
            Assert.Equal("player01", TextAt("Canvas/PlayerSlot/UserName"));
            Assert.Equal("30,000", TextAt("Canvas/EnemySlot0/GoldObject/Gold"));
            Assert.True(Active("Canvas/EnemySlot0/enemyInfo"));
            // Without 902, seat 2 is empty, so the second enemy slot shows no name.
            Assert.False(Active("Canvas/EnemySlot1/UserName"));

            // A player joining at position 2 fills the second enemy slot, because the seats after
            // the player's own seat 0 map to enemy slots in turn order.
            Push("6", "{'ui':'" + Record("902", "Hùng", 20000) + "','ps':2}");
            Assert.True(Shows("Canvas/EnemySlot1/UserName", "Hùng"));
            Push("CountDownAtStartGame", "{'SecondsUntilStartGame':10}");
            // The countdown starts from 10 and shows each second as it goes down.
            Assert.True(Shows("Canvas/statusTextObject/countDownText", "9"));
            Assert.True(Shows("Canvas/statusTextObject/countDownText", "8"));

            // cmd 110 for 901 empties the first enemy slot and leaves the second as it is.
            Push("110", "{'uid':901}");
            Assert.True(Until(() => !Active("Canvas/EnemySlot0/UserName")));
            Assert.False(Active("Canvas/EnemySlot0/GoldObject"));
            Assert.True(Active("Canvas/EnemySlot1/UserName"));
        }

        [Fact]
        public void DealArrangesHandWithMeldsFramed()
        {
            Enter();
            Deal();
            Transform hand = Commands.Find("Canvas/PlayerSlot/HandZone").transform;
            // The borders come first, then the cards in the order of the hand string: the set, the
            // run, then the two loose cards.
            Assert.Equal(new[] { "MeldBorder0", "MeldBorder1", "MeldBorder2", "Card6", "Card19", "Card32", "Card15", "Card16", "Card17", "Card18", "Card9", "Card0" },
                Enumerable.Range(0, 12).Select(i => hand.GetChild(i).name));
            // Nine cards 126 apart, centred on the hand zone at (0, -310).
            for (int i = 0; i < 9; i++)
                Assert.Equal(new Vector3(-504 + 126 * i, -310, 0), hand.GetChild(3 + i).position);
            // MeldBorder0 frames the set in card places 0 to 2. Its centre is (-504 + -252) / 2 =
            // -378 and its width is 3 * 126 + 30 = 408.
            Assert.Equal(new Vector3(-378, -310, 0), Pos(Hand + "MeldBorder0"));
            Assert.Equal(new Vector2(408, 200), Commands.Find(Hand + "MeldBorder0").GetComponent<RectTransform>().sizeDelta);
            // MeldBorder1 frames the run in places 3 to 6. Its centre is (-126 + 252) / 2 = 63 and
            // its width is 4 * 126 + 30 = 534. With only two melds, the third border stays hidden.
            Assert.Equal(63, Pos(Hand + "MeldBorder1").x);
            Assert.Equal(new Vector2(534, 200), Commands.Find(Hand + "MeldBorder1").GetComponent<RectTransform>().sizeDelta);
            Assert.False(Active(Hand + "MeldBorder2"));
            // Lan starts: her seat shows the starter mark and her timer runs.
            Assert.True(Active("Canvas/EnemySlot0/RoundStarterImage"));
            Assert.True(Active("Canvas/EnemySlot0/TimerImage"));
            // It is not the player's turn, so no buttons are shown.
            Assert.False(Active("Canvas/PlayerSlot/ButtonsZone"));
        }

        /// <summary>
        /// A selected card is lifted 60 above the hand's y of -310.
        /// </summary>
        private static bool Raised(int _id)
        {
            return Pos(Hand + "Card" + _id).y == -250;
        }

        /// <summary>
        /// Reads 'cl', the card id list, from the newest request of the command. Last throws when
        /// no such request was sent.
        /// </summary>
        private static int[] Sent(string _cmd)
        {
            GameServer.ReceivedRequest r = Server.Received.Last(x => x.Cmd == _cmd);
            return System.Text.Json.JsonDocument.Parse(r.Params).RootElement.GetProperty("cl").EnumerateArray().Select(x => x.GetInt32()).ToArray();
        }

        /// <summary>
        /// cmd 20 passes the turn. rc lists the ids of the hand cards to raise for eating the last
        /// discard and is empty when there are none. The draw button appearing marks the turn as
        /// arrived.
        /// </summary>
        private static void MyTurn(string _rc = "")
        {
            Push("20", "{'ua':ME,'rc':'" + _rc + "'}");
            Assert.True(Until(() => Active(Buttons + "btnDraw")));
        }

        /// <summary>
        /// Asserts that Do's answer starts with 'clicked', then waits for the given result.
        /// </summary>
        private static void Click(string _path, System.Func<bool> _then)
        {
            Assert.StartsWith("clicked", Do("click " + _path));
            Assert.True(Until(_then), "after " + _path);
        }

        /// <summary>
        /// Selects one card and discards it, then checks that the card moved to the discard zone
        /// and that cmd 23 carried just that id.
        /// </summary>
        private static void Discard(int _id)
        {
            Assert.True(Until(() => Active(Buttons + "btnDiscard")));
            Click(Hand + "Card" + _id, () => Raised(_id));
            Click(Buttons + "btnDiscard", () => Active("Canvas/PlayerSlot/DiscardZone/Card" + _id));
            Assert.Equal(new[] { _id }, Sent("23"));
        }

        [Fact]
        public void TappedCardsRiseAndANewMeldCanBeChosen()
        {
            Enter();
            // The player starts, so discarding is allowed at once without drawing.
            Deal("ME");
            Assert.True(Active(Buttons + "btnDiscard"));
            Click(Hand + "Card9", () => Raised(9));
            // A second tap lowers the card again.
            Click(Hand + "Card9", () => !Raised(9));
            Click(Hand + "Card17", () => Raised(17));
            Click(Hand + "Card18", () => Raised(18));
            // Two raised cards make no meld, so there is no choose button.
            Assert.False(Active(Buttons + "btnChooseMeld"));
            // 17-18-19 (5, 6, 7 of suit 1) is a run the server did not choose: it is offered.
            Click(Hand + "Card19", () => Active(Buttons + "btnChooseMeld"));
            Click(Buttons + "btnChooseMeld", () => !Active(Buttons + "btnChooseMeld"));
            // cmd 26 sends the new meld's ids.
            Assert.Equal(new[] { 17, 18, 19 }, Sent("26"));
            Assert.True(Until(() => Commands.Find("Canvas/PlayerSlot/HandZone").transform.GetChild(3).name == "Card17"));
            Do("wait 0.3");
            // The chosen run 17-18-19 now fills places 0 to 2, so MeldBorder0 sits at -378 again.
            // Taking 19 leaves only two sevens, so no second meld is framed.
            Assert.Equal(new Vector3(-504, -310, 0), Pos(Hand + "Card17"));
            Assert.Equal(new Vector3(-378, -310, 0), Pos(Hand + "MeldBorder0"));
            Assert.False(Active(Hand + "MeldBorder1"));
        }

        [Fact]
        public void OwnTurnDrawEatDiscardLayDownAndSend()
        {
            Enter();
            Deal();
            // The scripted eat of 45, a seven from 902, adds it to the set of sevens in the
            // returned hand.
            Reply("22", "[{'cmd':'22','data':{'uid':ME,'buid':902,'c':45,'gr':1,'cb':'6_19_32_45_15_16_17_18_9_0##15_16_17_18#6_19_32_45##9_0'}}]");
            // The three draw answers are used one per draw and bring 3, 25 and 26 in turn.
            Reply("21", "[{'cmd':'21','data':{'uid':ME,'c':3,'cb':'6_19_32_45_15_16_17_18_9_3##15_16_17_18#6_19_32_45##9_3'}},"
                + "{'cmd':'21','data':{'uid':ME,'c':25,'cb':'6_19_32_45_15_16_17_18_9_25##15_16_17_18#6_19_32_45##9_25'}},"
                + "{'cmd':'21','data':{'uid':ME,'c':26,'cb':'6_19_32_45_15_16_17_18_9_26##15_16_17_18#6_19_32_45##9_26'}}]");
            string after = "6_19_32_45_15_16_17_18_9##15_16_17_18#6_19_32_45##9";
            // Each of the first three discard answers also passes the turn to 901 with cmd 20. The
            // last answer, for 9, leaves an empty hand.
            Reply("23", "[[{'cmd':'23','data':{'uid':ME,'c':0,'cb':'" + after + "'}},{'cmd':'20','data':{'ua':901}}],"
                + "[{'cmd':'23','data':{'uid':ME,'c':3,'cb':'" + after + "'}},{'cmd':'20','data':{'ua':901}}],"
                + "[{'cmd':'23','data':{'uid':ME,'c':25,'cb':'" + after + "'}},{'cmd':'20','data':{'ua':901}}],{'cmd':'23','data':{'uid':ME,'c':9,'cb':''}}]");
            // Laying down leaves 9 and 26 in the hand, and 'rs' names 26 as the card that can be
            // sent.
            Reply("24", "[{'cmd':'24','data':{'uid':ME,'ld':'6_19_32_45_15_16_17_18##15_16_17_18#6_19_32_45##','cb':'9_26#####9_26','rs':'26'}}]");
            // 'sg' reads as taker;upper sent;lower sent;new upper;new lower, as in
            // ParsersAndSeatRules. Here 26 goes to 901's lower zone, whose run becomes 26-29.
            Reply("25", "[{'cmd':'25','data':{'uid':ME,'sg':'901;;26;;26_27_28_29','cb':'9#####9','rs':''}}]");

            // Hùng discards a seven: the three sevens in hand are raised to eat it.
            Push("23", "{'uid':902,'c':45}");
            MyTurn("6_19_32");
            Assert.True(Raised(6) && Raised(19) && Raised(32) && !Raised(15));
            Assert.True(Active(Buttons + "btnDraw") && !Active(Buttons + "btnDiscard"));
            // This is the first eat of the game, hence the 1 in both status texts, and it sends
            // the three raised ids with cmd 22.
            Click(Buttons + "btnEat", () => TextAt("Canvas/PlayerSlot/StatusText") == "Ăn lần 1");
            Assert.Equal(new[] { 6, 19, 32 }, Sent("22"));
            Assert.Equal("Bị ăn lần 1", TextAt("Canvas/EnemySlot1/StatusText"));
            Assert.False(Active(Buttons + "btnEat") || Active(Buttons + "btnDraw"));
            // The eaten card carries the eaten colour on its eighth child image and has left 902's
            // discard zone.
            Assert.Equal(PhomColor.EatenCardColor, Commands.Find(Hand + "Card45").transform.GetChild(7).GetComponent<Image>().color);
            Assert.Equal(0, Commands.Find("Canvas/EnemySlot1/DiscardZone").transform.childCount);
            // After eating, the player must discard without drawing.
            Discard(0);
            Assert.True(Until(() => !Active("Canvas/PlayerSlot/ButtonsZone")));

            MyTurn();
            Click(Buttons + "btnDraw", () => Active(Hand + "Card3"));
            Discard(3);
            MyTurn();
            Click(Buttons + "btnDraw", () => Active(Hand + "Card25"));
            Discard(25);
            Push("24", "{'uid':901,'ld':'7_20_33_27_28_29##27_28_29#7_20_33##'}");
            // Fourth turn, three discards made: the melds are raised to be laid down.
            MyTurn();
            Click(Buttons + "btnDraw", () => Active(Buttons + "btnLayDown"));
            Assert.False(Active(Buttons + "btnDiscard"));
            // After drawing 26, the set of four sevens and the run are raised; 9 and 26 are
            // outside any meld.
            Assert.True(new[] { 15, 16, 17, 18, 6, 19, 32, 45 }.All(Raised) && !Raised(9) && !Raised(26));
            Click(Buttons + "btnLayDown", () => Active(Buttons + "btnSend"));
            // IsRun sorts the selection by id while it checks it.
            Assert.Equal(new[] { 6, 15, 16, 17, 18, 19, 32, 45 }, Sent("24"));
            // The set of four goes to the upper zone and the run to the lower one.
            Assert.Equal(4, Commands.Find("Canvas/PlayerSlot/UpperLayDownZone").transform.childCount);
            Assert.True(Active("Canvas/PlayerSlot/LowerLayDownZone/Card15") && Raised(26) && !Active(Buttons + "btnDiscard"));
            // The ace of suit 2 goes onto Lan's run 2-3-4 of suit 2.
            Click(Buttons + "btnSend", () => Active("Canvas/EnemySlot0/LowerLayDownZone/Card26"));
            Assert.Equal(new[] { 26 }, Sent("25"));
            Discard(9);
            // Once the last discard has emptied the hand, the send button is gone.
            Assert.False(Active(Buttons + "btnSend"));
        }

        [Fact]
        public void OtherPlayersMovesShowAtTheirSeats()
        {
            Enter();
            Deal();
            // A discard by 901 shows in that seat's discard zone, in the discarded colour.
            Push("23", "{'uid':901,'c':24}");
            Assert.True(Until(() => Active("Canvas/EnemySlot0/DiscardZone/Card24")));
            Assert.Equal(PhomColor.DiscardedCardColor, Commands.Find("Canvas/EnemySlot0/DiscardZone/Card24").transform.GetChild(7).GetComponent<Image>().color);
            Push("20", "{'ua':902}");
            // The turn moves from 901 to 902, and after a second 902's timer fill has dropped
            // below full.
            Assert.True(Until(() => !Active("Canvas/EnemySlot0/TimerImage") && Active("Canvas/EnemySlot1/TimerImage")));
            Do("wait 1");
            Assert.True(Commands.Find("Canvas/EnemySlot1/TimerImage/Fill").GetComponent<Image>().fillAmount < 1);
            // A draw by an enemy shows a card back on the deck briefly and then removes it.
            Push("21", "{'uid':902}");
            Assert.True(Until(() => Active("Canvas/Deck/SingleCardBack(Clone)")));
            Assert.True(Until(() => !Active("Canvas/Deck/SingleCardBack(Clone)")));
            // 'buid' is the seat that loses the card and 'gr' picks the status texts: 1 gives the
            // first-eat pair and 4 another pair. Each eaten card moves into the eater's zone.
            Push("22", "{'uid':902,'buid':901,'c':24,'gr':1}");
            Assert.True(Shows("Canvas/EnemySlot1/StatusText", "Ăn lần 1"));
            Assert.Equal("Bị ăn lần 1", TextAt("Canvas/EnemySlot0/StatusText"));
            Assert.True(Active("Canvas/EnemySlot1/EatenZone/Card24") && !Active("Canvas/EnemySlot0/DiscardZone/Card24"));
            Push("23", "{'uid':901,'c':38}");
            Push("22", "{'uid':902,'buid':901,'c':38,'gr':4}");
            Assert.True(Shows("Canvas/EnemySlot1/StatusText", "Ăn chốt"));
            Assert.Equal("Bị ăn chốt", TextAt("Canvas/EnemySlot0/StatusText"));
            Assert.Equal(2, Commands.Find("Canvas/EnemySlot1/EatenZone").transform.childCount);
            // Hùng, opposite, lays down a set of eights and a run 2-3-4 of suit 2, each centred on its zone.
            Push("24", "{'uid':902,'ld':'7_20_33_27_28_29##27_28_29#7_20_33##'}");
            Assert.True(Until(() => Active("Canvas/EnemySlot1/UpperLayDownZone/Card20") && Active("Canvas/EnemySlot1/LowerLayDownZone/Card28")));
            Do("wait 0.3");
            Assert.Equal(new Vector3(80, 200, 0), Pos("Canvas/EnemySlot1/UpperLayDownZone/Card20"));
            Assert.Equal(new Vector3(40, 150, 0), Pos("Canvas/EnemySlot1/LowerLayDownZone/Card27"));
            Assert.True(Shows("Canvas/EnemySlot1/StatusText", ""));
        }

        [Fact]
        public void ResultShowsBadgesMoneyAndCardsThenResets()
        {
            Enter();
            Deal();
            // Each result record extends the seat record. After the money change come the end-game
            // status, the combination, and the discarded, eaten, upper and lower laid-down cards,
            // then the watcher flag and VIP points.
            Push("15", "{'sl':'ME|u1|player01|52000|avatar_1.png|true|2000|9|9#####9|0_3_25|45|6_19_32_45|15_16_17_18|false|0"
                + "$901|u901|Lan|29500|avatar_1.png|false|-500|10|14_36#####14_36|24_38_1_4||7_20_33|26_27_28_29|false|120"
                + "$902|u902|Hùng|18500|avatar_1.png|false|-1500|2|2_8_23_31_40_43_47_49_35#####2_8_23_31_40_43_47_49_35|12_50_41||||false|0'}");
            // Scores are sums of rank values, where a card's value is id % 13 + 1. The player's 9
            // scores 10, 901's 14 and 36 give 2 + 11 = 13, and 902's nine cards give
            // 3+9+11+6+2+5+9+11+10 = 66.
            Assert.True(Shows("Canvas/PlayerSlot/Score", "10 điểm"));
            Image badge = Commands.Find("Canvas/PlayerSlot/EndGameImage").GetComponent<Image>();
            // Status 9 gives EndGame0 at scale 1.52 and status 10 gives EndGame1. 902's status 2
            // uses the special image, showing EndGame4.
            Assert.Equal("EndGame0", badge.sprite.name);
            Assert.Equal(new Vector3(1.52f, 1.52f, 1.52f), badge.transform.localScale);
            Assert.Equal("EndGame1", Commands.Find("Canvas/EnemySlot0/EndGameImage").GetComponent<Image>().sprite.name);
            Assert.Equal("EndGame4", Commands.Find("Canvas/EnemySlot1/EndGameSpecial").GetComponent<Image>().sprite.name);
            Assert.Equal("13 điểm", TextAt("Canvas/EnemySlot0/Score"));
            Assert.Equal("66 điểm", TextAt("Canvas/EnemySlot1/Score"));
            // The money change is shown with its sign, and the new gold is both displayed and
            // copied to MyInfo.CHIP.
            Assert.Equal("+2000", TextAt("Canvas/PlayerSlot/ChangedMoney"));
            Assert.Equal("-1500", TextAt("Canvas/EnemySlot1/ChangedMoney"));
            Assert.Equal("52,000", TextAt("Canvas/PlayerSlot/GoldObject/Gold"));
            Assert.Equal("29,500", TextAt("Canvas/EnemySlot0/GoldObject/Gold"));
            Assert.Equal(52000, MyInfo.CHIP);
            // Enemy hands are shown face up from their leftover cards.
            Assert.True(Active("Canvas/EnemySlot0/HandZone/Card14") && Active("Canvas/EnemySlot0/HandZone/Card36"));
            Assert.Equal(9, Commands.Find("Canvas/EnemySlot1/HandZone").transform.childCount);

            // Within 12 the table resets: all 52 cards are back on the deck, the hand keeps only
            // its three borders, and the seats keep their players.
            Assert.True(Until(() => Commands.Find("Canvas/Deck").transform.childCount == 52, 12));
            Assert.Equal(3, Commands.Find("Canvas/PlayerSlot/HandZone").transform.childCount);
            Assert.False(Active(Hand + "MeldBorder0") || Active("Canvas/PlayerSlot/EndGameImage") || Active("Canvas/EnemySlot0/RoundStarterImage"));
            Assert.Equal(0, Commands.Find("Canvas/EnemySlot1/HandZone").transform.childCount);
            Assert.Equal("Lan", TextAt("Canvas/EnemySlot0/UserName"));
        }

        [Fact]
        public void LeaveInviteChatAndSettings()
        {
            Enter();
            Deal();
            // The invite popup lists the two players from the scenario's answer to cmd 44.
            Click("Canvas/btnInvite", () => Commands.Find("Canvas/PopupInvite/panel/trsfItemParent").transform.childCount == 2);
            Assert.Contains(Server.Received, r => r.Cmd == "44");
            Click("Canvas/PopupInvite/panel/trsfItemParent/objItemPlayer(Clone)", () => Server.Received.Any(r => r.Cmd == "45"));
            Assert.Contains("21", Server.Received.Last(r => r.Cmd == "45").Params);

            Click("Canvas/PopupChat/btnChat", () => Active("Canvas/PopupChat/popupChat"));
            Do("type Canvas/PopupChat/popupChat/inputChat Chào cả bàn");
            // Sent chat shows at the player's own seat.
            Click("Canvas/PopupChat/popupChat/btnSendChat", () => TextAt("Canvas/PlayerSlot/txtChat") == "Chào cả bàn");
            Click("Canvas/PopupModule/btnModule", () => Active("Canvas/PopupModule/panel"));

            // A game is running: leaving asks first.
            Click("Canvas/btnExit", () => Active("Canvas/PopupFull/panel"));
            Assert.StartsWith("Ván đánh chưa kết thúc", TextAt("Canvas/PopupFull/panel/txtContent"));
            // Cancel sends nothing, so there is no leave request (cmd 110) yet.
            Click("Canvas/PopupFull/panel/btnCancel", () => !Active("Canvas/PopupFull/panel"));
            Assert.DoesNotContain(Server.Received, r => r.Cmd == "110");
            // The leave answer is scripted before the exit is confirmed. The confirmed exit then
            // loads the waiting room and sends cmd 5 with gid 4.
            Reply("110", "[{'cmd':'110','data':{'uid':ME}}]");
            Do("click Canvas/btnExit");
            Click("Canvas/PopupFull/panel/btnOk", () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "WaitingRoom");
            Assert.Contains("\"gid\":4", Server.Received.Last(r => r.Cmd == "5").Params);
        }

        /// <summary>
        /// Cards come from the scene's deck, so the table must be entered first; each id indexes
        /// Deck.Cards.
        /// </summary>
        private static List<PhomCard> C(params int[] _ids)
        {
            return _ids.Select(id => PhomRoomController.Instance.Deck.Cards[id]).ToList();
        }

        /// <summary>
        /// A null list stays null, so a missing result compares as null.
        /// </summary>
        private static int[] Ids(List<PhomCard> _cards)
        {
            return _cards == null ? null : PhomUtil.ConvertCardsToIds(_cards).ToArray();
        }

        [Fact]
        public void MeldRules()
        {
            Enter(false);
            // IsRun sorts the list in place, so 5, 3, 4 comes back as 3, 4, 5.
            List<PhomCard> run = C(5, 3, 4);
            Assert.True(PhomUtil.IsRun(run));
            Assert.Equal(new[] { 3, 4, 5 }, Ids(run));
            // A run may start at the ace (0 to 3). 11-12-13 crosses from suit 0 to suit 1 and
            // fails, as does 3-4 with 18 of suit 1, and two cards are too few.
            Assert.True(PhomUtil.IsRun(C(0, 1, 2, 3)));
            Assert.False(PhomUtil.IsRun(C(11, 12, 13)));
            Assert.False(PhomUtil.IsRun(C(3, 4, 18)));
            Assert.False(PhomUtil.IsRun(C(3, 4)));
            // A set needs three or four cards of one rank: 0, 13 and 26 are aces, and 12, 25, 38
            // and 51 are the four kings.
            Assert.True(PhomUtil.IsSet(C(0, 13, 26)) && PhomUtil.IsSet(C(12, 25, 38, 51)));
            Assert.False(PhomUtil.IsSet(C(0, 13)) || PhomUtil.IsMeld(C(3, 4, 6)));

            // B: set of kings, runs 4-5-6 of suit 0 and 4-5-6 of suit 1, one card left.
            Combination b = PhomUtil.ToCombination("12_25_38_3_4_5_16_17_18_40##3_4_5,16_17_18#12_25_38##40");
            // The meld match ignores order, so 5, 3, 4 matches b's run 3-4-5. A king set that uses
            // 51 in place of 38 is not in b.
            Assert.True(PhomUtil.IsMeldInCombination(C(5, 3, 4), b));
            Assert.False(PhomUtil.IsMeldInCombination(C(12, 25, 51), b));
            // GetMeldOrder gives the meld's place and -1 for a loose card. In b the king set is 0
            // and the second run 2; in c the chosen run 0-1-2 is 0 and the set 1.
            Assert.Equal(new[] { 0, 2, -1 }, new[] { 25, 17, 40 }.Select(id => PhomUtil.GetMeldOrder(id, b)));
            Combination c = PhomUtil.ToCombination("0_1_2_12_25_38_40#0_1_2##12_25_38##40");
            Assert.Equal(new[] { 0, 1 }, new[] { 1, 38 }.Select(id => PhomUtil.GetMeldOrder(id, c)));
            // A clone keeps the chosen meld, and with it the meld order.
            Combination cc = PhomUtil.Clone(c);
            Assert.True(PhomUtil.IsMeldInCombination(C(2, 0, 1), cc));
            Assert.Equal(new[] { 0, 1 }, new[] { 1, 38 }.Select(id => PhomUtil.GetMeldOrder(id, cc)));
            // In b the upper laid-down cards are the set and the lower ones are the first run.
            // When there is no run, or no meld at all, the missing side is null.
            Assert.Equal(new[] { 12, 25, 38 }, Ids(PhomUtil.GetUpperLaidDownCards(b)));
            Assert.Equal(new[] { 3, 4, 5 }, Ids(PhomUtil.GetLowerLaidDownCards(b)));
            Assert.Null(PhomUtil.GetLowerLaidDownCards(PhomUtil.ToCombination("12_25_38###12_25_38##")));
            Assert.Null(PhomUtil.GetUpperLaidDownCards(PhomUtil.ToCombination("40#####40")));
        }

        [Fact]
        public void ParsersAndSeatRules()
        {
            Enter(false);
            // The string has six '#' fields: all cards, chosen meld, runs, sets, waits and trash.
            // Several runs or sets within one field are split by ','.
            Combination comb = PhomUtil.ToCombination("0_1_2_13_26_20_51_30_47#0_1_2#0_1_2##13_26#20_51_30_47");
            Assert.Equal(new[] { 0, 1, 2 }, Ids(comb.ChosenMeld));
            Assert.Equal(new[] { 0, 1, 2 }, Ids(comb.Runs.Single()));
            Assert.Empty(comb.Sets);
            Assert.Equal(new[] { 13, 26 }, Ids(comb.Waits));
            Assert.Equal(new[] { 20, 51, 30, 47 }, Ids(comb.Trashs));
            // A trailing ',' yields an empty list after the first one.
            Assert.Equal(new[] { new[] { 0, 1, 2 }, new int[0] }, PhomUtil.ConvertStringToCardLists("0_1_2,").Select(Ids));
            // Codes come in comma-separated and ids go out joined by '_', with the order kept.
            Assert.Equal("30_12_13", PhomUtil.ConvertCardCodesToCardIds("52,130,11"));
            Assert.Equal("50", PhomUtil.ConvertCardCodeToCardId("123"));

            // '$$' leaves an empty record, which gives no slot. The player's own id makes a
            // PhomPlayerSlot and any other id a PhomEnemySlot. Win and watcher flags are read in
            // either letter case.
            List<PhomSlot> slots = PhomUtil.ConvertStringToSlots("ME|u|Nam|1500|a1|True|500|9|0_1_2_20#0_1_2####20|33_46||||False|3$$8|u8|Lan|200|a2|false|-300|6||||||true|0".Replace("ME", MyInfo.SFS_ID.ToString()));
            Assert.Equal(2, slots.Count);
            Assert.IsType<PhomPlayerSlot>(slots[0]);
            Assert.True(slots[0].IsWin && slots[0].GoldInfo == 1500 && slots[0].ChangedMoneyInfo == 500 && slots[0].VipPoint == 3);
            Assert.Equal(new[] { 20 }, Ids(slots[0].Combination.Trashs));
            Assert.Equal(new[] { 33, 46 }, Ids(slots[0].DiscardedCards));
            Assert.IsType<PhomEnemySlot>(slots[1]);
            Assert.True(slots[1].IsWatcher && slots[1].SfsId == 8 && slots[1].ChangedMoneyInfo == -300);
            // Codes 5-8 are rummy wins, 3 pays for everybody.
            Assert.True(PhomUtil.isSomeoneRummy(slots));
            // Status 9 is neither a rummy win nor a loss that pays for everybody.
            Assert.False(PhomUtil.isRummyOrLoseForAll(slots[0]));
            slots[0].EndGameStatusInfo = "3";
            Assert.True(PhomUtil.isRummyOrLoseForAll(slots[0]));

            // Groups are split by ':' and their fields by ';': taker, upper sent, lower sent, new
            // upper, new lower.
            List<SentGroup> groups = PhomUtil.ConvertStringToSentGroups("8;6;;3_4_5_6;:9;;51;;12_25_38_51");
            Assert.Equal(new[] { 8, 9 }, groups.Select(g => g.TakenSlotId));
            Assert.Equal(new[] { 6 }, Ids(groups[0].UpperSentCards));
            Assert.Equal(new[] { 3, 4, 5, 6 }, Ids(groups[0].NewUpperLaidDownCards));
            Assert.Equal(new[] { 12, 25, 38, 51 }, Ids(groups[1].NewLowerLaidDownCards));
            Assert.Empty(groups[1].UpperSentCards);

            // Seats after the player's, in turn order: from seat 2, seat 3 is 0, seat 0 is 1, seat 1 is 2.
            Assert.Equal(new[] { 0, 1, 2, -1, -1 }, new[] { 3, 0, 1, 2, 5 }.Select(e => PhomUtil.GetEnemySlotIndexByPosition(2, e)));
        }
    }
}
