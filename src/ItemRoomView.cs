/*
 * One row in a room list. Init caches the row's components by child position: 0 holds the room id,
 * 1 the host, 2 the bet, 3 the player slots and 4 the lock icon, so it must run before Show. Show
 * fills the row and stores the room id and callback, and a click plays a sound and passes that id
 * to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemRoomView : MonoBehaviour
{
    private Image imgBg;

    private Button btnItemRoom;

    private Text txtRoomId;

    private Text txtHost;

    private Text txtBet;

    private GameObject objLock;

    private Transform trsfParentPlayer;

    private BaseCallBack.onCallBackInt onClick;

    private int roomID;

    private bool isPass;

    public void Init()
    {
        imgBg = GetComponent<Image>();

        btnItemRoom = GetComponent<Button>();
        btnItemRoom.onClick.AddListener(ItemRoomOnClick);

        txtRoomId = transform.GetChild(0).GetComponent<Text>();
        txtHost = transform.GetChild(1).GetComponent<Text>();
        txtBet = transform.GetChild(2).GetComponent<Text>();

        objLock = transform.GetChild(4).gameObject;
        trsfParentPlayer = transform.GetChild(3);

        isPass = false;
    }

    public void Show(ItemRoomInfo _room, bool _indexOdd, bool _isPass, BaseCallBack.onCallBackInt _callBack)
    {
        txtRoomId.text = _room.ID.ToString();
        txtBet.text = _room.Bet.ToString();
        txtHost.text = _room.Host;
        isPass = _isPass;

        for (int i = 0; i < trsfParentPlayer.childCount; i++)
        {
            // A slot is shown while its index is below PlayerMax, and its first child is shown
            // while the index is below PlayerCurrent. With a max of 4 and a current of 2, slots 0
            // to 3 are shown and slots 0 and 1 are filled.
            trsfParentPlayer.GetChild(i).gameObject.SetActive(i < _room.PlayerMax);
            trsfParentPlayer.GetChild(i).GetChild(0).gameObject.SetActive(i < _room.PlayerCurrent);
            // Odd rows get a darker background than even rows. The color is set inside the loop,
            // so it is applied only when the row has at least one slot child.
            imgBg.color = _indexOdd ? new Color(0, 0, 0, .3f) : new Color(0, 0, 0, .1f);
        }

        objLock.SetActive(_isPass);

        roomID = _room.ID;

        onClick = _callBack;
    }

    private void ItemRoomOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // onClick is assigned only by Show, so a click before Show has run has no callback to
        // call.
        onClick(roomID);
    }
}
