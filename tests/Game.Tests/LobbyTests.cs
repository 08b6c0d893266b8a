/*
 * Drives the lobby through the host's command strings and scripted server, then checks what the
 * view shows and which requests reached the server. Each test starts from EnterLobby, which walks
 * from the home screen and waits until the room lists have arrived. SentAll reads back the
 * requests this user sent for one command, in the order they were sent. Reply queues the server's
 * answer before the action that triggers it, and Server.Push sends packets nobody asked for. The
 * tests cover the three room tiers and refresh, joining by tap, by number or by invite, creating a
 * room, the error alerts, exit, and the seat count per game.
 */
using System.Linq;
using Host;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : TestHost
    {
        private const string Alert = "Canvas/PopupAlert/panel/panelAlert/";
        private const string UI = "Canvas/LobbyView/panelUI/";
        /// <summary>
        /// Lobby items are addressed by their index after '#'. In the fresher list, item i holds
        /// room 101 + i: item 0 is room 101, item 1 is room 102 and item 3 is room 104, as the join
        /// asserts show.
        /// </summary>
        private const string Fresher = UI + "imgBgRoomList/panelRoomFresher/trsfItemRoomFresherParent/objItemRoom(Clone)#";
        private const string Create = "Canvas/PopupCreateRoom/panel/";
        private const string Join = "Canvas/PopupJoinGame/panel/";

        /// <summary>
        /// From the home screen into the Phỏm lobby, with its three lists in.
        /// </summary>
        private static void EnterLobby()
        {
            HomeTests.EnterHome();
            Do("click Canvas/HomeView/panelUI/trsfItemGameParent/btnPhom");
            // Room 104 in the fourth fresher item is the sign that the room lists have been
            // answered. Shows waits for it, so the later reads do not race the load.
            Assert.True(Shows(Fresher + "3/txtRoomId", "104"), "no lobby");
        }

        private static string[] SentAll(string _cmd)
        {
            // Only requests from MyInfo.SFS_ID count. Their Params are kept in the order the
            // server received them, so Last() is the newest request for that command.
            return Server.Received.Where(r => r.Cmd == _cmd && r.UserId == MyInfo.SFS_ID).Select(r => r.Params).ToArray();
        }

        [Fact]
        public void RoomListsFillTheTiersAndRefreshTheOpenOne()
        {
            EnterLobby();
            // Entering asks for the room list once per tier, senior (rlv 3) first and fresher (rlv
            // 1) last.
            Assert.Equal(new[] { "{\"rlv\":3}", "{\"rlv\":2}", "{\"rlv\":1}" }, SentAll("4"));
            Assert.Equal("thu_ha", TextAt(Fresher + "1/txtHost"));
            Assert.Equal("2000", TextAt(Fresher + "1/txtBet"));
            // Room 102 has a player in seat2 and an empty seat3, and no seat4 object exists at
            // all.
            Assert.NotNull(Commands.Find(Fresher + "1/seats/seat2/player"));
            Assert.Null(Commands.Find(Fresher + "1/seats/seat3/player"));
            Assert.NotNull(Commands.Find(Fresher + "1/seats/seat3"));
            Assert.Null(Commands.Find(Fresher + "1/seats/seat4"));
            // Only the password room (item 1) shows the lock icon; room 101 has none.
            Assert.NotNull(Commands.Find(Fresher + "1/imgLock"));
            Assert.Null(Commands.Find(Fresher + "0/imgLock"));
            string header = "Canvas/LobbyView/Header/";
            // The header shows the user's name, then chips and gold with thousands separators,
            // then wins, losses and draws.
            Assert.Equal(new[] { "player01", "50,000", "1,000", "12", "8", "1" },
                new[] { "txtNameUser", "txtChipUser", "txtGoldUser", "txtWinUser", "txtLoseUser", "txtDrawUser" }.Select(t => TextAt(header + t)));

            // Switching to the junior tier hides the fresher panel and shows the junior list that
            // was already loaded on entry.
            Do("toggle " + UI + "tiers/toggleJunior on");
            Assert.Null(Commands.Find(UI + "imgBgRoomList/panelRoomFresher"));
            Assert.Equal("tu_quy", TextAt(UI + "imgBgRoomList/panelRoomJunior/trsfItemRoomJuniorParent/objItemRoom(Clone)#1/txtHost"));
            Do("click " + UI + "btnRefresh");
            // Refresh asks again only for the tier now open, so the fourth list request carries
            // rlv 2.
            Assert.True(Until(() => SentAll("4").Length == 4));
            Assert.Equal("{\"rlv\":2}", SentAll("4").Last());

            // The scripted answer to the next list request holds no rooms and an 'acv' of 3#4#5.
            // The win count taken from it replaces 12 in the header.
            Reply("4", "[{'cmd':'4','data':{'chip':50000,'rlv':2,'acv':'3#4#5','pbl':''}}]");
            Do("click " + UI + "btnRefresh");
            Assert.True(Shows(header + "txtWinUser", "3"));
            // With the empty list no junior item is left, and the loading overlay is gone once the
            // answer is shown.
            Assert.Null(Commands.Find(UI + "imgBgRoomList/panelRoomJunior/trsfItemRoomJuniorParent/objItemRoom(Clone)#0"));
            Assert.Null(Commands.Find(UI + "Loading"));
        }

        [Fact]
        public void JoiningChecksChipsAndPasswordThenLoadsTheTable()
        {
            EnterLobby();
            // Room 104 costs more than the user's chips, so the alert comes up before any join
            // request (cmd 7) is sent.
            Do("click " + Fresher + "3");
            Assert.Equal("Số Chip không đủ. Vui lòng nạp thêm!", TextAt(Alert + "txtContent"));
            Do("click " + Alert + "btnOk");
            Assert.Empty(SentAll("7"));

            // Room 102 is locked, so tapping it opens the password popup instead of joining.
            Do("click " + Fresher + "1");
            Assert.Equal("Số bàn: 102", TextAt(Join + "txtContent"));
            Do("type " + Join + "inputPass 1111");
            Do("click " + Join + "btnOk");
            Assert.True(Shows(Join + "txtError", "Mật khẩu không chính xác"));
            // The wrong password still goes to the server; the error text comes from the server's
            // answer.
            Assert.Equal("{\"rid\":102,\"pwr\":\"1111\"}", SentAll("7").Last());
            Do("type " + Join + "inputPass 2468");
            Do("click " + Join + "btnOk");
            Assert.True(Scene("PhomScene"));
            Assert.Equal("{\"rid\":102,\"pwr\":\"2468\"}", SentAll("7").Last());
        }

        [Fact]
        public void OpenRoomsJoinByTapOrByNumber()
        {
            EnterLobby();
            // The typed text '99 9' arrives as room 999 in the join request, which then has no
            // password field.
            Do("type " + UI + "inputRoomIdJoinRoom 99 9");
            Do("click " + UI + "btnEnter");
            Assert.True(Shows(Alert + "txtContent", "Bàn chơi không tồn tại"));
            Assert.Equal("{\"rid\":999}", SentAll("7").Last());
            Do("click " + Alert + "btnOk");
            // Closing the alert triggers one more list request, the fourth.
            Assert.True(Until(() => SentAll("4").Length == 4));
            Do("click " + Fresher + "0");
            Assert.True(Scene("PhomScene"));
            // Open room 101 is joined with only its id.
            Assert.Equal("{\"rid\":101}", SentAll("7").Last());
        }

        [Fact]
        public void CreatingARoomFollowsTheTierBets()
        {
            EnterLobby();
            Do("click " + UI + "btnCreateRoom");
            // The fresher bet starts at 1,000. Slider step 3 gives 6,000, and in the junior tier
            // step 10 gives 50,000.
            Assert.Equal("1,000", TextAt(Create + "txtBetCurrent"));
            Do("slide " + Create + "sliderbet 3");
            Assert.Equal("6,000", TextAt(Create + "txtBetCurrent"));
            Do("click " + Create + "btnCancel");
            Do("toggle " + UI + "tiers/toggleJunior on");
            Do("click " + UI + "btnCreateRoom");
            Do("slide " + Create + "sliderbet 10");
            Assert.Equal("50,000", TextAt(Create + "txtBetCurrent"));
            Do("click " + Create + "btnCancel");

            Do("toggle " + UI + "tiers/toggleSenior on");
            Do("click " + UI + "btnCreateRoom");
            // The senior tier starts at 50,000. Step 2 asks for 60,000, which is more than the
            // 50,000 chips held.
            Assert.Equal("50,000", TextAt(Create + "txtBetCurrent"));
            Do("slide " + Create + "sliderbet 2");
            Do("type " + Create + "inputPassword 1357");
            Do("click " + Create + "btnOK");
            Assert.True(Shows(Create + "txtError", "Số Chip không đủ. Vui lòng nạp thêm!"));
            // The request is still sent with tier, bet and password. The chip error shown is the
            // server's answer to it.
            Assert.Equal("{\"rlv\":3,\"bm\":60000,\"pwr\":\"1357\"}", SentAll("3").Last());
            Do("click " + Create + "btnCancel");

            Do("toggle " + UI + "tiers/toggleFresher on");
            Do("click " + UI + "btnCreateRoom");
            Do("click " + Create + "btnOK");
            Assert.True(Scene("PhomScene"));
            // Confirming without touching the slider or the password creates a fresher room at
            // 1,000 with an empty password.
            Assert.Equal("{\"rlv\":1,\"bm\":1000,\"pwr\":\"\"}", SentAll("3").Last());
        }

        [Fact]
        public void QuickGameAndFullRoomShowErrorsThenExitGoesHome()
        {
            EnterLobby();
            Do("click " + UI + "btnQuickGame");
            Assert.True(Shows(Alert + "txtContent", "Không tìm thấy bàn chơi phù hợp"));
            // Quick game (cmd 121) sends an empty object.
            Assert.Equal("{}", SentAll("121").Last());
            Do("click " + Alert + "btnOk");
            Do("click " + Fresher + "2");
            Assert.True(Shows(Alert + "txtContent", "Bàn chơi đã đầy"));
            Do("click " + Alert + "btnOk");
            // A pushed -1 packet with rs 3 shows the same chip alert as a failed join.
            Server.Push("-1", "{\"rs\":3}");
            Assert.True(Shows(Alert + "txtContent", "Số Chip không đủ. Vui lòng nạp thêm!"));
            Do("click " + Alert + "btnOk");
            // There are six list requests in all: three sent on entry and three more after the
            // alerts were closed.
            Assert.True(Until(() => SentAll("4").Length == 6));
            Do("click Canvas/LobbyView/Header/btnExit");
            Assert.True(Scene("HomeScene"));
            // Exit sends cmd 110 with an empty object, and the home scene loads.
            Assert.Equal("{}", SentAll("110").Last());
        }

        [Fact]
        public void PushesInviteTutorialPauseAndLostConnection()
        {
            EnterLobby();
            // Pushed cmd 122 replaces the chips and gold shown in the header.
            Server.Push("122", "{\"chip\":64000,\"gold\":900,\"vp\":150}");
            Assert.True(Shows("Canvas/LobbyView/Header/txtChipUser", "64,000"));
            Assert.Equal("900", TextAt("Canvas/LobbyView/Header/txtGoldUser"));
            // The invite's 'ivn' value is '#'-separated, and its first value is the name shown in
            // the popup. Cancel closes the popup.
            Server.Push("45", "{\"ivn\":\"kieu_phong#105#4#1#2000#20000#2468\"}");
            Assert.True(Shows("Canvas/PopupInvited/panel/txtPlayer", "kieu_phong"));
            Do("click Canvas/PopupInvited/panel/btnCancel");
            Assert.Null(Commands.Find("Canvas/PopupInvited/panel"));
            // The only change from the first invite is 90000 in place of 20000. With 64,000 chips
            // now held, accepting this invite brings up the chip alert instead of joining.
            Server.Push("45", "{\"ivn\":\"kieu_phong#105#4#1#2000#90000#2468\"}");
            Assert.True(Until(() => Commands.Find("Canvas/PopupInvited/panel") != null));
            Do("click Canvas/PopupInvited/panel/btnOK");
            Assert.Equal("Số Chip không đủ. Vui lòng nạp thêm!", TextAt(Alert + "txtContent"));
            Do("click Canvas/LobbyView/Header/btnModule");
            Do("click Canvas/PopupModule/panel/btnTutorial");
            // The tutorial button's URL shows up in the host's Log, which is read under a lock on
            // it.
            Assert.True(Until(() => { lock (Log) return Log.Contains("OpenURL https://portal.example/huong-dan/phom"); }));
            Do("pause");
            Do("resume");
            // Pausing and then resuming sends cmd 122 once.
            Assert.True(Until(() => SentAll("122").Length == 1));
            Server.Push("45", "{\"ivn\":\"kieu_phong#105#4#1#2000#20000#2468\"}");
            Assert.True(Until(() => Commands.Find("Canvas/PopupInvited/panel") != null));
            Do("click Canvas/PopupInvited/panel/btnOK");
            Assert.True(Scene("PhomScene"));
            // Accepting the third invite joins room 105 with the invite's password 2468.
            Assert.Equal("{\"rid\":105,\"pwr\":\"2468\"}", SentAll("7").Last());

            // Dropping the connection while in the waiting room gives the re-login alert, and its
            // OK returns to the login scene.
            Load("WaitingRoom");
            Server.DropAll();
            Assert.True(Shows(Alert + "txtContent", "Kết nối chưa ổn định, vui lòng đăng nhập lại"));
            Do("click " + Alert + "btnOk");
            Assert.True(Scene("LoginScene"));
        }

        [Fact]
        public void RoomSeatsFollowTheGame()
        {
            // PlayerMax depends only on the game id: 5 seats for XiTo, 4 for TLMN and Phom.
            Assert.Equal(5, new ItemRoomInfo(7, 1000, 10000, 3, (int)GAMEID.XiTo, true, "host").PlayerMax);
            Assert.Equal(4, new ItemRoomInfo(7, 1000, 10000, 3, (int)GAMEID.TLMN, true, "host").PlayerMax);
            Assert.Equal(4, new ItemRoomInfo(7, 1000, 10000, 3, (int)GAMEID.Phom, true, "host").PlayerMax);
        }
    }
}
