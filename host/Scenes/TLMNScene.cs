/*
 * Builds the Tiến Lên table scene around a TLMNRoomController. The table texts and piles, the deck
 * and its card prefab, the local seat with its move buttons, and three enemy seats are created,
 * and each seat is given the controller. The shared in-game popups follow. The settings popup also
 * gets a PopupModuleManager, so that the controller's ShowSetting and Module reference use the
 * same object. The controller receives every reference last, after all of them exist. Sprites are
 * fetched by name through Named, so their order is set by the name lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What TLMNScene holds: the Tiến Lên table with its controller, the local seat and the three enemy seats
    /// (Enemy1 right, Enemy2 top, Enemy3 left, in turn order), the deck with its card prefab, the table piles and
    /// the in-game popups.
    /// </summary>
    public static class TLMNScene
    {
        public static void Build()
        {
            Transform canvas = B.Obj("Canvas").transform;
            GameObject go = B.Obj("GameController");
            go.tag = "GameController";
            TLMNRoomController rc = go.AddComponent<TLMNRoomController>();

            Transform table = B.Obj("Table", canvas).transform;
            B.Text("roomIdText", table);
            B.Text("bettingMoneyText", table);
            // Only the Text component is disabled here; its GameObject stays active.
            B.Text("waitingFourPairText", table).enabled = false;
            Transform status = B.Obj("statusTextObject", table, false).transform;
            B.Text("txtStatus", status, "Ván mới bắt đầu sau");
            B.Text("countDownText", status);
            B.Image("cardBack", table);
            B.Obj("sentCardBefore", table);
            B.Obj("sentCardObject", table);
            // The effect and card-type images stay active objects but have their Image components
            // disabled.
            B.Image("effectImage", table).enabled = false;
            B.Image("cardTypeImage", table).enabled = false;

            Deck deck = B.Add<Deck>("deck", table);
            B.Set(deck, "cardObject", CardPrefab());
            // The values run from A to K, and both suit lists use the same four-suit order, so a
            // suit index picks the same suit from each.
            B.Set(deck, "ValueSprites", Named("A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"));
            B.Set(deck, "upperSprites", Named("♠", "♣", "♦", "♥"));
            B.Set(deck, "mainSprites", Named("♠", "♣", "♦", "♥"));
            B.Set(deck, "jqkSprites", Named("FaceJ", "FaceQ", "FaceK"));

            TLMNPlayer player = Seat<TLMNPlayer>("Player", canvas, rc);
            Transform buttons = B.Obj("buttonsGroup", player.transform, false).transform;
            Button("btnSendCard", buttons, "Đánh", rc, "RequestSendCard");
            Button("passBtn", buttons, "Bỏ lượt", rc, "RequestPass");
            // The quick-unselect button is placed directly on the player seat rather than in
            // buttonsGroup, and it starts inactive.
            Button("quickUnselectBtn", player.transform, "Bỏ chọn", rc, "QuickUnselectCards").gameObject.SetActive(false);
            B.Wire(player);

            Transform enemies = B.Obj("Enemies", canvas).transform;
            TLMNEnemyPlayer[] seats = new TLMNEnemyPlayer[3];
            Sprite inviteIcon = B.Sprite("inviteIcon");
            for (int i = 0; i < 3; i++)
            {
                // The names run Enemy1 to Enemy3 while the array index runs 0 to 2.
                seats[i] = Seat<TLMNEnemyPlayer>("Enemy" + (i + 1), enemies, rc);
                // avatar is read as soon as Seat returns, so it must already be set at this point.
                // Each enemy avatar becomes clickable and starts showing the invite icon, which is
                // also handed over as inviteIcon.
                seats[i].avatar.gameObject.AddComponent<Button>();
                seats[i].avatar.sprite = inviteIcon;
                B.Set(seats[i], "inviteIcon", inviteIcon);
            }

            Button("btnExit", canvas, "Thoát", rc, "ExitGame");
            Button("btnInvite", canvas, "Mời", rc, "BtnInviteOnClick");
            PopupChatManager chat = InGame.Chat(canvas, new[] { player.transform, seats[0].transform, seats[1].transform, seats[2].transform });
            PopupModuleInGameManager module = InGame.Module(canvas);
            // The settings button opens the in-game settings; the Module popup the controller shows shares its
            // panel and buttons, which the in-game manager wires.
            ((Button)B.Get(module, "btnModule")).onClick.AddPersistentListener(rc, "ShowSetting");
            // A second manager is added to the same settings object, and the controller's Module
            // field receives it.
            B.Set(rc, "Module", B.Wire(module.gameObject.AddComponent<PopupModuleManager>()));
            B.Set(rc, "popupInvite", InGame.Invite(canvas));
            B.Set(rc, "popupFullAlert", InGame.Full(canvas));
            B.Set(rc, "popupAlert", LoginScene.PopupAlert("PopupAlert", canvas));
            // The controller receives the chat's own btnChat object, read back from the chat
            // manager.
            B.Set(rc, "btnChat", B.Get(chat, "btnChat"));
            B.Set(rc, "player", player);
            B.Set(rc, "enemies", seats);
            // A serialized list loads empty, never null.
            B.Set(rc, "currentCards", new List<Card>());
            // The four rank sprites are taken in the order Nhat, Nhi, Ba, Bet.
            B.Set(rc, "rankSprite", Named("Nhat", "Nhi", "Ba", "Bet"));
            B.Set(rc, "cardTypeSprites", Named("3DoiThong", "TuQuy", "4DoiThong", "ToiTrang11", "ToiTrang12", "ToiTrang13", "ToiTrang14", "Cong"));
            B.Wire(rc);
        }

        private static T Seat<T>(string _name, Transform _parent, TLMNRoomController _rc) where T : TLMNBasePlayer
        {
            T seat = B.Add<T>(_name, _parent);
            // An enemy keeps its name and gold inside an enemyInfo group with a false flag, while
            // the local player keeps them directly on the seat.
            Transform info = seat is TLMNEnemyPlayer ? B.Obj("enemyInfo", seat.transform, false).transform : seat.transform;
            B.Text("displayName", info);
            B.Text("gold", info);
            B.Image("avatar", seat.transform);
            B.Image("avatarBoder", seat.transform);
            // timerImage is created inside timerBackground, which has a false flag.
            B.Image("timerImage", B.Image("timerBackground", seat.transform, false).transform);
            B.Obj("cardGroup", seat.transform);
            B.Image("sampleCard", seat.transform);
            B.Text("moneyText", seat.transform);
            B.Image("rankImage", seat.transform).enabled = false;
            B.Image("immediateWinImage", seat.transform, false);
            // Each seat receives the controller before B.Wire runs.
            B.Set(seat, "controller", _rc);
            return B.Wire(seat);
        }

        /// <summary>
        /// The card: its background Image and the click that picks it on the root, then the value, small suit and
        /// main suit images as children 0-2.
        /// </summary>
        private static Card CardPrefab()
        {
            GameObject go = B.Obj("Card", B.Prefabs());
            Image background = go.AddComponent<Image>();
            background.sprite = B.Sprite("Card");
            Card card = go.AddComponent<Card>();
            go.AddComponent<Button>().onClick.AddPersistentListener(card, "OnSelect");
            B.Image("ValueImage", go.transform);
            B.Image("UpperTypeImage", go.transform);
            B.Image("MainTypeImage", go.transform);
            // The background is on the root, not a child, so it is handed over explicitly as
            // BackgroundImage.
            B.Set(card, "BackgroundImage", background);
            return B.Wire(card);
        }

        /// <summary>
        /// This method shares its name with the Button type, so every Button(...) call inside this
        /// class reaches this helper. It creates the button and binds _method on _target as a
        /// persistent listener.
        /// </summary>
        private static Button Button(string _name, Transform _parent, string _label, Object _target, string _method)
        {
            Button btn = B.Button(_name, _parent, _label);
            btn.onClick.AddPersistentListener(_target, _method);
            return btn;
        }

        /// <summary>
        /// Sprites come back in the order of the names given, and an empty list of names gives an
        /// empty array.
        /// </summary>
        private static Sprite[] Named(params string[] _names)
        {
            Sprite[] sprs = new Sprite[_names.Length];
            for (int i = 0; i < _names.Length; i++)
                sprs[i] = B.Sprite(_names[i]);
            return sprs;
        }
    }
}
