/*
 * Builds the Tài Xỉu scene. It creates 22 bet-place buttons and six chip buttons, each of which
 * passes itself to a handler on TaiXiuRoomController. It also creates a chip manager and chip
 * prefab, the anchor points for the dice and for the other players, the player panel, a history
 * popup with a row prefab, and the gray and message panels. The controller's public lists are
 * filled directly, and the alert popup is handed over by name before the final B.Wire. Clickable
 * and Points are the local helpers that place objects by local position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What TaiXiuScene holds: the table with its 22 bet places (0 small, 1 big, 2..7 faces 1..6, 8..21 sums 4..17),
    /// the six chip buttons (1K..500K), dice, seats of the other players, the player's panel, history, message and
    /// gray panels, the alert and in-game settings popups, and the controller.
    /// </summary>
    public static class TaiXiuScene
    {
        public static void Build()
        {
            Transform canvas = B.Obj("Canvas").transform;
            GameObject controller = B.Obj("GameController");
            controller.tag = "GameController";
            TaiXiuRoomController tx = controller.AddComponent<TaiXiuRoomController>();

            Transform table = B.Obj("Table", canvas).transform;
            List<Button> places = new List<Button>();
            for (int k = 0; k < 22; k++)
            {
                // Index 0 is XỈU and 1 is TÀI. Indices 2 to 7 are faces k - 1, so k = 2 gives
                // Mat1. Indices 8 to 21 are sums k - 4, so k = 8 gives Tong4 and k = 21 gives
                // Tong17.
                string label = k == 0 ? "XỈU" : k == 1 ? "TÀI" : k < 8 ? (k - 1).ToString() : (k - 4).ToString();
                string name = k == 0 ? "Xiu" : k == 1 ? "Tai" : k < 8 ? "Mat" + (k - 1) : "Tong" + (k - 4);
                // The small and big places sit at x = ∓300, y = 100. The faces are 100 apart at y
                // = 0, from -150 to 350. The sums are 60 apart at y = -100, from -420 to 360.
                Vector3 pos = k < 2 ? new Vector3(k == 0 ? -300 : 300, 100) : k < 8 ? new Vector3(-350 + 100 * k, 0) : new Vector3(-420 + 60 * (k - 8), -100);
                Button place = Clickable(name, table, pos, tx, "OnBetTypeButtonClick");
                // The hidden Type text holds k - 1, which gives -1 for Xỉu, 0 for Tài, 1 to 6 for
                // the faces and 7 to 20 for the sums.
                B.Text("Type", place.transform, (k - 1).ToString()).gameObject.SetActive(false);
                B.Text("Label", place.transform, label);
                B.Obj("Highlight", place.transform, false);
                B.Obj("Chips", place.transform);
                places.Add(place);
            }

            TaiXiuBetChipManager chips = B.Add<TaiXiuBetChipManager>("BetChipManager", canvas);
            // Six chip sprites are requested, because chip button i below reads ChipSprites[i] for
            // i from 0 to 5.
            chips.ChipSprites = B.Sprites("Chip", 6);
            TaiXiuBetChip chip = B.Add<TaiXiuBetChip>("Chip", B.Prefabs());
            chip.Icon = chip.gameObject.AddComponent<Image>();
            chip.Label = B.Text("Label", chip.transform);
            chips.ChipPrefab = chip;

            Transform chipBar = B.Obj("Chips", canvas).transform;
            List<Button> chipButtons = new List<Button>();
            for (int i = 0; i < 6; i++)
            {
                string text = TXUtil.ConvertIndexToChipText(i);
                // Each chip button is named "Chip" plus the text for its index and spaced 100
                // apart from x = -250.
                Button btn = Clickable("Chip" + text, chipBar, new Vector3(-250 + 100 * i, -250), tx, "OnBetMoneyButtonClick");
                B.Add<Image>("Icon", btn.transform).sprite = chips.ChipSprites[i];
                B.Text("Label", btn.transform, text);
                B.Obj("Mask", btn.transform);
                chipButtons.Add(btn);
            }

            // The dice roll points are at x = -60, 0 and 60. The result points are 30 apart,
            // higher up. Other players alternate between left and right, one row every two places;
            // for example, i = 5 gives (450, 10).
            B.Set(tx, "DiceRollPoints", Points("DiceRollPoints", canvas, 3, i => new Vector3(-60 + 60 * i, 220)));
            B.Set(tx, "DiceResultPoints", Points("DiceResultPoints", canvas, 3, i => new Vector3(-30 + 30 * i, 320)));
            B.Set(tx, "OtherPlayerPlaces", Points("OtherPlayerPlaces", canvas, 8, i => new Vector3(i % 2 == 0 ? -450 : 450, 250 - 120 * (i / 2))));
            for (int i = 1; i <= 3; i++)
                B.Image("Dice" + i, canvas, false);
            B.Text("Timer", canvas).gameObject.SetActive(false);

            Transform player = B.Obj("Player", canvas).transform;
            B.Image("PlayerAvatar", player);
            B.Image("PlayerAvatarBorder", player);
            B.Text("PlayerName", player);
            B.Text("PlayerChip", player);
            B.Text("BettedMoney", player);
            B.Text("WinMoney", player).transform.localPosition = new Vector3(0, -350);
            // The caption is written into the Text at child 0 of the button.
            B.Button("btnHistory", canvas, tx, "OnHistoryButtonClick").transform.GetChild(0).GetComponent<Text>().text = "Lịch sử";
            B.Button("btnExit", canvas, tx, "OnExitClick").transform.GetChild(0).GetComponent<Text>().text = "Thoát";

            TaiXiuHistoryManager history = B.Add<TaiXiuHistoryManager>("History", canvas);
            history.Panel = B.Obj("HistoryPopupPanel", history.transform, false);
            history.Rows = B.Obj("Rows", history.Panel.transform).transform;
            Transform row = B.Obj("Row", B.Prefabs()).transform;
            for (int i = 1; i <= 3; i++)
                B.Add<Image>("Dice" + i, row);
            B.Text("Sum", row);
            B.Text("Result", row);
            history.RowPrefab = row.gameObject;
            // The same dice sprites are given to both the history popup and the controller.
            Sprite[] dice = B.Sprites("Dice", 6);
            history.DiceSprites = dice;

            B.Obj("GrayPanel", canvas, false);
            B.Text("Text", B.Obj("MessagePanel", canvas, false).transform);
            InGame.Module(canvas);

            // These lists are assigned straight to public fields in the same order they were
            // built, so index k in BetTypeButtons is bet place k.
            tx.BetButtons = chipButtons;
            tx.BetTypeButtons = places;
            tx.DiceSprites = dice;
            B.Set(tx, "popupAlert", LoginScene.PopupAlert("PopupAlert", canvas));
            B.Wire(tx);
        }

        // A button whose Inspector-wired click passes the button itself to the controller.
        private static Button Clickable(string _name, Transform _parent, Vector3 _pos, Object _target, string _method)
        {
            // The root gets an Image before its Button is added.
            GameObject go = B.Obj(_name, _parent);
            go.transform.localPosition = _pos;
            go.AddComponent<Image>();
            Button btn = go.AddComponent<Button>();
            // The button itself is passed as the listener's argument, so one handler can tell
            // which place or chip was clicked.
            btn.onClick.AddPersistentListener(_target, _method, btn);
            return btn;
        }

        private static GameObject[] Points(string _name, Transform _parent, int _count, System.Func<int, Vector3> _pos)
        {
            Transform holder = B.Obj(_name, _parent).transform;
            GameObject[] points = new GameObject[_count];
            for (int i = 0; i < _count; i++)
            {
                // The children are named _name plus their index and placed at _pos(i) inside a
                // holder that shares _name.
                points[i] = B.Obj(_name + i, holder);
                points[i].transform.localPosition = _pos(i);
            }
            return points;
        }
    }
}
