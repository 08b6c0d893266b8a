/*
 * Lets the local player open a chat popup and send an emotion, a canned phrase or typed text as
 * one public message of the form sender#type#payload. RspChat parses incoming messages and shows
 * them over the given seat for a few seconds. Init must run first: it sets the static instance,
 * wires the buttons, labels the emotion and phrase grids, and sizes the per-seat coroutine lists.
 * Each seat has one emotion slot and one text slot, each with its own running coroutine, so a
 * newer message restarts that slot's timer.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupChatManager : MonoBehaviour
{
    /// <summary>
    /// Seconds a received chat stays visible; this also matches the three one-second punch loops of
    /// an emotion.
    /// </summary>
    private const float TIME_CHAT = 3;
    private const string SEPARATOR = "#";
    [SerializeField]
    private GameObject panel;


    [SerializeField]
    private GameObject popupChat;
    [SerializeField]
    private GameObject panelBg;
    [SerializeField]
    private GameObject panelEmotion;
    [SerializeField]
    private GameObject panelQuick;
    [SerializeField]
    private Transform trsfEmotionParent;
    [SerializeField]
    private Transform trsfQuickParent;
    [SerializeField]
    private Toggle toggleEmotion;
    [SerializeField]
    private Toggle toggleQuick;
    [SerializeField]
    private InputField inputChat;
    [SerializeField]
    private Button btnSendChat;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnChat;

    /// <summary>
    /// Per-seat display slots, indexed by the position passed to RspChat; the emotion list's length
    /// sets how many seats get coroutine slots.
    /// </summary>
    [SerializeField]
    private List<Image> lstObjChatEmotion;
    [SerializeField]
    private List<Text> lstObjChatText;

    /// <summary>
    /// One running display coroutine per seat, null until that seat first shows something; quick
    /// and free text share lstThreadChatText because they draw into the same Text.
    /// </summary>
    private List<Coroutine> lstThreadChatEmotion;
    private List<Coroutine> lstThreadChatText;

    public static PopupChatManager instance;
    /// <summary>
    /// Quick phrases are sent by index rather than text, so every client must hold this list in the
    /// same order for an index to mean the same phrase.
    /// </summary>
    private List<string> lstQuickChat = new List<string>()
    {
        "Nhanh lên pa!" ,
        "Thua đi cưng!",
        "Hehe",
        "Cho chết! Hihi.",
        "Tạm biệt em!" ,
        "Mày hả bưởi!" ,
        "Nhanh đi, nghĩ lâu vậy?" ,
        "Sợ rồi à?" ,
        "Bài đen quá!" ,
        "Gà quá!"
    };
    /// <summary>
    /// Shared by all seats, so it holds only the most recently started emotion punch.
    /// </summary>
    private Tween twChatEmotion;
    [SerializeField]
    private List<Sprite> lstSpriteEmotion;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        instance = this;

        toggleEmotion.onValueChanged.AddListener(OnToggleEmotion);
        btnSendChat.onClick.AddListener(BtnSendChatOnClick);
        btnClose.onClick.AddListener(BtnCloseOnClick);
        btnChat.onClick.AddListener(BtnChatOnClick);

        lstThreadChatEmotion = new List<Coroutine>();
        lstThreadChatText = new List<Coroutine>();
        // Child i of the emotion grid sends id i and shows sprite i, so lstSpriteEmotion needs at
        // least as many sprites as there are children or GetSprite throws.
        for (int i = 0; i < trsfEmotionParent.childCount; i++)
        {
            trsfEmotionParent.GetChild(i).GetComponent<ItemIdView>().Init(i, ItemChatEmotionOnClick);
            trsfEmotionParent.GetChild(i).GetComponent<Image>().sprite = GetSprite(i);
        }
        for (int i = 0; i < trsfQuickParent.childCount; i++)
        {
            ItemIdView item = trsfQuickParent.GetChild(i).GetComponent<ItemIdView>();
            item.Init(i, ItemQuickChatOnClick);
            // Children beyond the phrase list get the "..." label from GetText.
            item.InitText(GetText(i));
        }
        // Filled with nulls so RspChat can index any valid seat and test for a running coroutine
        // before stopping it.
        for (int i = 0; i < lstObjChatEmotion.Count; i++)
        {
            lstThreadChatEmotion.Add(null);
            lstThreadChatText.Add(null);
        }

        // The popup starts closed; the chat button opens it.
        Hide();
    }

    private void BtnChatOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        Show();
    }

    private void OnToggleEmotion(bool _enable)
    {
        // Only the emotion toggle has a listener; turning it off shows the quick panel, so after a
        // change exactly one of the two panels is active.
        panelEmotion.SetActive(_enable);
        panelQuick.SetActive(!_enable);
    }

    public void Show()
    {
        popupChat.SetActive(true);
        btnClose.gameObject.SetActive(true);
        // Each opening starts with an empty input.
        inputChat.text = string.Empty;
    }

    public void Hide()
    {
        btnClose.gameObject.SetActive(false);
        popupChat.SetActive(false);
    }

    private void BtnSendChatOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // Empty text sends nothing and leaves the popup open.
        if (string.IsNullOrEmpty(inputChat.text))
        {
            return;
        }
        RqChatFree(inputChat.text);
        Hide();
    }

    private void ItemChatEmotionOnClick(int _id)
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        RqChatEmotion(_id);
        Hide();
    }

    private void ItemQuickChatOnClick(int _index)
    {
        RqQuickChat(_index);
        Hide();
    }

    // 13#0#1
    private void RqChatEmotion(int _id)
    {
        // Every outgoing message starts with the local player's id; RspChat only checks that this
        // part parses as an int.
        int senderId = MyInfo.SFS_ID;
        int type = 0;
        string msg = senderId.ToString() + SEPARATOR
            + type + SEPARATOR
            + _id.ToString();
        SFS.Instance.SendPublicMsg(msg);
    }

    // 12#1#0
    private void RqQuickChat(int _index)
    {
        int senderId = MyInfo.SFS_ID;
        int type = 1;
        string msg = senderId.ToString() + SEPARATOR
            + type + SEPARATOR
            + _index.ToString();
        SFS.Instance.SendPublicMsg(msg);
    }

    // 8#2#Xin chao cac ban
    private void RqChatFree(string _msg)
    {
        int senderId = MyInfo.SFS_ID;
        int type = 2;
        // Typed text is appended as is; a "#" inside it survives because RspChat splits into at
        // most three parts.
        string msg = senderId.ToString() + SEPARATOR
            + type + SEPARATOR
            + _msg;
        SFS.Instance.SendPublicMsg(msg);
    }

    /// <summary>
    /// Parses sender#type#payload for seat _position and restarts that seat's emotion or text slot.
    /// _position must fit both the coroutine lists and lstObjChatText. Anything malformed, out of
    /// range or of an unknown type is dropped without effect.
    /// </summary>
    public void RspChat(int _position, string _msg)
    {
        // 1#0#1
        // 1#1#0
        // 1#2#xin chao cac ban
        if (string.IsNullOrEmpty(_msg)
            || _position < 0
            || _position >= lstThreadChatEmotion.Count
            || _position >= lstObjChatText.Count)
        {
            return;
        }
        // The count of 3 keeps everything after the second "#" as payload, so "8#2#a#b" gives "8",
        // "2" and "a#b".
        string[] splits = _msg.Split(SEPARATOR.ToCharArray(), 3);
        if (splits.Length < 3)
        {
            return;
        }
        int senderId;
        int type;
        if (!int.TryParse(splits[0], out senderId) || !int.TryParse(splits[1], out type))
        {
            return;
        }
        if (type == 0)
        {
            int emotionId;
            // An id outside the sprite list is dropped here, so the seat's current emotion keeps
            // its timer.
            if (!int.TryParse(splits[2], out emotionId) || emotionId < 0 || emotionId >= lstSpriteEmotion.Count)
            {
                return;
            }
            print("position: " + _position);
            // Stopping the old coroutine keeps its pending hide from cutting the new emotion
            // short, so the new one gets the full TIME_CHAT.
            if (lstThreadChatEmotion[_position] != null)
            {
                StopCoroutine(lstThreadChatEmotion[_position]);
            }
            lstThreadChatEmotion[_position] = StartCoroutine(ShowChatEmotion(emotionId, _position));
        }
        else if (type == 1)
        {
            int quickId;
            if (!int.TryParse(splits[2], out quickId) || quickId < 0 || quickId >= lstQuickChat.Count)
            {
                return;
            }
            // Quick and free text share this slot, so a quick phrase replaces any free text still
            // showing and restarts the timer.
            if (lstThreadChatText[_position] != null)
            {
                StopCoroutine(lstThreadChatText[_position]);
            }
            lstThreadChatText[_position] = StartCoroutine(ShowChatQuick(quickId, _position));
        }
        else if (type == 2)
        {
            string freeMsg = splits[2];
            if (lstThreadChatText[_position] != null)
            {
                StopCoroutine(lstThreadChatText[_position]);
            }
            lstThreadChatText[_position] = StartCoroutine(ShowChatFree(freeMsg, _position));
        }
    }

    private IEnumerator ShowChatEmotion(int _index, int _position)
    {
        if (_index > -1 && _index < lstSpriteEmotion.Count)
        {
            lstObjChatEmotion[_position].gameObject.SetActive(true);
            lstObjChatEmotion[_position].sprite = GetSprite(_index);

            // Pauses whichever emotion punch was started last, then resets this image to unit
            // scale so the new punch starts from rest size.
            if (twChatEmotion != null)
            {
                twChatEmotion.Pause();
                lstObjChatEmotion[_position].transform.localScale = Vector3.one;
            }

            // A 10% punch lasting one second, looped three times, which runs about as long as
            // TIME_CHAT.
            twChatEmotion = lstObjChatEmotion[_position].transform
                .DOPunchScale(new Vector3(0.1f, 0.1f, 1), 1f, 1, 1)
                .SetLoops(3);

            yield return new WaitForSeconds(TIME_CHAT);
            HideChatEmotion(_position);
        }
    }

    private void HideChatEmotion(int _position)
    {
        lstObjChatEmotion[_position].gameObject.SetActive(false);
    }

    private IEnumerator ShowChatQuick(int _index, int _position)
    {
        if (_index > -1 && _index < lstQuickChat.Count)
        {
            lstObjChatText[_position].gameObject.SetActive(true);
            lstObjChatText[_position].text = GetText(_index);
            yield return new WaitForSeconds(TIME_CHAT);
            HideChatQuick(_position);
        }
    }

    public void HideChatQuick(int _position)
    {
        lstObjChatText[_position].gameObject.SetActive(false);
    }

    private IEnumerator ShowChatFree(string _msg, int _position)
    {
        lstObjChatText[_position].gameObject.SetActive(true);
        lstObjChatText[_position].text = _msg;
        yield return new WaitForSeconds(TIME_CHAT);
        HideChatFree(_position);
    }

    public void HideChatFree(int _position)
    {
        lstObjChatText[_position].gameObject.SetActive(false);
    }

    private void BtnCloseOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        Hide();
    }

    void Wait(BaseCallBack.onCallBack _callBack, float _time = TIME_CHAT)
    {
        StartCoroutine(WaitThread(_time, _callBack));
    }

    IEnumerator WaitThread(float _time, BaseCallBack.onCallBack _callBack)
    {
        yield return new WaitForSeconds(_time);
        _callBack();
    }

    Sprite GetSprite(int _index)
    {
        return lstSpriteEmotion[_index];
    }

    string GetText(int _index)
    {
        // Out-of-range indices fall back to "..." instead of throwing.
        if (_index >= 0 && _index < lstQuickChat.Count)
        {
            return lstQuickChat[_index];
        }
        return "...";
    }

    public void OnResponsePublicMessage(string _msg)
    {

    }
}
