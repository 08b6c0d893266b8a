/*
 * Drives the login scene through the host: sign-up and sign-in, the field checks made before any
 * request, saved credentials, forgotten password, maintenance, the test toggle and a dropped
 * connection. Requests go to the scripted server's REST routes, which are logged in
 * Server.RestLog. SetRest swaps one route's answer until Server.Reload restores the scenario.
 * SignUp fills the three sign-up fields and presses the button, while SignIn leaves the user on
 * the home scene, as asserted below.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoginTests : TestHost
    {
        private const string SignInPanel = "Canvas/LoginView/panelSignIn/";
        private const string SignUpPanel = "Canvas/LoginView/panelSignUp/";
        private const string Alert = "Canvas/PopupAlert/panel/panelAlert/";
        private const string Loading = "objDontDestroy(Clone)/Loading";

        /// <summary>
        /// Types into the sign-up panel, which must already be open; btnParent on the sign-in panel
        /// opens it.
        /// </summary>
        private static void SignUp(string _name, string _pass, string _confirm)
        {
            Do("type " + SignUpPanel + "inputUsernameSignUp " + _name);
            Do("type " + SignUpPanel + "inputPasswordSignUp " + _pass);
            Do("type " + SignUpPanel + "inputConfirmSignUp " + _confirm);
            Do("click " + SignUpPanel + "btnSignUp");
        }

        [Fact]
        public void SignUpCreatesTheAccountAndFillsTheSignInPanel()
        {
            Load("LoginScene");
            Do("click " + SignInPanel + "btnParent");
            // The name is fresh on each run, eight hex characters after 'u', so the first sign-up
            // uses a name not registered before.
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SignUp(name, "secret1", "secret1");
            // Success switches back to sign-in and copies the new name and password into its
            // fields.
            Assert.True(Shows(SignInPanel + "txtErrorSignIn", "Đăng ký thành công"));
            Assert.Equal(name, Commands.Find<UnityEngine.UI.InputField>(SignInPanel + "inputUsernameSignIn").text);
            Assert.Equal("secret1", Commands.Find<UnityEngine.UI.InputField>(SignInPanel + "inputPasswordSignIn").text);

            Do("click " + SignInPanel + "btnParent");
            // Signing up the same name a second time is refused by the server.
            SignUp(name, "secret1", "secret1");
            Assert.True(Shows(SignUpPanel + "txtErrorSignUp", "Tài khoản đã tồn tại"));
        }

        [Fact]
        public void SignUpAndSignInCheckTheirFieldsBeforeAsking()
        {
            Load("LoginScene");
            (string name, string pass, string error)[] signIn =
            {
                ("", "123456", "Chưa nhập tài khoản"),
                ("abc", "123456", "Tên đăng nhập chứa ít nhất 6 ký tự."),
                ("abcdefghijklmnopqrs", "123456", "Tên đăng nhập chứa nhiều nhất 18 ký tự."),
                ("", "", "Chưa nhập tài khoản"),
                ("player01", "", "Chưa nhập mật khẩu"),
                ("player01", "123", "Mật khẩu chứa ít nhất 6 ký tự."),
                ("player01", "123456789012345678901", "Mật khẩu chứa nhiều nhất 20 ký tự."),
            };
            // Counts the login requests made so far. Every case below must fail locally and leave
            // this count unchanged.
            int logins = Server.RestLog.Count(l => l.Contains("users/login"));
            // Names must have 6 to 18 characters: 'abc' has 3 and the long name has 19. Passwords
            // must have 6 to 20: '123' has 3 and the long one has 21. An empty name is reported
            // first, even when the password is empty too.
            foreach (var c in signIn)
            {
                Do("type " + SignInPanel + "inputUsernameSignIn " + c.name);
                Do("type " + SignInPanel + "inputPasswordSignIn " + c.pass);
                Do("click " + SignInPanel + "btnSignIn");
                Assert.True(Shows(SignInPanel + "txtErrorSignIn", c.error), c.error);
                // With no loading overlay up, no request was started.
                Assert.False(Active(Loading), c.error);
            }
            Assert.Equal(logins, Server.RestLog.Count(l => l.Contains("users/login")));

            Do("click " + SignInPanel + "btnParent");
            // Sign-up checks the confirmation first, and then refuses a name that contains a
            // space.
            SignUp("player02", "123456", "654321");
            Assert.True(Shows(SignUpPanel + "txtErrorSignUp", "Xác thực mật khẩu sai"));
            SignUp("player 2", "123456", "123456");
            Assert.True(Shows(SignUpPanel + "txtErrorSignUp", "Tài khoản chứa ký tự đặc biệt"));
        }

        [Fact]
        public void SignInLoadsTheAccountAndConnects()
        {
            Load("LoginScene");
            Do("type " + SignInPanel + "inputUsernameSignIn player01");
            Do("type " + SignInPanel + "inputPasswordSignIn wrong99");
            Do("click " + SignInPanel + "btnSignIn");
            Assert.True(Shows(SignInPanel + "txtErrorSignIn", "Tên đăng nhập hoặc mật khẩu không đúng."));
            // The server's message for code 403 is shown as sent, and the loading overlay is
            // hidden again afterwards.
            Server.SetRest("/api/v1/users/login", "{\"code\":403,\"message\":\"Tài khoản đang bị khóa\"}");
            Do("type " + SignInPanel + "inputPasswordSignIn 123456");
            Do("click " + SignInPanel + "btnSignIn");
            Assert.True(Shows(SignInPanel + "txtErrorSignIn", "Tài khoản đang bị khóa"));
            Assert.False(Active(Loading));
            // Restores the scenario's answers so that SignIn below succeeds.
            Server.Reload();

            SignIn();
            Assert.Equal(50000, MyInfo.CHIP);
            Assert.Equal("avatar_1.png", MyInfo.AvatarName);
            Assert.NotNull(DataHelper.GetAvatar("avatar_1.png"));
            Assert.NotNull(DataHelper.GetVip(MyInfo.VIPPOINT));
            Assert.True(Scene("HomeScene"));

            Sprite failed = DataHelper.GetAvatar("avatar_1.png");
            // A download from an address that nothing answers ends with the callback getting null.
            // That null replaces the non-null avatar held in failed.
            ApiHelper.Instance.CallBack("broken.png", "http://127.0.0.1:1/files/avatar/broken.png", (_name, _spr) => failed = _spr);
            Assert.True(Until(() => failed == null));
        }

        [Fact]
        public void TheSavedNameAndPasswordFillTheFieldsOnTheNextStart()
        {
            SignIn();
            // The prefs file path is kept across the engine reset, so the next start reads what
            // sign-in saved.
            string file = PlayerPrefs.FilePath;
            EngineLoop.Reset();
            PlayerPrefs.FilePath = file;
            Load("LoginScene");
            Assert.Equal("player01", Commands.Find<UnityEngine.UI.InputField>(SignInPanel + "inputUsernameSignIn").text);
            Assert.Equal("123456", Commands.Find<UnityEngine.UI.InputField>(SignInPanel + "inputPasswordSignIn").text);
        }

        [Fact]
        public void ForgotPasswordSendsTheMailAndShowsTheReply()
        {
            Load("LoginScene");
            Do("click " + SignInPanel + "btnFogetPass");
            Assert.True(Until(() => Commands.Find("Canvas/PopupFogetPassword/panel") != null));
            Do("type Canvas/PopupFogetPassword/panel/inputEmail me@example.com");
            Do("click Canvas/PopupFogetPassword/panel/btnSend");
            Assert.True(Shows("Canvas/PopupFogetPassword/panel/txtMessage", "Mật khẩu mới đã được gửi về email của bạn."));
            Assert.Contains(Server.RestLog, l => l.Contains("game/forgotpass"));
        }

        [Fact]
        public void MaintenanceShowsItsAlertAndOkQuits()
        {
            // Init reports the server as off. The maintenance alert then takes the place of the
            // forgot-password popup, and its OK quits the application.
            Server.SetRest("/api/v1/game/init", "{\"off\":1}");
            Load("LoginScene");
            Do("click " + SignInPanel + "btnFogetPass");
            Assert.True(Shows(Alert + "txtContent", "Máy chủ đang được bảo trì. Vui lòng quay lại sau."));
            Assert.Null(Commands.Find("Canvas/PopupFogetPassword/panel"));
            Do("click " + Alert + "btnOk");
            Assert.True(Application.HasQuit);
        }

        [Fact]
        public void PanelSwitchAndTestToggle()
        {
            Load("LoginScene");
            Do("click " + SignInPanel + "btnParent");
            Assert.NotNull(Commands.Find("Canvas/LoginView/panelSignUp"));
            Assert.Null(Commands.Find("Canvas/LoginView/panelSignIn"));
            Do("click " + SignUpPanel + "btnParent2");
            Assert.NotNull(Commands.Find("Canvas/LoginView/panelSignIn"));

            Do("type " + SignInPanel + "inputUsernameSignIn player01");
            Do("type " + SignInPanel + "inputPasswordSignIn wrong99");
            Do("click " + SignInPanel + "btnSignIn");
            // Waits for the failed login to be answered before the test toggle is tried.
            Assert.True(Until(() => TextAt(SignInPanel + "txtErrorSignIn") != ""));
            Assert.Null(Commands.Find("Canvas/LoginView/txtTest"));
            Do("toggle Canvas/LoginView/toggleTEST on");
            // With the toggle on, the test text includes 401 from the failed login; turning the
            // toggle off removes that text.
            Assert.Contains("401", TextAt("Canvas/LoginView/txtTest"));
            Do("toggle Canvas/LoginView/toggleTEST off");
            Assert.Null(Commands.Find("Canvas/LoginView/txtTest"));
        }

        [Fact]
        public void LostConnectionShowsItsAlert()
        {
            SignIn();
            // The drop happens on the login scene, after the sign-in opened the connection.
            Load("LoginScene");
            Server.DropAll();
            Assert.True(Shows(Alert + "txtContent", "Kết nối chưa ổn định, vui lòng đăng nhập lại"));
        }
    }
}
