using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The seconds left to pick the card to open; it hides itself when they run out.
/// </summary>
public class XTCountDownPickCard : MonoBehaviour
{
    [SerializeField]
    private Text txtTime;

    private float timer;
    private BaseCallBack.onCallBack onTimeOut;

    public void Show(int _seconds, BaseCallBack.onCallBack _onTimeOut)
    {
        timer = _seconds;
        onTimeOut = _onTimeOut;
        txtTime.text = _seconds.ToString();
        gameObject.SetActive(true);
    }

    void Update()
    {
        timer -= Time.deltaTime;
        txtTime.text = ((int)System.Math.Ceiling(timer)).ToString();
        if (timer <= 0)
        {
            gameObject.SetActive(false);
            if (onTimeOut != null)
                onTimeOut();
        }
    }
}
