// The menus: items, equipment, status, skills, log, memo book, heal, MiniStatus, ads, debug tools.
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using Game;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;
using Id = ItemData.Id;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MenuTests
    {
        static SaveData.CharacterStatus Chara(int i) => SaveData.Instance.Character[i];
        static MenuItemUi Items => MenuItemUi.Instance;
        static MenuItemInfoEquip EquipInfo => MenuItemUi.Instance.MenuItemEquipInfo;

        /// <summary>
        /// The tap alone leaves the UI mid-reaction, so every click settles before anything is
        /// asserted.
        /// </summary>
        static void Click(GameObject go)
        {
            Pointer.Tap(go);
            Host.Settle();
        }

        // The shown rows of the item list: "name count".
        static string[] Rows() => Enumerable.Range(0, Items.Content.childCount).Select(i => Items.Content.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<MenuItem>()).Select(m => m.Name.text + " " + m.Num.text.Trim()).ToArray();

        /// <summary>
        /// Throws when no row has the id, so an item missing from the list fails the test here.
        /// </summary>
        static MenuItem Row(Id id) => Items.Content.GetComponentsInChildren<MenuItem>().First(m => m.ItemId == id);

        // The row's 使う on a character, then the dialog closed.
        static string UseOn(Id id, int chara)
        {
            Click(Row(id).SubButton.gameObject);
            // Characters are tapped one-based: chara 0 is "キャラ1".
            Host.Tap("キャラ" + (chara + 1));
            var said = GameDialog.Instance.text.text;
            Host.Tap("ダイアログ");
            return said;
        }

        // The row's 使う on no character; what the dialog says, then closed.
        static string Use(Id id)
        {
            Click(Row(id).SubButton.gameObject);
            var said = GameDialog.Instance.text.text;
            Host.Tap("ダイアログ");
            return said;
        }

        static string[] MiniStatus() => Enumerable.Range(1, 3).Select(i => TextOf("体力" + i) + " " + TextOf("精神" + i)).ToArray();

        /// <summary>
        /// Items are added after the new game starts, so they land in that game's save.
        /// </summary>
        static void Field(params (Id id, int n)[] items)
        {
            Start();
            NewGameOnField();
            foreach (var (id, n) in items) SaveData.Instance.AddItemNum(id, n);
        }

        [Fact]
        public void ItemsByTab_DetailPages_HealItemUsedUp()
        {
            Field((Id.ジュース, 1), (Id.キャンディー, 2), (Id.棒, 1), (Id.指輪, 1));
            Chara(0).Heart = 5;
            Chara(1).Mp = 0;
            Host.Tap("Menu");
            Host.Tap("アイテム");
            // ジュース was added first but is listed second, so the order is not the order of adding.
            Assert.Equal(new[] { "キャンディー 2/10", "ジュース 1/10" }, Rows());
            Host.Tap("ぶき");
            Assert.Equal(new[] { "棒 1/ 1" }, Rows());
            Host.Tap("アクセサリ");
            Assert.Equal(new[] { "指輪 1/ 1" }, Rows());
            Host.Tap("アイテム");

            Click(Row(Id.キャンディー).gameObject);
            var info = Items.MenuItemUseInfo;
            Assert.Equal(("キャンディー", " 2/10", "1/2"), (info.Name.text, info.Possession.text, info.Page.text));
            Host.Tap("次");
            Assert.Equal(("ジュース", "2/2"), (info.Name.text, info.Page.text));
            // 次 on the last page wraps to the first.
            Host.Tap("次");
            Assert.Equal("1/2", info.Page.text);
            // 前 wraps the other way: 1/2 to 2/2, then back to 1/2.
            Host.Tap("前");
            Host.Tap("前");
            Assert.Equal("キャンディー", info.Name.text);

            var use = info.transform.Find("使う").gameObject;
            Click(use);
            Assert.Equal("誰に使用しますか？", TextOf("キャラ選択の質問"));
            // Cancelling the character choice uses nothing.
            Host.Tap("キャンセル");
            Assert.Equal(2, SaveData.Instance.GetItemNum(Id.キャンディー));
            Click(use);
            Host.Tap("キャラ1");
            // From 5 the candy would overshoot, so the heart stops at the maximum of 30.
            Assert.Equal(30, Chara(0).Heart);
            Assert.StartsWith("ゆうきにキャンディーを使った\n体力が", GameDialog.Instance.text.text);
            Assert.Equal(" 30/ 30", TextOf("体力1"));
            Host.Tap("ダイアログ");
            // The open detail page updates its count after use.
            Assert.Equal(" 1/10", info.Possession.text);
            Host.Tap("戻る");

            Assert.StartsWith("とものぶにジュースを使った\nMPが", UseOn(Id.ジュース, 1));
            Assert.Equal(5, Chara(1).Mp);
            Assert.Equal("  5/  5", TextOf("精神2"));
            // ジュース is used up, so its row is gone.
            Assert.Equal(new[] { "キャンディー 1/10" }, Rows());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HealItemsReviveAsTheCodeSays_DrinksRestoreMp_NeverPastTheMaximum()
        {
            Field((Id.キャンディー, 2), (Id.チョコ, 2), (Id.ケーキ, 1), (Id.エナジードリンク, 1));
            Chara(0).Exp = 300; // level 6: 90 HP, 30 MP
            Chara(0).Heart = 0;
            Host.Tap("Menu");
            Host.Tap("アイテム");
            // From zero hearts a candy revives with only 1.
            Assert.EndsWith("体力が１回復した", UseOn(Id.キャンディー, 0));
            Assert.Equal(1, Chara(0).Heart);
            UseOn(Id.キャンディー, 0);
            // The second candy heals 25 to 40 on top of that 1.
            Assert.InRange(Chara(0).Heart, 26, 41);
            Chara(0).Heart = 0;
            // チョコ revives with its full 50.
            Assert.EndsWith("体力が５０回復した", UseOn(Id.チョコ, 0));
            Assert.Equal(50, Chara(0).Heart);
            UseOn(Id.チョコ, 0);
            // 50 plus a second チョコ stops at the level 6 maximum of 90.
            Assert.Equal(90, Chara(0).Heart);
            Chara(2).Heart = 0;
            UseOn(Id.ケーキ, 2);
            // 25 is あい's maximum, as the MiniStatus shows.
            Assert.Equal(25, Chara(2).Heart);
            Chara(0).Mp = 0;
            UseOn(Id.エナジードリンク, 0);
            Assert.Equal(30, Chara(0).Mp);
            Assert.Empty(Rows());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ItemsCombine_OilLightBatteryHammer()
        {
            Field((Id.オイル, 1), (Id.ライターオイルぎれ, 1), (Id.ライト, 1), (Id.電池, 1), (Id.ハンマー, 1), (Id.板, 1), (Id.クギ, 10));
            Host.Tap("Menu");
            Host.Tap("アイテム");
            Assert.Equal("ライターにオイルをいれた", Use(Id.オイル));
            Assert.Equal("ライトに電池をいれた", Use(Id.ライト));
            // オイル and ライターオイルぎれ became one ライター; ライト and 電池 became 電池入りライト.
            Assert.Equal(new[] { "板 1/ 2", "クギ 10/10", "電池入りライト 1/ 1", "ライター 1/ 1" }, Rows());
            // Taking the battery out splits the light again, and using 電池 puts it back.
            Assert.Equal("ライトから電池をぬいた", Use(Id.電池入りライト));
            Assert.Equal("ライトに電池をいれた", Use(Id.電池));
            Host.Tap("ぶき");
            Assert.Equal("ここでは使用できません", Use(Id.ハンマー)); // one board only
            SaveData.Instance.AddItemNum(Id.板, 1);
            Assert.Equal("板と板をクギでつなぎ合わせた", Use(Id.ハンマー));
            Assert.Equal(new[] { "ハンマー 1/ 1" }, Rows());
            Host.Tap("アイテム");
            // The boards are joined into one, and クギ no longer shows.
            Assert.Equal(new[] { "電池入りライト 1/ 1", "つないだ板 1/ 1", "ライター 1/ 1" }, Rows());
            // Oil with no empty lighter to fill stays.
            SaveData.Instance.AddItemNum(Id.オイル, 1);
            Host.Tap("ぶき");
            Host.Tap("アイテム");
            Assert.Equal("ここでは使用できません", Use(Id.オイル));
            Assert.Equal((1, 1), (SaveData.Instance.GetItemNum(Id.オイル), SaveData.Instance.GetItemNum(Id.ライター)));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ItemUsedOnTheObjectInFront_OrNothingThere()
        {
            Field((Id.バール, 1));
            Host.Tap("Menu");
            Host.Tap("アイテム");
            Host.Tap("ぶき");
            Assert.Equal("ここでは使用できません", Use(Id.バール));
            Host.Tap("戻る");
            Host.Tap("とじる");

            // Half a unit off the player, so the door is the object in front.
            var door = Place<洋館２階廊下_クギと板で打ちどめられたドア>("ドア", new Vector2(0, -0.5f));
            Host.Tap("Menu");
            Host.Tap("アイテム");
            Host.Tap("ぶき");
            Click(Row(Id.バール).SubButton.gameObject);
            // Using the item closes both the menu and the list before the message shows.
            Assert.False(Shown("メニュー画面") || Shown("アイテム一覧"));
            Assert.Contains("バールでクギを抜いた", TextOf("メッセージ"));
            // Two taps go through the message lines.
            Host.Tap();
            Host.Tap();
            Assert.Equal((1, 10), (SaveData.Instance.GetItemNum(Id.板), SaveData.Instance.GetItemNum(Id.クギ)));
            Assert.False(door.gameObject.activeSelf);
            // Once the event is over, the field is unpaused and the player can move.
            Assert.True(PauseManager.Instance.pausing == false && FieldPlayer.Instance.enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Equipment_DiffFirst_EquipUnequipTakeFromAnother()
        {
            Field((Id.棒, 1), (Id.ホウキ, 1), (Id.ハンマー, 1));
            var attack = Chara(0).GetTotalAttack();
            Host.Tap("Menu");
            Host.Tap("アイテム");
            Host.Tap("ぶき");
            Click(Row(Id.棒).gameObject);
            var people = EquipInfo.EquipCharacer.GetComponentsInChildren<MenuItemInfoCharacterEquip>();
            Assert.Contains("▲攻  3", people[0].Equip.text);
            // Parameters are shown in full-width digits.
            Assert.Equal("３", EquipInfo.EquipParamater.GetChild(0).GetChild(1).GetComponent<Text>().text);

            Host.Tap("装備する人1");
            Assert.Equal(("なし", "棒", "装備"), (EquipInfo.PrevItem.Name.text, EquipInfo.AfterItem.Name.text, EquipInfo.EquipDiffEnter.text));
            // The raised attack after equipping is shown in red.
            Assert.Equal("<color=#FF0000>" + (attack + 3).ToString().ToZenkaku() + "</color>", EquipInfo.AfterItem.Params[0].text);
            Assert.Equal(Id.None, Chara(0).Weapon); // only shown
            Host.Tap("装備");
            Assert.Equal(Id.棒, Chara(0).Weapon);
            Assert.Equal(attack + 3, Chara(0).GetTotalAttack());
            Assert.Equal("装備中", people[0].Equip.text);

            Host.Tap("装備する人2");
            Host.Tap("装備"); // the only copy is in use: whom to take it from
            Assert.Equal("装備をはずすキャラクターを\n選択してください", TextOf("キャラ選択の質問"));
            // The one who wants the weapon is not offered as the one to take it from.
            Assert.False(Shown("キャラ2"));
            Host.Tap("キャラ1");
            Assert.Equal((Id.None, Id.棒), (Chara(0).Weapon, Chara(1).Weapon));

            Host.Tap("装備する人2");
            Assert.Equal("はずす", EquipInfo.EquipDiffEnter.text);
            Host.Tap("装備");
            Assert.Equal(Id.None, Chara(1).Weapon);
            Host.Tap("戻る");

            Click(Row(Id.ホウキ).gameObject); // とものぶ cannot: 次の人 goes from ゆうき to あい
            Assert.Equal("装備できません", people[1].Equip.text);
            Host.Tap("装備する人2");
            Assert.False(EquipInfo.EquipDiffUi.activeSelf);
            Host.Tap("装備する人1");
            Host.Tap("次の人");
            Host.Tap("装備");
            Assert.Equal((Id.None, Id.None, Id.ホウキ), (Chara(0).Weapon, Chara(1).Weapon, Chara(2).Weapon));
            Host.Tap("戻る");

            Click(Row(Id.ハンマー).gameObject); // only とものぶ can: 前の人 and 次の人 stay on him
            Host.Tap("装備する人2");
            Host.Tap("次の人");
            Host.Tap("前の人");
            // The face is still the second character's, since no other can equip it.
            Assert.Same(PrefabManager.Instance.FaceIcons[1], EquipInfo.EquipCharacterImage.sprite);
            Host.Tap("キャンセル");
            Assert.False(EquipInfo.EquipDiffUi.activeSelf);
            Assert.Equal(Id.None, Chara(1).Weapon);
            Assert.Empty(Engine.Exceptions);
        }

        static string Status(int row) => StatusUi.Instance.StatusParamater.GetChild(row).GetChild(1).GetComponent<Text>().text;

        [Fact]
        public void StatusOfEachCharacter_PrevNext_EquipSlotOpensItsList()
        {
            Field((Id.鍋, 1), (Id.指輪, 1));
            Chara(0).SetEquip(Id.鍋);
            Chara(2).Exp = 3800;
            Chara(1).Heart = 7;
            Host.Tap("Menu");
            Host.Tap("ステータス");
            Assert.Equal("ゆうき", TextOf("名前"));
            // Eight parameter rows, in full-width digits except the padded heart and MP.
            Assert.Equal(new[] { "１", " 30/ 30", " 10/ 10", "１６", "１０", "５", "０", "２０" }, Enumerable.Range(0, 8).Select(Status));
            Assert.Equal("鍋", StatusUi.Instance.Equips.GetChild(0).GetComponent<StatusEquip>().Text.text);
            Host.Tap("次");
            Assert.Equal(("とものぶ", "  7/ 35"), (TextOf("名前"), Status(1)));
            Host.Tap("次");
            // From あい, 次 wraps to ゆうき and 前 comes back to あい.
            Host.Tap("次");
            Host.Tap("前");
            // At level 20 the last row reads レベルＭＡＸ.
            Assert.Equal(("あい", "２０", "レベルＭＡＸ"), (TextOf("名前"), Status(0), Status(7)));
            Host.Tap("アクセサリ");
            Assert.True(Shown("アイテム一覧"));
            Assert.Equal(new[] { "指輪 1/ 1" }, Rows());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SkillsOfEachCharacterByLevel()
        {
            Field();
            Chara(0).Exp = 300;   // level 6
            Chara(2).Exp = 3800;  // level 20
            Host.Tap("Menu");
            Host.Tap("とくぎ");
            Assert.Equal("ゆうき\n　一撃　精神 ４\n　かばう　精神 ２\nとものぶ\n　いたわる　精神 ３\nあい\n　速攻　精神 ３\n　根性　精神 ３\n"
                + "　必中　精神 ３\n　連撃　精神 ８\n　かんしゃく　精神 すべて", TokugiUi.Instance.List.text);
            Host.Tap("戻る");
            Assert.False(Shown("とくぎ画面"));
            // The list is rebuilt on each opening, so the lowered level shows at once.
            Chara(0).Exp = 0;
            Host.Tap("とくぎ");
            Assert.StartsWith("ゆうき\n　なし\nとものぶ", TokugiUi.Instance.List.text);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Rich text tags are stripped so only the spoken words are compared.
        /// </summary>
        static string[] Log() => Menu.Instance.会話ログ.GetComponent<MessageLog>().content.GetComponentsInChildren<Text>().Select(t => Regex.Replace(t.text, "<[^>]*>", "")).ToArray();

        [Fact]
        public void ConversationLogHoldsTheLinesNewestLast()
        {
            Field();
            Place<洋館２階部屋02_雑巾>("雑巾", new Vector2(0, -0.5f));
            Host.Settle();
            Host.Tap("Search");
            Host.Tap();
            Host.Tap();
            Assert.Equal(1, SaveData.Instance.GetItemNum(Id.雑巾));
            Host.Tap("Menu");
            Host.Tap("会話ログ");
            Assert.True(Shown("ログ画面"));
            Assert.Equal(new[] { "ソファーの下に何かある", "雑巾を手に入れた" }, Log());
            Host.Tap("とじる");
            Assert.False(Shown("ログ画面"));
            Assert.True(Shown("メニュー画面"));
            Assert.Empty(Engine.Exceptions);
        }

        static InformationItem[] Memos() => Information.Instance.content.GetComponentsInChildren<InformationItem>();

        [Fact]
        public void MemoBookOpensWithItsEntries_NewMarks_AnEntryShowsItsText()
        {
            Field();
            var player = FieldPlayer.Instance;
            Host.Tap("Menu");
            var mark = Object.FindObjectOfType<InformationButton>().caution;
            Assert.True(mark.activeSelf); // a new game starts with the how-to-play memos unread
            Host.Tap("情報");
            Assert.True(Shown("Information"));
            Assert.False(Shown("メニュー画面") || player.enabled); // the book in place of the menu; the field still paused
            Assert.Equal(new[] { ("情報について", true), ("移動方法", true), ("調べる", true) }, Memos().Select(m => (m.text.text, m.newImage.enabled)));
            Pointer.Tap(Memos()[1].gameObject);
            Host.Settle();
            Assert.Equal("移動方法", TextOf("題"));
            Assert.StartsWith("画面のどこでもいいからスワイプすると移動するわ", Information.Instance.detailText.text);
            Assert.Equal("tutorial_move", Information.Instance.image.sprite.name);
            Assert.Equal(SaveData.InformationState.end, SaveData.Instance.GetInformationState(Information.InformationId.移動方法));
            Host.Tap("とじる");
            Assert.False(Shown("詳細"));
            // Reading an entry clears its new mark, and only that one.
            Assert.Equal(new[] { true, false, true }, Memos().Select(m => m.newImage.enabled));
            Host.Tap("とじる");
            Assert.False(Shown("Information"));
            Assert.True(player.enabled);
            Host.Tap("Menu");
            Assert.True(mark.activeSelf); // 情報について and 調べる are still unread

            // Back to the title, and つづきから a save whose memos stand otherwise: the book lists that game's, in
            // Initialize's order (the happened ones as they happened, then those read to the end).
            var save = new SaveData { RoomScene = "庭" };
            save.SetInformationState(Information.InformationId.情報について, SaveData.InformationState.end);
            save.SetInformationState(Information.InformationId.移動方法, SaveData.InformationState.happenedLook);
            save.SetInformationState(Information.InformationId.城の外へ, SaveData.InformationState.happened);
            MyCommon.Save("slot1.json", save);
            Engine.RegisterScene("庭", scene => new GameObject("庭"));
            Host.Tap("タイトル");
            Host.Tap("選択1");
            Host.Tap("つづきから");
            Host.Tap("選択1");
            Host.Tap("Menu");
            Host.Tap("情報");
            Assert.Equal(new[] { ("移動方法", false), ("調べる", true), ("城の外へ", true), ("情報について", false) }, Memos().Select(m => (m.text.text, m.newImage.enabled)));
            // A memo without a page of its own shows no text of the one read before it.
            Pointer.Tap(Memos()[0].gameObject);
            Host.Settle();
            Host.Tap("とじる");
            Pointer.Tap(Memos()[2].gameObject);
            Host.Settle();
            Assert.Equal(("城の外へ", ""), (TextOf("題"), Information.Instance.detailText.text));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HealByVideo_FailsWithoutAds_HealsThePartyWhenDelivered()
        {
            Field();
            Chara(0).Heart = 0;
            Chara(1).Heart = 5;
            Chara(2).Mp = 1;
            Host.Tap("Menu");
            // Each row is "heart MP" per character.
            Assert.Equal(new[] { "  0/ 30  10/ 10", "  5/ 35   5/  5", " 25/ 25   1/ 15" }, MiniStatus());
            // A heart of zero is drawn red and a low one orange.
            Assert.Equal(new Color(1f, 0f, 0f), Find<Text>("体力1").color);
            Assert.Equal(new Color(1f, 0.5f, 0f), Find<Text>("体力2").color);
            Host.Tap("回復");
            Host.Tap("選択1");
            // With no ad delivered, nobody is healed.
            Assert.Equal("動画広告の読み込みに失敗しました", GameDialog.Instance.text.text);
            Host.Tap("ダイアログ");
            Assert.Equal(0, Chara(0).Heart);

            AdNetwork.Deliver = true;
            Host.Tap("回復");
            Host.Tap("選択1");
            Assert.Equal("回復しました", GameDialog.Instance.text.text);
            Host.Tap("ダイアログ");
            Assert.Equal(new[] { " 30/ 30  10/ 10", " 35/ 35   5/  5", " 25/ 25  15/ 15" }, MiniStatus());
            Assert.Equal(Color.white, Find<Text>("体力1").color);
            // Healing is paid for by a rewarded video.
            Assert.Contains("rewarded video YOUR_REWARDED_AD_UNIT_ID", AdNetwork.Shown);
            Host.Tap("とじる");
            Assert.False(Shown("ミニステータス"));
            Assert.Empty(Engine.Exceptions);
        }

        static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

        [Fact]
        public void BannerAskedAtStart_AskedAgainAfterAFailure_CanvasKeptClearOfIt()
        {
            Boot.Start(NewFolder());
            AdNetwork.Deliver = true;
            Host.Settle();
            Assert.Equal(new[] { "banner YOUR_BANNER_AD_UNIT_ID" }, AdNetwork.Shown);

            Start();
            Assert.Empty(AdNetwork.Shown); // no fill
            AdNetwork.Deliver = true;
            Time.timeScale = 60; // the clock 60 times faster: five minutes in 300 frames
            // The fixed step is scaled with the time scale so each frame runs as many physics
            // steps as at scale 1.
            Time.fixedDeltaTime *= 60;
            // 298 frames fall just short of 300, so the retry must not have fired yet.
            Engine.RunSeconds(298 * Engine.FrameTime);
            Assert.Empty(AdNetwork.Shown);
            // Three more frames pass the 300, which is five minutes at 60 times the speed.
            Engine.RunSeconds(3 * Engine.FrameTime);
            // Both are restored, or every later settling would run 60 times faster.
            Time.timeScale = 1;
            Time.fixedDeltaTime /= 60;
            Host.Settle();
            Assert.Equal(new[] { "banner YOUR_BANNER_AD_UNIT_ID" }, AdNetwork.Shown);

            // The scene's panel above the banner (a canvas 640 wide, matched on width, on a 640 wide screen at 320 dpi:
            // 1136 px are 568 dp, so the banner is 50 dp, 100 px, 100 units).
            var panel = new GameObject("パネル", typeof(RectTransform));
            // BannerResize is added while the panel is inactive, so it first runs on activation,
            // already under the Canvas whose scale it measures by.
            panel.SetActive(false);
            panel.transform.SetParent(GameObject.Find("Canvas").transform, false);
            panel.AddComponent<BannerResize>();
            panel.SetActive(true);
            var rect = panel.GetComponent<RectTransform>();
            // The height comes through a dp conversion in floats, so three decimal places are
            // compared.
            Assert.Equal(100, rect.offsetMin.y, 3);
            // Only the bottom edge moves; the top stays at the canvas edge.
            Assert.Equal(0, rect.offsetMax.y);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DebugTools_ItemMenuListsEveryItem_ZenkaiHeals_CanvasHidesDuringScripts()
        {
            Field();
            // The start's debug canvas: the item menu (window, rows of name, count, +, -), the heal button.
            var menu = Object.FindObjectOfType<DebugItemMenu>();
            var window = menu.transform.GetChild(0).gameObject;
            var zenkai = Object.FindObjectOfType<DebugZenkai>().gameObject;

            Host.Tap("アイテム増減");
            Assert.True(window.activeSelf);
            var rows = Enumerable.Range(0, menu.Content.childCount).Select(menu.Content.GetChild).ToArray();
            // One row for each id from 1 to 女神像, so an item's row is at its id minus one.
            Assert.Equal(Enumerable.Range(1, (int)Id.女神像).Select(i => ItemData.GetName((Id)i)), rows.Select(r => r.GetChild(0).GetComponent<Text>().text));
            Click(rows[(int)Id.クギ - 1].GetChild(2).gameObject);
            Click(rows[(int)Id.クギ - 1].GetChild(2).gameObject);
            // Plus twice and minus once leaves one クギ.
            Click(rows[(int)Id.クギ - 1].GetChild(3).gameObject);
            Click(rows[(int)Id.女神像 - 1].GetChild(2).gameObject);
            // Minus on a count of zero keeps it at zero.
            Click(rows[(int)Id.棒 - 1].GetChild(3).gameObject); // none to take away
            Assert.Equal((1, 1, 0), (SaveData.Instance.GetItemNum(Id.クギ), SaveData.Instance.GetItemNum(Id.女神像), SaveData.Instance.GetItemNum(Id.棒)));
            Assert.Equal("1", rows[(int)Id.クギ - 1].GetChild(1).GetComponent<Text>().text);
            Host.Tap("閉じる");
            Assert.False(window.activeSelf);

            Chara(0).Heart = 1;
            Chara(2).Mp = 0;
            Host.Tap("全快");
            Assert.Equal((30, 15), (Chara(0).Heart, Chara(2).Mp));

            Place<洋館２階部屋02_雑巾>("雑巾", new Vector2(0, -0.5f));
            Host.Settle();
            Host.Tap("Search");
            // While the search script runs, the debug canvas is hidden, and it comes back when the
            // script ends.
            Assert.False(zenkai.activeSelf || menu.gameObject.activeSelf);
            Host.Tap();
            Host.Tap();
            Assert.True(zenkai.activeSelf && menu.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
