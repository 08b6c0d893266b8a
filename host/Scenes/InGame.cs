/*
 * Builds the popups that every table scene shares, under a parent the caller gives, and returns
 * each manager component: the chat picker with an emoticon and a text slot for each seat, the
 * invite list with its row prefab, the settings popup tagged Module, and the Cancel/OK confirm
 * popup. Each method creates its children by name before it adds or hands over the manager, so
 * those names must match what the managers look up. Only Chat depends on its caller's input: the
 * order of the seat array decides which index each seat gets in the chat lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The popups every table scene holds: chat, invite, in-game settings and the confirm popup.
    /// </summary>
    public static class InGame
    {
        /// <summary>
        /// The chat picker, with an emoticon and a text bubble above each seat (index = seat position).
        /// </summary>
        public static PopupChatManager Chat(Transform _parent, Transform[] _seats, int _emotions = 8)
        {
            GameObject go = B.Obj("PopupChat", _parent);
            B.Button("btnChat", go.transform, "Chat");
            GameObject popupChat = B.Obj("popupChat", go.transform);
            B.Button("btnClose", popupChat.transform);
            ToggleGroup group = B.Add<ToggleGroup>("tabs", popupChat.transform);
            B.Toggle("toggleEmotion", group.transform, true, group);
            B.Toggle("toggleQuick", group.transform, false, group);
            Transform emotions = B.Obj("panelEmotion", popupChat.transform).transform;
            Transform trsfEmotionParent = B.Obj("trsfEmotionParent", emotions).transform;
            // The same _emotions count is later passed when the emotion sprites are requested, so
            // button i and sprite i line up. With the default of 8, the buttons are Emotion0
            // through Emotion7.
            for (int i = 0; i < _emotions; i++)
                Item("Emotion" + i, trsfEmotionParent).gameObject.AddComponent<Image>();
            // panelQuick gets a false flag and panelEmotion gets none, which matches toggleEmotion
            // being passed true and toggleQuick false.
            Transform quick = B.Obj("panelQuick", popupChat.transform, false).transform;
            Transform trsfQuickParent = B.Obj("trsfQuickParent", quick).transform;
            // The ten quick-message slots are a fixed count and do not follow _emotions.
            for (int i = 0; i < 10; i++)
                Item("Quick" + i, trsfQuickParent);
            B.Input("inputChat", popupChat.transform);
            B.Button("btnSendChat", popupChat.transform, "Gửi");

            // Both lists are filled in _seats order, so index i in either list always belongs to
            // _seats[i]. For example, with the player seat first, index 0 is the local seat.
            List<Image> emotionsAtSeats = new List<Image>();
            List<Text> textsAtSeats = new List<Text>();
            foreach (Transform seat in _seats)
            {
                emotionsAtSeats.Add(B.Image("imgChatEmotion", seat, false));
                textsAtSeats.Add(B.Text("txtChat", seat));
                // Count - 1 is the text just appended, so only this seat's text is switched off.
                textsAtSeats[textsAtSeats.Count - 1].gameObject.SetActive(false);
            }
            // The manager is added only after every named child exists, and the seat lists are
            // handed over by their field names before the final B.Wire.
            PopupChatManager chat = go.AddComponent<PopupChatManager>();
            B.Set(chat, "trsfEmotionParent", trsfEmotionParent);
            B.Set(chat, "trsfQuickParent", trsfQuickParent);
            B.Set(chat, "lstObjChatEmotion", emotionsAtSeats);
            B.Set(chat, "lstObjChatText", textsAtSeats);
            B.Set(chat, "lstSpriteEmotion", new List<Sprite>(B.Sprites("Emotion", _emotions)));
            return B.Wire(chat);
        }

        /// <summary>
        /// This reads the label from child 0 of the new button, so it relies on that child holding
        /// a Text. Each item is returned with its button and label already handed to ItemIdView.
        /// </summary>
        private static ItemIdView Item(string _name, Transform _parent)
        {
            Button btn = B.Button(_name, _parent);
            ItemIdView item = btn.gameObject.AddComponent<ItemIdView>();
            B.Set(item, "btn", btn);
            B.Set(item, "txtLabel", btn.transform.GetChild(0).GetComponent<Text>());
            return item;
        }

        /// <summary>
        /// The list of online players to invite, with its row prefab.
        /// </summary>
        public static PopupInviteManager Invite(Transform _parent)
        {
            PopupInviteManager invite = B.Add<PopupInviteManager>("PopupInvite", _parent);
            Transform panel = B.Obj("panel", invite.transform, false).transform;
            B.Obj("trsfItemParent", panel);
            B.Button("btnClose", panel, "Đóng");
            // The row is built under the prefab holder, not inside the popup. Its Button is added
            // here and handed over as btn, and the popup then receives the row's GameObject as
            // objItemPlayer.
            ItemPlayerInviteView row = B.Add<ItemPlayerInviteView>("objItemPlayer", B.Prefabs());
            B.Set(row, "btn", row.gameObject.AddComponent<Button>());
            B.Text("txtName", row.transform);
            B.Text("txtChip", row.transform);
            B.Image("imgAvatar", row.transform);
            B.Image("imgBorderAvt", row.transform);
            B.Wire(row);
            B.Set(invite, "objItemPlayer", row.gameObject);
            return B.Wire(invite);
        }

        /// <summary>
        /// The in-game settings, on the object tagged Module that receives the ping.
        /// </summary>
        public static PopupModuleInGameManager Module(Transform _parent)
        {
            GameObject go = B.Obj("PopupModule", _parent);
            // The root carries the Module tag so that it can be found by tag rather than by
            // reference.
            go.tag = "Module";
            B.Button("btnModule", go.transform, "Cài đặt");
            // The two wifi objects and the panel all start with a false flag; only the btnModule
            // button has none.
            B.Obj("wifi1", go.transform, false);
            B.Obj("wifi2", go.transform, false);
            Transform panel = B.Obj("panel", go.transform, false).transform;
            // Each toggle-style button gets an On child and an Off child, first under btnSound and
            // then under btnInvited.
            Button sound = B.Button("btnSound", panel, "Âm thanh");
            B.Obj("SoundOn", sound.transform);
            B.Obj("SoundOff", sound.transform);
            Button invited = B.Button("btnInvited", panel, "Lời mời");
            B.Obj("InvitedOn", invited.transform);
            B.Obj("InvitedOff", invited.transform);
            B.Button("btnClose", panel, "Đóng");
            return B.Wire(go.AddComponent<PopupModuleInGameManager>());
        }

        /// <summary>
        /// The confirm popup with Cancel and OK.
        /// </summary>
        public static PopupFullManager Full(Transform _parent)
        {
            // The title, content and both buttons all sit under one panel, which the root manager
            // owns.
            PopupFullManager full = B.Add<PopupFullManager>("PopupFull", _parent);
            Transform panel = B.Obj("panel", full.transform).transform;
            B.Text("txtTitle", panel);
            B.Text("txtContent", panel);
            B.Button("btnCancel", panel, "Hủy");
            B.Button("btnOk", panel, "Đồng ý");
            return B.Wire(full);
        }
    }
}
