/*
 * Plays the five-card table scene against the test server. Enter signs in and loads the scene with
 * a scripted room reply, StartHand deals and opens the first cards, and the tests then push
 * packets or click buttons and check seat texts, card slots and the commands the client sent.
 * Packets are written with single quotes and ME for the local player's id, which Json turns into
 * real JSON. Cards renders a seat's five slots as one short string, so one assertion covers faces,
 * backs and dimming. The last tests check hand ranking and the card-code mapping directly.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class XiToTests : TestHost
    {
        /// <summary>
        /// Path prefixes; S plus a seat number gives a seat, and the local player always sits at
        /// seat 0.
        /// </summary>
        private const string V = "Canvas/View/", A = "Canvas/View/objActions/", S = "Canvas/Players/Player", Pick = "Canvas/CardView/objPickCard/";
        /// <summary>
        /// Seat data for a second player, used inside the ui lists below.
        /// </summary>
        private const string Lan = "1002#u502#Lan#98000#avatar_2.png#0#3";

        private static string Pk(string _cmd, string _data)
        {
            return "{'cmd':'" + _cmd + "','data':" + _data + "}";
        }

        // The packets of one reply, each in Json's compact form.
        private static void ReplyPackets(string _cmd, params string[] _packets)
        {
            // A reply script lists replies in order, each a packet or a bracketed group of
            // packets; this builds one reply that holds all of _packets.
            Server.SetReplies(_cmd, Json("[[" + string.Join(",", _packets) + "]]"));
        }

        private static string Sent(string _cmd)
        {
            // Only the local player's commands count, and only the last one's params are returned,
            // or null when none was sent.
            return Server.Received.Where(x => x.UserId == MyInfo.SFS_ID && x.Cmd == _cmd).Select(x => x.Params).LastOrDefault();
        }

        private static void Click(string _path)
        {
            // Fails the test unless Do's answer begins with clicked.
            Assert.StartsWith("clicked", Do("click " + _path));
        }

        // A seat's five slots: "-" empty, else the face, "*" when its back covers it, "~" when dimmed.
        private static string Cards(int _seat)
        {
            List<string> slots = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                string slot = "Canvas/CardView/HandCards" + _seat + "/Card" + i;
                Image img = Commands.Find<Image>(slot);
                // Substring(18) cuts the Images/XiTo/Cards/ prefix, leaving e.g. K♠; a slot with
                // an image but no sprite shows ?.
                slots.Add(img == null ? "-" : (img.sprite == null ? "?" : img.sprite.name.Substring(18)) + (Active(slot + "/imgBack") ? "*" : "") + (Active(slot + "/imgDark") ? "~" : ""));
            }
            return string.Join(" ", slots);
        }

        // Signs in and enters table 12 (bet 1000) as its host, the room joined as the lobby's "7" would.
        private static void Enter(string _ui = "ME#100001#player01#50000#avatar_1.png#0#0$" + Lan + "$$$")
        {
            SignIn();
            // Game id 1 is what the leave and kick paths later send back as {"gid":1}.
            GameHelper.currentGid = 1;
            ReplyPackets("10", "{'cmd':'10','join':'t12','data':{'rid':12,'h':ME,'bm':1000,'ui':'" + _ui + "'}}");
            Load("XiToScene");
            Assert.True(Shows(S + "0/objInfo/txtName", "player01"));
        }

        // The server starts a hand of the local player (K♠ K♦) and Lan, who opens A♣; the player opens K♠.
        private static void StartHand()
        {
            // Deals to the local player and the second player; cards 12 and 38 show as K♠ and K♦.
            Push("8", "{'ul':'ME#1002','cl':'12,38'}");
            // The second player opens card 13 before the local player picks.
            Push("111", "{'uid':1002,'cid':13}");
            Assert.True(Until(() => Active(Pick + "btnPickCard0")));
            ReplyPackets("111", Pk("111", "{'uid':ME,'cid':12}"));
            Click(Pick + "btnPickCard0");
            // The opened card moves to the second slot and the other one stays first, dimmed.
            Assert.True(Until(() => Cards(0) == "K♦~ K♠ - - -"));
        }

        [Fact]
        public void EnterShowsTheTableAndPlayersComeAndGo()
        {
            // The local player is listed second here yet still sits at seat 0, and the
            // first-listed player appears at seat 4.
            Enter("$" + Lan + "$ME#100001#player01#50000#avatar_1.png#0#0$$");
            Assert.Equal("Bàn số: 12", TextAt(V + "txtRoom"));
            Assert.Equal("Mức cược: 1,000", TextAt(V + "txtBet"));
            Assert.Equal("Đang chờ ván mới bắt đầu.", TextAt(V + "txtTableState"));
            Assert.Equal("50,000", TextAt(S + "0/objInfo/txtChip"));
            Assert.Equal("Lan", TextAt(S + "4/objInfo/txtName"));
            // Start is offered to the host only.
            Assert.True(Active(V + "btnStartGame"));

            Push("CountDownAtStartGame", "{'SecondsUntilStartGame':15}");
            Assert.True(Shows("Canvas/CountDown/txtTime", "13"));
            Push("6", "{'ui':'1003#u503#Minh#40000#avatar_3.png#5','ps':0}");
            Assert.True(Shows(S + "3/objInfo/txtName", "Minh"));
            // The second player leaves and the host passes to 1003, so the start button goes while
            // the countdown stays.
            Push("110", "{'uid':1002,'h':1003}");
            Assert.True(Until(() => !Active(S + "4/objInfo")));
            Assert.False(Active(V + "btnStartGame"));
            Assert.True(Active("Canvas/CountDown/txtTime"));

            // Command 10 pushed mid-game reloads the room: seats are redrawn and the table shows
            // its playing state.
            Push("10", "{'rid':12,'h':1003,'bm':1000,'ui':'$1003#u503#Minh#40000#avatar_3.png#1#5$ME#100001#player01#50000#avatar_1.png#0#0$$'}");
            Assert.True(Shows(V + "txtTableState", "Bàn đang chơi, vui lòng chờ giây lát."));
            Assert.Equal("Minh", TextAt(S + "4/objInfo/txtName"));
        }

        [Fact]
        public void HostStartsAndPicksTheCardToOpen()
        {
            Enter();
            ReplyPackets("8", Pk("8", "{'ul':'ME#1002','cl':'12,38'}"), Pk("111", "{'uid':1002,'cid':13}"));
            // Start sends command 8 with empty params; the scripted reply deals and then opens the
            // second player's A♣.
            Click(V + "btnStartGame");
            Assert.True(Until(() => Active(Pick + "btnPickCard0")));
            Assert.Equal("{}", Sent("8"));
            // Each player paid the 1,000 table bet: 50,000 to 49,000 and 98,000 to 97,000, putting
            // 2,000 in the pot.
            Assert.Equal("Tổng cược: 2,000", TextAt(V + "objBetGame/txtBetTotal"));
            Assert.Equal("49,000", TextAt(S + "0/objInfo/txtChip"));
            Assert.Equal("97,000", TextAt(S + "1/objInfo/txtChip"));
            Assert.False(Active(V + "btnStartGame") || Active(V + "txtTableState"));
            Assert.Equal("Images/XiTo/Cards/K♦", Commands.Find<Image>(Pick + "btnPickCard1").sprite.name);
            Assert.Equal("10", TextAt(Pick + "CountDownPickCard/txtTime"));
            Assert.Equal("K♠* K♦* - - -", Cards(0));
            Assert.True(Until(() => Cards(1) == "A♠* A♣ - - -"));
            // The 10 s pick countdown runs out without a choice being made, and the pick button
            // stays usable.
            Assert.True(Until(() => !Active(Pick + "CountDownPickCard"), 11));
            Assert.True(Active(Pick + "btnPickCard0"));

            ReplyPackets("111", Pk("111", "{'uid':ME,'cid':12}"));
            Click(Pick + "btnPickCard0");
            Assert.True(Until(() => !Active(Pick + "btnPickCard0")));
            // Picking sends the card's code, 12 for K♠.
            Assert.Equal("{\"cid\":12}", Sent("111"));
            Assert.Equal("K♦~ K♠ - - -", Cards(0));
        }

        [Fact]
        public void CardsTurnTimerAndActions()
        {
            Enter();
            StartHand();
            // Third cards go to players in ul order, 51 to the local player as K♥ and 48 to the
            // second player as 10♥; auid makes the local player act and starts their 10 s timer.
            Push("115", "{'ul':'ME#1002','cl':'51#48','auid':ME}");
            Assert.True(Until(() => Cards(1) == "A♠* A♣ 10♥ - -"));
            Assert.Equal("K♦~ K♠ K♥ - -", Cards(0));
            Assert.Equal("10", TextAt(S + "0/objInfo/imgTimer/txtTimer"));
            // With nothing bet yet on this street, check and raise are offered but call is not.
            Assert.True(Active(A + "btnCheck") && Active(A + "btnRaise") && !Active(A + "btnCall"));
            Click(A + "btnRaiseUp");
            Assert.False(Active(A + "objRaiseParent/btnRaisePart4"));

            // Checking gets back the check and the second player's raise to 2,000: 97,000 - 2,000
            // = 95,000 and a pot of 4,000.
            ReplyPackets("113", Pk("113", "{'uid':ME,'auid':1002}"), Pk("112", "{'uid':1002,'auid':ME,'i':2,'bm':2000,'ttb':4000}"));
            Click(A + "btnCheck");
            Assert.True(Shows(S + "1/objInfo/txtAction", "Tố x2"));
            Assert.Equal("Nhường tố", TextAt(S + "0/objInfo/txtAction"));
            Assert.Equal("95,000", TextAt(S + "1/objInfo/txtChip"));
            Assert.Equal("Cược: 2,000", TextAt(V + "objBetGame/txtBetCurrent"));
            // Facing a bet, call replaces check and raising is disabled.
            Assert.True(Active(A + "btnCall") && !Active(A + "btnCheck") && !Active(A + "objRaiseParent"));
            Assert.False(Commands.Find<Button>(A + "btnRaise").interactable);

            // Four replies for the next four 112 sends, in order; each bracketed pair is one reply
            // of two packets.
            Server.SetReplies("112", Json("[" + Pk("112", "{'uid':ME,'auid':-1,'i':1,'bm':2000,'ttb':6000}")
                + ",[" + Pk("112", "{'uid':ME,'auid':1002,'i':1,'bm':1000,'ttb':7000}") + "," + Pk("112", "{'uid':1002,'auid':ME,'i':3,'bm':1750,'ttb':8750}")
                + "]," + Pk("112", "{'uid':ME,'auid':-1,'i':1,'bm':1750,'ttb':10500}")
                + ",[" + Pk("112", "{'uid':ME,'auid':1002,'i':4,'bm':5250,'ttb':15750}") + "," + Pk("112", "{'uid':1002,'auid':ME,'i':5,'bm':93250,'ttb':109000}") + "]]"));
            Click(A + "btnCall");
            Assert.True(Shows(S + "0/objInfo/txtAction", "Theo"));
            // Calling 2,000 takes 49,000 to 47,000; with auid -1 nobody acts next, so fold and the
            // timer hide.
            Assert.Equal("47,000", TextAt(S + "0/objInfo/txtChip"));
            Assert.False(Active(A + "btnFold") || Active(S + "0/objInfo/imgTimer"));

            // A new street clears the action labels and resets the current bet to 0.
            Push("115", "{'ul':'ME#1002','cl':'21#9','auid':ME}");
            Assert.True(Until(() => Cards(0) == "K♦~ K♠ K♥ 9♣ -"));
            Assert.False(Active(S + "0/objInfo/txtAction"));
            Assert.Equal("Cược: 0", TextAt(V + "objBetGame/txtBetCurrent"));
            Click(A + "btnRaiseUp");
            Assert.True(Active(A + "objRaiseParent/btnRaisePart4"));
            // The raise sends {"i":1} and gets back the local 1,000 and a 1,750 re-raise: 95,000 -
            // 1,750 = 93,250.
            Click(A + "btnRaise");
            Assert.True(Shows(S + "1/objInfo/txtAction", "Tố 1/4"));
            Assert.Equal("Tố", TextAt(S + "0/objInfo/txtAction"));
            Assert.Equal("93,250", TextAt(S + "1/objInfo/txtChip"));
            Assert.False(Commands.Find<Button>(A + "btnRaiseUp").interactable);
            // Calling the 1,750 after the 1,000 raise takes 46,000 to 44,250.
            Click(A + "btnCall");
            Assert.True(Shows(S + "0/objInfo/txtChip", "44,250"));

            // Last card: 34 reaches the local player as 9♦, dimmed, while the second player's
            // fifth slot stays covered.
            Push("116", "{'ul':'ME#1002','auid':ME,'cid':34}");
            Assert.True(Until(() => Cards(1) == "A♠* A♣ 10♥ 10♠ A♠*"));
            Assert.Equal("K♦~ K♠ K♥ 9♣ 9♦~", Cards(0));
            Click(A + "btnRaiseUp");
            // Half of the 10,500 pot is the 5,250 sent as {"i":4}; the second player then goes all
            // in with 93,250, leaving 0 and a 109,000 pot.
            Click(A + "objRaiseParent/btnRaisePart2");
            Assert.True(Shows(S + "1/objInfo/txtAction", "Tố tất"));
            Assert.Equal("Tố 1/2", TextAt(S + "0/objInfo/txtAction"));
            Assert.Equal("0", TextAt(S + "1/objInfo/txtChip"));
            Assert.Equal("Tổng cược: 109,000", TextAt(V + "objBetGame/txtBetTotal"));
            Assert.Equal(new[] { "{\"i\":1}", "{\"i\":1}", "{\"i\":1}", "{\"i\":4}" },
                Server.Received.Where(x => x.UserId == MyInfo.SFS_ID && x.Cmd == "112").Select(x => x.Params));

            ReplyPackets("114", Pk("114", "{'uid':ME,'auid':-1}"));
            // Folding covers every local card with its back and keeps the dimming.
            Click(A + "btnFold");
            Assert.True(Shows(S + "0/objInfo/txtAction", "Úp bài"));
            Assert.Equal("K♦*~ K♠* K♥* 9♣* 9♦*~", Cards(0));
            // The winner's +11,000 and new 109,000 balance come from grs; the win badge clears
            // within 6 s.
            Push("15", "{'ul':'1002','grs':'1002$ME#11000$-11000#109000$39000'}");
            Assert.True(Until(() => Active(S + "1/objInfo/objWin")));
            Assert.Equal("+11,000", TextAt(S + "1/objInfo/txtChipResult"));
            Assert.Equal("-11,000", TextAt(S + "0/objInfo/txtChipResult"));
            Assert.Equal("109,000", TextAt(S + "1/objInfo/txtChip"));
            Assert.True(Active(S + "0/objInfo/objLose"));
            Assert.True(Until(() => !Active(S + "1/objInfo/objWin"), 6));
        }

        [Fact]
        public void ShowdownRevealsRanksThenTheTableWaits()
        {
            Enter();
            StartHand();
            // grs lists the players, their changes and their balances in #-separated groups, and
            // cl reveals every card, so all faces show at showdown.
            Push("15", "{'ul':'ME#1002','grs':'ME$1002#1900$-1000#50900$96000','cl':'38$12$51$21$34#0$13$48$9$33'}");
            Assert.True(Until(() => Active(S + "0/objInfo/objWin")));
            Assert.Equal("+1,900", TextAt(S + "0/objInfo/txtChipResult"));
            Assert.Equal("50,900", TextAt(S + "0/objInfo/txtChip"));
            // The local balance is also stored in MyInfo.CHIP.
            Assert.Equal(50900, MyInfo.CHIP);
            Assert.True(Active(S + "1/objInfo/objLose") && !Active(S + "1/objInfo/objWin"));
            Assert.Equal("96,000", TextAt(S + "1/objInfo/txtChip"));
            // The cards make a full house of kings over nines and two pairs of aces and tens, and
            // each seat shows its rank name; the 8♦ outside the pairs is dimmed.
            Assert.Equal("Cù lũ", TextAt(S + "0/objInfo/txtValueHandCards"));
            Assert.Equal("Thú", TextAt(S + "1/objInfo/txtValueHandCards"));
            Assert.Equal("K♦ K♠ K♥ 9♣ 9♦", Cards(0));
            Assert.Equal("A♠ A♣ 10♥ 10♠ 8♦~", Cards(1));

            // Within 11 s the table resets: start returns, hands clear and the bet panel hides.
            Assert.True(Until(() => Active(V + "btnStartGame"), 11));
            Assert.Equal("- - - - -", Cards(1));
            Assert.False(Active(S + "0/objInfo/objWin") || Active(S + "0/objInfo/txtValueHandCards") || Active(V + "objBetGame"));
        }

        [Fact]
        public void LeaveDuringAHandAfterConfirmingBackToTheLobby()
        {
            Enter();
            StartHand();
            // Exiting mid-hand asks for confirmation first, and cancelling just closes the popup.
            Click(V + "btnExit");
            Assert.Equal("Ván đánh chưa kết thúc. Thoát bàn sẽ coi như \"Úp bài\"", TextAt("Canvas/PopupFull/panel/txtContent"));
            Click("Canvas/PopupFull/panel/btnCancel");
            Assert.False(Active("Canvas/PopupFull/panel"));
            ReplyPackets("110", Pk("110", "{'uid':ME,'h':1002}"));
            ReplyPackets("5", Pk("5", "{'gid':1}"));
            // Confirming sends leave 110 and then 5 with the game id, and the client goes to
            // WaitingRoom.
            Click(V + "btnExit");
            Click("Canvas/PopupFull/panel/btnOk");
            Assert.True(Scene("WaitingRoom"));
            Assert.Equal("{}", Sent("110"));
            Assert.Equal("{\"gid\":1}", Sent("5"));
        }

        [Fact]
        public void KickedForTooFewChipsWhenTheHandEnds()
        {
            Enter("ME#100001#player01#50000#avatar_1.png#0#0$" + Lan + "$1003#u503#Minh#900#avatar_3.png#0#0$$");
            StartHand();
            // Command 46 names the local player and 1003, who has only 900 chips; the alert
            // appears once result 15 arrives.
            Push("46", "{'ul':[ME,1003]}");
            Push("15", "{'ul':'ME','grs':'ME$1002#1000$-1000#51000$97000'}");
            Assert.True(Until(() => Active("Canvas/PopupAlert/panel/panelAlert"), 6));
            Assert.Equal("Bạn không đủ tiền tham gia ván chơi. Vui lòng nạp thêm!", TextAt("Canvas/PopupAlert/panel/panelAlert/txtContent"));
            // Seat 2, held by 1003, is cleared, while the second player at seat 1 stays.
            Assert.False(Active(S + "2/objInfo"));
            Assert.True(Active(S + "1/objInfo"));
            Click("Canvas/PopupAlert/panel/panelAlert/btnOk");
            // OK takes the player out with command 5 for game 1.
            Assert.True(Until(() => Sent("5") == "{\"gid\":1}"));
        }

        [Fact]
        public void InviteChatAndSettings()
        {
            Enter();
            ReplyPackets("44", Pk("44", "{'ul':'2001#avatar_1.png#50000#Hoa#2$2002#avatar_4.png#120000#Tuan#0'}"));
            // Command 44 replies with two players to invite; clicking a row sends 45 with that uid
            // and removes the row, so the one left shows the other name.
            Click(V + "btnInvite");
            string rows = "Canvas/PopupInvite/panel/trsfItemParent/objItemPlayer(Clone)";
            Assert.True(Shows(rows + "/txtName", "Hoa"));
            Click(rows);
            Assert.True(Shows(rows + "/txtName", "Tuan"));
            Assert.True(Until(() => Sent("45") == "{\"uid\":2001}"));
            Click("Canvas/PopupInvite/panel/btnClose");
            Assert.False(Active("Canvas/PopupInvite/panel"));

            Click("Canvas/PopupChat/btnChat");
            Do("type Canvas/PopupChat/popupChat/inputChat xin chào cả bàn");
            Click("Canvas/PopupChat/popupChat/btnSendChat");
            Assert.True(Shows(S + "0/txtChat", "xin chào cả bàn"));
            // A public message from 1002 shows as chat over seat 1.
            Server.Public("1002#1#2");
            Assert.True(Shows(S + "1/txtChat", "Hehe"));

            Click("Canvas/PopupModule/btnModule");
            bool off = Active("Canvas/PopupModule/panel/btnSound/SoundOff");
            Click("Canvas/PopupModule/panel/btnSound");
            // Toggling sound flips the SoundOff marker whatever its starting state.
            Assert.NotEqual(off, Active("Canvas/PopupModule/panel/btnSound/SoundOff"));
            Click("Canvas/PopupModule/panel/btnClose");
            Assert.False(Active("Canvas/PopupModule/panel"));
        }

        [Fact]
        public void ArenaEndAndTimeUpSendHome()
        {
            Enter();
            string[] cmds = { "127", "128" };
            for (int i = 0; i < cmds.Length; i++)
            {
                // Reloaded each round, so both commands are checked from a fresh table.
                Load("XiToScene");
                Assert.True(Shows(S + "0/objInfo/txtName", "player01"));
                // Queued behind the deal, with a join after it that the popup must not hold up.
                Push("8", "{'ul':'ME#1002','cl':'12,38'}");
                // Each command raises the alert whose text is checked below; OK goes home and
                // sends one more 123 per round.
                Push(cmds[i], "{}");
                Push("6", "{'ui':'1003#u503#Minh#40000#avatar_3.png#5','ps':2}");
                Assert.True(Until(() => Active("Canvas/PopupAlert/panel/panelAlert")));
                // The join queued after the alert is still handled before OK is clicked.
                Assert.True(Shows(S + "2/objInfo/txtName", "Minh"));
                Assert.EndsWith("sẽ được tự động chuyển ra phòng chờ.", TextAt("Canvas/PopupAlert/panel/panelAlert/txtContent"));
                Click("Canvas/PopupAlert/panel/panelAlert/btnOk");
                Assert.True(Until(() => SceneManager.GetActiveScene().name == "HomeScene" && Server.Received.Count(x => x.UserId == MyInfo.SFS_ID && x.Cmd == "123") == i + 1));
            }
        }

        [Fact]
        public void PacketsWithNoHandlerOrUnknownPlayerDoNotHoldTheQueue()
        {
            Enter();
            // A command with no handler and packets about unknown user 1009 are skipped; the join
            // and leave pushed after them still take effect.
            Push("WatcherGetGameRoomInfoOK", "{}");
            Push("6", "{'ui':'1003#u503#Minh#40000#avatar_3.png#5','ps':2}");
            Assert.True(Shows(S + "2/objInfo/txtName", "Minh"));
            Push("114", "{'uid':1009,'auid':-1}");
            Push("110", "{'uid':1003,'h':ME}");
            Assert.True(Until(() => !Active(S + "2/objInfo")));
            Push("111", "{'uid':1009,'cid':3}");
            Push("6", "{'ui':'1003#u503#Minh#40000#avatar_3.png#5','ps':3}");
            Assert.True(Shows(S + "3/objInfo/txtName", "Minh"));
        }

        [Fact]
        public void CheatPanelChecksCodesAndStartsWithThem()
        {
            Enter();
            string txt = "Canvas/Cheat/btnCheat/Text";
            // 61 is not a card of the 32-card deck, so P1's codes are rejected.
            Do("type Canvas/Cheat/inputCardP1 61,71,81,91,101");
            Click("Canvas/Cheat/btnCheat");
            Assert.Equal("errorCard P1", TextAt(txt));
            // Four codes are too few for P1.
            Do("type Canvas/Cheat/inputCardP1 10,71,82,93");
            Click("Canvas/Cheat/btnCheat");
            Assert.Equal("P1 cards???", TextAt(txt));
            Do("type Canvas/Cheat/inputCardP0 10,71,82,93,130");
            Do("type Canvas/Cheat/inputCardP1 11,72,83,90,131");
            ReplyPackets("cheat", Pk("cheat", "{}"));
            ReplyPackets("8", Pk("8", "{'ul':'ME#1002','cl':'0,19'}"));
            // Valid codes go out converted; BadID(rank*10+suit) = suit*13 + rank - 1 fits every
            // value here, e.g. 71 gives 19, and the trailing ### leaves the other three seats
            // empty.
            Click("Canvas/Cheat/btnCheat");
            Assert.True(Until(() => Active(Pick + "btnPickCard0")));
            Assert.Equal("{\"cl\":\"0,19,33,47,12#13,32,46,8,25###\"}", Sent("cheat"));
            Assert.Equal("{}", Sent("8"));
            Assert.Equal("Cheat", TextAt(txt));
            // The deal comes from the replied 8, so card 19 shows as 7♣.
            Assert.Equal("Images/XiTo/Cards/7♣", Commands.Find<Image>(Pick + "btnPickCard1").sprite.name);
        }

        private static List<BaseCardInfo> Hand(params int[] _codes)
        {
            // Turns rank*10+suit codes into cards through BadID.
            return _codes.Select(c => BaseCardInfo.Get(MBGameHelper.BadID(c))).ToList();
        }

        /// <summary>
        /// Each row gives the codes, the expected rank and a mark per card, 1 where the card makes
        /// the rank; A-7-8-9-10 counts as a straight, and a high card marks only the ace.
        /// </summary>
        [Theory]
        [InlineData("70,80,90,100,110", XTType.StraightFlush, "11111")]
        [InlineData("100,110,120,130,10", XTType.StraightFlush, "11111")]
        [InlineData("10,70,80,90,100", XTType.StraightFlush, "11111")]
        [InlineData("130,131,132,133,10", XTType.FourOfAKind, "11110")]
        [InlineData("10,70,80,90,120", XTType.Flush, "11111")]
        [InlineData("130,131,132,90,91", XTType.FullHouse, "11111")]
        [InlineData("70,81,92,103,111", XTType.Straight, "11111")]
        [InlineData("13,72,81,90,100", XTType.Straight, "11111")]
        [InlineData("130,131,132,90,81", XTType.ThreeOfAKind, "11100")]
        [InlineData("130,131,90,91,80", XTType.TwoPairs, "11110")]
        [InlineData("72,130,90,81,131", XTType.Pair, "01001")]
        [InlineData("72,130,11,81,120", XTType.HighCard, "00100")]
        [InlineData("120,130,11,72,83", XTType.HighCard, "00100")]
        public void HandRanksAndTheCardsThatMakeThem(string _codes, XTType _type, string _marks)
        {
            List<BaseCardInfo> hand = Hand(_codes.Split(',').Select(int.Parse).ToArray());
            Assert.Equal(_type, XTUtils.getCardsType(hand));
            Assert.Equal(_marks, string.Concat(XTUtils.GetIndexSuccess(_type, hand).Select(b => b ? "1" : "0")));
        }

        [Fact]
        public void TheDeckOf32CardsAndItsCodes()
        {
            // Eight ranks times four suits: every id is distinct and within 0..51, GoodID inverts
            // BadID, the ace is valued 14 and the suit digit is the CardType.
            HashSet<int> ids = new HashSet<int>();
            foreach (int rank in new[] { 1, 7, 8, 9, 10, 11, 12, 13 })
            {
                for (int suit = 0; suit < 4; suit++)
                {
                    int id = MBGameHelper.BadID(rank * 10 + suit);
                    BaseCardInfo card = BaseCardInfo.Get(id);
                    Assert.True(ids.Add(id) && id >= 0 && id < 52);
                    Assert.Equal(rank * 10 + suit, MBGameHelper.GoodID(id));
                    Assert.Equal(rank == 1 ? 14 : rank, card.Value);
                    Assert.Equal((CardType)suit, card.Type);
                }
            }
            Assert.Equal(32, ids.Count);
            // These are the codes the cheat test sends for P0.
            Assert.Equal(new[] { 0, 19, 33, 47, 12 }, new[] { 10, 71, 82, 93, 130 }.Select(MBGameHelper.BadID));
        }
    }
}
