/*
 * Builds the Xì Tố table scene in code. It creates a Canvas and a GameController object carrying
 * XTInGameController and a DataHelper child. Then it adds the table view with its bet texts and
 * action buttons, five player seats, and a card view with five hands of five card slots. It
 * finishes with the start countdown, the cheat inputs and the shared in-game popups. Each part is
 * wired after its children exist. The seat transforms are kept for the chat, and the controller is
 * wired last, once every field on it is set.
 */
using ControllerXT;
using HelperXT;
using UnityEngine;
using UnityEngine.UI;
using ViewXT;

namespace Host
{
    /// <summary>
    /// What XiToScene holds: the table panel, five seats (seat 0 is the local player), the cards with the pick panel
    /// and its countdown, the start countdown, the cheat panel, the in-game popups and the controller.
    /// </summary>
    public static class XiToScene
    {
        /// <summary>
        /// Each entry is a name:label pair. Build splits it at ':' and uses part 0 as the button
        /// name and part 1 as its label, so "btnRaise:Tố" gives btnRaise labelled Tố. A label that
        /// contains ':' would be cut short.
        /// </summary>
        private static readonly string[] Buttons = { "btnFold:Úp bài", "btnCheck:Nhường tố", "btnCall:Theo", "btnRaise:Tố", "btnRaiseUp:Tố thêm" };
        /// <summary>
        /// The raise shortcuts are built under objRaiseParent inside objActions, so they are hidden
        /// whenever objActions is.
        /// </summary>
        private static readonly string[] Raises = { "btnRaiseMulti2:x2", "btnRaisePart4:1/4", "btnRaisePart2:1/2", "btnRaiseAll:Tố tất" };

