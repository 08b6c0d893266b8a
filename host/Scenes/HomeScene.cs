/*
 * Builds the home screen in code. Build creates a tagged controller object, a canvas holding the
 * header and game buttons, and then every popup, handing each popup to the controller with Set
 * under the field name it expects. Each popup builder creates its manager component, an inactive
 * panel beneath it and children named after the manager's serialized fields, then calls Wire so
 * those fields are filled by name. Row templates go under the shared inactive Prefabs holder,
 * where Wire's scene-wide search can still reach them. Label and Tab rely on the child order the B
 * helpers create. The builders that other scenes reuse are public.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What HomeScene holds: the header, the game buttons and menu, every home popup with its row prefabs,
    /// and the controller. The popups the lobby and the tables share have public builders.
    /// </summary>
    public static class HomeScene
    {
        public static void Build()
        {
            // The controller is a root object of its own, tagged GameController and holding the
            // HomeController. None of its fields are wired; every one is given by Set below.
            GameObject controller = B.Obj("GameController");
            controller.tag = "GameController";
            HomeController home = controller.AddComponent<HomeController>();
            // Everything that follows is built under this root, so command paths on this screen
            // start with Canvas.
            Transform canvas = B.Obj("Canvas").transform;

            HomeView view = B.Add<HomeView>("HomeView", canvas);
            Transform header = B.Obj("Header", view.transform).transform;
            // The avatar button's empty label is child 0, and the two avatar images follow it.
            Transform avatar = B.Button("btnAvatar", header).transform;
            B.Image("imgAvatar", avatar);
            B.Image("imgBorderAvt", avatar);
            B.Text("txtUsername", header);
            B.Text("txtChip", header);
            B.Text("txtGold", header);
            B.Button("btnVipInfo", header, "VIP");
            Transform inbox = B.Button("btnInbox", header, "Hộp thư").transform;
            // The unread badge image and count are children of the inbox button, after its label.
            B.Image("ImgUnreadInbox", inbox);
            B.Text("TxtUnreadInbox", inbox);
            B.Button("btnShop", header, "Cửa hàng");
            B.Button("btnModule", header, "Cài đặt");
            Transform panelUI = B.Obj("panelUI", view.transform).transform;
            Transform games = B.Obj("trsfItemGameParent", panelUI).transform;
            // On click, each game button calls RequestJoinGameLobbyRoom with its own argument (1,
            // 3, 4 or 5). Label then replaces the empty label that the wired overload leaves.
            Label(B.Button("btnXiTo", games, home, "RequestJoinGameLobbyRoom", 1), "Xì Tố");
            Label(B.Button("btnTaiXiu", games, home, "RequestJoinGameLobbyRoom", 3), "Tài Xỉu");
            Label(B.Button("btnPhom", games, home, "RequestJoinGameLobbyRoom", 4), "Phỏm");
            Label(B.Button("btnTLMN", games, home, "RequestJoinGameLobbyRoom", 5), "Tiến Lên");
            B.Button("btnAchivement", panelUI, "Bảng xếp hạng");
            B.Button("btnEvent", panelUI, "Sự kiện");
            B.Button("btnCardWheel", panelUI, "Vòng quay thẻ");
            B.Button("btnExchange", panelUI, "Đổi thưởng");
            // The Arena button calls BtnArenaOnClick on the controller. The popup built by
            // PopupArena is stored separately, in the field named Arena.
            Label(B.Button("Arena", panelUI, home, "BtnArenaOnClick"), "Đấu trường");
            B.Obj("EffectHome", panelUI, false);
            // These lists are given with Set because Wire only fills single Unity object fields,
            // not lists. Both effect objects start inactive.
            B.Set(view, "lstEffect169", new List<GameObject> { B.Obj("Effect169", panelUI, false) });
            B.Set(view, "lstEffect43", new List<GameObject> { B.Obj("Effect43", panelUI, false) });

            // The alert and full popups come from the LoginScene and InGame builders. The full
            // popup is kept in a local because the card wheel takes it too.
            PopupAlertManager alert = LoginScene.PopupAlert("PopupAlert", canvas);
            PopupFullManager full = InGame.Full(canvas);
            B.Set(home, "popupAlert", alert);
            B.Set(home, "popupFull", full);
            // Each popup is built and handed to the controller in one step, so the popups sit
            // under the canvas in this order.
            B.Set(home, "popupInvited", PopupInvited(canvas));
            B.Set(home, "Achivement", PopupAchivement(canvas));
            B.Set(home, "InfoUser", PopupInfomation(canvas));
            B.Set(home, "Module", PopupModule(canvas, false));
            B.Set(home, "Shop", PopupShop(canvas));
            B.Set(home, "Event", PopupEvent(canvas));
            B.Set(home, "Inbox", PopupInbox(canvas));
            B.Set(home, "Vip", PopupVip(canvas));
            B.Set(home, "CardWheel", PopupCardWheel(canvas, full));
            B.Set(home, "Exchange", PopupExchange(canvas));
            B.Set(home, "Arena", PopupArena(canvas));
            // The view is wired only after every popup and row template exists. Any name not found
            // under the view is then looked for among them, across the whole scene.
            B.Wire(view);
            // The view is assigned last, by hand, because the controller itself is never wired.
            B.Set(home, "View", view);
        }

        private static Button Label(Button _btn, string _label)
        {
            // Child 0 is the label Text that B.Button creates.
            _btn.transform.GetChild(0).GetComponent<Text>().text = _label;
            return _btn;
        }

        internal static Toggle Tab(string _name, ToggleGroup _group, bool _isOn, string _label)
        {
            // The toggle is parented to the group's own object and joins that group, so switching
            // one tab switches the others off.
            Toggle tg = B.Toggle(_name, _group.transform, _isOn, _group);
            // Child 1 is the Label text, and child 0 is the Background image that B.Toggle
            // creates.
            tg.transform.GetChild(1).GetComponent<Text>().text = _label;
            return tg;
        }

        private static Transform Panel(Component _popup)
        {
            // Every popup's content sits in an inactive child named panel. The content starts
            // hidden, and Screen and Commands.Find skip it until that panel is activated.
            return B.Obj("panel", _popup.transform, false).transform;
        }

        private static List<Image> Lights(Transform _parent)
        {
            List<Image> lights = new List<Image>();
            // Creates eight images named light0 to light7, returned in that order for the wheels'
            // lstImgLight fields.
            for (int i = 0; i < 8; i++)
                lights.Add(B.Image("light" + i, _parent));
            return lights;
        }

        public static PopupInvited PopupInvited(Transform _parent)
        {
            PopupInvited invited = B.Add<PopupInvited>("PopupInvited", _parent);
            Transform panel = Panel(invited);
            B.Text("txtTitle", panel, "Lời mời chơi");
            B.Text("txtPlayer", panel);
            B.Text("txtGame", panel);
            B.Text("txtRoomID", panel);
            B.Text("txtBet", panel);
            B.Button("btnCancel", panel, "Từ chối");
            B.Button("btnOK", panel, "Đồng ý");
            // All of the invited popup's texts and buttons are found by Wire under the popup's own
            // panel.
            return B.Wire(invited);
        }

        public static PopupInboxManager PopupInbox(Transform _parent)
        {
            PopupInboxManager inbox = B.Add<PopupInboxManager>("PopupInbox", _parent);
            Transform panel = Panel(inbox);
            B.Text("txtTitle", panel, "Hộp thư");
            // The item holder is left empty here.
            B.Obj("trsfItemParent", panel);
            B.Text("txtEmpty", panel, "Hộp thư trống");
            B.Button("btnExit", panel, "Đóng");
            // The row template is built under Prefabs. Its txtTitle does not collide with the
            // panel's txtTitle during Wire(inbox), because the popup's descendants are searched
            // first. A field named objItemInbox can only be matched in the scene-wide pass.
            Transform row = B.Obj("objItemInbox", B.Prefabs()).transform;
            B.Text("txtTitle", row);
            B.Text("txtTime", row);
            B.Text("txtContent", row);
            B.Image("imgNew", row);
            B.Button("btnDelete", row, "Xóa");
            return B.Wire(inbox);
        }

        public static PopupModuleManager PopupModule(Transform _parent, bool _lobby)
        {
            PopupModuleManager module = B.Add<PopupModuleManager>("PopupModule", _parent);
            // The flags are set before Wire. The lobby variant turns on TUTORIAL and gets
            // btnTutorial, while the home variant turns on LOGOUT and gets btnLogOut.
            B.Set(module, "SOUND", true);
            B.Set(module, "INVITED", true);
            B.Set(module, _lobby ? "TUTORIAL" : "LOGOUT", true);
            Transform panel = Panel(module);
            Transform sound = B.Button("btnSound", panel).transform;
            // Both state texts sit under the sound button after its empty label at child 0. The
            // invited button below follows the same layout.
            B.Text("SoundOn", sound, "Âm thanh: bật");
            B.Text("SoundOff", sound, "Âm thanh: tắt");
            Transform invited = B.Button("btnInvited", panel).transform;
            B.Text("InvitedOn", invited, "Bật nhận lời mời");
            B.Text("InvitedOff", invited, "Tắt nhận lời mời");
            if (_lobby)
                B.Button("btnTutorial", panel, "Hướng dẫn");
            else
                B.Button("btnLogOut", panel, "Đăng xuất");
            B.Button("btnClose", panel, "Đóng");
            return B.Wire(module);
        }

        public static PopupVipManager PopupVip(Transform _parent)
        {
            PopupVipManager vip = B.Add<PopupVipManager>("PopupVip", _parent);
            // The content sits one level deeper here, in trsfPopup inside the inactive panel.
            Transform popup = B.Obj("trsfPopup", Panel(vip)).transform;
            B.Image("imgAvatar", popup);
            B.Image("imgAvatarBorder", popup);
            B.Text("txtVip", popup);
            B.Text("txtRatio", popup);
            B.Slider("slider", popup);
            B.Button("btnNap", popup, "Nạp");
            B.Button("btnUuDai", popup, "Ưu đãi");
            B.Button("btnExit", popup, "Đóng");
            return B.Wire(vip);
        }

        public static PopupInfomationManager PopupInfomation(Transform _parent)
        {
            PopupInfomationManager info = B.Add<PopupInfomationManager>("PopupInfomation", _parent);
            Transform popup = B.Obj("trsfPopup", Panel(info)).transform;
            B.Image("imgAvatar", popup);
            B.Image("imgBorderAvt", popup);
            B.Text("txtName", popup);
            B.Text("txtChip", popup);
            B.Text("txtGold", popup);
            B.Button("btnChangeAvatar", popup, "Đổi ảnh đại diện");
            B.Button("btnChangePass", popup, "Đổi mật khẩu");
            B.Button("btnClose", popup, "Đóng");
            Transform panelInfo = B.Obj("panelInfo", popup).transform;
            B.Input("inputUsername", panelInfo);
            B.Input("inputID", panelInfo);
            B.Input("inputPhone", panelInfo);
            B.Input("inputEmail", panelInfo);
            // Three gender toggles share one group, and toggleNone starts on.
            ToggleGroup gender = B.Add<ToggleGroup>("gender", panelInfo);
            Tab("toggleMale", gender, false, "Nam");
            Tab("toggleFemale", gender, false, "Nữ");
            Tab("toggleNone", gender, true, "Không");
            B.Text("txtErrorInfo", panelInfo);
            B.Button("btnSave", panelInfo, "Lưu");
            // The password panel and the avatar panel below start inactive. Only panelInfo is
            // visible when the popup's panel is shown.
            Transform panelPass = B.Obj("panelChangePass", popup, false).transform;
            B.Input("inputOldPass", panelPass);
            B.Input("inputNewPass1", panelPass);
            B.Input("inputNewPass2", panelPass);
            B.Text("txtErrorPass", panelPass);
            B.Button("btnUpdatePass", panelPass, "Cập nhật");
            B.Button("btnCancelPass", panelPass, "Hủy");
            Transform panelAvatar = B.Obj("panelAvatar", popup, false).transform;
            B.Obj("trsfAvatarParent", panelAvatar);
            B.Button("btnUpdateAvatar", panelAvatar, "Cập nhật");
            B.Button("btnCancelUpdateAvatar", panelAvatar, "Hủy");
            // The avatar template is a button whose own Image is the avatar picture. Both
            // references are set by hand because Wire would look for children named btnItem and
            // imgAvatar.
            Button item = B.Button("objAvatar", B.Prefabs());
            ItemAvatarInfoView itemView = item.gameObject.AddComponent<ItemAvatarInfoView>();
            B.Set(itemView, "btnItem", item);
            B.Set(itemView, "imgAvatar", item.GetComponent<Image>());
            return B.Wire(info);
        }

        public static PopupShopManager PopupShop(Transform _parent)
        {
            PopupShopManager shop = B.Add<PopupShopManager>("PopupShop", _parent);
            Transform panel = Panel(shop);
            ToggleGroup tabs = B.Add<ToggleGroup>("tabs", panel);
            // The card tab starts on, matching panelCard being the only tab panel that starts
            // active.
            Tab("toggleCard", tabs, true, "Thẻ cào");
            Tab("toggleSMS", tabs, false, "SMS");
            Tab("toggleIAP", tabs, false, "Google Play");
            Transform card = B.Obj("panelCard", panel).transform;
            B.Text("txtCardCost", card);
            B.Text("txtCardChip", card);
            B.Text("txtCardGold", card);
            Dropdown provider = B.Add<Dropdown>("dropProvider", card);
            // Three options are added in order, so the choose command selects them with indexes 0
            // to 2.
            foreach (string name in new[] { "Viettel", "Mobifone", "Vinaphone" })
                provider.options.Add(new Dropdown.OptionData(name));
            B.Input("inputCardSerial", card);
            B.Input("inputCardPin", card);
            B.Button("btnChargingCard", card, "Nạp thẻ");
            // The SMS and in-app panels start inactive.
            Transform sms = B.Obj("panelSMS", panel, false).transform;
            B.Add<ToggleGroup>("trsfSmsParentProvider", sms);
            B.Obj("trsfSmsParentItem", sms);
            B.Obj("trsfInAppParent", B.Obj("panelIAP", panel, false).transform);
            B.Button("btnBack", panel, "Quay lại");
            // This alert is parented to the shop itself, not to panel.
            LoginScene.PopupAlert("Alert", shop.transform);

            Transform prefabs = B.Prefabs();
            // The provider template is wired right away, so its toggle and text are found among
            // its own children.
            ItemSmsProviderView providerView = B.Add<ItemSmsProviderView>("objItemProvider", prefabs);
            B.Toggle("toggleItem", providerView.transform);
            B.Text("txtProvider", providerView.transform);
            B.Wire(providerView);
            Button itemSms = B.Button("objItemSMS", prefabs);
            itemSms.gameObject.AddComponent<ItemSmsView>();
            B.Text("TxtValueCost", itemSms.transform);
            B.Text("TxtValueChip", itemSms.transform);
            B.Text("TxtValueGold", itemSms.transform);
            B.Image("ImgIconMain", itemSms.transform);
            Button itemInApp = B.Button("objItemInApp", prefabs);
            ItemInAppView inAppView = itemInApp.gameObject.AddComponent<ItemInAppView>();
            B.Text("txtCost", itemInApp.transform);
            B.Text("txtChip", itemInApp.transform);
            B.Text("txtGold", itemInApp.transform);
            B.Image("imgIcon", itemInApp.transform);
            // btnItem is set by hand because the button is the template object itself, not a child
            // named btnItem.
            B.Set(inAppView, "btnItem", itemInApp);
            B.Wire(inAppView);
            return B.Wire(shop);
        }

        public static PopupEventManager PopupEvent(Transform _parent)
        {
            PopupEventManager ev = B.Add<PopupEventManager>("PopupEvent", _parent);
            Transform panel = Panel(ev);
            B.Obj("trsfItemParent", panel);
            B.Image("imgMain", panel);
            // The action picture is the action button's own image, so showing it shows the button.
            Button action = B.Button("btnAction", panel, "Chi tiết", false);
            B.Set(ev, "imgAction", action.GetComponent<Image>());
            B.Button("btnBack", panel, "Quay lại");

            // The lucky wheel popup is nested inside the event panel, so it is hidden whenever
            // that panel is.
            PopupLuckyWheelManager wheel = B.Add<PopupLuckyWheelManager>("PopupLuckyWheel", panel);
            Transform wheelPanel = Panel(wheel);
            Transform rotor = B.Obj("trsfLuckyWheel", wheelPanel).transform;
            B.Image("imgWheel", rotor);
            // The lights list is given with Set because Wire does not fill lists.
            B.Set(wheel, "lstImgLight", Lights(B.Obj("lights", wheelPanel).transform));
            // Sprite fields are skipped by Wire, so both light sprites have to be given here.
            B.Set(wheel, "sprLightTrue", B.Sprite("lightOn"));
            B.Set(wheel, "sprLightFalse", B.Sprite("lightOff"));
            B.Image("imgFree", wheelPanel);
            B.Text("txtRule", wheelPanel);
            Transform start = B.Button("btnStart", wheelPanel, "Quay").transform;
            B.Image("imgBtnPlay", start);
            B.Image("imgIconPlay", start);
            Transform countDown = B.Obj("CountDown", wheelPanel).transform;
            B.Text("txtTimeRemainMinute", countDown);
            B.Text("txtTimeRemainSecond", countDown);
            B.Text("txtChip", wheelPanel);
            // The error text sits inside boxError, which starts inactive.
            B.Text("txtError", B.Obj("boxError", wheelPanel, false).transform);
            // The wheel is wired before it is handed to the event manager, so Wire(ev) later finds
            // Wheel already set and leaves it alone.
            B.Wire(wheel);
            B.Set(ev, "Wheel", wheel);

            Button thumb = B.Button("objEventThumb", B.Prefabs());
            ItemEventThumbView thumbView = thumb.gameObject.AddComponent<ItemEventThumbView>();
            B.Image("imgThumb", thumb.transform);
            // The selection mark starts inactive, and the thumb's own button is set by hand as
            // btnItem.
            B.Image("objSelected", thumb.transform, false);
            B.Set(thumbView, "btnItem", thumb);
            B.Wire(thumbView);
            return B.Wire(ev);
        }

        public static PopupAchivementManager PopupAchivement(Transform _parent)
        {
            PopupAchivementManager top = B.Add<PopupAchivementManager>("PopupAchivement", _parent);
            Transform panel = Panel(top);
            ToggleGroup tabs = B.Add<ToggleGroup>("tabs", panel);
            Tab("toggleTopRich", tabs, true, "Đại gia");
            Tab("toggleTopWin", tabs, false, "Cao thủ");
            // The event tab sits inside an extra ToggleTopEvent object, so it cannot use Tab. Its
            // label is a separate txtToggleTopEvent text at child 2, after Background and Label.
            Toggle eventTab = B.Toggle("toggleTopWinEvent", B.Obj("ToggleTopEvent", tabs.transform).transform, false, tabs);
            B.Text("txtToggleTopEvent", eventTab.transform, "Sự kiện tuần");
            // Each leaderboard panel holds one parent for its rows. Only the rich list starts
            // visible.
            B.Obj("trsfRichParent", B.Obj("panelTopRich", panel).transform);
            Transform win = B.Obj("panelTopWin", panel, false).transform;
            ToggleGroup games = B.Add<ToggleGroup>("games", win);
            Tab("toggleXiTo", games, true, "Xì Tố");
            Tab("toggleMB", games, false, "Mậu Binh");
            Tab("toggleTLNM", games, false, "Tiến Lên");
            Tab("togglePhom", games, false, "Phỏm");
            B.Obj("trsfWinParent", win);
            B.Obj("trsfEventParent", B.Obj("panelTopEvent", panel, false).transform);
            B.Button("btnExit", panel, "Quay lại");
            B.Image("Loading", panel);
            // Each Row call builds one template. For example, the win row gets bg, txtRank,
            // txtName, then txtWin, txtLose and txtDraw, then imgRank.
            B.Set(top, "objItemTopRich", Row("objItemTopRich", typeof(ItemTopChipView), "txtChip"));
            B.Set(top, "objItemTopWin", Row("objItemTopWin", typeof(ItemTopWinView), "txtWin", "txtLose", "txtDraw"));
            B.Set(top, "objItemTopEvent", Row("objItemTopEvent", typeof(ItemTopWinEventView), "txtWin", "txtLose"));
            return B.Wire(top);
        }

        /// <summary>
        /// A leaderboard row prefab as the row views bind it: background, rank, name, the value texts, medal.
        /// </summary>
        private static GameObject Row(string _name, System.Type _view, params string[] _values)
        {
            GameObject row = B.Obj(_name, B.Prefabs());
            // The view component is added before its children, and Wire is not called on it here.
            row.AddComponent(_view);
            B.Image("bg", row.transform);
            B.Text("txtRank", row.transform);
            B.Text("txtName", row.transform);
            foreach (string value in _values)
                B.Text(value, row.transform);
            B.Image("imgRank", row.transform);
            return row;
        }

        private static PopupCardWheelManager PopupCardWheel(Transform _parent, PopupFullManager _full)
        {
            PopupCardWheelManager wheel = B.Add<PopupCardWheelManager>("PopupCardWheel", _parent);
            Transform panel = Panel(wheel);
            B.Image("imgWheel", B.Obj("trsfLuckyWheel", panel).transform);
            B.Set(wheel, "lstImgLight", Lights(B.Obj("lights", panel).transform));
            B.Set(wheel, "sprLightTrue", B.Sprite("lightOn"));
            B.Set(wheel, "sprLightFalse", B.Sprite("lightOff"));
            B.Text("txtChipUser", panel);
            B.Text("txtGoldUser", panel);
            B.Text("txtTurn", panel);
            B.Text("txtCostGold", panel);
            B.Button("btnStart", panel, "Quay");
            B.Button("btnBack", panel, "Quay lại");
            B.Text("txtError", B.Obj("boxError", panel, false).transform);
            // popupFull is set before Wire, so Wire keeps this instance.
            B.Set(wheel, "popupFull", _full);
            return B.Wire(wheel);
        }

        private static PopupExchangeManager PopupExchange(Transform _parent)
        {
            PopupExchangeManager exchange = B.Add<PopupExchangeManager>("PopupExchange", _parent);
            Transform panel = Panel(exchange);
            B.Text("txtGold", panel);
            // The three dropdowns are created without options.
            B.Add<Dropdown>("dropProvider", panel);
            B.Add<Dropdown>("dropCard", panel);
            B.Button("btnExchangeCard", panel, "Đổi thẻ");
            B.Add<Dropdown>("dropChip", panel);
            B.Button("btnExchangeChip", panel, "Đổi chip");
            B.Button("btnBack", panel, "Quay lại");
            return B.Wire(exchange);
        }

        private static PopupArenaManager PopupArena(Transform _parent)
        {
            PopupArenaManager arena = B.Add<PopupArenaManager>("PopupArena", _parent);
            Transform panel = Panel(arena);
            B.Image("imgName", panel);
            B.Text("txtStatus", panel);
            B.Text("txtTimeRemain", panel);
            B.Text("txtUserCount", panel);
            ToggleGroup tabs = B.Add<ToggleGroup>("tabs", panel);
            Tab("toggleDaily", tabs, true, "Top ngày");
            Tab("toggleWeekly", tabs, false, "Top tuần");
            B.Obj("trsfAchivParent", panel);
            B.Button("btnRegister", panel, "Đăng ký");
            B.Button("btnStart", panel, "Bắt đầu");
            B.Button("btnFinish", panel, "Kết thúc");
            B.Button("btnBack", panel, "Quay lại");
            Transform matching = B.Obj("popupMatching", panel, false).transform;
            B.Text("txtMatching", matching, "Đang tìm đối thủ...");
            // Inside the inactive matching box, Cancel calls HidePopupMatching on the arena popup.
            Label(B.Button("btnCancel", matching, arena, "HidePopupMatching"), "Hủy");
            ItemTopArenaView row = B.Add<ItemTopArenaView>("objItemTop", B.Prefabs());
            B.Image("imgRank", row.transform);
            B.Text("txtRank", row.transform);
            B.Text("txtName", row.transform);
            B.Text("txtChip", row.transform);
            // The row view is wired on its own, so its rank, name and chip fields come from the
            // template's children.
            B.Wire(row);
            return B.Wire(arena);
        }
    }
}
