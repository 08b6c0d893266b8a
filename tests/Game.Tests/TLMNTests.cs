/*
 * Drives the TLMN table scene end to end against a scripted server. Enter signs in and loads
 * TLMNScene from a table reply, Deal pushes a hand, and each test then pushes server messages,
 * clicks UI objects by path and checks what the scene shows and what the client sent. Sent filters
 * the server's received log to this player's commands, Ids lists a group's card ids in child
 * order, Sprite reports an image's sprite only while the image is enabled, and CardY reads a hand
 * card's height. Enter must run first, since the seats and the scene exist only after it.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TLMNTests : TestHost
    {
        /// <summary>
        /// The signed-in player's SFS id. It is used both in seat data and to pick this player's
        /// commands out of the log.
        /// </summary>
        private static int Me
        {
            get { return MyInfo.SFS_ID; }
        }

        /// <summary>
        /// Signs in and sits at table 12 (bet 1,000): by default on seat 0 with Lan (21) on seat 1 and Hùng (23) on
        /// seat 3. _join puts the player in a SmartFox room, as the lobby's join does.
        /// </summary>
        private static void Enter(string _ui = null, string _join = null)
        {
            SignIn();
            // Seats are '$'-separated entries in seat order, and an empty entry leaves that seat
            // free. In an entry, the first field is the user id and the third, fourth and fifth
            // are the name, gold and avatar shown. "ME" becomes this player's id.
            string ui = (_ui ?? "ME#1#player01#50000#avatar_1.png#0$21#1021#Lan#120000#avatar_2.png#150$$23#1023#Hùng#80000#avatar_3.png#0").Replace("ME", Me.ToString());
            // The join field is added only when _join is given.
            string join = _join == null ? "" : "\"join\":\"" + _join + "\",";
            Server.SetReplies("10", "[{\"cmd\":\"10\"," + join + "\"data\":{\"rid\":12,\"h\":1,\"bm\":1000,\"ui\":\"" + ui + "\"}}]");
            Load("TLMNScene");
            Assert.True(Shows("Canvas/Table/roomIdText", "Bàn số: 12"));
        }

        /// <summary>
        /// Deals 2♥ 3♠ A♦ 4♣ 6♥ 7♠ 5♦ 7♥ 9♣ J♠ 10♦ Q♥ K♣ and waits until the hand is laid out.
        /// </summary>
        private static void Deal(bool _firstGame, int _firstPlayer)
        {
            // ifg marks the first game and ua the player to move. cl holds the thirteen ids of the
            // summary's cards, for example 40 for 2♥ and 2 for 3♠, as Cards in TLMNRulesTests
            // numbers them.
            Push("8", "{'ifg':" + (_firstGame ? "true" : "false") + ",'cl':'40_2_26_16_44_6_30_45_21_10_35_50_25','ua':" + _firstPlayer + "}");
            // Dealing is done once 13 cards are in the hand and the card back is gone. The extra
            // 0.2 seconds lets the layout settle.
            Assert.True(Until(() => Group("Canvas/Player/cardGroup").childCount == 13 && Commands.Find("Canvas/Table/cardBack") == null));
            Commands.Run(0.2f);
        }

        private static List<string> Sent(string _cmd)
        {
            // Keeps only this player's commands, in the order they were received.
            return Server.Received.Where(r => r.UserId == Me && r.Cmd == _cmd).Select(r => r.Params).ToList();
        }

        private static Transform Group(string _path)
        {
            return Commands.Find(_path).transform;
        }

        private static string Ids(string _path)
        {
            return string.Join(",", Group(_path).Cast<Transform>().Select(t => t.GetComponent<Card>().Id));
        }

        private static string Sprite(string _path)
        {
            Image img = Commands.Find<Image>(_path);
            // A disabled image counts as none, so a hidden rank or chat image reads as null.
            return img != null && img.enabled ? img.sprite.name : null;
        }

        private static float CardY(int _index)
        {
            return Group("Canvas/Player/cardGroup").GetChild(_index).localPosition.y;
        }

        [Fact]
        public void EnterFillsSeatsFollowsPlayersAndCountsDown()
        {
            // On seat 2 the next seat (3) is Enemy1, seat 0 Enemy2 and seat 1 Enemy3.
            Enter("21#1021#Lan#120000#avatar_2.png#150$$ME#1#player01#50000#avatar_1.png#0$23#1023#Hùng#80000#avatar_3.png#0");
            Assert.Equal("Mức cược: 1,000", TextAt("Canvas/Table/bettingMoneyText"));
            Assert.Equal("player01", TextAt("Canvas/Player/displayName"));
            Assert.Equal("50,000", TextAt("Canvas/Player/gold"));
            Assert.Equal("Hùng", TextAt("Canvas/Enemies/Enemy1/enemyInfo/displayName"));
            Assert.Equal("Lan", TextAt("Canvas/Enemies/Enemy2/enemyInfo/displayName"));
            Assert.Equal("120,000", TextAt("Canvas/Enemies/Enemy2/enemyInfo/gold"));
            Assert.EndsWith("avatar_2.png", Sprite("Canvas/Enemies/Enemy2/avatar"));
            Assert.False(Active("Canvas/Enemies/Enemy3/enemyInfo"));
            Assert.Equal("inviteIcon", Sprite("Canvas/Enemies/Enemy3/avatar"));

            // A player taking seat 1 fills Enemy3, the slot that was empty.
            Push("6", "{'ui':'22#1022#Mai#60000#avatar_4.png#0','ps':1}");
            Assert.True(Shows("Canvas/Enemies/Enemy3/enemyInfo/displayName", "Mai"));
            Push("CountDownAtStartGame", "{'SecondsUntilStartGame':10}");
            // A countdown of 10 first shows 9 and reaches 7 within 3 seconds.
            Assert.True(Shows("Canvas/Table/statusTextObject/countDownText", "9"));
            Assert.True(Until(() => TextAt("Canvas/Table/statusTextObject/countDownText") == "7", 3));
            // Command 110 for uid 22 frees that seat, and it goes back to the invite icon.
            Push("110", "{'uid':22}");
            Assert.True(Until(() => !Active("Canvas/Enemies/Enemy3/enemyInfo")));
            Assert.Equal("inviteIcon", Sprite("Canvas/Enemies/Enemy3/avatar"));
        }

        private static bool LocalAt(string _group, int _index, float _x, float _y)
        {
            // Compares local positions, so the result holds wherever the group itself has been
            // moved.
            return Until(() => Group(_group).childCount > _index && Group(_group).GetChild(_index).localPosition.Equals(new Vector3(_x, _y, 0)));
        }

        [Fact]
        public void GameDealsPlaysCutsAndSettles()
        {
            Enter();
            // Seats and piles away from the screen's centre: cards lie around their own group.
            Group("Canvas/Player").localPosition = new Vector3(20, -300);
            Group("Canvas/Table").localPosition = new Vector3(30, 40);
            Group("Canvas/Enemies/Enemy1").localPosition = new Vector3(450, 0);
            Deal(true, Me);
            // The 13 cards span x from -600 to 600, 100 apart. Unselected cards rest at y -2.9.
            Assert.True(LocalAt("Canvas/Player/cardGroup", 0, -600, -2.9f) && LocalAt("Canvas/Player/cardGroup", 12, 600, -2.9f));
            // The hand is laid out in sort order: 3♠(2) 4♣(16) 5♦(30) 6♥(44) 7♠(6) 7♥(45) 9♣(21)
            // 10♦(35) J♠(10) Q♥(50) K♣(25) A♦(26) 2♥(40).
            Assert.Equal("2,16,30,44,6,45,21,35,10,50,25,26,40", Ids("Canvas/Player/cardGroup"));
            Assert.True(Active("Canvas/Player/timerBackground"));
            Assert.True(Active("Canvas/Player/buttonsGroup/btnSendCard"));
            Assert.False(Active("Canvas/Player/buttonsGroup/passBtn"));

            // Sending with nothing selected raises an alert.
            Do("click Canvas/Player/buttonsGroup/btnSendCard");
            Assert.Equal("Vui lòng chọn bài", TextAt("Canvas/PopupAlert/panel/panelNoti/txtNoti"));
            // Card #6 is 9♣. One click lifts it 30 units to 27.1 and a second click lowers it,
            // after which the quick-unselect button is hidden.
            Do("click Canvas/Player/cardGroup/Card(Clone)#6");
            Assert.Equal(27.1f, CardY(6));
            Do("click Canvas/Player/cardGroup/Card(Clone)#6");
            Assert.Equal(-2.9f, CardY(6));
            Assert.False(Active("Canvas/Player/quickUnselectBtn"));
            // The first game opens with the 3♠.
            Do("click Canvas/Player/cardGroup/Card(Clone)#6");
            Do("click Canvas/Player/buttonsGroup/btnSendCard");
            Assert.Equal("Bài chọn không hợp lệ", TextAt("Canvas/PopupAlert/panel/panelNoti/txtNoti"));
            Do("click Canvas/Player/quickUnselectBtn");
            Assert.Equal(-2.9f, CardY(6));

            // Two replies are queued for command 12: first the straight 3♠4♣5♦6♥ with t 3, then 2♥
            // alone with t 0. Each hands the turn to seat 21.
            Reply("12", "[[{'cmd':'12','data':{'cl':[2,16,30,44],'t':3,'uid':ME,'ua':21,'nr':false}}],[{'cmd':'12','data':{'cl':[40],'t':0,'uid':ME,'ua':21,'nr':false}}]]");
            // Cards #0 to #3 form the straight.
            for (int i = 0; i < 4; i++)
                Do("click Canvas/Player/cardGroup/Card(Clone)#" + i);
            Do("click Canvas/Player/buttonsGroup/btnSendCard");
            Assert.True(Until(() => Sent("12").Count == 1));
            Assert.Equal("{\"cl\":[2,16,30,44],\"t\":3}", Sent("12")[0]);
            Assert.True(Until(() => Ids("Canvas/Table/sentCardObject") == "2,16,30,44"));
            // The four played cards start at x -92. The nine left in hand now span -400 to 400.
            Assert.True(LocalAt("Canvas/Table/sentCardObject", 0, -92, 0) && LocalAt("Canvas/Player/cardGroup", 0, -400, -2.9f));
            Assert.Equal(9, Group("Canvas/Player/cardGroup").childCount);
            Assert.True(Active("Canvas/Enemies/Enemy1/timerBackground"));
            // Seat 21 plays a higher straight, then 23 passes the turn to this player. The earlier
            // play moves to sentCardBefore and pass becomes available, since this is no new round.
            Push("12", "{'cl':[42,17,31,32],'t':3,'uid':21,'ua':23,'nr':false}");
            Push("13", "{'puid':23,'ua':ME,'nr':false}");
            Assert.True(Until(() => Active("Canvas/Player/buttonsGroup/passBtn")));
            Assert.Equal("2,16,30,44", Ids("Canvas/Table/sentCardBefore"));
            Assert.Equal("42,17,31,32", Ids("Canvas/Table/sentCardObject"));

            // Passing is answered by giving the turn to 21 with nr true, and exactly one 13 is
            // sent.
            Reply("13", "[{'cmd':'13','data':{'puid':ME,'ua':21,'nr':true}}]");
            Do("click Canvas/Player/buttonsGroup/passBtn");
            Assert.True(Until(() => Active("Canvas/Enemies/Enemy1/timerBackground")));
            Assert.Single(Sent("13"));
            Push("12", "{'cl':[7],'t':0,'uid':21,'ua':23,'nr':false}");
            Push("12", "{'cl':[9],'t':0,'uid':23,'ua':ME,'nr':false}");
            Assert.True(Until(() => Active("Canvas/Player/buttonsGroup/passBtn")));
            // After seats 21 and 23 lay singles, card #8 of the nine left is 2♥ (id 40).
            Do("click Canvas/Player/cardGroup/Card(Clone)#8");
            Do("click Canvas/Player/buttonsGroup/btnSendCard");
            Assert.True(Until(() => Ids("Canvas/Table/sentCardObject") == "40"));
            Assert.Equal("{\"cl\":[40],\"t\":0}", Sent("12")[1]);
            Push("13", "{'puid':21,'ua':23,'nr':false}");
            // Seat 23 cuts the 2 with 9-9-10-10-J-J (t 5). wsc moves 5,000 from this player to 23:
            // 50,000 becomes 45,000 and 80,000 becomes 85,000. This updates moneyText, gold and
            // MyInfo.CHIP, and the three-pair image appears.
            Push("12", "{'cl':[8,47,22,48,23,36],'t':5,'uid':23,'ua':ME,'nr':false,'wsc':'23#5000#ME#-5000'}");
            Assert.True(Shows("Canvas/Player/moneyText", "-5,000"));
            Assert.Equal("45,000", TextAt("Canvas/Player/gold"));
            Assert.Equal("+5,000", TextAt("Canvas/Enemies/Enemy3/moneyText"));
            Assert.Equal("85,000", TextAt("Canvas/Enemies/Enemy3/enemyInfo/gold"));
            Assert.Equal(45000, MyInfo.CHIP);
            Assert.Equal("3DoiThong", Sprite("Canvas/Table/cardTypeImage"));

            Push("118", "{'uid':23,'ugr':1}");
            // grs has one '$'-separated entry per seat: id, place, amount, and the remaining card
            // ids last. This player places third with -5,000 more, so CHIP goes 45,000 to 40,000.
            // Seat 21's eight cards are shown in Enemy1.
            Push("15", "{'grs':'ME#3#-5000##6_45_21_35_10_50_25_26$23#1#12000##$21#2#-7000#17#1_14_3_11_24_37_12_38'}");
            Assert.True(Until(() => Group("Canvas/Enemies/Enemy1/cardGroup").childCount == 8));
            Assert.True(LocalAt("Canvas/Enemies/Enemy1/cardGroup", 0, -288, 0));
            Assert.Equal("Nhat", Sprite("Canvas/Enemies/Enemy3/rankImage"));
            Assert.Equal("Nhi", Sprite("Canvas/Enemies/Enemy1/rankImage"));
            Assert.Equal("Ba", Sprite("Canvas/Player/rankImage"));
            Assert.Equal(40000, MyInfo.CHIP);
            // Lan's twos stay bright, the rest of her hand is greyed.
            foreach (Transform t in Group("Canvas/Enemies/Enemy1/cardGroup"))
                Assert.Equal(t.GetComponent<Card>().Value == 15 ? Color.white : Color.gray, t.GetComponent<Image>().color);

            // Within 12 seconds the table is cleared: hands, played cards, rank image and money
            // text.
            Assert.True(Until(() => Group("Canvas/Player/cardGroup").childCount == 0 && Group("Canvas/Enemies/Enemy1/cardGroup").childCount == 0, 12));
            Assert.Equal(0, Group("Canvas/Table/sentCardObject").childCount);
            Assert.Null(Sprite("Canvas/Player/rankImage"));
            Assert.Equal("", TextAt("Canvas/Player/moneyText"));
        }

        [Fact]
        public void SendCardPlaysTheSelection()
        {
            Enter();
            Deal(false, Me);
            Do("click Canvas/Player/cardGroup/Card(Clone)#0");
            Do("click Canvas/Player/cardGroup/Card(Clone)#1");
            TLMNPlayer player = Commands.Find<TLMNPlayer>("Canvas/Player");
            // Called on the component rather than through the button. Selected ids 2 and 16 move
            // to the table, 11 cards stay and the selection empties.
            player.SendCard();
            Assert.Equal("2,16", Ids("Canvas/Table/sentCardObject"));
            Assert.Equal(11, player.cards.Count);
            Assert.Empty(player.currentSelectCards);
        }

        [Fact]
        public void InterruptWindowAndDeadHand()
        {
            Enter();
            // The turn goes to seat 21, so this player gets no buttons.
            Deal(false, 21);
            Assert.False(Active("Canvas/Player/buttonsGroup"));
            Push("119", "{}");
            // After 119 and 120 with ti 5, a message counts down 5 seconds and only sending is
            // offered, letting this player take the turn by playing. Command 14 then hands over
            // the turn with pass and timer.
            Push("120", "{'ti':5}");
            Assert.True(Shows("Canvas/Table/waitingFourPairText", "Chờ cướp lượt...\n5"));
            Assert.True(Active("Canvas/Player/buttonsGroup/btnSendCard"));
            Assert.False(Active("Canvas/Player/buttonsGroup/passBtn"));
            Push("14", "{'nr':false,'ua':ME}");
            Assert.True(Until(() => Active("Canvas/Player/buttonsGroup/passBtn")));
            Assert.True(Active("Canvas/Player/timerBackground"));

            // Command 117 for this player shows the Bet rank and the Cong image, and the hand
            // stops accepting selections, so card #0 stays at -2.9.
            Push("117", "{'uid':ME}");
            Assert.True(Until(() => Sprite("Canvas/Player/rankImage") == "Bet"));
            Assert.Equal("Cong", Sprite("Canvas/Player/immediateWinImage"));
            // A dead hand picks no more cards.
            Do("click Canvas/Player/cardGroup/Card(Clone)#0");
            Assert.Equal(-2.9f, CardY(0));
        }

        [Fact]
        public void LeaveOutsideAGameGoesToTheLobby()
        {
            // With a join name and no game running, exit goes straight to WaitingRoom. It sends
            // 110 once and 5 with gid 5, which becomes currentGid.
            Enter(null, "tlmn_12");
            Do("click Canvas/btnExit");
            Assert.True(Scene("WaitingRoom"));
            Assert.Single(Sent("110"));
            Assert.Equal("{\"gid\":5}", Sent("5")[0]);
            Assert.Equal(5, GameHelper.currentGid);
        }

        [Fact]
        public void LeaveDuringAGameAsksFirstAndKickSendsBack()
        {
            Enter();
            Reply("110", "[]");
            Deal(false, 21);
            // During a game exit asks first. Cancel closes the popup, and only OK sends 110.
            Do("click Canvas/btnExit");
            Assert.Equal("Thoát", TextAt("Canvas/PopupFull/panel/txtTitle"));
            Do("click Canvas/PopupFull/panel/btnCancel");
            Assert.False(Active("Canvas/PopupFull/panel"));
            Do("click Canvas/btnExit");
            Do("click Canvas/PopupFull/panel/btnOk");
            Assert.True(Until(() => Sent("110").Count == 1));

            // Command 46 lists the removed ids. This player gets the not-enough-money alert, seat
            // 21 is cleared too, and OK returns to WaitingRoom sending gid 5.
            Push("46", "{'ul':[21,ME]}");
            Assert.True(Shows("Canvas/PopupAlert/panel/panelAlert/txtContent", "Bạn bị mời ra khỏi bàn vì không đủ tiền, vui lòng nạp thêm!"));
            Assert.False(Active("Canvas/Enemies/Enemy1/enemyInfo"));
            Do("click Canvas/PopupAlert/panel/panelAlert/btnOk");
            Assert.True(Scene("WaitingRoom"));
            Assert.Equal("{\"gid\":5}", Sent("5")[0]);
        }

        [Fact]
        public void InviteFromAnEmptySeatOrTheButton()
        {
            Enter();
            // Enemy1 holds seat 21, so a click sends no 44. Enemy2 is the empty seat and opens the
            // invite list.
            Do("click Canvas/Enemies/Enemy1/avatar");
            Assert.Empty(Sent("44"));
            Do("click Canvas/Enemies/Enemy2/avatar");
            string row = "Canvas/PopupInvite/panel/trsfItemParent/objItemPlayer(Clone)#1";
            Assert.True(Until(() => Active(row)));
            Assert.Equal("Thảo", TextAt(row + "/txtName"));
            Assert.Equal("90,000", TextAt(row + "/txtChip"));
            Assert.EndsWith("avatar_4.png", Sprite(row + "/imgAvatar"));
            // Clicking the second row invites uid 32 with command 45, and 0.1 seconds later that
            // row is hidden.
            Do("click " + row);
            Assert.True(Until(() => Sent("45").Count == 1));
            Assert.Equal("{\"uid\":32}", Sent("45")[0]);
            Commands.Run(0.1f);
            Assert.False(Active(row));
            Do("click Canvas/PopupInvite/panel/btnClose");
            Assert.False(Active("Canvas/PopupInvite/panel"));
            // The invite button asks for the list again: a second 44, and the row shows again.
            Do("click Canvas/btnInvite");
            Assert.True(Until(() => Sent("44").Count == 2 && Active(row)));
        }

        [Fact]
        public void ChatShowsAboveSeatsAndSettingsSwitch()
        {
            // A Guid gives a room name that no other test shares.
            Enter(null, "tlmn_" + System.Guid.NewGuid().ToString("N"));
            Do("click Canvas/PopupChat/btnChat");
            Do("click Canvas/PopupChat/popupChat/panelEmotion/trsfEmotionParent/Emotion3");
            Assert.True(Until(() => Sprite("Canvas/Player/imgChatEmotion") == "Emotion3"));
            Do("click Canvas/PopupChat/btnChat");
            Do("toggle Canvas/PopupChat/popupChat/tabs/toggleQuick on");
            Do("click Canvas/PopupChat/popupChat/panelQuick/trsfQuickParent/Quick1");
            Assert.True(Shows("Canvas/Player/txtChat", "Thua đi cưng!"));
            Do("click Canvas/PopupChat/btnChat");
            Do("type Canvas/PopupChat/popupChat/inputChat Chào cả nhà");
            Do("click Canvas/PopupChat/popupChat/btnSendChat");
            Assert.True(Shows("Canvas/Player/txtChat", "Chào cả nhà"));
            Assert.False(Active("Canvas/PopupChat/popupChat"));
            // A public message whose first field is 23 appears above Enemy3, the seat of id 23.
            Server.Public("23#2#Nhanh lên");
            Assert.True(Shows("Canvas/Enemies/Enemy3/txtChat", "Nhanh lên"));

            Do("click Canvas/PopupModule/btnModule");
            // Sound turns off and shows SoundOff. The Invited button then shows InvitedOn while
            // SettingHelper.Instance.INVITED reads false.
            Do("click Canvas/PopupModule/panel/btnSound");
            Assert.True(Active("Canvas/PopupModule/panel/btnSound/SoundOff"));
            Assert.False(SettingHelper.SOUND.ENABLE);
            Do("click Canvas/PopupModule/panel/btnInvited");
            Assert.True(Active("Canvas/PopupModule/panel/btnInvited/InvitedOn"));
            Assert.False(SettingHelper.Instance.INVITED);
            Do("click Canvas/PopupModule/panel/btnClose");
            Assert.False(Active("Canvas/PopupModule/panel"));
            // Both wifi icons come on within 6 seconds.
            Assert.True(Until(() => Active("Canvas/PopupModule/wifi1") && Active("Canvas/PopupModule/wifi2"), 6));
        }
    }
}
