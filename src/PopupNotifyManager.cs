/*
 * Scrolls a one-line notice across a panel with DOTween, reached through a static Instance that
 * the latest Awake sets.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupNotifyManager : MonoBehaviour
{
    private const float PartWidth = 100f;

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private RectTransform rectText;

    [SerializeField]
    private Text txt;

    private static PopupNotifyManager instance;

    private Tween tween;

    public static PopupNotifyManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        panel.SetActive(false);
    }

    /// <summary>
    /// Start x grows by 100 for every five characters and the duration by a second for every four:
    /// a 23-character message starts at x 500 and takes 12 seconds per pass to reach -1900,
    /// repeating _loop times before the panel hides.
    /// </summary>
    public void Show(int _loop, string _msg)
    {
        txt.text = _msg;
        float x = (_msg.Length / 5 + 1) * PartWidth;
        rectText.anchoredPosition = new Vector2(x, 0f);
        rectText.pivot = new Vector2(1f, 0.5f);
        panel.SetActive(true);
        // A notice still scrolling is stopped, so its completion cannot hide this one.
        if (tween != null)
        {
            tween.Kill();
        }
        tween = rectText.DOAnchorPos(new Vector2(-1900f, 0f), 7 + _msg.Length / 4).SetLoops(_loop).SetEase(Ease.Linear)
            .OnComplete(delegate
            {
                panel.SetActive(false);
            });
    }
}
