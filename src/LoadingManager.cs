/*
 * Shows a loading overlay that replaces its spinner with an error panel and close button ten
 * seconds after being enabled. ENABLE is the switch. Setting it true restarts the countdown and
 * the spinner coroutine, and setting it false zeroes the countdown and hides the object. While the
 * object is active, Update counts the time down and shows the error state once it reaches zero.
 * Awake hides everything and registers the instance, so Instance stays null until this object has
 * awoken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    private static LoadingManager instance;

    [SerializeField]
    private GameObject iconLoading, panelError;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private Text txtError;

    float time;

    void Awake()
    {
        instance = this;
        panelError.SetActive(false);
        gameObject.SetActive(false);
        btnClose.onClick.AddListener(CloseOnClick);

        txtError.text = "Đường truyền không ổn định";
        btnClose.transform.GetChild(0).GetComponent<Text>().text = "Đóng";
    }

    public static LoadingManager Instance
    {
        get { return instance; }
    }

    public bool ENABLE
    {
        set
        {
            gameObject.SetActive(value);

            if (value)
            {
                time = 10f;
                loadingThread = StartCoroutine(LoadingThread());
                if (camMain == null)
                    camMain = GameObject.Find("CamMain").GetComponent<Camera>();
            }
            else
            {
                time = 0;
            }
            // The error widgets are hidden on both enable and disable, so each enable starts from
            // the spinner state.
            btnClose.gameObject.SetActive(false);
            txtError.gameObject.SetActive(false);
            panelError.SetActive(false);
        }
    }

    static Camera camMain;
    Coroutine loadingThread;

    IEnumerator LoadingThread()
    {
        iconLoading.SetActive(true);

        yield return new WaitForSeconds(10f);
    }

    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
        }
        else
        {
            btnClose.gameObject.SetActive(true);
            txtError.gameObject.SetActive(true);
            iconLoading.SetActive(false);
            panelError.SetActive(true);
            if (loadingThread != null)
                StopCoroutine(loadingThread);
        }
    }

    void CloseOnClick()
    {
        ENABLE = false;
    }
}