        public static void Build()
        {
            Transform canvas = B.Obj("Canvas").transform;
            GameObject go = B.Obj("GameController");
            go.tag = "GameController";
            XTInGameController controller = go.AddComponent<XTInGameController>();
            B.Add<XTDataHelper>("DataHelper", go.transform);

            XTInGameView view = B.Add<XTInGameView>("View", canvas);
            B.Text("txtRoom", view.transform);
            B.Text("txtBet", view.transform);
            // The table state text starts inactive, like each seat's txtAction, txtValueHandCards
            // and txtChipResult.
            B.Text("txtTableState", view.transform).gameObject.SetActive(false);
            Transform bet = B.Obj("objBetGame", view.transform, false).transform;
            B.Text("txtBetTotal", bet);
            B.Text("txtBetCurrent", bet);
            B.Button("btnStartGame", view.transform, "Bắt đầu");
            Transform actions = B.Obj("objActions", view.transform, false).transform;
            foreach (string b in Buttons)
                B.Button(b.Split(':')[0], actions, b.Split(':')[1]);
            // objRaiseParent is created after the five action buttons, so it is the last child of
            // objActions.
            Transform raises = B.Obj("objRaiseParent", actions, false).transform;
            foreach (string b in Raises)
                B.Button(b.Split(':')[0], raises, b.Split(':')[1]);
            // The invite and exit buttons take the controller and the method names
            // BtnInviteOnClick and ExitOnClick. Label then sets the text of each button's first
            // child.
            Label(B.Button("btnInvite", view.transform, controller, "BtnInviteOnClick")).text = "Mời";
            Label(B.Button("btnExit", view.transform, controller, "ExitOnClick")).text = "Thoát";
            B.Wire(view);

            Transform players = B.Obj("Players", canvas).transform;
            XTPlayerView[] seats = new XTPlayerView[5];
            // seatTrsfs runs in step with seats: index i holds Player i's transform, and
            // InGame.Chat receives it.
            Transform[] seatTrsfs = new Transform[5];
            for (int i = 0; i < 5; i++)
            {
                seats[i] = B.Add<XTPlayerView>("Player" + i, players);
                seatTrsfs[i] = seats[i].transform;
                Transform info = B.Obj("objInfo", seatTrsfs[i], false).transform;
                B.Image("imgAvatar", info);
                B.Image("imgVip", info);
                B.Text("txtName", info);
                B.Text("txtChip", info);
                B.Text("txtAction", info).gameObject.SetActive(false);
                Image timer = B.Image("imgTimer", info, false);
                B.Text("txtTimer", timer.transform);
                B.Text("txtValueHandCards", info).gameObject.SetActive(false);
                // The chip result text carries ItemChipResultAnimation and starts hidden.
                B.Text("txtChipResult", info).gameObject.AddComponent<ItemChipResultAnimation>().gameObject.SetActive(false);
                B.Image("objWin", info, false);
                B.Image("objLose", info, false);
                // Each seat is wired inside the loop, after its own children are created.
                B.Wire(seats[i]);
            }

            XTCardView cards = B.Add<XTCardView>("CardView", canvas);
            B.Obj("trsfDeck", cards.transform);
            Transform[] hands = new Transform[5];
            Transform[] deals = new Transform[5];
            for (int i = 0; i < 5; i++)
            {
                // Hand i holds Card0 to Card4, each an Image slot with imgBack and an imgDark
                // child. One CardDeal image is made per hand, so the scene has 25 slots and five
                // deal images.
                hands[i] = B.Obj("HandCards" + i, cards.transform).transform;
                for (int j = 0; j < 5; j++)
                {
                    Transform slot = B.Add<Image>("Card" + j, hands[i], false).transform;
                    B.Image("imgBack", slot);
                    B.Image("imgDark", slot, false);
                }
                deals[i] = B.Image("CardDeal" + i, cards.transform, false).transform;
            }
            Transform pick = B.Obj("objPickCard", cards.transform, false).transform;
            B.Text("txtPick", pick, "Chọn lá bài để mở");
            // There are exactly two pick buttons, btnPickCard0 and btnPickCard1, set on the card
            // view as one array.
            B.Set(cards, "btnPickCards", new[] { B.Button("btnPickCard0", pick), B.Button("btnPickCard1", pick) });
            // The pick countdown sits inside objPickCard, so it shows and hides with the pick
            // panel.
            XTCountDownPickCard countPick = B.Add<XTCountDownPickCard>("CountDownPickCard", pick, false);
            B.Text("txtTime", countPick.transform);
            B.Wire(countPick);
            // The hand and deal arrays are set only after all five of each are built, and the card
            // view is wired after that.
            B.Set(cards, "trsfHandCards", hands);
            B.Set(cards, "trsfCardDeals", deals);
            B.Wire(cards);

            // The start countdown's time text starts inactive.
            CountDownManager countDown = B.Add<CountDownManager>("CountDown", canvas);
            B.Text("txtTime", countDown.transform).gameObject.SetActive(false);
            B.Wire(countDown);

            Transform cheat = B.Obj("Cheat", canvas).transform;
            // There is one cheat input per seat, inputCardP0 to inputCardP4.
            for (int i = 0; i < 5; i++)
                B.Input("inputCardP" + i, cheat);
            Button btnCheat = B.Button("btnCheat", cheat);
            // The controller receives the cheat button's label Text as txtCheat, not the button
            // itself.
            B.Set(controller, "txtCheat", Label(btnCheat));

            // Chat runs after the seat loop, because it needs the seat transforms built there.
            InGame.Chat(canvas, seatTrsfs);
            InGame.Module(canvas);
            B.Set(controller, "popupInvite", InGame.Invite(canvas));
            B.Set(controller, "popupAlert", LoginScene.PopupAlert("PopupAlert", canvas));
            B.Set(controller, "popupFull", InGame.Full(canvas));
            // All five seat views go to InfoAllView in seat order.
            B.Set(controller, "InfoAllView", seats);
            B.Wire(controller);
        }

        private static Text Label(Button _btn)
        {
            // This takes the button's first child as its label Text, so it relies on that child
            // order.
            return _btn.transform.GetChild(0).GetComponent<Text>();
        }
    }
}
