/*
 * Builds the lobby scene in code: a GameController object with LobbyController and
 * LobbyDataHelper, then a Canvas with the LobbyView header and tier panel, a room-row template,
 * and the popups. Build is the only entry point. Tier, PopupCreateRoom and PopupJoinGame each
 * build one part and are called only from Build. The two popups built here are mixed with popups
 * from LoginScene and HomeScene, and all of them go to the lobby controller. The name strings
 * passed here are the names the created objects carry, so renaming one renames the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What WaitingRoom (the lobby of tables) holds: the header, the three tier panels with their toggles, the
    /// room-row prefab, the join and create popups, the popups shared with the home screen, and the controller.
    /// </summary>
    public static class WaitingRoom
    {
        public static void Build()
        {
            GameObject controller = B.Obj("GameController");
            // This uses the same GameController tag that XiToScene gives its controller object.
            controller.tag = "GameController";
            LobbyController lobby = controller.AddComponent<LobbyController>();
            // Both components sit on one object, and the data helper is passed to the lobby under
            // the name lobbyDataHelper.
            LobbyDataHelper data = controller.AddComponent<LobbyDataHelper>();
            B.Set(data, "sprNameGames", B.Sprites("NameGame", 5));
            B.Set(lobby, "lobbyDataHelper", data);
            Transform canvas = B.Obj("Canvas").transform;

            LobbyView view = B.Add<LobbyView>("LobbyView", canvas);
            // The header holds the avatar button with its image and border, six user texts, and
            // the VIP, inbox, shop, settings and exit buttons.
            Transform header = B.Obj("Header", view.transform).transform;
            Transform avatar = B.Button("btnAvatar", header).transform;
            B.Image("imgAvatar", avatar);
            B.Image("imgBorderAvt", avatar);
            B.Text("txtNameUser", header);
            B.Text("txtChipUser", header);
            B.Text("txtGoldUser", header);
            B.Text("txtWinUser", header);
            B.Text("txtLoseUser", header);
            B.Text("txtDrawUser", header);
            B.Button("btnVip", header, "VIP");
            Transform inbox = B.Button("btnInbox", header, "Hộp thư").transform;
            // The unread image and text are children of the inbox button, so they move and hide
            // with it.
            B.Image("ImgUnreadInbox", inbox);
            B.Text("TxtUnreadInbox", inbox);
            B.Button("btnShop", header, "Cửa hàng");
            B.Button("btnModule", header, "Cài đặt");
            B.Button("btnExit", header, "Thoát");

            Transform panelUI = B.Obj("panelUI", view.transform).transform;
            B.Image("imgName", panelUI);
            ToggleGroup tiers = B.Add<ToggleGroup>("tiers", panelUI);
            // Fresher is the only tier created on, so the lobby opens on the first tier. All three
            // toggles share one ToggleGroup.
            Tier("Fresher", "Sơ cấp", tiers, true);
            Tier("Junior", "Trung cấp", tiers, false);
            Tier("Senior", "Cao cấp", tiers, false);
            Transform list = B.Image("imgBgRoomList", panelUI).transform;
            // This makes one panelRoom<Tier> under the room list per tier, each with a
            // trsfItemRoom<Tier>Parent child, for example
            // panelRoomJunior/trsfItemRoomJuniorParent. The three tier strings are the same ones
            // passed to Tier above.
            foreach (string tier in new[] { "Fresher", "Junior", "Senior" })
                B.Obj("trsfItemRoom" + tier + "Parent", B.Obj("panelRoom" + tier, list).transform);
            B.Input("inputRoomIdJoinRoom", panelUI);
            B.Button("btnEnter", panelUI, "Vào");
            B.Button("btnRefresh", panelUI, "Làm mới");
            B.Button("btnQuickGame", panelUI);
            B.Button("btnCreateRoom", panelUI);
            B.Button("btnAchivement", panelUI, "Bảng xếp hạng");
            B.Button("btnEvent", panelUI, "Sự kiện");
            B.Image("Loading", panelUI);

            // The room row is built once as a template, with its Image, Button and ItemRoomView on
            // its root object.
            GameObject row = B.Obj("objItemRoom", B.Prefabs());
            row.AddComponent<Image>();
            row.AddComponent<Button>();
            row.AddComponent<ItemRoomView>();
            B.Text("txtRoomId", row.transform);
            B.Text("txtHost", row.transform);
            B.Text("txtBet", row.transform);
            // Each row has five seats, seat0 to seat4, each with a player image, which matches the
            // five seats of a table in XiToScene.
            Transform seats = B.Obj("seats", row.transform).transform;
            for (int i = 0; i < 5; i++)
                B.Image("player", B.Obj("seat" + i, seats).transform, false);
            B.Image("imgLock", row.transform);

            // The popups are created after LobbyView, so they come later among the canvas's
            // children and Unity UI draws them over the lobby.
            B.Set(lobby, "popupCreateRoom", PopupCreateRoom(canvas));
            B.Set(lobby, "popupJoinGame", PopupJoinGame(canvas));
            B.Set(lobby, "popupAlert", LoginScene.PopupAlert("PopupAlert", canvas));
            B.Set(lobby, "popupInvited", HomeScene.PopupInvited(canvas));
            B.Set(lobby, "Achivement", HomeScene.PopupAchivement(canvas));
            // Of the shared popups, only Module is given an extra argument, true.
            B.Set(lobby, "Module", HomeScene.PopupModule(canvas, true));
            B.Set(lobby, "Shop", HomeScene.PopupShop(canvas));
            B.Set(lobby, "Event", HomeScene.PopupEvent(canvas));
            B.Set(lobby, "Inbox", HomeScene.PopupInbox(canvas));
            B.Set(lobby, "Vip", HomeScene.PopupVip(canvas));
            B.Set(lobby, "popupInfoUser", HomeScene.PopupInfomation(canvas));
            // The view is wired only after all of its children above exist, and only then is it
            // set on the lobby.
            B.Wire(view);
            B.Set(lobby, "View", view);
        }

        /// <summary>
        /// A tier toggle of the group with its label, whose Outline marks the open tier.
        /// </summary>
        private static void Tier(string _tier, string _label, ToggleGroup _group, bool _isOn)
        {
            // This relies on the label being the second child, GetChild(1), of what HomeScene.Tab
            // returns. The label is renamed txt<Tier>, for example txtSenior.
            Text txt = HomeScene.Tab("toggle" + _tier, _group, _isOn, _label).transform.GetChild(1).GetComponent<Text>();
            txt.gameObject.name = "txt" + _tier;
            txt.gameObject.AddComponent<Outline>();
        }

        private static PopupCreateRoom PopupCreateRoom(Transform _parent)
        {
            PopupCreateRoom create = B.Add<PopupCreateRoom>("PopupCreateRoom", _parent);
            Transform panel = B.Obj("panel", create.transform, false).transform;
            B.Text("txtTitle", panel, "Tạo bàn");
            // The bet slider runs from 0 to 10 in whole steps, which gives eleven positions.
            // txtBetCurrent is created next to it.
            Slider bet = B.Slider("sliderbet", panel, 0, 10);
            bet.wholeNumbers = true;
            B.Text("txtBetCurrent", panel);
            // The input's first child is taken as its hint text, here "Mật khẩu (không bắt buộc)".
            // inputPass below uses the same child order.
            B.Input("inputPassword", panel).transform.GetChild(0).GetComponent<Text>().text = "Mật khẩu (không bắt buộc)";
            B.Text("txtError", panel);
            B.Button("btnCancel", panel, "Hủy");
            B.Button("btnOK", panel, "Tạo bàn");
            // The popup is returned once all of its children exist, so that Build can pass it to
            // the lobby.
            return B.Wire(create);
        }

        private static PopupJoinGameManager PopupJoinGame(Transform _parent)
        {
            PopupJoinGameManager join = B.Add<PopupJoinGameManager>("PopupJoinGame", _parent);
            // The join panel shows content, room ID and host texts, a password input, an error
            // line, and Cancel and OK.
            Transform panel = B.Obj("panel", join.transform, false).transform;
            B.Text("txtContent", panel);
            B.Text("txtID", panel);
            B.Text("txtHost", panel);
            B.Input("inputPass", panel).transform.GetChild(0).GetComponent<Text>().text = "Nhập mật khẩu";
            B.Text("txtError", panel);
            B.Button("btnCancel", panel, "Hủy");
            B.Button("btnOk", panel, "Vào bàn");
            return B.Wire(join);
        }
    }
}
