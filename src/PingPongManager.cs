/*
 * Writes the message it is given into its time label; Init does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PingPongManager : MonoBehaviour {

    [SerializeField]
    private Text txtTime;

    public static PingPongManager instance;

    public void Init()
    {
    }

    public void Show(string _msg)
    {
        txtTime.text = _msg;
    }
}
