/*
 * Drives the home screen end to end: each test signs a user in, sends UI commands through Do as
 * text ("click", "type", "toggle", "choose"), and checks screen text, the static MyInfo and
 * GameHelper state, and what the fake game server recorded. The server is steered in two ways: its
 * REST answers are replaced with SetRest, SetReplies or Program.Execute, and socket messages are
 * pushed with Push and Admin. Because the client loads most REST data at sign-in, a test that
 * changes an answer the home screen needs does so before EnterHome. RestLog and Received hold
 * every request seen, so tests count or search them to prove how many calls a tap caused and what
 * they carried.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Host;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// EnterHome and Sent are static and not private, so other test classes can reuse the sign-in
    /// path and the request lookup.
    /// </summary>
    public class HomeTests : TestHost
    {
        /// <summary>
        /// Ends in a slash, so every use appends a child name such as "btnOk" or "txtContent"
        /// directly.
        /// </summary>
        private const string Alert = "Canvas/PopupAlert/panel/panelAlert/";

        /// <summary>
        /// Signs in and waits for the home screen; the alert shown on arrival is closed.
        /// </summary>
        internal static void EnterHome(string _user = "player01")
        {
            SignIn(_user);
            // The clicks below need the home view present; without this wait they would fail as no
            // button found instead of pointing at sign-in.
            Assert.True(Until(() => Commands.Find("Canvas/HomeView") != null), "no home screen");
            Do("click " + Alert + "btnOk");
            // For player01 the arrival alert's OK opens the profile popup (see
            // FirstLaunchPromptOpensTheProfile), so that popup is closed too before a test starts.
            Do("click Canvas/PopupInfomation/panel/trsfPopup/btnClose");
            // Half a second of frames lets the closed popups finish leaving before the test's
            // first step.
            Commands.Run(0.5f);
        }

        /// <summary>
        /// The parameters of the last request the signed-in user sent with this command, or null.
        /// </summary>
        public static string Sent(string _cmd)
        {
            // Takes only the latest matching request and skips those of other users, so a test
            // sees what its own last action sent; null when none came, which lets Until wait for a
            // request to appear.
            GameServer.ReceivedRequest rq = Server.Received.LastOrDefault(r => r.Cmd == _cmd && r.UserId == MyInfo.SFS_ID);
            return rq == null ? null : rq.Params;
        }

        private bool Logged(string _text)
        {
            // The log is scanned under its lock because other code adds lines while the game runs;
            // Until keeps polling until some line contains the text.
            return Until(() => { lock (Log) return Log.Any(l => l.Contains(_text)); });
        }

        /// <summary>
        /// The scenario's answer for a REST path, to be changed and given to Server.SetRest.
        /// </summary>
        private static JsonObject ScenarioRest(string _path)
        {
            // The file is read anew on every call, so changes to the returned object touch only
            // this copy until it is passed to Server.SetRest; a path missing from the file ends in
            // an exception.
            return JsonNode.Parse(File.ReadAllText(GameServer.Server.DefaultScenarioPath))["rest"][_path].AsObject();
        }

        [Fact]
        public void HeaderShowsTheAccountAndTheDailyVipGift()
        {
            // SignIn rather than EnterHome, so the arrival alert with the daily VIP gift is still
            // open when its text is checked.
            SignIn("player02");
            Assert.True(Shows("Canvas/HomeView/Header/txtUsername", "player02"));
            // Balances are shown with thousands separators, 1250000 as "1,250,000".
            Assert.Equal("1,250,000", TextAt("Canvas/HomeView/Header/txtChip"));
            Assert.Equal("350", TextAt("Canvas/HomeView/Header/txtGold"));
            Assert.EndsWith("avatar_3.png", Commands.Find<UnityEngine.UI.Image>("Canvas/HomeView/Header/btnAvatar/imgAvatar").sprite.name);
            Assert.EndsWith("vip_2.png", Commands.Find<UnityEngine.UI.Image>("Canvas/HomeView/Header/btnAvatar/imgBorderAvt").sprite.name);
            Assert.Equal("2", TextAt("Canvas/HomeView/Header/btnInbox/TxtUnreadInbox"));
            Assert.Equal("Quà tặng VIP mỗi ngày\n5000 chip", TextAt(Alert + "txtContent"));
        }

        [Fact]
        public void FirstLaunchPromptOpensTheProfile()
        {
            SignIn();
            Assert.True(Shows(Alert + "txtContent", "Cập nhật thông tin để bảo mật tài khoản của bạn."));
            Do("click " + Alert + "btnOk");
            Assert.Equal("player01", TextAt("Canvas/PopupInfomation/panel/trsfPopup/txtName"));
            // After OK the alert is gone, so the profile is what remains on screen.
            Assert.Null(Commands.Find(Alert + "txtContent"));
        }

        [Fact]
        public void ChoosingAGameAsksTheZoneAndLoadsItsRoom()
        {
            EnterHome();
            // The scripted reply to command "1" makes the next zone request end in the no-table
            // alert instead of a room.
            Server.SetReplies("1", "[{\"cmd\":\"-1\",\"data\":{\"rs\":4}}]");
            Do("click Canvas/HomeView/panelUI/trsfItemGameParent/btnTaiXiu");
            Assert.True(Shows(Alert + "txtContent", "Không tìm thấy bàn chơi phù hợp"));
            // The zone request carries no parameters.
            Assert.Equal("{}", Sent("1"));
            // Phỏm is asked with command "5" and gid 4, and the client then keeps 4 as the current
            // game.
            Do("click Canvas/HomeView/panelUI/trsfItemGameParent/btnPhom");
            Assert.True(Scene("WaitingRoom"));
            Assert.Equal("{\"gid\":4}", Sent("5"));
            Assert.Equal(4, GameHelper.currentGid);
        }

        [Fact]
        public void LeaderboardShowsTheSelectedGamesBoard()
        {
            EnterHome();
            string top = "Canvas/PopupAchivement/panel/";
            // Requests made before the leaderboard opens are counted first, so the wait below
            // counts only those the tab switches cause.
            int requests = Server.RestLog.Count(l => l.Contains("/top/achievement/"));
            Do("click Canvas/HomeView/panelUI/btnAchivement");
            // Every game's first reply arrives while Tiến Lên is chosen; only its board is drawn.
            Do("toggle " + top + "tabs/toggleTopWin on");
            Do("toggle " + top + "panelTopWin/games/toggleTLNM on");
            // Waits for six new leaderboard requests, one for each game's board on the Top Win
            // tab.
            Assert.True(Until(() => Server.RestLog.Count(l => l.Contains("/top/achievement/")) == requests + 6));
            Commands.Run(0.5f);
            // "#0" names the first of the same-named row clones, counting from 0.
            Assert.Equal("tienlen_ss", TextAt(top + "panelTopWin/trsfWinParent/objItemTopWin(Clone)#0/txtName"));
            Assert.Equal("640", TextAt(top + "panelTopWin/trsfWinParent/objItemTopWin(Clone)#0/txtWin"));
            // Checked with no wait, so the Phỏm board is drawn from replies already received
            // rather than from a new request.
            Do("toggle " + top + "panelTopWin/games/togglePhom on");
            Assert.Equal("phom_thu", TextAt(top + "panelTopWin/trsfWinParent/objItemTopWin(Clone)#0/txtName"));
            Do("toggle " + top + "tabs/toggleTopRich on");
            Assert.Equal("kieu_phong", TextAt(top + "panelTopRich/trsfRichParent/objItemTopRich(Clone)#1/txtName"));
            Assert.Equal("97,500,000", TextAt(top + "panelTopRich/trsfRichParent/objItemTopRich(Clone)#1/txtChip"));
            Do("toggle " + top + "tabs/ToggleTopEvent/toggleTopWinEvent on");
            Assert.Equal("Tiến Lên Miền Nam", TextAt(top + "tabs/ToggleTopEvent/toggleTopWinEvent/txtToggleTopEvent"));
            Assert.Equal("96", TextAt(top + "panelTopEvent/trsfEventParent/objItemTopEvent(Clone)#0/txtWin"));
        }

        [Fact]
        public void ProfileEditsInfoPasswordAndAvatar()
        {
            EnterHome();
            string p = "Canvas/PopupInfomation/panel/trsfPopup/";
            Do("click Canvas/HomeView/Header/btnAvatar");
            // An email without an at sign is refused on the client before any save is sent.
            Do("type " + p + "panelInfo/inputEmail player01");
            Do("click " + p + "panelInfo/btnSave");
            Assert.Equal("Email không hợp lệ.", TextAt(p + "panelInfo/txtErrorInfo"));
            Do("type " + p + "panelInfo/inputID 079123456789");
            Do("type " + p + "panelInfo/inputPhone 0912345678");
            Do("type " + p + "panelInfo/inputEmail player01@mail.vn");
            Do("click " + p + "panelInfo/btnSave");
            // Saving is asynchronous, so the test waits for the phone number to reach MyInfo
            // before checking that the popup closed.
            Assert.True(Until(() => MyInfo.PHONE == "0912345678"));
            Commands.Run(0.5f);
            Assert.Null(Commands.Find("Canvas/PopupInfomation/panel"));
            Assert.Equal("079123456789", MyInfo.CMND);

            Do("click Canvas/HomeView/Header/btnAvatar");
            Do("click " + p + "btnChangePass");
            ChangePass(p, "123456", "abc");
            Assert.Equal("Mật khẩu chứa ít nhất 6 ký tự.", TextAt(p + "panelChangePass/txtErrorPass"));
            // Wrong old password: the server's refusal is shown in the same error text.
            ChangePass(p, "654321", "abcdef");
            Assert.True(Shows(p + "panelChangePass/txtErrorPass", "Mật khẩu cũ không đúng"));
            ChangePass(p, "123456", "abcdef");
            Assert.True(Shows(p + "panelChangePass/txtErrorPass", "Đổi mật khẩu thành công."));
            // The stored password follows the change; the login below uses "abcdef" for that
            // reason.
            Assert.Equal("abcdef", GameHelper.GetPass());

            Do("click " + p + "panelChangePass/btnCancelPass");
            Do("click " + p + "btnChangeAvatar");
            string item = p + "panelAvatar/trsfAvatarParent/objAvatar(Clone)#";
            // Picks the first of the four avatar entries that is not avatar_1, so the update is a
            // real change.
            int other = Enumerable.Range(0, 4).First(n => !Commands.Find<UnityEngine.UI.Image>(item + n).sprite.name.EndsWith("/avatar_1.png"));
            // Keeps only the file name, e.g. "avatar_3.png", to compare with MyInfo.AvatarName.
            string chosen = Commands.Find<UnityEngine.UI.Image>(item + other).sprite.name.Split('/').Last();
            Do("click " + item + other);
            Do("click " + p + "panelAvatar/btnUpdateAvatar");
            Assert.True(Until(() => MyInfo.AvatarName == chosen));
            Do("click " + p + "btnClose");
            Assert.EndsWith("/" + chosen, Commands.Find<UnityEngine.UI.Image>("Canvas/HomeView/Header/btnAvatar/imgAvatar").sprite.name);
            // Command "122" was also sent, with no parameters.
            Assert.Equal("{}", Sent("122"));

            // Signing in on another device ends this session: the server refuses the next saves, and what was
            // saved stays.
            using (HttpClient http = new HttpClient())
                http.PostAsync("http://127.0.0.1:" + Server.RestPort + "/api/v1/users/login", new StringContent("username=player01&pwd=abcdef")).Wait();
            string refused = "Phiên đăng nhập đã hết hạn, vui lòng đăng nhập lại";
            // The profile popup closed above must be fully inactive before it is opened again.
            Assert.True(Until(() => !Active("Canvas/PopupInfomation/panel")));
            Do("click Canvas/HomeView/Header/btnAvatar");
            Do("type " + p + "panelInfo/inputPhone 0987654321");
            Do("click " + p + "panelInfo/btnSave");
            Assert.True(Shows(p + "panelInfo/txtErrorInfo", refused));
            // The refused save leaves the phone saved earlier in MyInfo.
            Assert.Equal("0912345678", MyInfo.PHONE);
            Do("click " + p + "btnChangeAvatar");
            // 3 - other always names a different entry among 0 to 3, since 3 - n equals n for no
            // integer: other 1 gives 2, other 0 gives 3.
            Do("click " + item + (3 - other));
            Do("click " + p + "panelAvatar/btnUpdateAvatar");
            Assert.True(Shows(p + "panelInfo/txtErrorInfo", refused));
            Assert.Equal(chosen, MyInfo.AvatarName);
            // The popup still shows the avatar saved before the session ended.
            Assert.EndsWith("/" + chosen, Commands.Find<UnityEngine.UI.Image>(p + "imgAvatar").sprite.name);
        }

        /// <summary>
        /// Types the new password into both fields so only the old-password and length rules decide
        /// the result, then submits.
        /// </summary>
        private static void ChangePass(string _popup, string _old, string _new)
        {
            Do("type " + _popup + "panelChangePass/inputOldPass " + _old);
            Do("type " + _popup + "panelChangePass/inputNewPass1 " + _new);
            Do("type " + _popup + "panelChangePass/inputNewPass2 " + _new);
            Do("click " + _popup + "panelChangePass/btnUpdatePass");
        }

        [Fact]
        public void ShopCardSmsAndInAppAnswerUnpaid()
        {
            EnterHome();
            string s = "Canvas/PopupShop/panel/";
            Do("click Canvas/HomeView/Header/btnShop");
            // The card prices come from the server and are listed one per line.
            Assert.True(Shows(s + "panelCard/txtCardCost", "Thẻ cào 10,000\nThẻ cào 20,000\nThẻ cào 50,000\nThẻ cào 100,000\n"));
            // Entry 1 of the provider dropdown is sent as mobifone, as the logged request below
            // shows.
            Do("choose " + s + "panelCard/dropProvider 1");
            Do("type " + s + "panelCard/inputCardSerial 10001234567");
            Do("type " + s + "panelCard/inputCardPin 123456789012");
            Do("click " + s + "panelCard/btnChargingCard");
            Assert.True(Shows("Canvas/PopupShop/Alert/panel/panelAlert/txtContent", "Nạp thẻ không thành công. Thẻ không hợp lệ hoặc đã được sử dụng."));
            // The card charge must reach the server with the chosen provider, pin and serial, not
            // just show the refusal.
            Assert.Contains(Server.RestLog, l => l.Contains("cardcharging provider=mobifone&pin=123456789012&serial=10001234567"));
            Do("click Canvas/PopupShop/Alert/panel/panelAlert/btnOk");
            // OK closes the shop's own alert, leaving the shop open for the next tabs.
            Assert.Null(Commands.Find("Canvas/PopupShop/Alert/panel/panelAlert"));

            Do("toggle " + s + "tabs/toggleSMS on");
            // Third provider in the SMS list, then the second SMS item.
            Do("toggle " + s + "panelSMS/trsfSmsParentProvider/objItemProvider(Clone)#2/toggleItem on");
            Do("click " + s + "panelSMS/trsfSmsParentItem/objItemSMS(Clone)#1");
            Assert.True(Logged("OpenURL sms:8798?&body=GC%20NAP15"));

            Do("toggle " + s + "tabs/toggleIAP on");
            // In-app prices are shown with separators and the "VNĐ" suffix.
            Assert.Equal("109,000 VNĐ", TextAt(s + "panelIAP/trsfInAppParent/objItemInApp(Clone)#1/txtCost"));
            Do("click " + s + "panelIAP/trsfInAppParent/objItemInApp(Clone)#1");
            // With no purchase forced to succeed, the store purchase fails and the client shows
            // this refusal.
            Assert.True(Shows("Canvas/PopupShop/Alert/panel/panelAlert/txtContent", "Giao dịch không thành công."));

            // A paid store purchase that the server finds unpaid shows the server's message.
            Do("click Canvas/PopupShop/Alert/panel/panelAlert/btnOk");
            UM_InAppPurchaseManager.TestPurchaseSucceeds = true;
            Do("click " + s + "panelIAP/trsfInAppParent/objItemInApp(Clone)#1");
            // The text differs from the unpaid-store case above, so it comes from the server's
            // reply to the payment request.
            Assert.True(Shows("Canvas/PopupShop/Alert/panel/panelAlert/txtContent", "Giao dịch không thành công. Vui lòng thử lại sau."));
            Assert.Contains(Server.RestLog, l => l.Contains("payment/inapp"));
        }

        [Fact]
        public void ShopSmsTabTakesTheHeadlineBeforeTheProviders()
        {
            JsonObject rate = ScenarioRest("/api/v1/game/paymentrate");
            // A new object is built so that "headline" comes before the providers in the JSON the
            // client reads.
            JsonObject sms = new JsonObject { ["headline"] = "8798" };
            foreach (string provider in new[] { "viettel", "mobifone", "vinaphone" })
                sms[provider] = rate["sms"][provider].DeepClone();
            rate["sms"] = sms;
            // Set before EnterHome so the client loads this answer at sign-in.
            Server.SetRest("/api/v1/game/paymentrate", rate.ToJsonString());
            EnterHome();
            // The shop data must have been read before the shop is opened.
            Assert.True(Logged("JSON shop:"));
            string s = "Canvas/PopupShop/panel/";
            Do("click Canvas/HomeView/Header/btnShop");
            Do("toggle " + s + "tabs/toggleSMS on");
            Do("click " + s + "panelSMS/trsfSmsParentItem/objItemSMS(Clone)#0");
            Assert.True(Logged("OpenURL sms:8798?&body=GC%20NAP10"));
        }

        [Fact]
        public void EventsSpinTheFreeWheelAndOpenTheActionLink()
        {
            EnterHome();
            string e = "Canvas/PopupEvent/panel/";
            // Reads the sprite name on every call, so Until sees the image as it changes.
            Func<string> main = () => Commands.Find<UnityEngine.UI.Image>(e + "imgMain").sprite.name;
            Do("click Canvas/HomeView/panelUI/btnEvent");
            // The wheel event is shown first, its background marking it.
            Assert.True(Until(() => main().EndsWith("freewheel_bg.png")));
            // The action event's pictures are still on their way when the wheel event is chosen again.
            Do("click " + e + "trsfItemParent/objEventThumb(Clone)#1");
            Do("click " + e + "trsfItemParent/objEventThumb(Clone)#0");
            // The wait is expected to run out: for two seconds the wheel image stays and no action
            // button appears, so the late pictures of the other event are not shown.
            Assert.False(Until(() => !main().EndsWith("freewheel_bg.png") || Active(e + "btnAction"), 2f));
            Assert.Equal("MIỄN PHÍ", TextAt(e + "PopupLuckyWheel/panel/txtRule"));
            // A double tap spins once.
            Do("click " + e + "PopupLuckyWheel/panel/btnStart");
            Do("click " + e + "PopupLuckyWheel/panel/btnStart");
            Assert.True(Shows(e + "PopupLuckyWheel/panel/boxError/txtError", "Chúc mừng bạn đã nhận được\n2,000 chip"));
            // Only one freewheel request for the two taps.
            Assert.Single(Server.RestLog, l => l.Contains("/v1/event/freewheel"));
            // 52000 is the 50,000 chips player01 starts with plus the 2,000 won.
            Assert.Equal(52000, MyInfo.CHIP);
            // Lets the spin finish before another event is chosen.
            Commands.Run(3.5f);
            Do("click " + e + "trsfItemParent/objEventThumb(Clone)#1");
            // Choosing the action event closes the wheel popup.
            Assert.Null(Commands.Find(e + "PopupLuckyWheel/panel"));
            Assert.True(Until(() => Commands.Find(e + "btnAction") != null && main().EndsWith("napthe_bg.png")));
            Do("click " + e + "btnAction");
            Assert.True(Logged("OpenURL https://portal.example/su-kien/nap-the"));
        }

        [Fact]
        public void EventsWithoutTheFreeWheelShowNoWheel()
        {
            JsonObject init = ScenarioRest("/api/v1/game/init");
            // With "freewheel" gone from the events the server lists, the client must neither show
            // the wheel nor ask for its data.
            init["show_config"]["events"].AsObject().Remove("freewheel");
            Server.SetRest("/api/v1/game/init", init.ToJsonString());
            EnterHome();
            string e = "Canvas/PopupEvent/panel/";
            Do("click Canvas/HomeView/panelUI/btnEvent");
            // The action event's button shows, so the popup has loaded before the wheel is
            // checked.
            Assert.True(Until(() => Active(e + "btnAction")));
            Assert.False(Active(e + "PopupLuckyWheel/panel"));
            Assert.DoesNotContain(Server.RestLog, l => l.Contains("event/data/freewheel"));
        }

        [Fact]
        public void CardWheelSpinsFreeThenForGold()
        {
            EnterHome();
            string w = "Canvas/PopupCardWheel/panel/";
            Do("click Canvas/HomeView/panelUI/btnCardWheel");
            // The default scenario gives one free turn.
            Assert.True(Shows(w + "txtTurn", "1 lượt quay"));
            // A double tap spins once.
            Do("click " + w + "btnStart");
            Do("click " + w + "btnStart");
            Assert.True(Shows(w + "boxError/txtError", "Chúc mừng bạn may mắn nhận được\nthẻ cào 20,000\nVui lòng kiểm tra hộp thư."));
            // Only one spin, and it used a turn rather than gold.
            Assert.Single(Server.RestLog, l => l.Contains("event/cardwheel type=turn"));

            // New data with no turns and a cost of 5000 gold; it is read when the wheel is opened
            // again below.
            Server.SetRest("/api/v1/event/data/cardwheel", "{\"gold\":\"5000\",\"turn\":0,\"wheel_image\":\"/files/wheel/cardwheel.png\",\"data\":[{},{},{},{},{},{},{},{}]}");
            // Lets the first spin finish before leaving the wheel.
            Commands.Run(3.5f);
            Do("click " + w + "btnBack");
            Do("click Canvas/HomeView/panelUI/btnCardWheel");
            Assert.True(Shows(w + "txtCostGold", "5,000/lượt"));
            Do("click " + w + "btnStart");
            Assert.Equal("Dùng 5000 Gold/lượt quay.", TextAt("Canvas/PopupFull/panel/txtContent"));
            Do("click Canvas/PopupFull/panel/btnOk");
            // The player has 1,000 gold, less than 5,000, so the spin is refused before any
            // request.
            Assert.True(Shows(w + "boxError/txtError", "Số Gold không đủ. Vui lòng nạp thêm."));

            Server.SetRest("/api/v1/event/data/cardwheel", "{\"gold\":\"400\",\"turn\":0,\"wheel_image\":\"/files/wheel/cardwheel.png\",\"data\":[{},{},{},{},{},{},{},{}]}");
            // The spin request is refused with code -1 and a message.
            Server.SetRest("/api/v1/event/cardwheel", "{\"code\":-1,\"message\":\"Vòng quay đang bảo trì\",\"turn\":0}");
            Do("click " + w + "btnBack");
            Do("click Canvas/HomeView/panelUI/btnCardWheel");
            Assert.True(Shows(w + "txtCostGold", "400/lượt"));
            // A refused gold spin gives its gold back, and the wheel spins again.
            Do("click " + w + "btnStart");
            Do("click Canvas/PopupFull/panel/btnOk");
            Assert.True(Shows(w + "boxError/txtError", "Vòng quay đang bảo trì"));
            // The 400 taken for the refused spin is given back: 1,000 again.
            Assert.Equal("1,000", TextAt(w + "txtGoldUser"));
            // The next spin succeeds and the reply carries the new balances.
            Server.SetRest("/api/v1/event/cardwheel", "{\"code\":0,\"turn\":0,\"index\":2,\"rewards\":{\"type\":\"chip\",\"value\":\"20000\"},\"items\":{\"chip\":\"70000\",\"gold\":\"600\"}}");
            Do("click " + w + "btnStart");
            Do("click Canvas/PopupFull/panel/btnOk");
            // 600 is the reply's gold, and also 1,000 less one 400 spin.
            Assert.True(Shows(w + "txtGoldUser", "600"));
            Assert.True(Shows(w + "boxError/txtError", "Chúc mừng bạn may mắn nhận được\n20,000 chip"));
            Assert.Contains(Server.RestLog, l => l.Contains("event/cardwheel type=gold"));
        }

        [Fact]
        public void InboxListsAndDeletesMessages()
        {
            EnterHome();
            string rows = "Canvas/PopupInbox/panel/trsfItemParent/objItemInbox(Clone)";
            Do("click Canvas/HomeView/Header/btnInbox");
            Assert.True(Shows(rows + "#2/txtTitle", "Chào mừng"));
            // imgNew marks unread messages, so the second row is unread and the third is read.
            Assert.NotNull(Commands.Find(rows + "#1/imgNew"));
            Assert.Null(Commands.Find(rows + "#2/imgNew"));
            Assert.Equal(2, MyInfo.UNREAD_INBOX);
            Do("click " + rows + "#0/btnDelete");
            // Three messages shrink to two once the deletion is answered.
            Assert.True(Until(() => MyInfo.INBOXES.Count == 2));
            // One frame lets the list redraw from the shortened data before its rows are read.
            Commands.Frame();
            // The former second row moves up to the first.
            Assert.Equal("Vòng quay thẻ", TextAt(rows + "#0/txtTitle"));
            Assert.Null(Commands.Find(rows + "#2"));
            // Unread falls from 2 to 1, so the deleted first message was unread.
            Assert.Equal(1, MyInfo.UNREAD_INBOX);
            // The deletion request names the removed message by its id.
            Assert.Contains(Server.RestLog, l => l.Contains("removeinbox remove_id=31"));
            Do("click Canvas/PopupInbox/panel/btnExit");
            Assert.Null(Commands.Find("Canvas/PopupInbox/panel"));
            // Closing the inbox updates the header's unread badge.
            Assert.Equal("1", TextAt("Canvas/HomeView/Header/btnInbox/TxtUnreadInbox"));
        }

        [Fact]
        public void VipShowsTheLevelAndLeadsToShopAndOffers()
        {
            EnterHome("player02");
            string v = "Canvas/PopupVip/panel/trsfPopup/";
            Do("click Canvas/HomeView/Header/btnVipInfo");
            Assert.Equal("Vip 2", TextAt(v + "txtVip"));
            // Shows the player's value against the level's target, with separators.
            Assert.Equal("350/1,000", TextAt(v + "txtRatio"));
            Do("click " + v + "btnUuDai");
            // Offers open the VIP link configured in DataHelper.
            Assert.True(Logged("OpenURL " + DataHelper.LinkVipPoint));
            Do("click " + v + "btnNap");
            Commands.Run(0.5f);
            Assert.Null(Commands.Find("Canvas/PopupVip/panel"));
            Assert.NotNull(Commands.Find("Canvas/PopupShop/panel"));
            // Buying from the VIP screen closes it, opens the shop and hides the home panel.
            Assert.Null(Commands.Find("Canvas/HomeView/panelUI"));
        }

        [Fact]
        public void ExchangeGoldForChipsAndCards()
        {
            EnterHome();
            string x = "Canvas/PopupExchange/panel/";
            Do("click Canvas/HomeView/panelUI/btnExchange");
            // The chip options load after the popup opens, so the test waits for all three before
            // choosing one.
            Assert.True(Until(() => Commands.Find<UnityEngine.UI.Dropdown>(x + "dropChip").options.Count == 3));
            Do("choose " + x + "dropChip 1");
            Do("click " + x + "btnExchangeChip");
            Assert.True(Shows(Alert + "txtContent", "Bạn đã đổi thành công 105,000 chip."));
            // 155,000 is the 50,000 chips held before plus the 105,000 exchanged.
            Assert.Equal("155,000", TextAt("Canvas/HomeView/Header/txtChip"));
            Assert.Equal("900", TextAt(x + "txtGold"));
            Do("choose " + x + "dropProvider 2");
            // Provider entry 2 and card entry 3 are VINAPHONE and 100,000, as the success text
            // shows.
            Do("choose " + x + "dropCard 3");
            Do("click " + x + "btnExchangeCard");
            Assert.True(Shows(Alert + "txtContent", "Đổi thẻ VINAPHONE 100,000 thành công. Mã thẻ đã được gửi vào hộp thư."));
            // Header gold falls from the 900 the panel showed to 780.
            Assert.Equal("780", TextAt("Canvas/HomeView/Header/txtGold"));
        }

        [Fact]
        public void ArenaRegistersAfterConfirmingAndStarts()
        {
            EnterHome();
            string a = "Canvas/PopupArena/panel/";
            Do("click Canvas/HomeView/panelUI/Arena");
            Assert.True(Shows(a + "txtStatus", "Thi đấu sau:"));
            // The yellow colour tag is part of the text itself.
            Assert.Equal("Số người tham gia: <color=yellow>25</color>", TextAt(a + "txtUserCount"));
            Assert.Equal("kieu_phong", TextAt(a + "trsfAchivParent/objItemTop(Clone)#0/txtName"));
            Commands.Run(2f);
            // After two seconds the countdown has moved below 01:30:00, so it ticks.
            Assert.StartsWith("01:29:5", TextAt(a + "txtTimeRemain"));
            Do("click " + a + "btnRegister");
            Assert.Equal("Xác nhận phí đăng ký tham gia thi đấu\n10,000", TextAt("Canvas/PopupFull/panel/txtContent"));
            Do("click Canvas/PopupFull/panel/btnOk");
            // The 10,000 fee leaves 50,000 - 10,000 = 40,000 chips.
            Assert.True(Shows("Canvas/HomeView/Header/txtChip", "40,000"));
            Commands.Run(0.5f);
            Assert.Null(Commands.Find(a + "btnRegister"));
            // Once registered, the start button is not active, and Do reports that instead of
            // clicking.
            Assert.Equal("no active button " + a + "btnStart", Do("click " + a + "btnStart"));

            // The server command changes the arena data to a started, registered state; reopening
            // the popup loads it.
            GameServer.Program.Execute(Server, "rest /api/v1/arena/data {\"status\":1,\"is_regis\":1,\"user_regis\":26,\"remain_time\":600,\"chip_regis\":\"10000\",\"top_day\":[],\"top_week\":[]}");
            Do("click " + a + "btnBack");
            Do("click Canvas/HomeView/panelUI/Arena");
            Assert.True(Shows(a + "txtStatus", "Thi đấu kết thúc sau:"));
            Do("click " + a + "btnStart");
            Assert.True(Until(() => Commands.Find(a + "popupMatching") != null));
            // Starting asks the server with command "124" and no parameters.
            Assert.Equal("{}", Sent("124"));
            Do("click " + a + "popupMatching/btnCancel");
            string[] alerts = { "Không đủ chip tối thiểu tham gia thi đấu.", "Chưa tới giờ thi đấu.", "Bạn chưa đăng ký tham gia." };
            for (int i = 0; i < alerts.Length; i++)
            {
                // Results 2, 3 and 4 each give their own alert, in order: i = 0 pushes result 2
                // and expects the first text.
                Server.Push("124", "{\"result\":" + (i + 2) + "}");
                Assert.True(Shows(Alert + "txtContent", alerts[i]));
            }
            // Result 5 with a gid enters that game's scene, 4 being Phỏm here.
            Server.Push("124", "{\"result\":5,\"gid\":4}");
            Assert.True(Scene("PhomScene"));
        }

        [Fact]
        public void ArenaCountdownEndAsksToRegister()
        {
            // Set before sign-in: one second left and not registered.
            Server.SetRest("/api/v1/arena/data", "{\"status\":0,\"is_regis\":0,\"user_regis\":25,\"remain_time\":1,\"chip_regis\":\"10000\",\"top_day\":[],\"top_week\":[]}");
            EnterHome();
            Do("click Canvas/HomeView/panelUI/Arena");
            // When the countdown ends, the fee confirmation opens with no tap on the register
            // button.
            Assert.True(Shows("Canvas/PopupFull/panel/txtContent", "Xác nhận phí đăng ký tham gia thi đấu\n10,000"));
        }

        [Fact]
        public void ModuleSwitchesSoundAndInvitationsAndLogsOut()
        {
            EnterHome();
            string m = "Canvas/PopupModule/panel/";
            Do("click Canvas/HomeView/Header/btnModule");
            Do("click " + m + "btnSound");
            // The switches write straight to the settings held in SettingHelper.
            Assert.False(SettingHelper.SOUND.ENABLE);
            Assert.Equal("Âm thanh: tắt", TextAt(m + "btnSound/SoundOff"));
            Do("click " + m + "btnInvited");
            Assert.False(SettingHelper.Instance.INVITED);
            Server.Push("45", "{\"ivn\":\"kieu_phong#12#5#1#1000#10000#\"}");
            // The invitation pushed while invitations are off gets a second to appear, and must
            // not.
            Commands.Run(1f);
            Assert.Null(Commands.Find("Canvas/PopupInvited/panel"));
            Do("click " + m + "btnLogOut");
            Assert.True(Scene("LoginScene"));
        }

        [Fact]
        public void PushesRefreshBalancesAndShowMessages()
        {
            EnterHome();
            // Reads RestLog each time it is called, so the count can be compared before and after
            // a push.
            Func<int> exchangeLoads = () => Server.RestLog.Count(l => l.Contains("/game/exchange"));
            // The home screen loads the exchange data once on its own; that baseline is taken
            // before the push.
            Assert.True(Until(() => exchangeLoads() > 0));
            int loadsBefore = exchangeLoads();
            Server.Push("122", "{\"chip\":75000,\"gold\":1200,\"vp\":120}");
            Assert.True(Shows("Canvas/HomeView/Header/txtChip", "75,000"));
            Assert.Equal("1,200", TextAt("Canvas/HomeView/Header/txtGold"));
            // A balance push causes exactly one more exchange load.
            Assert.True(Until(() => exchangeLoads() == loadsBefore + 1));
            // Command "129" both shows its Message and applies the balances it carries.
            Server.Push("129", "{\"Message\":\"Bạn được cộng 20,000 chip từ sự kiện.\",\"chip\":95000,\"gold\":1200,\"vp\":120}");
            Assert.True(Shows(Alert + "txtContent", "Bạn được cộng 20,000 chip từ sự kiện."));
            Assert.Equal("95,000", TextAt("Canvas/HomeView/Header/txtChip"));
            Server.Admin("1#Bảo trì hệ thống lúc 23:00");
            // Admin notices go to the popup under the object kept across scenes, not the home
            // alert.
            Assert.True(Shows("objDontDestroy(Clone)/PopupNotify/panel/txt", "Bảo trì hệ thống lúc 23:00"));
            Do("pause");
            Do("resume");
            // After resume the client sends command "122".
            Assert.True(Until(() => Sent("122") != null));
        }

        [Fact]
        public void InvitationJoinsOrWarnsAndLostConnectionReturnsToLogin()
        {
            EnterHome();
            string i = "Canvas/PopupInvited/panel/";
            string panel = "Canvas/PopupInvited/panel";
            Server.Push("45", "{\"ivn\":\"kieu_phong#12#5#1#1000#100000#\"}");
            Assert.True(Shows(i + "txtPlayer", "kieu_phong"));
            Assert.Equal("Tiến Lên Miền Nam", TextAt(i + "txtGame"));
            // player01 holds 50,000 chips; this invitation's 100000 is more, while the same table
            // with 10000 is joined further down, so the alert follows from that field.
            Do("click " + i + "btnOK");
            Assert.True(Shows(Alert + "txtContent", "Số Chip không đủ. Vui lòng nạp thêm!"));
            // The invitation popup closes with the refusal.
            Assert.Null(Commands.Find(panel));
            Server.Push("45", "{\"ivn\":\"kieu_phong#12#4#1#1000#10000#\"}");
            Assert.True(Until(() => Commands.Find(panel) != null));
            Do("click " + i + "btnCancel");
            // Cancel closes the popup and joins nothing.
            Assert.Null(Commands.Find(panel));
            Server.Push("45", "{\"ivn\":\"kieu_phong#12#4#1#1000#10000#\"}");
            Assert.True(Until(() => Commands.Find(panel) != null));
            Do("click " + i + "btnOK");
            Assert.True(Scene("PhomScene"));
            // The join request takes the table and game from the invitation's second and third
            // fields.
            Assert.Equal("{\"rid\":12,\"gid\":4}", Sent("7"));
            Assert.True(Shows("Canvas/EnemySlot0/UserName", "Lan"));
            // A full table is refused by its room's rule even though the invitation names its game.
            string[][] tables =
            {
                new[] { "kieu_phong#12#5#1#1000#10000#", "TLMNScene", "Canvas/Table/roomIdText", "Bàn số: 12" },
                new[] { "kieu_phong#12#1#1#1000#10000#", "XiToScene", "Canvas/Players/Player0/objInfo/txtName", "player01" },
                new[] { "hoang_long#103#4#2#2000#20000#", "HomeScene", Alert + "txtContent", "Bàn chơi đã đầy" }
            };
            foreach (string[] t in tables)
            {
                // Each round starts from the home scene again, since the previous one left it.
                Load("HomeScene");
                Server.Push("45", "{\"ivn\":\"" + t[0] + "\"}");
                Assert.True(Until(() => Commands.Find(panel) != null));
                Do("click " + i + "btnOK");
                Assert.True(Shows(t[2], t[3]));
                Assert.True(Scene(t[1]));
            }

            Load("HomeScene");
            // Dropping every connection brings the reconnect alert, and its OK leads back to
            // login.
            Server.DropAll();
            Assert.True(Shows(Alert + "txtContent", "Kết nối chưa ổn định, vui lòng đăng nhập lại"));
            Do("click " + Alert + "btnOk");
            Assert.True(Scene("LoginScene"));
        }
    }
}
