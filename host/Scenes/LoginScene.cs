/*
 * Lays out the login scene in one call. A Canvas holds the sign-in/sign-up view, the alert popup
 * and the forgot-password popup. A persistent prefab holds the camera, the loading screen and the
 * notice banner. A GameController-tagged object carries a LoginController, which is given the
 * view, the alert, the forgot-password popup and the prefab. The controller is built last because
 * every reference it receives must already exist. PopupAlert is public, and the table scenes reuse
 * it for their own alerts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What LoginScene holds: the sign-in and sign-up view, the alert and forgot-password popups, the controller
    /// and the objDontDestroy prefab (loading, notice banner, main camera).
    /// </summary>
    public static class LoginScene
    {
        public static void Build()
        {
            Transform canvas = B.Obj("Canvas").transform;

            LoginView view = B.Add<LoginView>("LoginView", canvas);
            Transform signIn = B.Obj("panelSignIn", view.transform).transform;
            B.Input("inputUsernameSignIn", signIn);
            B.Input("inputPasswordSignIn", signIn);
            B.Button("btnSignIn", signIn);
            B.Text("txtErrorSignIn", signIn);
            // Besides the label the button already has, the forgot-password button also gets a
            // Text on its own object.
            B.Button("btnFogetPass", signIn).gameObject.AddComponent<Text>();
            // The sign-up panel gets a false flag and the sign-in panel does not, so the two
            // panels start out of step.
            Transform signUp = B.Obj("panelSignUp", view.transform, false).transform;
            B.Input("inputUsernameSignUp", signUp);
            B.Input("inputPasswordSignUp", signUp);
            B.Input("inputConfirmSignUp", signUp);
            B.Button("btnSignUp", signUp);
            B.Text("txtErrorSignUp", signUp);
            // The two switch buttons are placed crosswise: btnParent sits in the sign-in panel and
            // btnParent2 in the sign-up panel.
            B.Button("btnParent", signIn, "Đăng ký");
            B.Button("btnParent2", signUp, "Đăng nhập");
            B.Toggle("toggleTEST", view.transform);
            B.Text("txtTest", view.transform).gameObject.SetActive(false);
            B.Wire(view);

            // The return value is dropped here. The controller later finds the alert under the
            // canvas by the name "PopupAlert", so this name and that Find call must stay the same.
            PopupAlert("PopupAlert", canvas);

            PopupFogetPasswordManager foget = B.Add<PopupFogetPasswordManager>("PopupFogetPassword", canvas);
            Transform panel = B.Obj("panel", foget.transform).transform;
            B.Text("txtTitle", panel, "Quên mật khẩu");
            B.Input("inputEmail", panel);
            B.Text("txtMessage", panel);
            B.Button("btnSend", panel, "Gửi");
            B.Button("btnClose", panel, "Đóng");
            B.Wire(foget);

            // The loading screen, the banner and the camera are grouped under this prefab object,
            // together with its DontDestroyManager.
            GameObject objDontDestroy = B.Obj("objDontDestroy", B.Prefabs());
            objDontDestroy.AddComponent<DontDestroyManager>();
            B.Add<Camera>("CamMain", objDontDestroy.transform);
            LoadingManager loading = B.Add<LoadingManager>("Loading", objDontDestroy.transform);
            B.Image("iconLoading", loading.transform);
            B.Obj("panelError", loading.transform);
            B.Text("txtError", loading.transform);
            B.Button("btnClose", loading.transform);
            B.Wire(loading);
            PopupNotifyManager notify = B.Add<PopupNotifyManager>("PopupNotify", objDontDestroy.transform);
            Text txt = B.Text("txt", B.Obj("panel", notify.transform).transform);
            // The notify manager is given the text's RectTransform rather than the panel's.
            B.Set(notify, "rectText", txt.GetComponent<RectTransform>());
            B.Wire(notify);

            GameObject controller = B.Obj("GameController");
            controller.tag = "GameController";
            LoginController login = controller.AddComponent<LoginController>();
            B.Set(login, "objDontDestroy", objDontDestroy);
            B.Set(login, "View", view);
            // Find returns null if the name has changed, and GetComponent would then throw, so
            // this line depends on the PopupAlert call above.
            B.Set(login, "popupAlert", canvas.Find("PopupAlert").GetComponent<PopupAlertManager>());
            B.Set(login, "FogetPassword", foget);
        }

        /// <summary>
        /// The alert popup every scene holds: a modal alert with OK and a rising toast.
        /// </summary>
        public static PopupAlertManager PopupAlert(string _name, Transform _parent)
        {
            PopupAlertManager alert = B.Add<PopupAlertManager>(_name, _parent);
            // Both the modal alert and the toast live under this one panel, which starts with a
            // false flag.
            Transform panel = B.Obj("panel", alert.transform, false).transform;
            Transform panelAlert = B.Obj("panelAlert", panel).transform;
            B.Text("txtContent", panelAlert);
            B.Button("btnOk", panelAlert, "OK");
            GameObject panelNoti = B.Obj("panelNoti", panel);
            // The CanvasGroup is added first and then read back, so that canvasNoti refers to that
            // component and trsfNoti to the toast text's RectTransform.
            panelNoti.AddComponent<CanvasGroup>();
            B.Set(alert, "canvasNoti", panelNoti.GetComponent<CanvasGroup>());
            Text txtNoti = B.Text("txtNoti", panelNoti.transform);
            B.Set(alert, "trsfNoti", txtNoti.GetComponent<RectTransform>());
            return B.Wire(alert);
        }
    }
}
