using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sign-in and sign-up screen view. It fills the input fields, shows errors, and passes button
/// presses to LoginController.
/// </summary>
public class LoginView : MonoBehaviour {

    [SerializeField]
    Text txtTest;
    private LoginController Controller;
    [SerializeField]
    GameObject panelSignIn, panelSignUp;
    [SerializeField]
    Button btnParent;
    [SerializeField]
    Button btnParent2;
    [SerializeField]
    Text txtParent;
    //sign in
    [SerializeField]
    InputField inputUsernameSignIn, inputPasswordSignIn;
    [SerializeField]
    Button btnSignIn;
    //sign up
    [SerializeField]
    InputField inputUsernameSignUp, inputPasswordSignUp, inputConfirmSignUp;
    [SerializeField]
    Button btnSignUp;




    [SerializeField]
    Button btnFogetPass;

    [SerializeField]
    Text txtErrorSignIn, txtErrorSignUp;


    [SerializeField]
    Toggle toggleTEST;

    public void ShowTest(string _text)
    {
        txtTest.text = _text;
    }

    /// <summary>
    /// Init
    /// </summary>
    /// <param name="_controller"></param>
    public void Init(LoginController _controller)
    {
        // InitLanguage runs before anything else. It expects each input field and button to have
        // its label Text as child 0.
        InitLanguage();
        Controller = _controller;
        btnSignIn.onClick.AddListener(BtnSignInOnClick);
        btnSignUp.onClick.AddListener(BtnSignUpOnClick);
        btnParent.onClick.AddListener(BtnParentOnClick);
        btnParent2.onClick.AddListener(BtnParentOnClick);
        // This binds straight to Controller, so it must come after the assignment above.
        btnFogetPass.onClick.AddListener(Controller.BtnFogetPasswordOnClick);

        // The test toggle only shows or hides the txtTest label.
        toggleTEST.onValueChanged.AddListener(toggleOnChangeTEST);
    }

    private void toggleOnChangeTEST(bool _enable)
    {
        txtTest.gameObject.SetActive(_enable);
    }

    /// <summary>
    /// Btn Parent OnClick
    /// </summary>
    private void BtnParentOnClick()
    {
        Controller.BtnParentOnClick();
    }
    /// <summary>
    /// Show text parent
    /// </summary>
    /// <param name="_text"></param>
    public void ShowTextParent(string _text)
    {

    }

    private void BtnSignInOnClick()
    {
        Controller.BtnSignInOnClick(inputUsernameSignIn.text, inputPasswordSignIn.text);
    }

    private void BtnSignUpOnClick()
    {
        Controller.BtnSignUpOnClick(inputUsernameSignUp.text, inputPasswordSignUp.text, inputConfirmSignUp.text);
    }


    /// <summary>
    /// When On Change Toogle SignIn
    /// </summary>
    /// <param name="_enable"></param>
    private void ToggleSignInOnChange(bool _enable)
    {
        Controller.ToggleSignInOnChange(_enable);
    }

    /// <summary>
    /// Set On SignIn Toggle
    /// </summary>
    /// <param name="_enable"></param>
    public void SetToogleSignIn(bool _enable)
    {

    }

    /// <summary>
    /// Enter panel Login
    /// </summary>
    /// <param name="_isSignIn"></param>
    public void SetEnablePanel(bool _isSignIn)
    {
        // Exactly one of the two panels is active at any time. true shows sign-in, false shows
        // sign-up.
        panelSignIn.SetActive(_isSignIn);
        panelSignUp.SetActive(!_isSignIn);
    }

    /// <summary>
    /// SHow Info SignIn
    /// </summary>
    /// <param name="_uname"></param>
    /// <param name="_pass"></param>
    public void ShowInfoSignIn(string _uname = "", string _pass = "")
    {
        inputUsernameSignIn.text = _uname;
        inputPasswordSignIn.text = _pass;
    }

    /// <summary>
    /// Show info sign up
    /// </summary>
    /// <param name="_uname"></param>
    /// <param name="_pass"></param>
    /// <param name="_passConfirm"></param>
    public void ShowInfoSignUp(string _uname = "", string _pass = "", string _passConfirm = "")
    {
        inputUsernameSignUp.text = _uname;
        inputPasswordSignUp.text = _pass;
        inputConfirmSignUp.text = _passConfirm;
    }

    /// <summary>
    /// Show error sign in
    /// </summary>
    /// <param name="_error"></param>
    public void ShowErrorSignIn(string _error ="")
    {
        txtErrorSignIn.text = _error;
    }

    /// <summary>
    /// Show Error Sign Up
    /// </summary>
    /// <param name="_error"></param>
    public void ShowErrorSignUp(string _error ="")
    {
        txtErrorSignUp.text = _error;
    }

    /// <summary>
    /// Coroutine that waits _time seconds of scaled time and then runs _callBack once.
    /// </summary>
    private IEnumerator Thread(float _time, BaseCallBack.onCallBack _callBack)
    {
        yield return new WaitForSeconds(_time);
        _callBack();
    }

    #region language
    private void InitLanguage()
    {
        inputUsernameSignIn.transform.GetChild(0).GetComponent<Text>().text = "Tên đăng nhập";
        inputUsernameSignUp.transform.GetChild(0).GetComponent<Text>().text = "Tên đăng nhập";

        inputPasswordSignIn.transform.GetChild(0).GetComponent<Text>().text = "Mật khẩu";
        inputPasswordSignUp.transform.GetChild(0).GetComponent<Text>().text = "Mật khẩu";
        inputConfirmSignUp.transform.GetChild(0).GetComponent<Text>().text = "Mật khẩu";

        btnSignIn.transform.GetChild(0).GetComponent<Text>().text = "Đăng nhập";
        btnSignUp.transform.GetChild(0).GetComponent<Text>().text = "Đăng ký";

        // Unlike the other controls, the forgot-password button needs a Text component on the
        // button object itself, not on a child.
        btnFogetPass.GetComponent<Text>().text = "Quên mật khẩu?";
    }
    #endregion
}
