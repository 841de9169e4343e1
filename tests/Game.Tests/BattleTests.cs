// The battle: started as an encounter or a boss script starts it, commands chosen with taps, each step gone
// on with a tap on AnyTouch. Seeds pick the branches (UnityEngine.Random).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;
using Cmd = Game.BattleCommand.Command;

namespace Game.Tests
{
    public class BattleTests
    {
        static BattleController Battle => BattleController.Instance;
        static SaveData.CharacterStatus[] Party => SaveData.Instance.Character;
        /// <summary>
        /// Line breaks are dropped, so expected messages do not depend on where the window wraps.
        /// </summary>
        static string Message => Battle.BattleMessage.Text.text.Replace("\n", "");

        // A new game on the field; the room's first root object holds its BGM, played again after a battle.
        static void Field()
        {
            Start();
            // The room's root gets a DefaultBgm, so after a battle ends the field plays 洋館外観
            // again, as WinGivesExpAndLevels and LoseAndRun check.
            Engine.RegisterScene("洋館外観", scene => new GameObject("洋館外観").AddComponent<DefaultBgm>().bgm = SoundManager.Bgm.洋館外観);
            NewGameOnField();
        }

        // The battle as an encounter or a boss script starts it, run to its first message.
        static void Appear(EnemyData.Id id, int seed = 0, System.Action setup = null)
        {
            Field();
            setup?.Invoke();
            // Seeded after the new game and the setup, so each seed picks the battle's own
            // branches.
            Random.InitState(seed);
            Battle.Appear(id);
            SoundManager.Instance.PlayBgmFade(SoundManager.Bgm.バトル雑魚);
            // The battle screen is shown while the screen is black, and the screen then fades back
            // in; Settle waits for both fades.
            Fade.StartAlphaFade(Color.black, false, () =>
            {
                Battle.Show(true);
                Fade.StartAlphaFade(Color.black, true, null, 0.3f);
            }, 0.3f);
            Host.Settle();
        }

        // Taps AnyTouch until the battle asks for commands or ends; gives what each wait added to the message window.
        static List<string> Go()
        {
            var seen = new List<string>();
            // At most 300 entries, so a battle that never stops asking for AnyTouch ends the loop
            // instead of hanging.
            for (string last = null; seen.Count < 300 && Shown("AnyTouch"); Host.Tap("AnyTouch"), Host.Wait(0.3f))
            {
                var now = Message;
                // Only the new tail is kept: after "げるるんの攻撃", the text "げるるんの攻撃あいに5のダメージ！" adds
                // "あいに5のダメージ！". Text that does not extend the last one is kept whole.
                if (now != last) seen.Add(last != null && last != "" && now.StartsWith(last) ? now.Substring(last.Length) : now);
                last = now;
            }
            return seen;
        }

        // The commands: each step a button or a list row by its label, or a target (キャラ1..3).
        static void Choose(params string[] steps)
        {
            foreach (var step in steps)
            {
                // Only an active Text counts. With none found, or for a target, the step goes to
                // Host.Tap by name.
                var label = Object.FindObjectsOfType<Text>().LastOrDefault(t => t.text == step && t.gameObject.activeInHierarchy);
                if (label == null || step.StartsWith("キャラ")) Host.Tap(step);
                else { Pointer.Tap(label.gameObject); Host.Settle(); }
            }
        }

        // 身をまもる for each character who can act.
        static void Defend() => Choose(Enumerable.Range(0, 3).Where(i => Battle.CanBattlerBehavior((Cmd.Battler)i)).Select(i => "身をまもる").ToArray());

        static string ItemRows() => string.Join(",", Battle.BattleItem.Content.GetComponentsInChildren<Text>().Select(t => t.text));

        static void Level(int exp)
        {
            foreach (var c in Party) { c.Exp = exp; c.Heart = c.MaxHeart; c.Mp = c.MaxMp; }
        }

