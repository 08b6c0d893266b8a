using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PhomTests : TestHost
    {
        private const string Hand = "Canvas/PlayerSlot/HandZone/";
        private const string Buttons = "Canvas/PlayerSlot/ButtonsZone/";
        // The local hand dealt: set of sevens, run 3-6 of suit 1, then 10 and A of suit 0.
        private const string Dealt = "6_19_32_15_16_17_18_9_0##15_16_17_18#6_19_32##9_0";

        private static string Json(string _json)
        {
            return _json.Replace('\'', '"').Replace("@me", MyInfo.SFS_ID.ToString());
        }

        private static void Push(string _cmd, string _json)
        {
            Server.Push(_cmd, Json(_json));
        }

        private static void Reply(string _cmd, string _json)
        {
            Server.SetReplies(_cmd, Json(_json));
        }

        private static string Record(string _id, string _name, long _money)
        {
            return _id + "|u" + _id + "|" + _name + "|" + _money + "|avatar_1.png|false|0|||||||false|0";
        }

        private static Vector3 Pos(string _path)
        {
            return Commands.Find(_path).transform.position;
        }

        private static bool Active(string _path)
        {
            return Commands.Find(_path) != null;
        }

        /// <summary>
        /// Signs in and sits at seat 0 of table 7, with Lan (901) at seat 1 and, if asked, Hùng (902) at seat 2.
        /// </summary>
        private static void Enter(bool _withHung = true)
        {
            SignIn();
            Reply("10", "[{'join':'phom-7','cmd':'10','data':{'rid':7,'bm':1000,'ui':'" + Record("@me", "player01", 50000) + "$"
                + Record("901", "Lan", 30000) + "$" + (_withHung ? Record("902", "Hùng", 20000) : "") + "$'}}]");
            Load("PhomScene");
            Assert.True(Until(() => TextAt("Canvas/EnemySlot0/UserName") == "Lan"));
        }

        private static void Deal(string _starter = "901")
        {
            Push("8", "{'cb':'" + Dealt + "','ua':" + _starter + "}");
            Assert.True(Until(() => Commands.Find("Canvas/PlayerSlot/HandZone").transform.childCount == 12));
            Do("wait 0.3");
        }

        [Fact]
        public void EnterSeatsJoinLeaveAndCountdown()
        {
            Enter(false);
            Assert.Contains(Server.Received, r => r.Cmd == "10");
            Assert.Equal("Bàn số: 7", TextAt("Canvas/roomIdText"));
            Assert.Equal("Mức cược: 1,000", TextAt("Canvas/bettingMoneyText"));
            Assert.Equal("player01", TextAt("Canvas/PlayerSlot/UserName"));
            Assert.Equal("30,000", TextAt("Canvas/EnemySlot0/GoldObject/Gold"));
            Assert.True(Active("Canvas/EnemySlot0/enemyInfo"));
            Assert.False(Active("Canvas/EnemySlot1/UserName"));

            Push("6", "{'ui':'" + Record("902", "Hùng", 20000) + "','ps':2}");
            Assert.True(Until(() => TextAt("Canvas/EnemySlot1/UserName") == "Hùng"));
            Push("CountDownAtStartGame", "{'SecondsUntilStartGame':10}");
            Assert.True(Until(() => TextAt("Canvas/statusTextObject/countDownText") == "9"));
            Assert.True(Until(() => TextAt("Canvas/statusTextObject/countDownText") == "8"));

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
            Assert.Equal(new[] { "MeldBorder0", "MeldBorder1", "MeldBorder2", "Card6", "Card19", "Card32", "Card15", "Card16", "Card17", "Card18", "Card9", "Card0" },
                Enumerable.Range(0, 12).Select(i => hand.GetChild(i).name));
            // Nine cards 126 apart, centred on the hand zone at (0, -310).
            for (int i = 0; i < 9; i++)
                Assert.Equal(new Vector3(-504 + 126 * i, -310, 0), hand.GetChild(3 + i).position);
            Assert.Equal(new Vector3(-378, -310, 0), Pos(Hand + "MeldBorder0"));
            Assert.Equal(new Vector2(408, 200), Commands.Find(Hand + "MeldBorder0").GetComponent<RectTransform>().sizeDelta);
            Assert.Equal(63, Pos(Hand + "MeldBorder1").x);
            Assert.Equal(new Vector2(534, 200), Commands.Find(Hand + "MeldBorder1").GetComponent<RectTransform>().sizeDelta);
            Assert.False(Active(Hand + "MeldBorder2"));
            // Lan starts: her seat shows the starter mark and her timer runs.
            Assert.True(Active("Canvas/EnemySlot0/RoundStarterImage"));
            Assert.True(Active("Canvas/EnemySlot0/TimerImage"));
            Assert.False(Active("Canvas/PlayerSlot/ButtonsZone"));
        }

        private static bool Raised(int _id)
        {
            return Pos(Hand + "Card" + _id).y == -250;
        }

        private static int[] Sent(string _cmd)
        {
            GameServer.ReceivedRequest r = Server.Received.Last(x => x.Cmd == _cmd);
            return System.Text.Json.JsonDocument.Parse(r.Params).RootElement.GetProperty("cl").EnumerateArray().Select(x => x.GetInt32()).ToArray();
        }

        private static void MyTurn(string _rc = "")
        {
            Push("20", "{'ua':@me,'rc':'" + _rc + "'}");
            Assert.True(Until(() => Active(Buttons + "btnDraw")));
        }

        private static void Click(string _path, System.Func<bool> _then)
        {
            Assert.StartsWith("clicked", Do("click " + _path));
            Assert.True(Until(_then), "after " + _path);
        }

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
            Deal("@me");
            Assert.True(Active(Buttons + "btnDiscard"));
            Click(Hand + "Card9", () => Raised(9));
            Click(Hand + "Card9", () => !Raised(9));
            Click(Hand + "Card17", () => Raised(17));
            Click(Hand + "Card18", () => Raised(18));
            Assert.False(Active(Buttons + "btnChooseMeld"));
            // 17-18-19 (5, 6, 7 of suit 1) is a run the server did not choose: it is offered.
            Click(Hand + "Card19", () => Active(Buttons + "btnChooseMeld"));
            Reply("26", "[{'cmd':'26','data':{'cb':'6_19_32_15_16_17_18_9_0#17_18_19###6_32_15_16#9_0'}}]");
            Click(Buttons + "btnChooseMeld", () => !Active(Buttons + "btnChooseMeld"));
            Assert.Equal(new[] { 17, 18, 19 }, Sent("26"));
            Assert.True(Until(() => Commands.Find("Canvas/PlayerSlot/HandZone").transform.GetChild(3).name == "Card17"));
            Do("wait 0.3");
            Assert.Equal(new Vector3(-504, -310, 0), Pos(Hand + "Card17"));
            Assert.Equal(new Vector3(-378, -310, 0), Pos(Hand + "MeldBorder0"));
            Assert.False(Active(Hand + "MeldBorder1"));
        }

        [Fact]
        public void OwnTurnDrawEatDiscardLayDownAndSend()
        {
            Enter();
            Deal();
            Reply("22", "[{'cmd':'22','data':{'uid':@me,'buid':902,'c':45,'gr':1,'cb':'6_19_32_45_15_16_17_18_9_0##15_16_17_18#6_19_32_45##9_0'}}]");
            Reply("21", "[{'cmd':'21','data':{'uid':@me,'c':3,'cb':'6_19_32_45_15_16_17_18_9_3##15_16_17_18#6_19_32_45##9_3'}},"
                + "{'cmd':'21','data':{'uid':@me,'c':25,'cb':'6_19_32_45_15_16_17_18_9_25##15_16_17_18#6_19_32_45##9_25'}},"
                + "{'cmd':'21','data':{'uid':@me,'c':26,'cb':'6_19_32_45_15_16_17_18_9_26##15_16_17_18#6_19_32_45##9_26'}}]");
            string after = "6_19_32_45_15_16_17_18_9##15_16_17_18#6_19_32_45##9";
            Reply("23", "[[{'cmd':'23','data':{'uid':@me,'c':0,'cb':'" + after + "'}},{'cmd':'20','data':{'ua':901}}],"
                + "[{'cmd':'23','data':{'uid':@me,'c':3,'cb':'" + after + "'}},{'cmd':'20','data':{'ua':901}}],"
                + "[{'cmd':'23','data':{'uid':@me,'c':25,'cb':'" + after + "'}},{'cmd':'20','data':{'ua':901}}],{'cmd':'23','data':{'uid':@me,'c':9,'cb':''}}]");
            Reply("24", "[{'cmd':'24','data':{'uid':@me,'ld':'6_19_32_45_15_16_17_18##15_16_17_18#6_19_32_45##','cb':'9_26#####9_26','rs':'26'}}]");
            Reply("25", "[{'cmd':'25','data':{'uid':@me,'sg':'901;;26;;26_27_28_29','cb':'9#####9','rs':''}}]");

            // Hùng discards a seven: the three sevens in hand are raised to eat it.
            Push("23", "{'uid':902,'c':45}");
            MyTurn("6_19_32");
            Assert.True(Raised(6) && Raised(19) && Raised(32) && !Raised(15));
            Assert.True(Active(Buttons + "btnDraw") && !Active(Buttons + "btnDiscard"));
            Click(Buttons + "btnEat", () => TextAt("Canvas/PlayerSlot/StatusText") == "Ăn lần 1");
            Assert.Equal(new[] { 6, 19, 32 }, Sent("22"));
            Assert.Equal("Bị ăn lần 1", TextAt("Canvas/EnemySlot1/StatusText"));
            Assert.False(Active(Buttons + "btnEat") || Active(Buttons + "btnDraw"));
            Assert.Equal(PhomColor.EatenCardColor, Commands.Find(Hand + "Card45").transform.GetChild(7).GetComponent<UnityEngine.UI.Image>().color);
            Assert.Equal(0, Commands.Find("Canvas/EnemySlot1/DiscardZone").transform.childCount);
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
            Assert.True(new[] { 15, 16, 17, 18, 6, 19, 32, 45 }.All(Raised) && !Raised(9) && !Raised(26));
            Click(Buttons + "btnLayDown", () => Active(Buttons + "btnSend"));
            // IsRun sorts the selection by id while it checks it.
            Assert.Equal(new[] { 6, 15, 16, 17, 18, 19, 32, 45 }, Sent("24"));
            Assert.Equal(4, Commands.Find("Canvas/PlayerSlot/UpperLayDownZone").transform.childCount);
            Assert.True(Active("Canvas/PlayerSlot/LowerLayDownZone/Card15") && Raised(26) && !Active(Buttons + "btnDiscard"));
            // The ace of suit 2 goes onto Lan's run 2-3-4 of suit 2.
            Click(Buttons + "btnSend", () => Active("Canvas/EnemySlot0/LowerLayDownZone/Card26"));
            Assert.Equal(new[] { 26 }, Sent("25"));
            Discard(9);
            Assert.False(Active(Buttons + "btnSend"));
        }
    }
}
