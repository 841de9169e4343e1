// The jobs of the battle (issue 7): a battle started as an encounter or a boss script starts it, commands chosen with
// the host's taps, each step of the battle gone on with a tap on AnyTouch.
using System.Collections.Generic;
using System.Linq;
using Example;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using static Game.Tests.Play;
using Cmd = Game.BattleCommand.Command;

namespace Game.Tests
{
    public class BattleTests
    {
        readonly ITestOutputHelper output;
        public BattleTests(ITestOutputHelper output) { this.output = output; }

        static BattleController Battle => BattleController.Instance;
        static SaveData.CharacterStatus[] Party => SaveData.Instance.Character;
        static string Message => Battle.BattleMessage.Text.text.Replace("\n", "");

        // A new game on the field, then the battle as an encounter or a boss script starts it; runs to the first message.
        static void Field()
        {
            Start();
            // The room's first root object, as its scene holds it: the battle's end plays its BGM again.
            Engine.RegisterScene("洋館外観", scene => new GameObject("洋館外観").AddComponent<DefaultBgm>().bgm = SoundManager.Bgm.洋館外観);
            NewGameOnField();
        }

        static void Appear(EnemyData.Id id, int seed = 0, System.Action setup = null)
        {
            Field();
            setup?.Invoke();
            Random.InitState(seed);
            Battle.Appear(id);
            SoundManager.Instance.PlayBgmFade(SoundManager.Bgm.バトル雑魚);
            Fade.StartAlphaFade(Color.black, false, () =>
            {
                Battle.Show(true);
                Fade.StartAlphaFade(Color.black, true, null, 0.3f);
            }, 0.3f);
            Host.Settle();
        }

        // Taps AnyTouch until the battle asks for commands again or ends; gives each message it waited on.
        static List<string> Go()
        {
            var seen = new List<string>();
            for (int n = 0; n < 300 && Shown("AnyTouch"); n++)
            {
                if (seen.Count == 0 || seen[^1] != Message) seen.Add(Message);
                Host.Tap("AnyTouch");
                Host.Wait(0.3f);
            }
            return seen;
        }

        // One command a character: each step a button or a list row by its label, or a target (キャラ1..3).
        static void Choose(params string[] steps)
        {
            foreach (var step in steps)
            {
                var label = Object.FindObjectsOfType<Text>().LastOrDefault(t => t.text == step && t.gameObject.activeInHierarchy);
                if (label != null && !step.StartsWith("キャラ"))
                {
                    Pointer.Tap(label.gameObject);
                    Host.Settle();
                }
                else Host.Tap(step);
            }
        }

        static void Level(int exp)
        {
            foreach (var c in Party) { c.Exp = exp; c.Heart = c.MaxHeart; c.Mp = c.MaxMp; }
        }

        static int EnemyHp => int.Parse(TextOf("敵の数値0").Split(':')[1].Split('/')[0]);
        static string Bgm => SoundManager.Instance.GetComponent<AudioSource>().clip.name;
        static int Damage(string log, string who) => int.Parse(System.Text.RegularExpressions.Regex.Match(log, who + "に(\\d+)のダメージ").Groups[1].Value);

        [Fact]
        public void StartFromAnEncounterAndFromABossScript()
        {
            Field();
            var encounter = new GameObject("Encounter").AddComponent<Encounter>();
            encounter.Enemys = new[] { EnemyData.Id.げるるん };
            encounter.Encount = 1;
            Host.Drag(80, 0, 0.5f);
            Assert.True(Battle.IsRun && Shown("戦闘"));
            Assert.Equal("げるるん", Battle.Enemy.sprite.name);
            Assert.Equal(12, EnemyHp);
            Assert.Equal("げるるんがあらわれた！", Message);
            Assert.Equal("バトル雑魚", Bgm);
            Assert.False(Shown("Commands"));
            Host.Tap("AnyTouch");
            Assert.True(Shown("Commands"));
            Assert.Equal("ゆうき", TextOf("行動する人"));

            Field();
            Place<洋館１階廊下_ボス>("ボス", Vector2.zero, trigger: true);
            Host.Settle();
            Assert.Equal("ヴァンパイア", Battle.Enemy.sprite.name);
            Assert.Equal(690, EnemyHp);
            Assert.Equal("ヴァンパイアがあらわれた！", Message);
            Assert.Equal("バトルボス", Bgm);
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
            Assert.Equal(new[] { "ゆうき", "  5/ 30", " 10/ 10" }, new[] { TextOf("名前1"), TextOf("体力1"), TextOf("精神1") });
            Assert.Equal("  0/ 35", TextOf("体力2"));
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
        void Turn(EnemyData.Id id, int seed, System.Action setup, params string[] steps)
        {
            Appear(id, seed, setup);
            Host.Tap("AnyTouch");
            Choose(steps);
            output.WriteLine($"== {id} {seed}: " + string.Join(" | ", Go()) + " || now: " + Message + " sleep " + string.Join(",", Battle.statusChange.Select(c => c.睡眠Time)));
            foreach (var e in Engine.Exceptions) output.WriteLine(e.ToString());
        }

        [Fact]
        public void Explore()
        {
            var which = System.Environment.GetEnvironmentVariable("EXPLORE");
            if (which == null) return;
            var enemy = System.Enum.Parse<EnemyData.Id>(which);
            var steps = (System.Environment.GetEnvironmentVariable("STEPS") is string st && st != "" ? st : "身をまもる,身をまもる,身をまもる").Split(',');
            int exp = int.Parse(System.Environment.GetEnvironmentVariable("EXP") ?? "0");
            for (int seed = 0; seed < int.Parse(System.Environment.GetEnvironmentVariable("SEEDS") ?? "6"); seed++)
                Turn(enemy, seed, () => { foreach (var c in Party) { c.Exp = exp; c.Heart = c.MaxHeart; c.Mp = c.MaxMp; } }, steps);
        }
    }
}
