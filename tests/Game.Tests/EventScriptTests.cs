// Room objects and event scripts: hints, step-on triggers, cutscenes, walls and tiles, and the script engine
// under them, played with the host's taps next to room objects built as their scenes hold them.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CreativeSpore.SuperTilemapEditor;
using Example;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// Each test drives the game through Host taps and drags and checks the visible text, flags,
    /// save data and room objects. Most tests begin with Start() and NewGameOnField(); two boot
    /// with Boot.Start on a new folder so that they begin at the title. Every test ends by
    /// asserting that Engine.Exceptions is empty.
    /// </summary>
    public class EventScriptTests
    {
        static MessageWindowController Window => MessageWindowController.Instance;
        /// <summary>
        /// The regex "&lt;[^&gt;]*&gt;" strips every rich-text tag, so comparisons see only the
        /// visible characters;
        /// "&lt;color=#ff0000ff&gt;&lt;size=35&gt;カギ&lt;/size&gt;&lt;/color&gt;" reads as "カギ".
        /// </summary>
        static string Said() => Regex.Replace(Window.Message.text, "<[^>]*>", "");
        /// <summary>
        /// True while the message window is open; tests use it to check that a script has closed
        /// its window.
        /// </summary>
        static bool Talking => Window.MessageWindow.activeSelf;

        // Taps on (a click on the screen) until the condition holds; false if it never does.
        static bool TapUntil(Func<bool> done, int taps = 40)
        {
            // done() is checked before each tap, so no tap is made when the condition already
            // holds. The return value is done() read again after the last tap, which gives false
            // when all the taps ran out first.
            for (int i = 0; i < taps && !done(); i++) Host.Tap();
            return done();
        }

        // A room object placed next to the player, seen by the game (its Start run, the buttons shown) before the test goes on.
        static T Near<T>(string name, Vector2 offset, Action<T> setup = null, string layer = "Gimmick", bool trigger = false) where T : Component
        {
            var c = Place(name, offset, setup, layer, trigger);
            // Settle comes before the return so that callers can assert on buttons such as Hint or
            // Search straight away.
            Host.Settle();
            return c;
        }

        /// <summary>
        /// SetParent keeps the local transform, and position is set after it, so the position
        /// argument is a world position whatever the parent.
        /// </summary>
        static GameObject Obj(string name, Vector3 position, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            return go;
        }

        // A room's searchable thing: on the Gimmick layer, with its box collider and script T.
        static T Thing<T>(string name, Vector3 position, Action<T> setup = null) where T : Component
        {
            var go = Obj(name, position);
            // The object is inactive while its components are added, so T's Awake and OnEnable run
            // only after setup has filled its fields, once it is reactivated below.
            go.SetActive(false);
            go.layer = LayerMask.NameToLayer("Gimmick");
            go.AddComponent<BoxCollider2D>();
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// Every listed cell gets tile data 7u. Tests read 7u before a change and uint.MaxValue
        /// once a cell is cleared; Map() with no cells reads uint.MaxValue everywhere.
        /// </summary>
        static Tilemap Map(params (int x, int y)[] tiles)
        {
            var map = new GameObject("壁").AddComponent<Tilemap>();
            foreach (var t in tiles) map.SetTileData(t.x, t.y, 7u);
            return map;
        }

        // The icon shown over an object (it rides on it while shown).
        static EmotionIcon Icon(GameObject on) => on.GetComponentInChildren<EmotionIcon>();

        [Fact]
        public void HintButtonOffersTheVideo_ItsHintRunsOnceItDelivers_AndStaysUnlocked()
        {
            // The folder is kept so that the second boot further down reads the same config that
            // this run writes.
            var folder = Start();
            NewGameOnField();
            var gcm = GameControllerManager.Instance;
            // The Hint button stays hidden until a hint object is near the player.
            Assert.False(gcm.Hint.IsActive);
            var hint = Near<洋館４階廊下_穴ヒント>("穴ヒント", new Vector2(0, -0.5f));
            Assert.True(gcm.Hint.IsActive);

            // First the video is refused with 選択2, then accepted while the ad network fails.
            // Neither path starts the hint or saves it.
            Host.Tap("Hint");
            Assert.Equal("動画をみることで\nヒントをみることができます", TextOf("質問"));
            Host.Tap("選択2"); // みない
            Assert.False(GameDialog.Instance.IsShow || Talking);
            Host.Tap("Hint");
            Host.Tap("選択1");
            Assert.Equal("動画広告の読み込みに失敗しました", GameDialog.Instance.text.text);
            Assert.False(Talking || hint.IsSaveHint);
            Host.Tap("ダイアログ");

            // With Deliver set, the rewarded video is shown. The hint line follows, and IsSaveHint
            // is set on the object.
            AdNetwork.Deliver = true;
            Host.Tap("Hint");
            Host.Tap("選択1");
            Assert.StartsWith("rewarded video", AdNetwork.Shown.Last());
            Assert.Equal("抜け落ちた床の先にいきましょう\n穴の近くで橋になりそうなアイテムを使うと渡れるようになります", Said());
            Assert.True(hint.IsSaveHint);
            Host.Tap();
            Assert.False(Talking);

            // The next boot reads it from the config: the hint runs at once; another object's hint is still locked.
            Start(folder);
            NewGameOnField();
            var again = Near<洋館４階廊下_穴ヒント>("穴ヒント", new Vector2(0, -0.5f));
            Host.Tap("Hint");
            Assert.False(Shown("質問"));
            Assert.StartsWith("抜け落ちた床の先", Said());
            Host.Tap();
            // The first object is hidden so that 壁こわし00 is the only hint object near the player.
            // It gets a MapChange as in the wall test, and its hint still asks for the video, so
            // the unlock belongs to one object only.
            again.gameObject.SetActive(false);
            Near<氷ダンジョン03_壁こわし00>("壁こわし00", new Vector2(0, -0.5f), w => w.gameObject.AddComponent<MapChange>());
            Host.Tap("Hint");
            Assert.True(Shown("質問"));
            Assert.False(Talking);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HintDialogButtonOfALockOffersTheVideoLikewise()
        {
            Start();
            NewGameOnField();
            var shelf = Near<洋館４階部屋02_棚01>("棚01", new Vector2(0, -0.5f));
            // ヒントをみる shows only while the lock's number input is open.
            Assert.False(Shown("ヒントをみる"));
            Host.Tap("Search");
            Assert.Equal("カギがかかっている\n４ケタの暗証番号を入力するようだ", Said());
            Host.Tap();
            Assert.Equal("暗証番号を入力", TextOf("入力の質問"));
            Assert.True(Shown("ヒントをみる"));

            Host.Tap("ヒントをみる");
            Host.Tap("選択1");
            Assert.Equal("動画広告の読み込みに失敗しました", GameDialog.Instance.text.text);
            Host.Tap("ダイアログ");
            Assert.False(shelf.IsSaveHint);

            // Once the video is delivered, the hint text appears in the dialog and its flag is
            // kept in ConfigData, not SaveData.
            AdNetwork.Deliver = true;
            Host.Tap("ヒントをみる");
            Host.Tap("選択1");
            Assert.Equal("この部屋の中をよく調べてみよう", GameDialog.Instance.text.text);
            Assert.True(ConfigData.Instance.IsFlag("洋館外観_棚01_UnLock_Hint"));
            Host.Tap("ダイアログ");
            // With the flag set, a second press opens the dialog with no question.
            Host.Tap("ヒントをみる"); // unlocked: no video asked
            Assert.False(Shown("質問"));
            Assert.True(GameDialog.Instance.IsShow);
            Host.Tap("ダイアログ");

            // OK with an empty input closes the lock, its hint button and the window, and the lock
            // stays locked.
            Host.Tap("OK"); // nothing typed: the lock closes and nothing happens
            Assert.False(Shown("ヒントをみる") || Shown("入力の質問") || Talking);
            Assert.False(shelf.unLocked);
            Assert.True(ScriptEngine.Instance.IsEnd);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StepOnTheFloorTheBossAndSearchTheFountain()
        {
            Start();
            NewGameOnField();
            var player = FieldPlayer.Instance;
            // The step-on object sits on the Default layer as a trigger. Its child 穴 goes on the
            // Hole layer, also as a trigger.
            var hole = Near<洋館４階廊下_下穴>("下穴", new Vector2(0, -2), h =>
            {
                var pit = Obj("穴", h.transform.position, h.transform);
                pit.layer = LayerMask.NameToLayer("Hole");
                pit.AddComponent<BoxCollider2D>().isTrigger = true;
            }, "Default", true);
            var pit = hole.transform.GetChild(0).gameObject;
            // The child pit starts inactive; stepping on 下穴 turns it on.
            Assert.False(pit.activeSelf);
            // Half a second of walking down from the origin reaches 下穴, which sits 2 units below
            // the player.
            Host.Drag(0, -60, 0.5f);
            Assert.Equal("床が抜け落ちてしまった……", Said());
            Assert.True(pit.activeSelf && hole.IsSave);
            Assert.Equal(EmotionIcon.Id.ビックリ, Icon(player.gameObject).Emotion);
            Host.Tap();
            Assert.False(Talking || SoundManager.Instance.IsPlaySe());
            Assert.Null(Icon(player.gameObject));
            // The player fell through and stands back on the floor above the hole.
            Assert.True(player.transform.position.y > -1.5f);
            Assert.False(player.IsHole);
            Assert.Equal(Vector3.one, player.transform.localScale);
            // A second step brings no message, because IsSave is already set.
            Host.Drag(0, -60, 0.5f); // on it again: it gave way once
            Assert.False(Talking);

            // Two characters are hurt first so that the heal can be seen.
            SaveData.Instance.Character[0].Heart = 1;
            SaveData.Instance.Character[2].Heart = 2;
            Near<Hunsui>("噴水", new Vector2(-0.5f, 0));
            Host.Tap("Search");
            Assert.Equal("体力が回復した", Said());
            // During the line the heart is still 1; after the tap, all characters are at MaxHeart.
            Assert.Equal(1, SaveData.Instance.Character[0].Heart); // it heals after the line
            Host.Tap();
            Assert.All(SaveData.Instance.Character, c => Assert.Equal(c.MaxHeart, c.Heart));

            // A trigger on the Default layer, 2 units to the right; walking right into it starts
            // the battle.
            var boss = Near<洋館２階廊下_ボス>("ボス", new Vector2(2, 0), null, "Default", true);
            Host.Drag(60, 0, 0.5f);
            var battle = BattleController.Instance;
            Assert.True(battle.IsRun && Shown("戦闘"));
            Assert.Equal(EnemyData.Id.じゃっくおーらんたん, battle.EnemyId);
            Assert.Equal("じゃっくおーらんたんが あらわれた！", TextOf("戦闘メッセージ").Replace("\n", " "));
            Assert.Equal("バトルボス", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
            Assert.False(boss.gameObject.activeSelf);
            Assert.True(boss.IsSave);
            // The room built again: a beaten boss stays away.
            Assert.False(Near<洋館２階廊下_ボス>("ボス", new Vector2(2, 0), null, "Default", true).gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        // 洋館外観 as its scene holds the cutscenes: the prologue (root, where they walk) and the ending.
        static void Outside()
        {
            // Both cutscene objects are built inactive and switched on only after their fields are
            // set, so that their Awake sees the positions. The prologue sits under the root named
            // 洋館外観 and walks from (-3,-3) to (0,-3). The ending holds its own boss, which starts
            // hidden.
            Engine.RegisterScene("洋館外観", scene =>
            {
                var root = Obj("洋館外観", Vector3.zero);
                var p = Obj("プロローグ", Vector3.zero, root.transform);
                p.SetActive(false);
                var prologue = p.AddComponent<洋館外観_プロローグ>();
                prologue.Root = root;
                prologue.StartPosition = Obj("開始", new Vector3(-3, -3, 0), root.transform);
                prologue.EndPosition = Obj("終了", new Vector3(0, -3, 0), root.transform);
                p.SetActive(true);
                var e = Obj("エンディング", Vector3.zero);
                e.SetActive(false);
                var ending = e.AddComponent<洋館外観_エンディング>();
                ending.Boss = Obj("ボス", Vector3.zero, e.transform);
                ending.Boss.SetActive(false);
                ending.CameraPosition = Obj("カメラ", new Vector3(0, 2, 0), e.transform);
                ending.PlayerPosition = Obj("出口", new Vector3(0, -1, 0), e.transform);
                ending.background = Obj("背景", Vector3.zero, e.transform);
                e.SetActive(true);
            });
        }

        [Fact]
        public void NewGamePlaysThePrologue_ThenTheyWake_NameThemselves_AndLearnToSearch()
        {
            // No Start() here: the game boots to the title, and はじめから starts the prologue.
            Boot.Start(NewFolder());
            Outside();
            GameObject door = null;
            // door is assigned inside the scene builder, so it is set only once 洋館４階部屋00 loads.
            Engine.RegisterScene("洋館４階部屋00", scene =>
            {
                var t = Obj("チュートリアル", Vector3.zero);
                t.SetActive(false);
                var tutorial = t.AddComponent<洋館４階部屋00_チュートリアル>();
                // A circle of radius 0.5 at (2,0), in front of the タンス. The 0.35 s drag right
                // after the first tutorial message walks the player to it.
                tutorial.arrowTansu = Obj("指", new Vector3(2, 0.5f, 0));
                tutorial.arrowTansuCollider = Obj("タンスの前", new Vector3(2, 0, 0)).AddComponent<CircleCollider2D>();
                tutorial.arrowTansuCollider.radius = 0.5f;
                // The door is listed in disableScriptObject. Its Script is off while the tutorial
                // runs and back on once the tutorial flag is set.
                door = Thing<洋館４階廊下_穴ヒント>("扉", new Vector3(-3, 0, 0)).gameObject;
                tutorial.disableScriptObject = new[] { door };
                // Two ItemGet things 0.4 apart, both near the circle, so the second can be
                // searched without moving.
                Thing<ItemGet>("タンス", new Vector3(1.9f, 0.4f, 0), g => g.ItemId.value = ItemData.Id.お守り);
                Thing<ItemGet>("ツボ", new Vector3(1.5f, 0.4f, 0), g => g.ItemId.value = ItemData.Id.キャンディー);
                t.SetActive(true);
                var w = Obj("目を覚ます", Vector3.zero);
                w.SetActive(false);
                var wake = w.AddComponent<洋館４階部屋00_目を覚ます>();
                wake.tutorial = tutorial;
                wake.StartPosition = new[] { Obj("寝床0", Vector3.zero), Obj("寝床1", new Vector3(-1, 0, 0)), Obj("寝床2", new Vector3(1, 0, 0)) };
                w.SetActive(true);
            });
            Host.Settle();

            Host.Tap("はじめから");
            Assert.Equal("毎日がハロウィンだったらいいなぁ", Said());
            Assert.True(SaveData.Instance.IsFlag("はじまり"));
            Assert.True(FieldPlayer.Instance.gameObject.activeSelf && FieldCharacter2.Instance.gameObject.activeSelf);
            // Taps through the prologue until the room is loaded. 洋館外観 is unloaded by then, and
            // the save's RoomScene already names the new room.
            Assert.True(TapUntil(() => Loaded("洋館４階部屋00")));
            Assert.False(Loaded("洋館外観"));
            Assert.Equal("洋館４階部屋00", SaveData.Instance.RoomScene);

            // Taps until the name input opens, which is when NameInput.IsEnd turns false.
            Assert.True(TapUntil(() => !NameInput.Instance.IsEnd));
            Assert.True(SaveData.Instance.IsFlag("洋館４階部屋00_目を覚ます"));
            Assert.False(FieldCharacter1.Instance.gameObject.activeSelf);
            var name = NameInput.Instance.Name;
            Assert.Equal("ゆうき", name.text);
            // An empty name is refused with a dialog, and the same character stays on screen.
            name.text = "";
            Host.Tap("次へ");
            Assert.Equal("１文字以上の名前をつけてください", GameDialog.Instance.text.text);
            Host.Tap("ダイアログ");
            name.text = "たろう";
            Host.Tap("次へ");
            // 次へ moves on to the next character and shows that character's default name. 前へ goes
            // back and keeps the name that was typed.
            Assert.Equal("とものぶ", name.text);
            Host.Tap("前へ");
            Assert.Equal("たろう", name.text);
            Host.Tap("次へ");
            Host.Tap("次へ");
            // On the last character, 次へ reads 決定. いいえ at the confirmation goes back, and はい
            // commits the three names.
            Assert.Equal("決定", TextOf("次へ"));
            Host.Tap("次へ");
            Assert.Equal("たろう", TextOf("確認1"));
            Host.Tap("いいえ");
            Host.Tap("次へ");
            Host.Tap("はい");
            Assert.Equal(new[] { "たろう", "とものぶ", "あい" }, SaveData.Instance.Character.Select(c => c.Name));
            Assert.False(Shown("名前入力"));

            Assert.Equal("移動は画面をスワイプすることで移動を行います", Said());
            // The tutorial script is run to its end while the door's Script stays disabled.
            Assert.True(TapUntil(() => ScriptEngine.Instance.IsEnd));
            Assert.False(door.GetComponent<Script>().enabled);
            Host.Drag(60, 0, 0.35f);
            Assert.Equal("調べられるものがあると虫メガネボタンが表示されます", Said());
            Assert.True(TapUntil(() => ScriptEngine.Instance.IsEnd));
            Host.Tap("Search");
            Assert.Equal("お守りを手に入れた", Said());
            Host.Tap();
            // The first item alone does not finish the tutorial. The flag comes after the second
            // item and the menu message.
            Assert.False(SaveData.Instance.IsFlag("チュートリアル"));
            Host.Tap("Search"); // the other one, without moving
            Assert.Equal("キャンディーを手に入れた", Said());
            Host.Tap();
            Assert.Equal("歯車ボタンをタッチすることでメニューをひらくことができます", Said());
            Assert.True(TapUntil(() => ScriptEngine.Instance.IsEnd));
            Assert.True(SaveData.Instance.IsFlag("チュートリアル"));
            Assert.True(door.GetComponent<Script>().enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EndingPlaysOutsideOnceTheFlagIsSet_ThenTheTitle()
        {
            Boot.Start(NewFolder());
            // The save is written before the title is shown, so つづきから loads a game that is outside
            // and has the ending flag set.
            var save = new SaveData { RoomScene = "洋館外観" };
            save.SetFlag(SaveData.Flags.エンディング, true);
            MyCommon.Save("slot0.json", save);
            Outside();
            Host.Settle();

            Host.Tap("つづきから");
            Host.Tap("選択1");
            Assert.Equal("あっ、外だ", Said());
            // Find returns null for no active prologue, so the prologue did not play, and its はじまり
            // flag stays unset.
            Assert.False(GameObject.Find("プロローグ"));
            Assert.False(SaveData.Instance.IsFlag("はじまり"));
            Assert.True(GameObject.Find("ボス") && FieldCharacter1.Instance.gameObject.activeSelf);
            // Taps until the closing line; the background is shown by then, and more taps reach
            // the title.
            Assert.True(TapUntil(() => Said().StartsWith("このたびは")));
            Assert.True(Shown("背景"));
            Assert.True(TapUntil(() => Loaded("タイトル")));
            Assert.False(Loaded("洋館外観"));
            Assert.True(Shown("はじめから"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WallsBreakAndTheTilesChange()
        {
            Start();
            NewGameOnField();
            // The name is set so that the kick line can be checked as it reads with たろう.
            SaveData.Instance.Character[0].Name = "たろう";
            var kabe = Map((3, 4));
            var crack = Near<庭_建物02ひび>("建物02ひび", new Vector2(0, -0.5f), c =>
            {
                c.kabe = kabe;
                c.anaPosition = new Vector2(3, 4);
                c.hibi = Obj("ひび", Vector3.zero, c.transform);
                c.ana = Obj("あな", Vector3.zero, c.transform);
            });
            Assert.True(crack.hibi.activeSelf);
            Assert.False(crack.ana.activeSelf);
            Host.Tap("Search");
            Assert.Equal("壁がもろくなっている", Said());
            Host.Tap();
            Assert.Equal("たろうは壁を蹴飛ばした", Said());
            // The tile keeps 7u while the kick line shows. It is cleared to uint.MaxValue only
            // after the tap, and then the hole replaces the crack.
            Assert.Equal(7u, kabe.GetTileData(3, 4));
            Host.Tap();
            Assert.Equal(uint.MaxValue, kabe.GetTileData(3, 4));
            Assert.True(crack.ana.activeSelf);
            Assert.False(crack.hibi.activeSelf);
            Assert.False(GameControllerManager.Instance.Search.IsActive);
            // Switched off so that the next object is the only one that can be searched.
            crack.gameObject.SetActive(false);

            var wall = Map((5, 5));
            var hidden = Near<洋館２階部屋03_隠し扉>("隠し扉", new Vector2(0, -0.5f), h =>
            {
                h.kabe = wall;
                h.kakusiPosition = new Vector2(5, 5);
                h.door = Obj("扉", Vector3.zero);
            });
            Assert.False(hidden.door.activeSelf);
            Host.Tap("Search");
            Assert.Equal("ボタンがあったので押してみた", Said());
            Host.Tap();
            Assert.Equal(uint.MaxValue, wall.GetTileData(5, 5));
            Assert.True(hidden.door.activeSelf);
            // The hidden-door object turns itself off once its tile is cleared and the door is
            // shown.
            Assert.False(hidden.gameObject.activeSelf);

            // An empty map. The breakable's MapChange sets (1,2) to tile 9 with brush 1, and (1,3)
            // to tile and brush -1; the test expects (1,3) to read back as TileData with tileId
            // 65535.
            var ice = Map();
            Action<氷ダンジョン03_壁こわし00> breakable = b =>
            {
                var change = b.gameObject.AddComponent<MapChange>();
                change.map = ice;
                change.cells = new[] { new MapChange.Cell { x = 1, y = 2, tileId = 9, brushId = 1 }, new MapChange.Cell { x = 1, y = 3, tileId = -1, brushId = -1 } };
            };
            var block = Near("壁こわし00", new Vector2(0, -0.5f), breakable);
            // Searching only kicks: the block stays and no tile changes.
            Host.Tap("Search"); // a kick does not break it
            Assert.Equal("たろうは壁を蹴飛ばした", Said());
            Host.Tap();
            Assert.Equal("しかし、壁は壊れなかった", Said());
            Host.Tap();
            Assert.True(block.gameObject.activeSelf);
            Assert.Equal(uint.MaxValue, ice.GetTileData(1, 2));

            // Once the player has a pickaxe, using it from the menu's weapon list breaks the block
            // and applies both cells.
            SaveData.Instance.AddItemNum(ItemData.Id.つるはし, 1);
            Host.Tap("Menu");
            Host.Tap("アイテム");
            Host.Tap("ぶき");
            Host.Tap("使う");
            Assert.Equal("つるはしで壁を叩いた", Said());
            Host.Tap();
            Assert.False(block.gameObject.activeSelf);
            Assert.Equal(new TileData { tileId = 9, brushId = 1 }.BuildData(), ice.GetTileData(1, 2));
            Assert.Equal(new TileData { tileId = 65535 }.BuildData(), ice.GetTileData(1, 3));

            // The room built again from the save: the broken wall and its tiles come back broken.
            ice = Map();
            // A new empty map, and the object built again. It comes out inactive, and cell (1,2)
            // is set again from the save.
            Assert.False(Near("壁こわし00", new Vector2(0, -0.5f), breakable).gameObject.activeSelf);
            Assert.Equal(new TileData { tileId = 9, brushId = 1 }.BuildData(), ice.GetTileData(1, 2));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ScriptLinesAreTypedOut_WaitForTaps_AndReachTheLog()
        {
            Start();
            NewGameOnField();
            var se = ScriptEngine.Instance;
            var player = FieldPlayer.Instance.gameObject;
            var from = player.transform.position;
            // Each queued step below runs in order after Run(). [tap] waits for a tap, and ＜ゆうき＞
            // puts that name in the name window.
            se.allDisp = false; // typed out, as in the prologue (the game shows whole lines otherwise)
            se.Add("＜ゆうき＞これは【カギ】だ[tap]");
            se.AddShowEmotion("0", player, EmotionIcon.Id.ビックリ);
            se.AddMoveByForSpeed(player, 1, 0, 2).AddWaitTween();
            se.AddJumpObjNum(player, 2).AddWaitTween();
            se.AddFadeOut(0.3f);
            se.AddSe(SoundManager.Se.床がぬける);
            se.Add("まっくらだ[tap]");
            se.AddFadeIn(0.3f);
            se.AddHideEmotion("0");
            se.AddWait(1f);
            se.Run();

            Engine.RunFrames(3);
            // Three frames into typing, only 1 to 5 characters show.
            Assert.True(Said().Length is > 0 and < 6);
            Host.Tap(); // a tap while it types shows the whole line but does not answer the [tap]
            Assert.Equal("これはカギだ", Said());
            Assert.True(se.isTapWait);
            Assert.Equal("ゆうき", Window.Name.text);
            Assert.True(Window.NameWindow.activeSelf);
            // The 【】 text is red at size 35. The next check confirms that the colour ends at the
            // bracket and does not reach だ.
            Assert.Contains("<color=#ff0000ff><size=35>カギ</size></color>", Window.Message.text);
            Assert.False(Window.Message.text.EndsWith("<color=#ff0000ff><size=35>だ</size></color>"));

            // This tap answers the [tap]. Then the icon, the move, the jump, the fade-out and the
            // SE run before the second line stops.
            Host.Tap();
            Assert.Equal("まっくらだ", Said());
            Assert.False(Window.NameWindow.activeSelf);
            // The move by (1,0) is exact, and the jump returns the player to the same spot.
            Assert.Equal(from + new Vector3(1, 0, 0), player.transform.position);
            var icon = Icon(player);
            Assert.Equal(EmotionIcon.Id.ビックリ, icon.Emotion);
            // The fade-out leaves the overlay alpha at 1 while the second line shows.
            Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<Fade>().m_TargetScreenOverlayColor.a);
            Assert.True(SoundManager.Instance.IsPlaySe());
            var before = Time.time;
            Host.Tap();
            Assert.True(se.IsEnd);
            // The last tap runs a 0.3 s fade-in and a 1 s wait, so at least 1.3 s pass before
            // IsEnd.
            Assert.True(Time.time - before >= 1.3f);
            Assert.False(Talking);
            Assert.Null(Icon(player));
            Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<Fade>().m_TargetScreenOverlayColor.a);

            Host.Tap("Menu");
            Host.Tap("会話ログ");
            // Only Text objects named ログ count, with their tags stripped. The speaker's name comes
            // before its line, with a newline between.
            var log = GameObject.Find("ログ画面").GetComponentsInChildren<Text>().Where(t => t.name == "ログ")
                .Select(t => Regex.Replace(t.text, "<[^>]*>", ""));
            Assert.Equal(new[] { "ゆうき\nこれはカギだ", "まっくらだ" }, log);
            Host.Tap("とじる");
            Host.Tap("とじる");

            // The next icon is the one hidden at the end; a device writing 1,5 for 1.5 moves by the same numbers.
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The culture is put back in finally, so a failure
            // here does not change later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                from = player.transform.position;
                se.AddShowEmotion("0", player, EmotionIcon.Id.ハート);
                se.AddMoveByForSpeed(player, 1.5f, 0.5f, 2.5f).AddWaitTween();
                se.Add("よし[tap]");
                se.Run();
                Host.Settle();
            }
            finally { CultureInfo.CurrentCulture = culture; }
            // The icon under id "0" was hidden, not destroyed; showing it again returns the same
            // component.
            Assert.Same(icon, Icon(player));
            Assert.Equal(from + new Vector3(1.5f, 0.5f, 0), player.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ChoicesAnswerTheScript()
        {
            Start();
            NewGameOnField();
            // The flag is set before building, so 大穴 wakes with its board shown.
            SaveData.Instance.SetFlag("洋館外観_大穴", true); // the bridge lies over the hole
            var hole = Near<洋館２階廊下_大穴>("大穴", new Vector2(0, -0.5f), h =>
            {
                h.Board = Obj("板", Vector3.zero, h.transform);
                h.Hole = Obj("穴", Vector3.zero, h.transform);
            });
            Assert.True(hole.Board.activeSelf);
            Action<string> answer = text =>
            {
                // Single throws unless exactly one choice carries that text. The tap goes to that
                // item, and the engine is settled before checking.
                var choice = Window.Choice.GetComponentsInChildren<ListItem>().Single(i => i.MainText == text);
                Pointer.Tap(choice.gameObject);
                Host.Settle();
            };
            Host.Tap("Search");
            Assert.Equal("板を回収しますか？", Said());
            Assert.Equal(new[] { "はい", "いいえ" }, Window.Choice.GetComponentsInChildren<ListItem>().Select(i => i.MainText));
            // いいえ ends the script with the board still there and no item given.
            answer("いいえ");
            Assert.True(ScriptEngine.Instance.IsEnd);
            Assert.False(Window.Choice.activeSelf);
            Assert.True(hole.Board.activeSelf);
            Assert.Equal(0, SaveData.Instance.GetItemNum(ItemData.Id.つないだ板));

            Host.Tap("Search");
            // はい gives one つないだ板, shows the hole and hides the board. Searching again then gives a
            // different line.
            answer("はい");
            Assert.Equal(1, SaveData.Instance.GetItemNum(ItemData.Id.つないだ板));
            Assert.True(hole.Hole.activeSelf);
            Assert.False(hole.Board.activeSelf);
            Host.Tap("Search");
            Assert.Equal("床が抜け落ちたみたいだ", Said());
            Host.Tap();

            // Two choices queued before the script runs: each answers its own.
            var answers = new System.Collections.Generic.List<string>();
            // Each callback gets the chosen text (and an index). The 1 or 2 prefix shows which
            // choice's callback ran.
            ScriptEngine.Instance.AddShowChoice((s, i) => answers.Add("1" + s), "はい", "いいえ");
            ScriptEngine.Instance.AddShowChoice((s, i) => answers.Add("2" + s), "うえ", "した");
            ScriptEngine.Instance.Run();
            Host.Settle();
            answer("いいえ");
            answer("うえ");
            Assert.Equal(new[] { "1いいえ", "2うえ" }, answers);
            Assert.True(ScriptEngine.Instance.IsEnd);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
