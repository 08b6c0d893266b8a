/*
 * Lists players that can be invited, built from a packet string, and forwards a tapped player's id
 * to the object tagged GameController. ShowItems reuses existing row objects, creates more when
 * needed and destroys the surplus, while lstId keeps the ids in row order so a click can find its
 * row. Init wires the close button, and Show stores the close callback only the first time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupInviteManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private GameObject objItemPlayer;

    [SerializeField]
    private Transform trsfItemParent;

    [SerializeField]
    private Button btnClose;

    private BaseCallBack.onCallBack _closeOnClick;

    /// <summary>
    /// Ids in the same order as the child rows; rebuilt on each ShowItems call.
    /// </summary>
    private List<int> lstId;

    public void Init()
    {
        this.btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(this.CloseOnClick));
    }

    private void CloseOnClick()
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        this._closeOnClick();
    }

    private void ItemChildOnClick(int _id)
    {
        SoundManager.PlaySound("Sounds/Common/Click");
        // The row is found by the id's position in lstId, which matches the child index when rows
        // and ids were built together.
        int index = this.lstId.IndexOf(_id);
        if (index > -1 && index < this.trsfItemParent.childCount)
        {
            UnityEngine.Object.Destroy(this.trsfItemParent.GetChild(index).gameObject);
            this.lstId.Remove(_id);
        }
        // The id is sent whether or not a row was found.
        GameObject.FindGameObjectWithTag("GameController").SendMessage("ItemPlayerInviteOnClick", _id);
    }

    public void Show(BaseCallBack.onCallBack _callBack, BaseCallBack.onCallBack _close)
    {
        this.panel.SetActive(true);
        // Only the first close callback is kept; later calls leave it as it is.
        if (this._closeOnClick == null)
        {
            this._closeOnClick = _close;
        }
    }

    public void ShowItems(GamePacket _packet)
    {
        string data = _packet.GetString("ul");
        // An empty list clears the rows from the last call and returns early.
        if (string.IsNullOrEmpty(data))
        {
            this.ClearAllitem();
            return;
        }
        // Players are separated by '$' and each player's fields by '#': id, avatar, chip, name and
        // VIP, so "7#a1#500#p#2" gives id 7, chip 500 and VIP 2.
        string[] players = data.Split(new char[]
		{
			'$'
		});
        this.lstId = new List<int>();
        for (int i = 0; i < players.Length; i++)
        {
            ItemPlayerInviteView itemPlayerInviteView;
            if (i < this.trsfItemParent.childCount)
            {
                itemPlayerInviteView = this.trsfItemParent.GetChild(i).GetComponent<ItemPlayerInviteView>();
            }
            else
            {
                GameObject itemObject = UnityEngine.Object.Instantiate<GameObject>(this.objItemPlayer);
                itemObject.transform.SetParent(this.trsfItemParent);
                itemObject.transform.localScale = Vector3.one;
                itemPlayerInviteView = itemObject.GetComponent<ItemPlayerInviteView>();
            }
            string[] fields = players[i].Split(new char[]
			{
				'#'
			});
            int id = int.Parse(fields[0]);
            string avatar = fields[1];
            long chip = long.Parse(fields[2]);
            string name = fields[3];
            int vip = int.Parse(fields[4]);
            // Every other row, from row 1, is odd.
            itemPlayerInviteView.Init(i % 2 == 1, id, avatar, name, chip, vip, new BaseCallBack.onCallBackInt(this.ItemChildOnClick));
            this.lstId.Add(id);
        }
        // Destroys rows past the last one used; with 5 old rows and 3 players, rows 3 and 4 go.
        this.ClearAllitem(players.Length);
    }

    public void Hide()
    {
        this.panel.SetActive(false);
    }

    public void ClearAllitem(int _indexFrom = 0)
    {
        for (int i = _indexFrom; i < this.trsfItemParent.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.trsfItemParent.GetChild(i).gameObject);
        }
    }
}
