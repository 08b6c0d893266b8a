/*
 * Builds the Phom table scene. It first creates the controller, so that the table buttons and the
 * move buttons can bind to its methods by name. It then builds the card prefab and a deck that
 * uses it, one local seat, and three opponent seats through the shared Seat layout helper. The
 * shared in-game popups come last, and their managers are handed to the controller together with
 * the enemy list and the turn time. At places each element by local position, and CardNames
 * renames the deck's cards at Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What PhomScene holds: the table texts and buttons, the deck with the card prefab, the local seat (hand with
    /// three meld borders, six move buttons), three opponent seats, the in-game popups and the controller.
    /// </summary>
    public static class PhomScene
    {
        public static void Build()
        {
            Transform canvas = B.Obj("Canvas").transform;
            GameObject go = B.Obj("GameController");
            go.tag = "GameController";
            PhomRoomController controller = go.AddComponent<PhomRoomController>();

            // Positions are local to the canvas, with the room id and the bet text stacked 30
            // apart at the top left.
            At(B.Text("roomIdText", canvas), -560, 330);
            At(B.Text("bettingMoneyText", canvas), -560, 300);
            B.Text("countDownText", B.Obj("statusTextObject", canvas, false).transform);
            // These persistent listeners bind methods by name, so ExitGame and BtnInviteOnClick
            // must exist on PhomRoomController.
            At(B.Button("btnExit", canvas, "Thoát"), 600, 330).onClick.AddPersistentListener(controller, "ExitGame");
            At(B.Button("btnInvite", canvas, "Mời"), 600, 280).onClick.AddPersistentListener(controller, "BtnInviteOnClick");

            PhomCard card = B.Add<PhomCard>("Card", B.Prefabs());
            card.gameObject.AddComponent<Image>();
            card.gameObject.AddComponent<Button>().onClick.AddPersistentListener(card, "OnSelect");
            // Child 7 is the tint laid over the card (eaten, discarded).
            foreach (string part in new[] { "ValueImage", "UpperTypeImage", "MainTypeImage", "BackgroundImage", "MeldMarkImg", "Frame", "Shadow", "Tint" })
                B.Image(part, card.transform, part != "MeldMarkImg");
            B.Wire(card);
            B.Image("SingleCardBack", B.Prefabs());
            PhomDeck deck = At(B.Add<PhomDeck>("Deck", canvas), 0, 40);
            B.Set(deck, "cardObject", card);
            // The sprite counts are 13 values, 4 suits, 4 main suit images and 3 face cards.
            B.Set(deck, "ValueSprites", B.Sprites("Value", 13));
            B.Set(deck, "upperSprites", B.Sprites("Suit", 4));
            B.Set(deck, "mainSprites", B.Sprites("Main", 4));
            B.Set(deck, "jqkSprites", B.Sprites("Face", 3));
            deck.gameObject.AddComponent<CardNames>();
            B.Add<EndGameSprites>("EndGameSprites", canvas).Sprites = B.Sprites("EndGame", 9);

            // The local seat is at (0, -250), with its info at (-540, 0), its hand at (0, -60),
            // its discard at (-250, 110) and its laid-down zones at (150, 150) and (150, 100).
            PhomPlayerSlot player = Seat<PhomPlayerSlot>("PlayerSlot", canvas, 0, -250, -540, 0, 0, -60, -250, 110, 150, 150);
            // HandZone exists only because Seat created it, so this Find must come after Seat.
            Transform hand = player.transform.Find("HandZone");
            GameObject[] borders = new GameObject[3];
            for (int i = 0; i < 3; i++)
                borders[i] = B.Image("MeldBorder" + i, hand, false).gameObject;
            B.Set(player, "MeldBorders", borders);
            Transform buttons = At(B.Obj("ButtonsZone", player.transform, false), 0, 90).transform;
            // labels holds pairs of object name and caption, so button i reads labels[2 * i] and
            // labels[2 * i + 1] and binds methods[i]. For example, i = 2 gives btnDiscard with
            // RequestDiscardCard. Adding a button means extending both arrays and the loop count.
            string[] labels = { "btnDraw", "Bốc", "btnEat", "Ăn", "btnDiscard", "Đánh", "btnLayDown", "Hạ", "btnSend", "Gửi", "btnChooseMeld", "Chọn phỏm" };
            string[] methods = { "RequestDrawCard", "RequestEatCard", "RequestDiscardCard", "RequestLayDownCards", "RequestSendCards", "RequestChooseMeld" };
            for (int i = 0; i < 6; i++)
                B.Button(labels[2 * i], buttons, labels[2 * i + 1], false).onClick.AddPersistentListener(controller, methods[i]);
            B.Wire(player);

            // SlotIndex 0 and 2 are the side seats (cards in columns), 1 the seat opposite (cards in a row).
            List<PhomEnemySlot> enemies = new List<PhomEnemySlot>
            {
                Seat<PhomEnemySlot>("EnemySlot0", canvas, 540, 40, 0, 0, -90, 0, -200, -60, -260, 60),
                Seat<PhomEnemySlot>("EnemySlot1", canvas, 0, 280, -160, 0, 0, -10, -100, -90, 80, -80),
                Seat<PhomEnemySlot>("EnemySlot2", canvas, -540, 40, 0, 0, 90, 0, 120, -60, 120, 60)
            };
            // Slot i gets SlotIndex i, matching its position in the enemies list that is handed to
            // the controller.
            for (int i = 0; i < 3; i++)
            {
                enemies[i].SlotIndex = i;
                B.Obj("enemyInfo", enemies[i].transform, false);
                // EatenZone is placed at the same local position as the seat's HandZone.
                B.Obj("EatenZone", enemies[i].transform).transform.localPosition = enemies[i].transform.Find("HandZone").localPosition;
                B.Wire(enemies[i]);
            }

            // The seat order is the player first, then enemies 0 to 2, and this order becomes the
            // index into the chat's per-seat lists.
            InGame.Chat(canvas, new[] { player.transform, enemies[0].transform, enemies[1].transform, enemies[2].transform });
            B.Set(controller, "popupInvite", InGame.Invite(canvas));
            InGame.Module(canvas);
            B.Set(controller, "popupFullAlert", InGame.Full(canvas));
            B.Set(controller, "popupAlert", LoginScene.PopupAlert("PopupAlert", canvas));
            B.Set(controller, "EnemySlots", enemies);
            // TurnTime is handed over as 15000.
            B.Set(controller, "TurnTime", 15000);
            B.Wire(controller);
        }

        /// <summary>
        /// A seat at (x, y) with its info at (ix, iy) and its hand, discard and laid-down zones at the given offsets.
        /// </summary>
        private static T Seat<T>(string _name, Transform _parent, float x, float y, float ix, float iy, float hx, float hy,
            float dx, float dy, float lx, float ly) where T : PhomSlot
        {
            // All the offsets below are relative to the slot itself, because every child is
            // created under t.
            T slot = At(B.Add<T>(_name, _parent), x, y);
            Transform t = slot.transform;
            At(B.Image("Avatar", t, false), ix, iy);
            At(B.Image("AvatarBorder", t, false), ix, iy);
            At(B.Text("UserName", t), ix, iy - 70).gameObject.SetActive(false);
            // GoldObject gets true only for the local player's slot and false for the opponents.
            GameObject gold = At(B.Obj("GoldObject", t, slot is PhomPlayerSlot), ix, iy - 100);
            B.Text("Gold", gold.transform).gameObject.SetActive(false);
            // Fill is created inside TimerImage, so it moves with the timer.
            B.Image("Fill", At(B.Image("TimerImage", t, false), ix, iy).transform);
            // The round-starter mark sits 50 up and 50 right of the avatar, while the status,
            // score and money texts stack above it at +80, +110 and +40.
            At(B.Image("RoundStarterImage", t, false), ix + 50, iy + 50);
            At(B.Text("StatusText", t), ix, iy + 80);
            At(B.Text("Score", t), ix, iy + 110).gameObject.SetActive(false);
            At(B.Text("ChangedMoney", t), ix, iy + 40);
            At(B.Obj("StartGoUpPoint", t), ix, iy + 40);
            At(B.Image("EndGameImage", t, false), ix, iy);
            At(B.Image("EndGameSpecial", t, false), ix, iy);
            At(B.Obj("HandZone", t), hx, hy);
            At(B.Obj("DiscardZone", t), dx, dy);
            At(B.Obj("UpperLayDownZone", t), lx, ly);
            // The lower laid-down zone always sits 50 below the upper one.
            At(B.Obj("LowerLayDownZone", t), lx, ly - 50);
            return slot;
        }

        private static T At<T>(T _obj, float x, float y) where T : Object
        {
            // The Transform is taken from a GameObject or a Component, so one helper can place
            // buttons, texts, images and objects alike.
            Transform t = _obj is GameObject ? (_obj as GameObject).transform : (_obj as Component).transform;
            // Only x and y are given, so z is 0.
            t.localPosition = new Vector3(x, y);
            return _obj;
        }

        /// <summary>
        /// Names each card of the deck "Card" + its id, so that a click can pick one card as a touch does.
        /// </summary>
        private class CardNames : MonoBehaviour
        {
            private void Start()
            {
                // The renaming runs at Start and uses each card's Id. For example, a card with Id
                // 12 is named Card12.
                foreach (PhomCard card in GetComponent<PhomDeck>().Cards)
                    card.name = "Card" + card.Id;
            }
        }
    }
}