        /// <summary>
        /// Reads the number between ':' and '/'. Hidden numbers ("?????????") make int.Parse throw,
        /// so this is not used for デビルプリンセス.
        /// </summary>
        static int EnemyHp => int.Parse(TextOf("敵の数値0").Split(':')[1].Split('/')[0]);
        static string Bgm => SoundManager.Instance.GetComponent<AudioSource>().clip.name;
        /// <summary>
        /// Takes the first hit on who. With no hit, the group is empty and int.Parse throws,
        /// failing the test.
        /// </summary>
        static int Damage(string log, string who) => int.Parse(Regex.Match(log, who + "に(\\d+)のダメージ").Groups[1].Value);

        [Fact]
        public void StartFromAnEncounterAndFromABossScript()
        {
            Field();
            var encounter = new GameObject("Encounter").AddComponent<Encounter>();
            encounter.Enemys = new[] { EnemyData.Id.げるるん };
            encounter.Encount = 1;
            Host.Drag(80, 0, 0.5f);
            Assert.True(Battle.IsRun && Shown("戦闘") && !Shown("Commands"));
            Assert.Equal(("げるるん", 12, "げるるんがあらわれた！", "バトル雑魚"), (Battle.Enemy.sprite.name, EnemyHp, Message, Bgm));
            Host.Tap("AnyTouch");
            Assert.True(Shown("Commands"));
            Assert.Equal("ゆうき", TextOf("行動する人"));
            Assert.Equal("行動を決定してください", Message);

            Field();
            Place<洋館１階廊下_ボス>("ボス", Vector2.zero, trigger: true);
            Host.Settle();
            Assert.Equal(("ヴァンパイア", 690, "ヴァンパイアがあらわれた！", "バトルボス"), (Battle.Enemy.sprite.name, EnemyHp, Message, Bgm));
            Assert.True(SaveData.Instance.IsFlag("洋館外観_ボス"));
            Host.Tap("AnyTouch");
            Assert.True(Shown("Commands"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CommandsForEachCharacterWhoCanAct()
        {
            Appear(EnemyData.Id.いんぷ, 3, () => { Party[0].Heart = 5; Party[1].Heart = 0; });
            Host.Tap("AnyTouch");
            Assert.Equal("ゆうき", TextOf("行動する人"));
            Assert.Equal(new[] { "ゆうき", "  5/ 30", " 10/ 10", "  0/ 35" }, new[] { "名前1", "体力1", "精神1", "体力2" }.Select(TextOf));
            Assert.Equal(new Color(1, 0.5f, 0), GameObject.Find("仲間1").GetComponent<Image>().color);
            Assert.Equal(new Color(1, 0, 0), GameObject.Find("体力2").GetComponent<Text>().color);
            Assert.Equal(Color.white, GameObject.Find("仲間3").GetComponent<Image>().color);
            Choose("たたかう");
            Assert.Equal("あい", TextOf("行動する人"));
            Choose("もどる");
            Assert.Equal("ゆうき", TextOf("行動する人"));
            Choose("身をまもる", "身をまもる");
            var log = string.Join("|", Go());
            Assert.Contains("あいは眠ってしまった", log);
            Assert.DoesNotContain("とものぶは身", log);
            Assert.Equal("眠", TextOf("状態3"));
            Assert.Equal("ゆうき", TextOf("行動する人"));
            Assert.Equal("行動を決定してください", Message);
            Choose("身をまもる");
            Assert.False(Shown("Commands"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ResolutionOrderDamageDefendAndCover()
        {
            // 速攻 and かんしゃく go first; ゆうき covers あい; とものぶ defends (60 against 51 × 1.5).
            foreach (var (seed, skill) in new[] { (2, "速攻"), (1, "かんしゃく") })
            {
                Appear(EnemyData.Id.おおぐちピアノ, seed, () => Level(2100));
                Host.Tap("AnyTouch");
                Choose("とくぎ", "かばう", "キャラ2", "身をまもる", "とくぎ", skill);
                var log = Go();
                Assert.Equal("あいの" + skill, log[0]);
                int dealt = Damage(log[1], "おおぐちピアノ");
                // 570 is the 体力 of おおぐちピアノ.
                Assert.Equal(570 - dealt, EnemyHp);
                Assert.Contains("ゆうきのかばうゆうきはあいをかばっている", log);
                // ゆうき's 精神 66 - 2 for かばう = 64. あい, covered, stays at full 体力.
                Assert.Equal((Party[2].MaxHeart, 64), (Party[2].Heart, Party[0].Mp));
                if (skill == "速攻")
                {
                    Assert.InRange(dealt, 13, 15); // (50 - 36) ± 10 %
                    Assert.Contains("ゆうきはあいをかばった！", log);
                    Assert.Contains("とものぶにダメージは与えられなかった", log);
                    // 99 - 3 for 速攻 = 96.
                    Assert.Equal(96, Party[2].Mp);
                }
                else
                {
                    Assert.InRange(dealt, 297, 363); // あいの体力 165 × 2 ± 10 %
                    // かんしゃく spends all of あい's 精神, 99 down to 0.
                    Assert.Equal(0, Party[2].Mp);
                }
            }

            // こうもりん (回避 15): a critical hit of ゆうき (level.json: 5 %) is 10 × 1.5 whatever the defense; both sides evade.
            Appear(EnemyData.Id.こうもりん, 38);
            Host.Tap("AnyTouch");
            var all = "";
            while (Shown("Commands"))
            {
                Choose("たたかう", "たたかう", "たたかう");
                all += string.Join("|", Go()) + "|";
            }
            Assert.Contains("とものぶの攻撃|こうもりんはひらりと身をかわした", all);
            Assert.Contains("こうもりんの攻撃|とものぶはひらりと身をかわした", all);
            Assert.Contains("ゆうきの攻撃|こうもりんに3のダメージ！", all); // (10 - 6) ± 10 %
            Assert.Contains("会心の一撃！！こうもりんに16のダメージ！", all);
            Assert.Contains("こうもりんをたおした！", all);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AttackSkillsCostTheirMp()
        {
            // おおぐちピアノ: 防御 36, 回避 0; ゆうき and あい at level 15 (攻撃 66 and 50, 精神 66 and 99).
            Appear(EnemyData.Id.おおぐちピアノ, 0, () => Level(2100));
            Host.Tap("AnyTouch");
            Choose("とくぎ", "二回攻撃", "身をまもる", "とくぎ", "連撃");
            var log = string.Join("|", Go());
            Assert.Contains("ゆうきの二回攻撃|おおぐちピアノに32のダメージ！|２撃目！おおぐちピアノに32のダメージ！", log); // (66 - 36) ± 10 %
            Assert.Contains("あいの連撃|おおぐちピアノに14のダメージ！|２連撃目！|おおぐちピアノに15のダメージ！|", log);
            // 66 - 6 for 二回攻撃 = 60, 99 - 8 for 連撃 = 91.
            Assert.Equal((60, 91), (Party[0].Mp, Party[2].Mp));
            Choose("とくぎ", "一撃", "身をまもる", "とくぎ", "必中");
            log = string.Join("|", Go());
            Assert.Contains("ゆうきの一撃|おおぐちピアノに65のダメージ！", log); // (66 × 1.5 - 36) ± 10 %
            Assert.Contains("あいの必中|おおぐちピアノに13のダメージ！", log);
            // 60 - 4 for 一撃 = 56, 91 - 3 for 必中 = 88.
            Assert.Equal((56, 88), (Party[0].Mp, Party[2].Mp));
            Assert.Equal(570 - 32 - 32 - 14 - 15 - 65 - 13, EnemyHp);

            // Too little 精神 for 一撃 (4): its row cannot be chosen, かばう (2) can; やめる goes back to the commands.
            Party[0].Mp = 3;
            Choose("とくぎ");
            Assert.Equal("一撃,4,かばう,2,熱血,4", string.Join(",", Battle.BattleSkill.Content.GetComponentsInChildren<Text>().Take(6).Select(t => t.text)));
            // Only the 一撃 row is disabled; choosing it leaves the list open.
            Assert.Equal(new[] { false, true }, Battle.BattleSkill.Content.GetComponentsInChildren<Button>().Take(2).Select(b => b.interactable));
            Choose("一撃");
            Assert.True(Shown("とくぎリスト"));
            Choose("やめる");
            Assert.True(Shown("Commands") && TextOf("行動する人") == "ゆうき");
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SupportSkillsHealAndWearOff()
        {
            // Level 17 (攻撃: ゆうき 74; 精神: ゆうき 74, とものぶ 37, あい 111); あい is down, ゆうき hurt.
            Appear(EnemyData.Id.おおぐちピアノ, 0, () => { Level(2720); Party[0].Heart = 50; Party[2].Heart = 0; });
            Host.Tap("AnyTouch");
            Choose("とくぎ", "熱血", "とくぎ", "手当て", "キャラ3");
            var log = Go();
            Assert.Contains("とものぶの手当て|あいの体力が100回復した！", string.Join("|", log)); // revives with 100
            Assert.Contains("ゆうきの熱血ゆうきの攻撃力がアップした！", log);
            Assert.Equal("熱", TextOf("状態1"));
            Choose("たたかう", "とくぎ", "いたわる", "キャラ1", "とくぎ", "根性");
            log = Go();
            Assert.Contains("ゆうきの攻撃|おおぐちピアノに70のダメージ！", string.Join("|", log)); // (74 × 1.5 - 36) ± 10 %
            Assert.Contains("とものぶのいたわる|ゆうきの体力が26回復した！", string.Join("|", log));
            Assert.Equal("熱根", TextOf("状態1") + TextOf("状態3"));
            Choose("身をまもる", "とくぎ", "応援", "キャラ1", "身をまもる");
            log = Go();
            Assert.Contains("とものぶの応援ゆうきの攻撃力と防御力がアップした！", log);
            Assert.Equal("ゆうきの熱血の効果がなくなった", log[^1]); // at the end of its third turn
            Assert.Equal("応", TextOf("状態1"));
            Choose("身をまもる", "とくぎ", "いのる", "身をまもる");
            log = Go();
            Assert.Contains("とものぶのいのる全員の攻撃力と防御力がアップした！", log);
            Assert.Equal(new[] { "応", "応", "根応" }, new[] { "状態1", "状態2", "状態3" }.Select(TextOf));
            // Costs paid: 熱血 4; 手当て 8, いたわる 3, 応援 5, いのる 12; 根性 3.
            Assert.Equal(new[] { 74 - 4, 37 - 8 - 3 - 5 - 12, 111 - 3 }, Party.Select(c => c.Mp));
            Choose("身をまもる", "身をまもる", "身をまもる");
            Assert.Equal("あいの根性の効果がなくなった", Go()[^1]);
            Assert.Equal("応", TextOf("状態3"));

            // とものぶ's 努力 halves the 回避 of whom he attacks: こうもりん (15) would dodge this roll.
            Appear(EnemyData.Id.こうもりん, 21, () => Level(2100));
            Host.Tap("AnyTouch");
            Choose("身をまもる", "とくぎ", "努力", "身をまもる");
            Go();
            Choose("身をまもる", "たたかう", "身をまもる");
            Assert.StartsWith("とものぶの攻撃|こうもりんに", string.Join("|", Go()));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ItemsFromTheInventory()
        {
            // Level 11 (体力 150/175/125, 精神 50/25/75); げるるん (攻撃 12) hurts no more than 1.
            var items = new[] { "キャンディー", "キャンディー", "チョコ", "ケーキ", "ジュース", "エナジードリンク", "女神像" }.Select(System.Enum.Parse<ItemData.Id>);
            Appear(EnemyData.Id.げるるん, 0, () =>
            {
                Level(1100);
                (Party[0].Heart, Party[1].Heart, Party[2].Mp) = (10, 0, 0);
                foreach (var id in items) SaveData.Instance.AddItemNum(id, 1);
            });
            Host.Tap("AnyTouch");
            Choose("どうぐ", "キャンディー", "キャンセル"); // no target: back to the commands
            Assert.True(Shown("Commands") && !Shown("キャラ選択"));
            Choose("どうぐ", "キャンディー", "キャラ1", "どうぐ", "チョコ", "キャラ2");
            var log = string.Join("|", Go());
            Assert.Contains("ゆうきはキャンディーをつかった|ゆうきの体力が27回復した！|げるるんの攻撃|あいに1のダメージ！|あいはチョコをつかった|とものぶの体力が50回復した！", log); // チョコ revives with 50
            Choose("どうぐ");
            // Only owned items get rows, each followed by its count. チョコ and one キャンディー are gone.
            Assert.Equal("キャンディー,1,ケーキ,1,ジュース,1,エナジードリンク,1,女神像,1", ItemRows());
            // Both choose the last キャンディー: the second finds none.
            Choose("ジュース", "キャラ3", "どうぐ", "キャンディー", "キャラ1", "どうぐ", "キャンディー", "キャラ2");
            log = string.Join("|", Go());
            Assert.Contains("とものぶはキャンディーをつかった|ゆうきの体力が31回復した！", log);
            Assert.Contains("あいはキャンディーをつかった|しかし、キャンディーが無かった", log);
            Assert.Contains("ゆうきはジュースをつかった|あいの精神が32回復した！", log);
            Assert.Equal(32, Party[2].Mp);
            // Seals ゆうき by hand, so the 女神像 below can be seen clearing it from 状態1.
            Battle.statusChange[0].封印Time = 3;
            Choose("どうぐ", "エナジードリンク", "キャラ3", "どうぐ", "ケーキ", "キャラ1", "どうぐ", "女神像");
            log = string.Join("|", Go());
            Assert.Contains("あいは女神像をつかった|全員の体力と精神と状態異常が回復した", log);
            // Everyone back to the level 11 maximums, pair by pair as 体力, 精神.
            Assert.Equal(new[] { 150, 50, 175, 25, 125, 75 }, Party.SelectMany(c => new[] { c.Heart, c.Mp }));
            Assert.Equal("", TextOf("状態1"));
            Assert.All(items, id => Assert.Equal(0, SaveData.Instance.GetItemNum(id)));
            Choose("どうぐ");
            Assert.Equal("", ItemRows());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EnemyActionsByEnemy()
        {
            // ぴよとるめん charges (力ため), hits with twice its 攻撃 (37 × 2 against 身をまもる's 38 × 1.5 at level 11), charges again.
            Appear(EnemyData.Id.ぴよとるめん, 0, () => Level(1100));
            Host.Tap("AnyTouch");
            var turns = Enumerable.Range(0, 3).Select(t => { Choose("身をまもる", "身をまもる", "身をまもる"); return string.Join("|", Go()); }).ToList();
            Assert.Contains("ぴよとるめんの力ため|ぴよとるめんは力をためた", turns[0]);
            // 37 × 2 = 74 against 38 × 1.5 = 57 gives 17.
            Assert.Contains("ぴよとるめんの攻撃|ゆうきに17のダメージ！", turns[1]);
            Assert.Contains("ぴよとるめんは力をためた", turns[2]);

            // ヴァンパイア acts twice a turn; 吸血 gives it back half the damage, up to its 体力.
            Appear(EnemyData.Id.ヴァンパイア, 1, () => Level(1100));
            Host.Tap("AnyTouch");
            var two = Enumerable.Range(0, 2).Select(t => { Choose("たたかう", "たたかう", "たたかう"); return Go(); }).ToList();
            Assert.All(two, log => Assert.Equal(2, log.Count(l => l.StartsWith("ヴァンパイアの"))));
            Assert.Equal("吸血の効果で18回復した", two[1][2]); // the first, at full 体力, gave nothing back
            Assert.Equal(690 - 5 - 17 + 18 - 17 - 6, EnemyHp);

            // デビルプリンセス by turn: 誘惑 (ゆうき, confused, hits とものぶ), 闇の波動 (熱血 gone) and a hit on everyone,
            // 痛恨 on とものぶ (132 ± 10 %, whatever the defense), two hits on everyone. Its numbers stay hidden.
            Appear(EnemyData.Id.デビルプリンセス, 0, () => Level(3800));
            Assert.Equal("体力      :?????????", TextOf("敵の数値0"));
            Host.Tap("AnyTouch");
            Choose("とくぎ", "熱血", "身をまもる", "身をまもる");
            Assert.Contains("デビルプリンセスの誘惑|ゆうきは混乱した|", string.Join("|", Go()));
            Assert.Equal("熱混", TextOf("状態1"));
            turns = Enumerable.Range(0, 3).Select(t => { Choose("身をまもる", "身をまもる", "身をまもる"); return string.Join("|", Go()); }).ToList();
            Assert.Contains("ゆうきは混乱している|ゆうきの攻撃|とものぶに31のダメージ！", turns[0]); // 107 - 66 × 1.5
            Assert.Contains("デビルプリンセスの闇の波動|ゆうきたちのステータスアップの効果が消え去った|デビルプリンセスが全員を攻撃|", turns[0]);
            Assert.EndsWith("ゆうきは正気を取り戻した", turns[0]);
            Assert.Equal("", TextOf("状態1"));
            Assert.Contains("デビルプリンセスの攻撃|攻撃痛恨の一撃！！とものぶに144のダメージ！", turns[1]);
            // The number of pieces minus one is the number of times "が全員を攻撃" occurs: two hits on
            // everyone.
            Assert.Equal(2, turns[2].Split("が全員を攻撃").Length - 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StatusChangesWearOff()
        {
            // いんぷ's 子守唄 puts everyone to sleep: the next turn いんぷ acts alone; each wakes in time.
            Appear(EnemyData.Id.いんぷ, 1, () => Level(1100));
            Host.Tap("AnyTouch");
            Choose("身をまもる", "身をまもる", "身をまもる");
            Assert.Contains("あいは眠ってしまった|いんぷの攻撃|ゆうきに8のダメージ！|とものぶは目を覚ました", string.Join("|", Go()));
            // とものぶ woke first, so he is the one asked for commands while ゆうき and あい still sleep.
            Assert.Equal(new[] { "とものぶ", "眠", "", "眠" }, new[] { "行動する人", "状態1", "状態2", "状態3" }.Select(TextOf));
            Defend();
            Assert.EndsWith("あいは目を覚ました", string.Join("|", Go()));
            Defend();
            Assert.Contains("ゆうきはごろんと寝返ってよけた", Go()); // 回避 doubled while asleep
            Defend();
            Assert.EndsWith("ゆうきは目を覚ました", string.Join("|", Go()));
            Assert.Equal("", TextOf("状態1"));

            // 死神's 封印 before ゆうき's 熱血: the skill fails and costs nothing; sealed, no skill can be chosen until it wears off.
            Appear(EnemyData.Id.死神, 19, () => Level(2100));
            Host.Tap("AnyTouch");
            Choose("とくぎ", "熱血", "とくぎ", "努力", "とくぎ", "根性");
            var log = string.Join("|", Go());
            Assert.Contains("死神の封印|ゆうきは特技を封印されてしまった|", log);
            Assert.Contains("ゆうきの熱血|しかし、特技は封印されている", log);
            Assert.Contains("とものぶの努力とものぶの命中率がアップした！", log);
            // The failed 熱血 costs ゆうき nothing (66). 努力 costs とものぶ 3.
            Assert.Equal((66, 33 - 3), (Party[0].Mp, Party[1].Mp));
            Assert.Equal("封", TextOf("状態1"));
            Defend();
            Assert.Contains("ゆうきは眠ってしまった", string.Join("|", Go()));
            Defend();
            Assert.Contains("ゆうきの封印が解けた", Go());
            Defend();
            Assert.Contains("とものぶは特技を封印されてしまった", Go());
            Choose("とくぎ");
            Assert.All(Battle.BattleSkill.Content.GetComponentsInChildren<Button>(), b => Assert.False(b.interactable));
            Choose("やめる", "身をまもる");
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WinGivesExpAndLevels()
        {
            // ゆうき 1 short of level 10 (0-based 9), あい 1 short of level 2, とものぶ down.
            Appear(EnemyData.Id.げるるん, 0, () => (Party[0].Exp, Party[1].Heart, Party[2].Exp) = (899, 0, 19));
            AdNetwork.Deliver = true;
            Host.Tap("AnyTouch");
            Choose("たたかう", "たたかう");
            // 4 exp: 899 + 4 = 903 reaches level 10; 19 + 4 = 23 reaches level 2.
            Assert.Equal(new[] { "ゆうきの攻撃", "げるるんに42のダメージ！", "げるるんをたおした！", "ゆうきたちは4の経験値を獲得！",
                "ゆうきはレベルが10になった！", "体力 ＋12　精神 ＋ 4攻撃 ＋ 4　防御 ＋ 3",
                "あいはレベルが2になった！", "体力 ＋10　精神 ＋ 6攻撃 ＋ 3　防御 ＋ 3", "あいは速攻のとくぎをおぼえた" }, Go());
            // とものぶ, down, gains no exp.
            Assert.Equal(new[] { 903, 0, 23 }, Party.Select(c => c.Exp));
            Assert.Equal(new[] { 9, 0, 1 }, Party.Select(c => c.Level));
            Assert.Equal("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID", Assert.Single(AdNetwork.Shown)); // level 10 of ゆうき only

            // The field again: the room's BGM, no battle screen, the player walks.
            Assert.Equal("洋館外観", Bgm);
            Assert.False(Battle.IsRun || Shown("戦闘"));
            Host.Drag(80, 0, 0.5f);
            // The player moved, so field control is back after the battle.
            Assert.True(FieldPlayer.Instance.transform.position.x > 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LoseAndRun()
        {
            // 全滅 by a hit on the last one standing, and by 死神's 死の宣告: back to the title.
            foreach (var seed in new[] { 0, 1 })
            {
                if (seed == 0) Appear(EnemyData.Id.おおぐちピアノ, 0, () => Party[1].Heart = Party[2].Heart = 0);
                else Appear(EnemyData.Id.死神, 1, () => Level(2100));
                Host.Tap("AnyTouch");
                Choose(seed == 0 ? new[] { "身をまもる" } : new[] { "とくぎ", "熱血", "とくぎ", "努力", "とくぎ", "根性" });
                // Seed 0 has ゆうき alone standing. Seed 1 ends on 死神's 死の宣告.
                Assert.EndsWith((seed == 0 ? "ゆうきはちからつきてしまった" : "あいは力つきた") + "|ゆうきたちは全滅した……", string.Join("|", Go()));
                Assert.True(Loaded("タイトル") && Shown("はじめから"));
                Assert.False(Loaded("洋館外観") || Battle.IsRun || Shown("戦闘"));
                Assert.Equal("タイトル", Bgm);
            }

            // げるるん (逃げる 50 %): the first try fails, which doubles the chance; the second gets away.
            Appear(EnemyData.Id.げるるん, 0);
            Host.Tap("AnyTouch");
            Choose("たたかう", "にげる"); // the party runs together
            Assert.Equal(new[] { "ゆうきたちは逃げ出した", "しかし、まわりこまれた", "げるるんの攻撃", "あいに5のダメージ！" }, Go());
            // 50 % doubled by the failed try.
            Assert.Equal("逃走成功率:  100    ", TextOf("敵の数値4"));
            Choose("にげる");
            Assert.Equal(new[] { "ゆうきたちは逃げ出した", "敵をふりきった" }, Go());
            Assert.False(Battle.IsRun || Shown("戦闘"));
            Host.Wait(0.5f); // the battle music fades out first
            Assert.Equal("洋館外観", Bgm);

            // A boss (逃げる 0 %) always cuts the party off.
            Appear(EnemyData.Id.おおぐちピアノ, 3, () => Level(1100));
            Host.Tap("AnyTouch");
            Choose("にげる");
            Assert.Contains("しかし、まわりこまれた", Go());
            Assert.Equal("逃走成功率:    0    ", TextOf("敵の数値4"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
