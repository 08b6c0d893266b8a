/*
 * Drives the dice-betting table scene end to end against the test server. Each test signs in,
 * enters with a scripted room reply, clicks places and chips, pushes server commands and checks
 * the texts, chip stacks and commands the client sends back. Enter notes how many commands the
 * server had received before the scene loaded, and Sent counts only later ones, so each test sees
 * just its own traffic. Server.Push is called here with JSON already escaped, bypassing the base
 * class's quote-swapping Json. The last test checks the TXUtil conversions the scene relies on.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TaiXiuTests : TestHost
    {
        // Signs in and enters the table with the server's room info: balance 43,000, countdown _ct, own bets _bd.
        private static int Enter(int _ct, string _bd = "")
        {
            SignIn();
            Server.SetReplies("10", "{\"cmd\":\"10\",\"data\":{\"chip\":43000,\"bd\":\"" + _bd + "\",\"ct\":" + _ct + "}}");
            // Taken before Load so that the scene's own room request, command 10, falls after this
            // index and Sent(sent, "10") finds exactly that one.
            int sent = Server.Received.Count;
            Load("TaiXiuScene");
            Assert.True(Shows("Canvas/Player/PlayerChip", "43,000"));
            return sent;
        }

        private static string[] Chips(string _place)
        {
            Transform chips = Commands.Find("Canvas/Table/" + _place + "/Chips").transform;
            // Labels are read in child order, so array assertions also fix the stacking order,
            // e.g. 5K before the two 1K chips for 7,000.
            return Enumerable.Range(0, chips.childCount).Select(i => chips.GetChild(i).GetComponent<TaiXiuBetChip>().Label.text).ToArray();
        }

        private static string[] Sent(int _from, string _cmd)
        {
            // Skip drops everything received before _from, including the sign-in traffic; the
            // result keeps arrival order.
            return Server.Received.Skip(_from).Where(r => r.Cmd == _cmd).Select(r => r.Params).ToArray();
        }

        private static void RollAndResult(string _dice, string _result)
        {
            // Waits up to 15 s for the roll phase, with the first die and the gray panel shown,
            // before pushing command 15 with the dice and result strings.
            Assert.True(Until(() => Active("Canvas/Dice1") && Active("Canvas/GrayPanel"), 15));
            Server.Push("15", "{\"dr\":\"" + _dice + "\",\"gr\":\"" + _result + "\"}");
        }

        [Fact]
        public void EnterShowsBalanceOwnBetsAndCountdown()
        {
            // An own bet of 7,000 on place 1, which is Xiu; the stack splits it largest first into
            // 5K, 1K, 1K.
            int sent = Enter(45, "1:7000");
            Assert.Single(Sent(sent, "10"));
            Assert.Equal("player01", TextAt("Canvas/Player/PlayerName"));
            Assert.Equal("7,000", TextAt("Canvas/Player/BettedMoney"));
            Assert.Equal(new[] { "5K", "1K", "1K" }, Chips("Xiu"));
            Assert.Equal("Vui lòng chờ 3 giây", TextAt("Canvas/MessagePanel/Text"));
            // A click while the message panel shows sends no bet: even after the timer has counted
            // from 45 down to 39, no command 112 has arrived.
            Do("click Canvas/Table/Tai");
            Assert.True(Until(() => TextAt("Canvas/Timer") == "39", 8));
            Assert.Empty(Sent(sent, "112"));
            // The totals count the player's own bets: 12,000 on Xỉu is 5,000 more than the player's 7,000.
            Server.Push("1418", "{\"tlbd\":\"1:12000\"}");
            Assert.True(Until(() => Chips("Xiu").Sum(TXUtil.ConvertShortTextToMoney) >= 12000));
            // Half a second more lets any extra chips still flying in land; the sum must be
            // exactly 12,000, not 12,000 plus the own 7,000.
            Commands.Run(0.5f);
            Assert.Equal(12000, Chips("Xiu").Sum(TXUtil.ConvertShortTextToMoney));
            // Command 7 reloads the room info: the player's own bets are shown once, not added again.
            Server.Push("7", "{}");
            // The client answers command 7 by requesting the room again, so a second command 10
            // appears.
            Assert.True(Until(() => Sent(sent, "10").Length == 2 && Chips("Xiu").SequenceEqual(new[] { "5K", "1K", "1K" })));
            Assert.Equal("7,000", TextAt("Canvas/Player/BettedMoney"));
        }

        [Fact]
        public void BetsOnEachKindOfPlace()
        {
            int sent = Enter(30);
            // The chosen chip stays selected: 10K goes on Tai, then a single 1K selection covers
            // Xiu, Mat3 and Tong11.
            Do("click Canvas/Chips/Chip10K");
            Do("click Canvas/Table/Tai");
            Do("click Canvas/Chips/Chip1K");
            foreach (string place in new[] { "Xiu", "Mat3", "Tong11" })
                Do("click Canvas/Table/" + place);
            Assert.True(Until(() => Sent(sent, "112").Length == 4));
            // Each bet is one command 112 with the place index and amount: Tai 0, Xiu 1, Mat3 4,
            // Tong11 15.
            Assert.Equal(new[] { "{\"i\":0,\"bm\":10000}", "{\"i\":1,\"bm\":1000}", "{\"i\":4,\"bm\":1000}", "{\"i\":15,\"bm\":1000}" }, Sent(sent, "112"));
            // 43,000 less 10,000 and three 1,000 bets leaves 30,000, with the 13,000 shown as the
            // amount bet.
            Assert.Equal("30,000", TextAt("Canvas/Player/PlayerChip"));
            Assert.Equal("13,000", TextAt("Canvas/Player/BettedMoney"));
            Assert.Equal(new[] { "10K" }, Chips("Tai"));
            Assert.Equal(new[] { "1K" }, Chips("Tong11"));

            Do("click Canvas/Chips/Chip50K");
            Do("click Canvas/Table/Tai");
            // 50,000 is more than the 30,000 left, so the client refuses with a message and sends
            // no bet.
            Assert.Equal("Bạn không đủ tiền để đặt.", TextAt("Canvas/MessagePanel/Text"));
            // Runs half a second of frames with no exit condition, giving a late bet command time
            // to arrive before the count is checked.
            Until(() => false, 0.5f);
            Assert.Equal(4, Sent(sent, "112").Length);
        }

        [Fact]
        public void OtherPlayersBetsFlyInEveryRound()
        {
            Enter(4);
            // Totals are $-separated index:amount pairs; 16,000 on place 0 becomes 10K, 5K and 1K
            // chips on Tai, and 1,000 on place 5 one chip on Mat4.
            Server.Push("1418", "{\"tlbd\":\"0:16000$5:1000\"}");
            Assert.True(Until(() => Chips("Tai").Length == 3 && Chips("Mat4").Length == 1));
            Assert.Equal(new[] { "10K", "5K", "1K" }, Chips("Tai"));

            RollAndResult("1#2#4", "");
            // An empty result string still ends the round: the dice hide and the chips clear, and
            // the next round's totals fly in again.
            Assert.True(Until(() => Chips("Tai").Length == 0 && !Active("Canvas/Dice1")));
            Server.Push("1418", "{\"tlbd\":\"0:6000\"}");
            // 6,000 is split into two chips.
            Assert.True(Until(() => Chips("Tai").Length == 2));
        }

        [Fact]
        public void RoundRollsDiceLightsWinsAndPays()
        {
            int sent = Enter(4);
            // Only this bet is sent; the Xiu click while the gray panel shows sends nothing, as
            // the single 112 checked below proves.
            Do("click Canvas/Table/Tai");
            Assert.True(Until(() => Active("Canvas/GrayPanel"), 15));
            Do("click Canvas/Table/Xiu");
            RollAndResult("6#5#3", "0:1000:2000#2000#44000");
            Assert.True(Until(() => Active("Canvas/Table/Tai/Highlight")));
            // A die face n is drawn with sprite Dice(n - 1): faces 6, 5, 3 give Dice5, Dice4,
            // Dice2.
            Assert.Equal(new[] { "Dice5", "Dice4", "Dice2" }, new[] { 1, 2, 3 }.Select(i => Commands.Find<Image>("Canvas/Dice" + i).sprite.name));
            // The dice sum to 14, so Tong14 lights along with Tai and the Mat place of each face,
            // while Xiu stays dark.
            foreach (string place in new[] { "Mat3", "Mat5", "Mat6", "Tong14" })
                Assert.True(Active("Canvas/Table/" + place + "/Highlight"), place);
            Assert.False(Active("Canvas/Table/Xiu/Highlight"));
            Assert.True(Shows("Canvas/Player/WinMoney", "2,000"));

            // The new balance, 44,000, is the last field of the result string and appears after
            // the win is shown.
            Assert.True(Shows("Canvas/Player/PlayerChip", "44,000"));
            // After paying, the round resets: highlights and chips go, the timer comes back and no
            // alert opens.
            Assert.False(Active("Canvas/Table/Tai/Highlight"));
            Assert.Empty(Chips("Tai"));
            Assert.True(Active("Canvas/Timer"));
            Assert.Single(Sent(sent, "112"));
            Assert.False(Active("Canvas/PopupAlert/panel"));
        }

        [Fact]
        public void HistoryListsRoundsAndExitLeaves()
        {
            int sent = Enter(3);
            Do("click Canvas/Table/Xiu");
            RollAndResult("2#2#3", "1:1000:2000#2000#44000");
            Assert.True(Until(() => Active("Canvas/Timer") && !Active("Canvas/Dice1"), 15));
            Do("click Canvas/btnHistory");
            // 2 + 2 + 3 = 7, listed with the Xiu side.
            Assert.Equal("7 Xỉu", TextAt("Canvas/History/HistoryPopupPanel/Rows/Row(Clone)/Sum"));
            // The row shows the net: the 2,000 won less the 1,000 bet gives +1,000.
            Assert.Equal("+1,000", TextAt("Canvas/History/HistoryPopupPanel/Rows/Row(Clone)/Result"));
            // The first exit only closes the open history popup and sends no leave command 110;
            // the second one leaves.
            Do("click Canvas/btnExit");
            Assert.False(Active("Canvas/History/HistoryPopupPanel"));
            Assert.Empty(Sent(sent, "110"));
            Do("click Canvas/btnExit");
            Assert.True(Scene("HomeScene"));
            Assert.Single(Sent(sent, "110"));
            // The balance from the round's result is kept in MyInfo.CHIP after leaving.
            Assert.Equal(44000, MyInfo.CHIP);
        }

        [Fact]
        public void MissingResultOrLostConnectionReturnsToLogin()
        {
            Enter(3);
            // No result is pushed after the 3 s countdown, so within 12 s the client gives up and
            // shows the alert that leads back to login.
            Assert.True(Until(() => TextAt("Canvas/PopupAlert/panel/panelAlert/txtContent") == "Kết nối chưa ổn định, vui lòng đăng nhập lại", 12));
            Do("click Canvas/PopupAlert/panel/panelAlert/btnOk");
            Assert.True(Until(() => Active("Canvas/LoginView")));

            // Cleared so that SignIn waits for a fresh login instead of passing on the old id.
            MyInfo.SFS_ID = 0;
            Enter(30);
            // Dropping every connection mid-round ends in the same alert and the login view.
            Server.DropAll();
            Assert.True(Until(() => TextAt("Canvas/PopupAlert/panel/panelAlert/txtContent") != null));
            Do("click Canvas/PopupAlert/panel/panelAlert/btnOk");
            Assert.True(Until(() => Active("Canvas/LoginView")));
        }

        [Fact]
        public void TheHostsClockKeepsToTheWallClock()
        {
            // The countdown runs on the host's clock, the results come on the server's real-time schedule.
            float fixedStep = Commands.Step;
            // With Step at 0 the check below asks that one second of waiting advances Time.time by
            // the stopwatch's elapsed time, within 0.05 s either way.
            Commands.Step = 0f;
            try
            {
                Commands.Frame();
                float start = Time.time;
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                Do("wait 1");
                Assert.InRange(Time.time - start, watch.Elapsed.TotalSeconds - 0.05, watch.Elapsed.TotalSeconds + 0.05);
            }
            finally
            {
                // Restored in finally so the tests that follow, which share the static Commands,
                // keep the fixed step even when the assertion fails.
                Commands.Step = fixedStep;
            }
        }

        [Fact]
        public void FormatsBetTypesAndChips()
        {
            // Every place: its label's client type maps to a server type and back to the place's index - 1.
            for (int client = -1; client <= 20; client++)
                Assert.Equal(client, TXUtil.ToClientBetType(TXUtil.ToServerBetType(client)));
            // In these samples the server type is the client type plus one, so client -1 maps to 0
            // and 20 to 21.
            Assert.Equal(new[] { 0, 1, 2, 7, 8, 21 }, new[] { 0, -1, 1, 6, 7, 20 }.Select(TXUtil.ToServerBetType));

            // The same $-separated index:amount format as the totals pushed with command 1418.
            Dictionary<int, long> bets = TXUtil.ConvertStringToBets("0:20000$15:1000");
            Assert.Equal(20000, bets[0]);
            Assert.Equal(1000, bets[15]);
            Assert.Empty(TXUtil.ConvertStringToBets(""));
            Assert.Equal(new[] { 3, 5, 6 }, TXUtil.ConvertStringToDiceResult("3#5#6"));
            // The result is the second map's amount minus the first's at that place, a missing
            // place counting as 0: 15,000 - 20,000 = -5,000 and 2,000 - 0 = 2,000.
            Assert.Equal(-5000, TXUtil.GetDifferenceMoney(bets, new Dictionary<int, long> { { 0, 15000 } }, 0));
            Assert.Equal(2000, TXUtil.GetDifferenceMoney(bets, new Dictionary<int, long> { { 4, 2000 } }, 4));

            // Counts run from 1K up to 500K: 667,500 takes 500K, 100K, 50K, 10K, 5K and two 1K,
            // 667,000 in all, and the 500 left over gets no chip.
            Assert.Equal(new long[] { 2, 1, 1, 1, 1, 1 }, TXUtil.ConvertMoneyToNumOfAllChipTypes(667500));
            // A negative amount gives no chips of any kind.
            Assert.Equal(new long[6], TXUtil.ConvertMoneyToNumOfAllChipTypes(-3000));
            Assert.Equal(1000000, TXUtil.ConvertShortTextToMoney(TXUtil.ConvertMoneyToShortText(1000000)));
            Assert.Equal(new[] { "1K", "5K", "10K", "50K", "100K", "500K" }, Enumerable.Range(0, 6).Select(TXUtil.ConvertIndexToChipText));
            // The sprite index grows with the amount: 1,000 gives 0, 5,000 gives 1, 12,000 gives 2
            // and 2,000,000 the largest, 5.
            Assert.Equal(new[] { 0, 1, 2, 5 }, new long[] { 1000, 5000, 12000, 2000000 }.Select(TXUtil.ConvertBetMoneyToSpriteIndex));
        }
    }
}
