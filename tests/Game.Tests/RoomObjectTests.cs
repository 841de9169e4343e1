// Room objects: examine, pick up, use an item, locks and switch puzzles, each built as its scene holds it
// next to the player and driven with the player's buttons and taps; the lines reach the message window and the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CreativeSpore.SuperTilemapEditor;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Builds room objects the way their scenes would hold them, next to the player after a fresh
    /// boot and new game, then drives them only through the player's own inputs: Search and Menu
    /// taps, item rows, lock panels, and standing on or above switches. Read gathers what the
    /// message window showed at each tap wait, and each test compares those lines and the save data
    /// with what the object should do. Item counts and flags keyed by the active scene's name are
    /// the save data checked. Each test ends by asserting that Engine.Exceptions is empty.
    /// </summary>
    public class RoomObjectTests
    {
        static SaveData Save => SaveData.Instance;
        /// <summary>
        /// Room-object flags are the active scene's name, an underscore and the object's name, so
        /// they must be read while the same scene is active; an object 開いた扉 in scene S gives
        /// S_開いた扉.
        /// </summary>
        static string Flag(string name) => SceneManager.GetActiveScene().name + "_" + name;
        // The game hides the Search button by turning its image and touch off.
        static bool SearchShown => GameControllerManager.Instance.Search.IsActive;

        /// <summary>
        /// Each test gets its own new save folder, is booted to the title, and then starts a new
        /// game with the player shown on the field.
        /// </summary>
        static void Fresh()
        {
            Start();
            NewGameOnField();
        }

        // Taps through the running script: each message the window showed while it waited for the tap.
        static List<string> Read()
        {
            var lines = new List<string>();
            // Stops as soon as the script no longer waits for a tap, whether it ended or now waits
            // on something else such as the number input window; a script that never waits gives
            // an empty list.
            while (ScriptEngine.Instance.isTapWait)
            {
                // Every tap wait must have the message window visible, so a wait with no window
                // fails here rather than hanging.
                Assert.True(MessageWindowController.Instance.MessageWindow.activeInHierarchy);
                // Rich-text tags are stripped so lines compare as plain text;
                // "<color=red>x</color>" reads as "x".
                lines.Add(Regex.Replace(MessageWindowController.Instance.Message.text, "<[^>]*>", ""));
                Host.Tap();
            }
            return lines;
        }

        static List<string> Search()
        {
            // A hidden button fails the test, so nothing is searched that the player could not
            // search.
            Assert.True(SearchShown);
            Host.Tap("Search");
            return Read();
        }

        // Menu → アイテム (ぶき for a weapon) → the 使う of the item's row. An item the object in front does not take:
        // the menu says so and stays open, and is closed again.
        static List<string> Use(ItemData.Id id)
        {
            Host.Tap("Menu");
            Host.Tap("アイテム");
            // Weapons are listed under the ぶき tab, so that tab is opened before the row is looked
            // for.
            if (ItemData.GetType(id) == ItemData.Type.Weapon) Host.Tap("ぶき");
            // Single fails the test if the item has no row or more than one.
            Pointer.Tap(Object.FindObjectsOfType<MenuItem>().Single(m => m.ItemId == id).SubButton.gameObject);
            Host.Settle();
            // With no dialog the object took the item and its script is running, so its lines are
            // read; otherwise the dialog text is the only line returned.
            if (!GameDialog.Instance.IsShow) return Read();
            var said = new List<string> { GameDialog.Instance.text.text };
            Assert.True(Shown("アイテム一覧"));
            // The dialog, the item list and then the menu are closed in that order, so the next
            // Search tap reaches the field again.
            Host.Tap("ダイアログ");
            Host.Tap("戻る");
            Host.Tap("とじる");
            return said;
        }

        // The player stands just above that point, facing down.
        static void StandAbove(Vector3 p)
        {
            // Half a unit above, so an object at p sits at offset (0, -0.5) from the player, the
            // same spot the tests Place things.
            FieldPlayer.Instance.transform.position = p + Vector3.up * 0.5f;
            FieldPlayer.Instance.Actor.SetDirection(IxledexActor.Direction.Down);
            // Settling lets the game pick the search target for the new spot and facing before
            // anything is asserted.
            Host.Settle();
        }

        static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            // SetParent with worldPositionStays false keeps the child at its parent's position;
            // active false lets a holder be filled before its components wake.
            if (parent) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// The "！" child of the SearchPopup is the object that Shown("！") looks for.
        /// </summary>
        static void Exclamation(Component c) => c.gameObject.AddComponent<SearchPopup>().Exclamation = Go("！", c.transform);

        /// <summary>
        /// The door cell holds tile data 7, and the door puzzles are asserted to leave it at 7 on a
        /// failed try and at uint.MaxValue once opened.
        /// </summary>
        static Tilemap Wall(Vector2 door)
        {
            var kabe = Go("kabe").AddComponent<Tilemap>();
            kabe.SetTileData(door, 7);
            return kabe;
        }

        [Fact]
        public void ExamineShowsTheCluesOnlyNearAndTheLogKeepsThem()
        {
            Fresh();
            // Nothing is placed yet, so the button starts hidden.
            Assert.False(SearchShown);
            // The clock is straight ahead in the facing and the paper slightly off to the side, so
            // by the rule below the first search reaches the clock, the second the paper (searched
            // fewer times), and the third the clock again once both have been searched once.
            Place<洋館３階部屋02_時計>("時計", new Vector2(0, -0.5f), Exclamation);
            Place<洋館２階部屋04_紙>("紙", new Vector2(0.3f, -0.45f));
            Host.Settle();
            Assert.True(SearchShown && Shown("！"));
            // The nearest to the facing first, then the one searched fewer times.
            const string clock = "どうやら動いていないようだ\n針は１０：４３をさしている", paper = "太陽と星と月のスイッチを決まった数だけ踏め";
            Assert.Equal(new[] { clock }, Search());
            Assert.Equal(new[] { paper }, Search());
            Assert.Equal(new[] { clock }, Search());
            Assert.True(SearchShown && Shown("！"));

            // Ten units away neither object is in reach, so the button and the popup both go.
            StandAbove(new Vector3(10, 0));
            Assert.False(SearchShown || Shown("！"));

            Host.Screen();
            Host.Tap("Menu");
            Host.Tap("会話ログ");
            // Substring(4) drops the four characters of "ログ: ", leaving the logged line.
            var log = Host.Screen().Where(l => l.StartsWith("ログ: ")).Select(l => l.Substring(4));
            // The log keeps the three lines in order, with each newline shown as a space.
            Assert.Equal(new[] { clock, paper, clock }.Select(l => l.Replace("\n", " ")), log);
            Host.Tap("とじる");
            Assert.False(Shown("ログ画面"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ExamineHonoursTheFacingAndALockedDoorSaysItsLockText()
        {
            Fresh();
            // Searchable only when facing up: facing down, neither the button nor the "!".
            Place<洋館３階部屋02_時計>("時計", new Vector2(0, -0.5f), c =>
            {
                Exclamation(c);
                // SearchDirection limits the facings from which the clock can be searched.
                c.gameObject.AddComponent<SearchDirection>().Directions = new[] { IxledexActor.Direction.Up };
            });
            Host.Settle();
            Assert.False(SearchShown || Shown("！"));
            FieldPlayer.Instance.Actor.SetDirection(IxledexActor.Direction.Up);
            Host.Settle();
            Assert.True(SearchShown && Shown("！"));

            // Facing down, one door to the right and one up-left: the right one is nearer the facing.
            StandAbove(new Vector3(10, 0));
            // The first door has its own LockText; the second has none.
            Place<LockDoor>("扉", new Vector2(0.5f, 0), d => d.LockText = "扉はびくともしない[tap]");
            Place<LockDoor>("裏口", new Vector2(-0.35f, 0.35f));
            Host.Settle();
            // The [tap] in the lock text does not show in the line that was read.
            Assert.Equal(new[] { "扉はびくともしない" }, Search());
            // Searching turns the player toward the door it reached.
            Assert.Equal(IxledexActor.Direction.Right, FieldPlayer.Instance.Actor.GetDirection());
            // This search reaches the other door, which has no LockText and says the default line.
            Assert.Equal(new[] { "カギがない！" }, Search());

            // A door opened before is gone when the room is entered.
            StandAbove(new Vector3(20, 0));
            // The flag is set before the door wakes, so it turns itself off when placed, like a
            // room entered after the door was opened.
            Save.SetFlag(Flag("開いた扉"), true);
            var open = Place<LockDoor>("開いた扉", new Vector2(0, -0.5f));
            Host.Settle();
            Assert.False(open.gameObject.activeSelf || SearchShown);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PickUpOnceAndTheFlagKeepsItFromRepeating()
        {
            Fresh();
            // Got.Hide makes the object hide once it is picked up; its flag is the scene, the
            // object name and "_ItemGet".
            var light = Place<ItemGet>("懐中電灯", new Vector2(0, -0.5f), g => { g.ItemId.value = ItemData.Id.ライト; g.GotType.value = ItemGet.Got.Hide; });
            Host.Settle();
            Assert.Equal(new[] { "ライトを手に入れた" }, Search());
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.ライト));
            Assert.False(light.gameObject.activeSelf);
            Assert.True(Save.IsFlag(Flag("懐中電灯_ItemGet")));
            // The room entered again: it stays hidden.
            var again = Place<ItemGet>("懐中電灯", new Vector2(0, -0.5f), g => g.GotType.value = ItemGet.Got.Hide);
            Host.Settle();
            Assert.False(again.gameObject.activeSelf || SearchShown);

            // One that stays, and one with nothing in it (its item read as the scene gives it, by name).
            StandAbove(new Vector3(10, 0));
            // With the default GotType the box stays after the pick-up, and a second search finds
            // nothing.
            Place<ItemGet>("箱", new Vector2(0, -0.5f), g => g.ItemId.value = ItemData.Id.チョコ);
            Host.Settle();
            Assert.Equal(new[] { "チョコを手に入れた" }, Search());
            Assert.Equal(new[] { "めぼしいものはない" }, Search());
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.チョコ));
            StandAbove(new Vector3(20, 0));
            // A box with no item set says nothing useful from the first search.
            Place<ItemGet>("空き箱", new Vector2(0, -0.5f));
            Host.Settle();
            Assert.Equal(new[] { "めぼしいものはない" }, Search());

            // A dropped item is picked up by walking onto it.
            var candy = Place<FieldItem>("キャンディー", new Vector2(0, -1.5f), f =>
            {
                f.gameObject.AddComponent<SpriteRenderer>();
                f.Id.value = ItemData.Id.キャンディー;
                f.Value = 2;
                f.SaveId = "草むら_キャンディー";
            }, "Item", true);
            Host.Drag(0, -100, 0.4f);
            // Unity's bool check on a component is false once it is destroyed, so the picked-up
            // item is gone.
            Assert.False(candy);
            // Value 2 gives two candies, and SaveId is used as the flag name just as given, with
            // no scene prefix.
            Assert.Equal(2, Save.GetItemNum(ItemData.Id.キャンディー));
            Assert.True(Save.IsFlag("草むら_キャンディー"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheClockGivesItsBatteryOnlyOnceALightIsHeldAndTheRagOnce()
        {
            Fresh();
            Place<洋館３階部屋01_時計>("時計", new Vector2(0, -0.5f));
            Host.Settle();
            // Without a light the clock gives only its plain line and no battery.
            Assert.Equal(new[] { "へんてつのない時計だ\n正確に針を刻んでいる" }, Search());
            Assert.Equal(0, Save.GetItemNum(ItemData.Id.電池));
            Save.AddItemNum(ItemData.Id.ライト, 1);
            // With a light held, the same search gives two lines and the battery; after that it
            // has a third line and the battery count stays at one.
            Assert.Equal(new[] { "時計は規則正しく動いている", "時計から電池を抜き取った" }, Search());
            Assert.Equal(new[] { "電池を抜き取られた時計は静かにたたずんでいる" }, Search());
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.電池));

            StandAbove(new Vector3(10, 0));
            var rag = Place<洋館２階部屋02_雑巾>("雑巾", new Vector2(0, -0.5f));
            Host.Settle();
            // The rag is picked up on the first search, and its flag makes a second copy hide
            // itself when placed.
            Assert.Equal(new[] { "ソファーの下に何かある", "雑巾を手に入れた" }, Search());
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.雑巾));
            Assert.False(rag.gameObject.activeSelf);
            var again = Place<洋館２階部屋02_雑巾>("雑巾", new Vector2(0, -0.5f));
            Host.Settle();
            Assert.False(again.gameObject.activeSelf || SearchShown);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UseTheLighterThenTheKeyAndTheCrowbarOnTheDoors()
        {
            Fresh();
            Save.AddItemNum(ItemData.Id.庭建物00のカギ, 1);
            Save.AddItemNum(ItemData.Id.ライター, 1);
            Save.AddItemNum(ItemData.Id.バール, 1);
            var door = Place<庭_建物00扉>("扉", new Vector2(0, -0.5f));
            Host.Settle();
            Assert.Equal(new[] { "カギがかかっている" }, Search());
            // The key fails the first time and is not used up, and the door stays.
            Assert.Equal(new[] { "カギが回らなかった\nどうやらカギ穴が凍って回せなくなっているようだ" }, Use(ItemData.Id.庭建物00のカギ));
            Assert.True(door.gameObject.activeSelf);
            Assert.Equal(new[] { "カギをライターであぶって熱した" }, Use(ItemData.Id.ライター));
            // After the lighter is used the menu is closed, so the next Use starts again from the
            // Menu button.
            Assert.False(Shown("メニュー画面"));
            // The second try with the key opens the door and uses the key up; a door placed again
            // hides itself.
            Assert.Equal(new[] { "カギがあいた" }, Use(ItemData.Id.庭建物00のカギ));
            Assert.False(door.gameObject.activeSelf);
            Assert.Equal(0, Save.GetItemNum(ItemData.Id.庭建物00のカギ));
            var again = Place<庭_建物00扉>("扉", new Vector2(0, -0.5f));
            Host.Settle();
            Assert.False(again.gameObject.activeSelf);

            var boarded = Place<洋館２階廊下_クギと板で打ちどめられたドア>("ドア", new Vector2(0, -0.5f));
            Host.Settle();
            // The lighter is not taken here, so the line comes from the menu's dialog.
            Assert.Equal(new[] { "ここでは使用できません" }, Use(ItemData.Id.ライター));
            Assert.True(boarded.gameObject.activeSelf);
            // The crowbar gives one 板 and ten クギ, and the door goes.
            Assert.Equal(new[] { "バールでクギを抜いた", "板とクギを手に入れた" }, Use(ItemData.Id.バール));
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.板));
            Assert.Equal(10, Save.GetItemNum(ItemData.Id.クギ));
            Assert.False(boarded.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UseTheBucketAtTheTapAndFireOnTheSnow()
        {
            Fresh();
            Save.AddItemNum(ItemData.Id.バケツ, 1);
            Save.AddItemNum(ItemData.Id.ライター, 1);
            Save.AddItemNum(ItemData.Id.ガソリン, 1);
            Place<洋館１階台所_水道>("水道", new Vector2(0, -0.5f));
            Host.Settle();
            // The tap does not take the lighter and its count stays at one.
            Assert.Equal(new[] { "ここでは使用できません" }, Use(ItemData.Id.ライター));
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.ライター));
            // The bucket is swapped for a 水入りバケツ, one for one.
            Assert.Equal(new[] { "水道から水を汲んだ", "水入りバケツを手に入れた" }, Use(ItemData.Id.バケツ));
            Assert.Equal(0, Save.GetItemNum(ItemData.Id.バケツ));
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.水入りバケツ));

            StandAbove(new Vector3(10, 0));
            var fire = Go("火");
            // The fire object stays off until the snow is burned.
            var snow = Place<庭_雪かたまり>("雪かたまり", new Vector2(0, -0.5f), s => s.fire = fire);
            Host.Settle();
            Assert.False(fire.activeSelf);
            // The lighter alone is refused and the snow stays; the gasoline is used up when
            // poured.
            Assert.Equal(new[] { "ライターの火では溶けそうにない" }, Use(ItemData.Id.ライター));
            Assert.True(snow.gameObject.activeSelf);
            Assert.Equal(new[] { "雪にガソリンをふりそそいだ" }, Use(ItemData.Id.ガソリン));
            Assert.Equal(0, Save.GetItemNum(ItemData.Id.ガソリン));
            // Lighting the gasoline turns the fire on, marks the snow as saved and hides it; the
            // lines read are not checked.
            Use(ItemData.Id.ライター);
            Assert.True(fire.activeSelf && snow.IsSave);
            Assert.False(snow.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheShelfOpensWith1031()
        {
            Fresh();
            var shelf = Place<洋館４階部屋02_棚01>("棚01", new Vector2(0, -0.5f), s => s.gameObject.AddComponent<ItemGet>().ItemId.value = ItemData.Id.小さなカギ);
            Host.Settle();
            // One try: search, check the number prompt and the hint button, enter the number and
            // press OK, then read the rest of the script after the input window closes.
            List<string> Try(string number)
            {
                var said = Search();
                Assert.Equal("暗証番号を入力", TextOf("入力の質問"));
                Assert.True(Shown("ヒントをみる"));
                GameInputDialog.Instance.InputField.text = number;
                Host.Tap("OK");
                Assert.False(Shown("入力ウィンドウ"));
                return said.Concat(Read()).ToList();
            }
            const string locked = "カギがかかっている\n４ケタの暗証番号を入力するようだ";
            // An empty number gives only the locked line and ends the script with no verdict.
            Assert.Equal(new[] { locked }, Try(""));
            Assert.True(ScriptEngine.Instance.IsEnd);
            // A wrong number adds two lines and leaves the shelf locked and empty.
            Assert.Equal(new[] { locked, "………", "………間違いのようだ" }, Try("1234"));
            Assert.False(shelf.unLocked);
            Assert.Equal(0, Save.GetItemNum(ItemData.Id.小さなカギ));
            // The right number unlocks the shelf, and the ItemGet on the same object gives the
            // key.
            Assert.Equal(new[] { locked, "………", "………ロックが外れた！！", "小さなカギを手に入れた" }, Try("1031"));
            Assert.True(shelf.unLocked);
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.小さなカギ));
            // Once the shelf is unlocked the hint button is no longer shown, and a later search
            // finds nothing.
            Assert.False(Shown("ヒントをみる"));
            Assert.Equal(new[] { "めぼしいものはない" }, Search());
            Assert.Empty(Engine.Exceptions);
        }

        // A lock's window (child 0 of the object, hidden): rows of MyButtons named "パネル row-column" under Content,
        // and 閉じる. Returns Content.
        static Transform Panels(Component owner, int rows, int columns, Action<MyButton> onClick, UnityEngine.Events.UnityAction close)
        {
            // The window is child 0 and starts hidden, so the owner's script is what shows it.
            var window = Go("パネル画面", owner.transform, false);
            Go("閉じる", window.transform).AddComponent<MyButton>().OnClick.AddListener(close);
            var content = Go("Content", window.transform).transform;
            for (int i = 0; i < rows; i++)
            {
                var row = Go("列" + i, content);
                for (int n = 0; n < columns; n++)
                {
                    var go = Go("パネル" + i + "-" + n, row.transform);
                    go.AddComponent<Image>();
                    var b = go.AddComponent<MyButton>();
                    // b is declared inside the loop, so each listener passes its own button to
                    // onClick.
                    b.OnClick.AddListener(() => onClick(b));
                }
            }
            return content;
        }

        static void Press(int[][] answer)
        {
            // Taps each panel whose answer entry is 1; the rows need not have the same length.
            for (int i = 0; i < answer.Length; i++)
                for (int n = 0; n < answer[i].Length; n++)
                    if (answer[i][n] == 1) Host.Tap("パネル" + i + "-" + n);
        }

        [Fact]
        public void TheShelfPanelsShowTheTime()
        {
            Fresh();
            var shelf = Place<洋館３階部屋02_棚パネル>("棚パネル", new Vector2(0, -0.5f), s =>
            {
                // Four rows of fifteen panels, with 閉じる wired to the shelf's cancel.
                s.Content = Panels(s, 4, 15, b => s.OnClickPanel(b.transform), s.OnCansel);
                s.gameObject.AddComponent<ItemGet>().ItemId.value = ItemData.Id.ライト;
            });
            Host.Settle();
            Assert.Equal(new[] { "カギがかかっている棚がある\nその棚の面に４つのパネルがある\nどうやらボタンになっているようだ" }, Search());
            Assert.True(Shown("パネル画面") && Shown("ヒントをみる"));
            // One panel pressed and then closing ends the script without unlocking, and the window
            // and hint button are hidden.
            Host.Tap("パネル0-0");
            Host.Tap("閉じる");
            Assert.True(ScriptEngine.Instance.IsEnd);
            Assert.False(Shown("パネル画面") || Shown("ヒントをみる") || shelf.unLocked);

            Search();
            // The panel stays pressed from the earlier try, so tapping it once more clears it and
            // Press starts from all panels off.
            Host.Tap("パネル0-0"); // still pressed from before: pressed again
            Press(shelf.answer);
            Assert.True(shelf.unLocked);
            Assert.False(Shown("パネル画面"));
            // The unlock lines are read only after Press, since the last correct panel starts the
            // script.
            Assert.Equal(new[] { "カギが外れた", "ライトを手に入れた", "しかし、あかりはつかない\nどうやら電池が入っていないようだ" }, Read());
            Assert.Equal(1, Save.GetItemNum(ItemData.Id.ライト));
            Assert.Equal(new[] { "めぼしいものはない" }, Search());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheCarpetPanelsOpenTheHiddenDoor()
        {
            Fresh();
            var kabe = Wall(new Vector2(3, 4));
            var door = Go("隠し扉", null, false);
            var panel = Place<洋館２階部屋03_03_パネル>("パネル", new Vector2(0, -0.5f), p =>
            {
                // Four rows of nine panels; closing just hides the window.
                p.Content = Panels(p, 4, 9, p.OnClick, () => p.Show(false));
                p.kabe = kabe;
                p.door = door;
                p.doorPosition = new Vector2(3, 4);
            });
            Host.Settle();
            Assert.Equal(new[] { "パネルがある" }, Search());
            Host.Tap("パネル0-0");
            Host.Tap("閉じる");
            Assert.True(ScriptEngine.Instance.IsEnd);
            // A wrong pattern leaves the door off, the flag unset and the wall tile at 7.
            Assert.False(door.activeSelf || Save.IsFlag(Flag("パネル")));
            Assert.Equal(7u, kabe.GetTileData(3, 4));

            Search();
            // This pattern is the one that opens the hidden door.
            Press(new[] { new[] { 0, 1, 1, 1, 0, 1, 1, 1, 1 }, new[] { 0, 1, 0, 0, 1, 1, 0, 1, 0 }, new[] { 0, 0, 0, 1, 1, 1, 0, 0, 0 }, new[] { 1, 0, 1, 0, 0, 1, 1, 1, 1 } });
            Assert.Equal(new[] { "星＝７という文字が表示された" }, Read());
            // The right pattern turns the door on, clears the wall tile, and sets the panel's flag
            // and the two room flags below.
            Assert.True(door.activeSelf && Save.IsFlag(Flag("パネル")));
            Assert.Equal(uint.MaxValue, kabe.GetTileData(3, 4));
            Assert.True(Save.IsFlag(洋館２階部屋03.ClearSaveName) && Save.IsFlag(洋館２階部屋04_ヒント.Save星));
            // After it is solved a search gives a different line and shows no window.
            Assert.Equal(new[] { "星＝７という文字が表示されている" }, Search());
            Assert.False(Shown("パネル画面"));
            Assert.Empty(Engine.Exceptions);
        }

        // Switches under a holder (inactive until the puzzle is placed), 3 apart in a row away from the player.
        static FieldSwitch[] Switches(string name, int count, float y, Action<FieldSwitch> onChange, bool collider = true)
        {
            // The holder starts inactive, so no switch wakes before the puzzle has been placed and
            // then the holder is turned on.
            var holder = Go(name, null, false).transform;
            var list = new FieldSwitch[count];
            for (int i = 0; i < count; i++)
            {
                var go = Go(name + i, holder);
                go.layer = LayerMask.NameToLayer("Gimmick");
                // The switches sit at x = 10 + 3i, away from the player at the origin and three
                // apart, so standing above one reaches only it; switch 2 is at (16, y).
                go.transform.position = new Vector3(10 + 3 * i, y);
                if (collider) go.AddComponent<BoxCollider2D>();
                list[i] = go.AddComponent<FieldSwitch>();
                // Adapts the onChangeSwitch listener to the Action given by the caller.
                list[i].onChangeSwitch.AddListener(s => onChange(s));
            }
            return list;
        }

        /// <summary>
        /// Flips a switch by searching it from above; any script lines it starts are not read.
        /// </summary>
        static void Toggle(FieldSwitch fs)
        {
            StandAbove(fs.transform.position);
            Assert.True(SearchShown);
            Host.Tap("Search");
        }

        [Fact]
        public void AllTheLeversDown()
        {
            Fresh();
            var kabe = Wall(new Vector2(1, 2));
            var door = Go("扉", null, false);
            // The lambda captures puzzle, which is assigned after Place, so puzzle.OnChange is
            // only reached once a switch changes after that.
            洋館１階部屋00_02_すべてのスイッチ puzzle = null;
            var levers = Switches("レバー", 6, 0, fs => puzzle.OnChange(fs));
            puzzle = Place<洋館１階部屋00_02_すべてのスイッチ>("すべてのスイッチ", new Vector2(0, -0.5f), p =>
            {
                p.Switchs = levers[0].transform.parent;
                p.kabe = kabe;
                p.door = door;
                p.doorPosition = new Vector2(1, 2);
            });
            puzzle.Switchs.gameObject.SetActive(true);
            Host.Settle();
            // After the puzzle sets up, the levers alternate off and on.
            Assert.Equal(new[] { false, true, false, true, false, true }, levers.Select(l => l.IsOn));
            Assert.Equal(new[] { "すべてのレバーをおろせ\n最初の状態に戻したい時は入り直せ" }, Search());

            Toggle(levers[0]);
            // Toggling lever 0 from F T F T F T gives T F F T T T, so levers 0, 1 and 4 change.
            Assert.Equal(new[] { true, false, false, true, true, true }, levers.Select(l => l.IsOn));
            Assert.False(door.activeSelf || Save.IsFlag(Flag("すべてのスイッチ")));
            foreach (var i in new[] { 0, 1, 3 }) Toggle(levers[i]);
            Assert.False(door.activeSelf);
            // After levers 0, 1 and 3 and then 5 all six are on, which opens the door, sets the
            // flag and clears the wall tile.
            Toggle(levers[5]);
            Assert.True(levers.All(l => l.IsOn && l.IsChanged));
            Assert.True(door.activeSelf && Save.IsFlag(Flag("すべてのスイッチ")));
            Assert.Equal(uint.MaxValue, kabe.GetTileData(1, 2));
            StandAbove(levers[2].transform.position);
            // A solved lever can no longer be searched.
            Assert.False(SearchShown);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSwitchesMatchTheOrbs()
        {
            Fresh();
            var kabe = Wall(new Vector2(-2, 5));
            var door = Go("扉", null, false);
            洋館１階部屋00_宝玉とスイッチ puzzle = null;
            // The orbs have no colliders, so they cannot be searched; orbs 0 and 2 start on.
            var orbs = Switches("宝玉", 3, 20, fs => { }, false);
            orbs[0].IsOn = orbs[2].IsOn = true;
            var switches = Switches("スイッチ", 3, 0, fs => puzzle.OnChange());
            puzzle = Place<洋館１階部屋00_宝玉とスイッチ>("宝玉とスイッチ", new Vector2(0, -0.5f), p =>
            {
                p.Hougyokus = orbs[0].transform.parent;
                p.Switchs = switches[0].transform.parent;
                p.kabe = kabe;
                p.door = door;
                p.doorPosition = new Vector2(-2, 5);
            });
            puzzle.Hougyokus.gameObject.SetActive(true);
            puzzle.Switchs.gameObject.SetActive(true);
            Host.Settle();
            // Switches 0 and 1 on do not match orbs 0 and 2, so the door stays shut.
            Toggle(switches[0]);
            Toggle(switches[1]);
            Assert.False(door.activeSelf || Save.IsFlag(Flag("宝玉とスイッチ")));
            Assert.Equal(7u, kabe.GetTileData(-2, 5));
            // Turning switch 1 back off and switch 2 on matches the orbs, and the door opens.
            Toggle(switches[1]);
            Toggle(switches[2]);
            Assert.True(door.activeSelf && Save.IsFlag(Flag("宝玉とスイッチ")));
            Assert.Equal(uint.MaxValue, kabe.GetTileData(-2, 5));
            Assert.True(switches.All(s => s.IsChanged));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StepOnSixSunsSevenStarsAndEightMoons()
        {
            Fresh();
            var chest = Go("宝箱");
            chest.transform.position = new Vector3(0, 6);
            var content = Go("スイッチ", null, false).transform;
            洋館２階部屋04_スイッチイベント events = null;
            var plates = new List<洋館２階部屋04_スイッチ>();
            // Six 太陽, seven 星 and eight 月 plates, 21 in all, two apart from x = 10; their index
            // runs 0 to 20 in that order.
            foreach (var (type, count) in new[] { (洋館２階部屋04_スイッチ.SwitchType.太陽, 6), (洋館２階部屋04_スイッチ.SwitchType.星, 7), (洋館２階部屋04_スイッチ.SwitchType.月, 8) })
                for (int i = 0; i < count; i++)
                {
                    // Adding an empty string writes the enum's name into the object name.
                    var go = Go(type + "" + i, content);
                    go.transform.position = new Vector3(10 + 2 * plates.Count, 0);
                    go.AddComponent<BoxCollider2D>().isTrigger = true;
                    var s = go.AddComponent<洋館２階部屋04_スイッチ>();
                    s.type = type;
                    s.onChange.AddListener(() => events.OnChangeSwitch());
                    plates.Add(s);
                }
            // The event object is three units below the player, and the chest it controls starts
            // hidden.
            events = Place<洋館２階部屋04_スイッチイベント>("スイッチイベント", new Vector2(0, -3), e =>
            {
                e.takarabako = chest;
                e.Content = content;
            });
            content.gameObject.SetActive(true);
            Host.Settle();
            Assert.False(chest.activeSelf);

            void Step(int i)
            {
                // Stepping onto a plate and back to the origin, settling after each, gives its
                // trigger an enter and an exit.
                FieldPlayer.Instance.transform.position = plates[i].transform.position;
                Host.Settle();
                FieldPlayer.Instance.transform.position = Vector3.zero;
                Host.Settle();
            }
            // After plates 0 to 19 every plate but the eighth 月 has been stepped on.
            for (int i = 0; i < 20; i++) Step(i);
            // Two more steps on plate 0 still leave 20 plates on, and the chest stays hidden.
            Step(0);
            Step(0);
            Assert.False(chest.activeSelf || Save.IsFlag(Flag("スイッチイベント")));
            Assert.Equal(20, plates.Count(p => p.IsOn));
            // Plate 20, the last 月, shows the chest, sets the flag and lets the script end.
            Step(20);
            Assert.True(chest.activeSelf && Save.IsFlag(Flag("スイッチイベント")));
            Assert.True(ScriptEngine.Instance.IsEnd);
            // A step after it is solved leaves every plate on.
            Step(3);
            Assert.True(plates.All(p => p.IsOn && p.IsChanged));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
