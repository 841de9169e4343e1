// The field: walking, room moves, holes, traps, floors, encounters, flag-driven objects, breaking and drops, and the
// abilities no room starts; each room object built as its scene would hold it, next to the player.
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Game;
using Game.Dungeon;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class FieldTests
    {
        static FieldPlayer P => FieldPlayer.Instance;
        static Vector2 At => P.transform.position;
        static GameObject Axis => GameObject.Find("Axis");

        // The joystick held (dx, dy) pixels off for that time, not yet let go; Steer moves the finger on; Release lets go.
        static void Hold(float dx, float dy, float seconds)
        {
            Pointer.Down(Axis);
            Pointer.Drag(Axis, Vector2.zero);
            Engine.Frame();
            Steer(dx, dy, seconds);
        }
        static void Steer(float dx, float dy, float seconds)
        {
            Pointer.Drag(Axis, new Vector2(dx, dy));
            Engine.RunSeconds(seconds);
        }
        static void Release()
        {
            Pointer.Up(Axis);
            Host.Settle();
        }

        // A room object at a world position, built inactive so that its parts are in place before it wakes.
        static GameObject Obj(string name, Vector2 at, string layer = "Default", Action<GameObject> build = null, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.layer = LayerMask.NameToLayer(layer);
            if (parent) go.transform.SetParent(parent, false);
            go.transform.position = at;
            build?.Invoke(go);
            go.SetActive(true);
            return go;
        }
        static T Box<T>(GameObject go, Vector2 size, bool trigger = true) where T : Collider2D
        {
            var c = go.AddComponent<T>();
            c.isTrigger = trigger;
            if (c is BoxCollider2D b) b.size = size;
            if (c is CircleCollider2D r) r.radius = size.x / 2;
            return c;
        }
        static GameObject Wall(Vector2 at, Vector2 size) => Obj("壁", at, "Map", go => Box<BoxCollider2D>(go, size, false));
        static AttackArea Attack(GameObject go, float interval = 0, float power = 0)
        {
            var a = go.AddComponent<AttackArea>();
            a.intervalTime = interval;
            a.forcePower = power;
            return a;
        }
        // A field object's parts: a HitArea child that takes attacks, a ground circle that feels holes.
        static void HitArea(GameObject go, float size = 0.8f) => Obj("HitArea", go.transform.position, "EnemyDamage", h => { Box<BoxCollider2D>(h, new Vector2(size, size)); h.AddComponent<HitArea>(); }, go.transform);
        static void Ground(GameObject go) => Obj("GroundHit", go.transform.position, "GroundHit", g => Box<CircleCollider2D>(g, new Vector2(0.4f, 0)), go.transform);
        static DropItem Drop(GameObject go, ItemData.Id id, float chance, SaveData.Flags on = default, SaveData.Flags off = default)
        {
            var d = go.AddComponent<DropItem>();
            var item = new DropItem.AppearItem { kakuritu = chance, id = new ItemId(), itemValue = 1, SaveFlagId = new SaveData.FlagId(), OnFlagId = new SaveData.FlagId(), OffFlagId = new SaveData.FlagId() };
            item.id.value = id;
            item.SaveFlagId.value = SaveData.Flags.シーン名_オブジェクト名;
            item.OnFlagId.value = on;
            item.OffFlagId.value = off;
            d.items = new[] { item };
            return d;
        }
        static void Near(Vector2 expected, Vector3 actual) => Assert.InRange(((Vector2)actual - expected).magnitude, 0, 0.1f);
        static FieldItem Dropped() => UnityEngine.Object.FindObjectOfType<FieldItem>();

        [Fact]
        public void WalkingMovesThePlayerAndFacesTheWay()
        {
            Start();
            NewGameOnField();
            Hold(100, 0, 0.3f);
            Assert.Equal(FieldCharacter.STATE_WALK, P.GetState());
            Assert.Equal(P.WalkSpeed, P.Move.Speed);
            Release();
            Assert.Equal(FieldCharacter.STATE_WAIT, P.GetState());
            Assert.Equal(Vector2.zero, P.rb.velocity);
            Assert.Equal("プレイヤー7", P.Renderer.sprite.name); // standing, the right-facing row

            var ways = new[] { (0f, 100f, IxledexActor.Direction.Up), (-100f, 0f, IxledexActor.Direction.Left),
                               (0f, -100f, IxledexActor.Direction.Down), (100f, 40f, IxledexActor.Direction.Right) };
            foreach (var (dx, dy, facing) in ways)
            {
                var before = At;
                Host.Drag(dx, dy, 0.5f);
                var moved = At - before;
                Assert.Equal(facing, P.Actor.GetDirection());
                Assert.InRange((moved.normalized - new Vector2(dx, dy).normalized).magnitude, 0, 0.02f);
                Assert.InRange(moved.magnitude, 2.4f, 3f); // WalkSpeed 6 for the half second the stick is held
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void NothingMovesWhileAScriptAFadeOrADialogRuns()
        {
            Start();
            NewGameOnField();
            var party = new FieldCharacter[] { FieldCharacter1.Instance, FieldCharacter2.Instance };
            for (int i = 0; i < 2; i++)
            {
                party[i].transform.position = new Vector3(-1 - i, 0);
                party[i].gameObject.SetActive(true);
                ScriptEngine.Instance.AddMoveByForSpeed(party[i].gameObject, 0, 2, 4);
            }
            ScriptEngine.Instance.AddWaitTween();
            ScriptEngine.Instance.Run();
            Host.Drag(100, 0, 0.3f);
            Assert.Equal(Vector2.zero, At);
            Assert.Equal(new Vector2(-1, 2), (Vector2)party[0].transform.position);
            Assert.Equal(new Vector2(-2, 2), (Vector2)party[1].transform.position);

            GameDialog.Instance.ShowMessage("まって");
            Host.Drag(100, 0, 0.3f);
            Assert.Equal(Vector2.zero, At);
            Host.Tap("ダイアログ");

            Fade.StartAlphaFade(Color.black, false, null, 1f);
            Host.Drag(100, 0, 0.3f);
            Assert.Equal(Vector2.zero, At);
            Fade.StartAlphaFade(Color.black, true, null, 0.2f);
            Host.Settle();
            Host.Drag(100, 0, 0.3f);
            Assert.True(At.x > 1);
            Assert.Empty(Engine.Exceptions);
        }

        // A room as its scene holds it: the first root names its BGM, a MoveTo point, the camera's clamp area.
        static void Room(string name, Vector2 to, Rect clamp)
        {
            Engine.RegisterScene(name, scene =>
            {
                new GameObject(name).AddComponent<DefaultBgm>().bgm = SoundManager.Bgm.バトルボス;
                var moveTo = new GameObject("入口") { tag = "MoveTo" };
                moveTo.transform.position = to;
                moveTo.AddComponent<MovePosition>().Direction = IxledexActor.Direction.Up;
                var area = new GameObject("範囲") { tag = "CameraClamp" };
                area.transform.position = clamp.center;
                area.transform.localScale = new Vector3(clamp.width, clamp.height, 1);
                area.AddComponent<SpriteRenderer>().sprite = new Sprite();
            });
        }

        [Fact]
        public void SteppingOnAMoveRoomTakesThePlayerToTheOtherRoom()
        {
            Start();
            NewGameOnField();
            Room("庭", new Vector2(8, -5), new Rect(-10, -6, 20, 12));
            Obj("入口", new Vector2(-4, 4)).tag = "MoveTo"; // a point of the same name in the room left behind
            Place<MoveRoom>("扉", new Vector2(1.5f, 0), m => { m.SceneName = "庭"; m.PositionName = "入口"; }, trigger: true);
            Host.Screen();
            Host.Drag(100, 0, 0.5f);
            Assert.Equal(new[] { "[洋館外観 unloaded]", "[庭 loaded]" }, Host.Screen());
            Assert.Equal("庭", SaveData.Instance.RoomScene);
            Assert.Equal(new Vector2(8, -5), At);
            Assert.Equal(IxledexActor.Direction.Up, P.Actor.GetDirection());
            Assert.Equal("バトルボス", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
            var auto = MyCommon.Load<SaveData>("auto.json");
            Assert.Equal(("庭", new Vector3(8, -5)), (auto.RoomScene, auto.Position));
            // The camera keeps the view (5 high, 5 * 640 / 1136 wide each way) inside the clamp area, else follows.
            var camera = Camera.main.transform;
            Assert.Equal(new Vector2(10 - 5 * 640f / 1136, -1), (Vector2)camera.position);
            Host.Drag(-100, 0, 0.5f);
            Assert.Equal(new Vector2(At.x, -1), (Vector2)camera.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FadeAndSlideMovesStayInTheRoom()
        {
            Start();
            NewGameOnField();
            var top = Obj("上", new Vector2(0, 5));
            Place<MoveRoom>("階段", new Vector2(1.5f, 0), m => { m.SceneName = "洋館外観"; m.PositionObj = top; m._MoveType = MoveRoom.MoveType.FadeMove; }, trigger: true);
            Hold(100, 0, 0.3f);
            Assert.True(Fade.IsFade());
            Release();
            Assert.Equal(new Vector2(0, 5), At);
            Assert.True(Loaded("洋館外観"));
            Assert.Null(MyCommon.Load<SaveData>("auto.json")); // no room left, nothing saved

            var far = Obj("向こう", new Vector2(6, 5));
            Place<MoveRoom>("氷", new Vector2(1.5f, 0), m => { m.SceneName = "洋館外観"; m.PositionObj = far; m._MoveType = MoveRoom.MoveType.SlideMove; }, trigger: true);
            Hold(100, 0, 0.2f);
            Pointer.Up(Axis);
            Engine.RunSeconds(0.3f);
            Assert.False(P.ToMapCollider.enabled);
            Assert.Equal(0.5f, P.Actor.GetComponent<SpriteRenderer>().color.a);
            Assert.InRange(At.x, 1.5f, 5.9f);
            Host.Settle();
            Assert.Equal(new Vector2(6, 5), At);
            Assert.True(P.ToMapCollider.enabled);
            Assert.Equal(1f, P.Actor.GetComponent<SpriteRenderer>().color.a);
            Assert.Same(P.gameObject, CameraController.Instance.LookAtObject);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSearchTakesTheNearestObjectTheWayThePlayerFaces()
        {
            Start();
            NewGameOnField();
            // Facing down: one note to the right (90° off), one up to the left (142° off).
            var right = Place<洋館２階部屋04_紙>("紙1", new Vector2(0.5f, 0));
            var left = Place<洋館２階部屋04_紙>("紙2", new Vector2(-0.45f, 0.35f));
            foreach (var note in new Component[] { right, left }) note.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            Host.Settle();
            Assert.True(Shown("Search"));
            Host.Tap("Search");
            Assert.Equal(IxledexActor.Direction.Right, P.Actor.GetDirection());
            Assert.Contains("太陽と星と月", TextOf("MessageWindow"));
            Host.Tap();
            Host.Tap("Search"); // the one searched less comes first
            Assert.Equal(IxledexActor.Direction.Left, P.Actor.GetDirection());
            Host.Tap();
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AHoleSwallowsWhatFallsInAndGivesThePlayerBack()
        {
            Start();
            NewGameOnField();
            Obj("穴", new Vector2(2, 0), "Hole", go => Box<BoxCollider2D>(go, Vector2.one));
            Hold(100, 0, 0.3f);
            Pointer.Up(Axis);
            Engine.RunSeconds(0.5f);
            Assert.True(P.IsHole);
            Assert.InRange(P.transform.localScale.x, 0, 0.9f);
            Assert.False(P.transform.Find("PlayerDamage").gameObject.activeSelf);
            Host.Settle();
            Assert.False(P.IsHole);
            Assert.Equal(Vector3.one, P.transform.localScale);
            Assert.Null(Physics2D.OverlapCircle(P.GroundHitArea.transform.position, P.GroundHitArea.radius, LayerMask.GetMask("Hole")));
            Assert.True(P.DamageMuteki.IsMuteki);
            Assert.True(P.transform.Find("PlayerDamage").gameObject.activeSelf);

            var pot = Obj("つぼ", new Vector2(2, 1.5f), "Gimmick", go => { go.AddComponent<Rigidbody2D>(); go.AddComponent<FieldObject>(); Ground(go); });
            var stays = Obj("つぼ2", new Vector2(4, 1.5f), "Gimmick", go => { go.AddComponent<Rigidbody2D>(); go.AddComponent<FieldObject>(); Ground(go); });
            pot.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -4);
            Engine.RunSeconds(0.5f);
            Assert.True(pot.GetComponent<FieldObject>().IsHole);
            Host.Wait(1);
            Assert.True(pot == null);
            Assert.False(stays.GetComponent<FieldObject>().IsHole);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASyurikenTrapDashesAtThePlayerKnocksItBackAndGoesBack()
        {
            Start();
            NewGameOnField();
            var trap = Obj("手裏剣", new Vector2(4, 0), "Default", go =>
            {
                Box<BoxCollider2D>(go, new Vector2(0.4f, 0.4f));
                Attack(go, 0.5f, 5);
                var t = go.AddComponent<SyurikenTrap>();
                t.attackSpeed = 8;
                t.reverseSpeed = 4;
                // its line: the player stepping in sets it off
                Obj("Left", new Vector2(2.3f, 0), "Default", line => { Box<BoxCollider2D>(line, new Vector2(2.8f, 0.5f)); line.AddComponent<SyurikenTrapAttackTriggerCollision>(); }, go.transform);
            }).GetComponent<SyurikenTrap>();
            Wall(new Vector2(-3, 0), new Vector2(0.5f, 2));
            Wall(new Vector2(4.5f, 0), new Vector2(0.5f, 2));
            Host.Drag(100, 0, 0.1f);
            Assert.Equal(SyurikenTrap.State.Idole, trap._state);
            Hold(100, 0, 0.1f);
            Pointer.Up(Axis);
            Assert.Equal(SyurikenTrap.State.Attack, trap._state);
            var blinks = new HashSet<bool>();
            float hitAt = 0;
            for (int i = 0; i < 60 && !P.DamageMuteki.IsMuteki; i++) { hitAt = At.x; Engine.Frame(); }
            for (int i = 0; i < 30; i++) { Engine.Frame(); blinks.Add(P.Renderer.enabled); }
            Assert.True(At.x < hitAt - 0.2f);
            Assert.Equal(2, blinks.Count);
            Engine.RunSeconds(1);
            Assert.True(P.Renderer.enabled && !P.DamageMuteki.IsMuteki);
            Assert.Equal(SyurikenTrap.State.Reverse, trap._state);
            Assert.InRange(trap.transform.position.x, -2.8f, 4);
            Host.Drag(0, 100, 0.3f); // out of its line
            Host.Wait(3);
            Assert.Equal(SyurikenTrap.State.Idole, trap._state);
            Assert.InRange(trap.transform.position.x, 3.7f, 4);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TrapsPatrolOrbitAndRiseOnTheirIntervals()
        {
            Start();
            NewGameOnField();
            var patrol = Obj("手裏剣", new Vector2(5, 5), "Default", go =>
            {
                foreach (var p in new[] { new Vector2(5, 5), new Vector2(7, 5), new Vector2(7, 7) })
                    Obj("点", p, "Default", c => c.AddComponent<MoveChildrenSyurikenTrapChild>(), go.transform);
                go.AddComponent<MoveChildrenSyurikenTrap>().Speed = 4;
            });
            var fire = Obj("炎", new Vector2(-4, 5), "Default", c => c.AddComponent<RollingFireChild>().Speed = 180, Obj("回る炎", new Vector2(-5, 5)).transform);
            var needle = Obj("針山", new Vector2(0.3f, 0), "Default", go =>
            {
                Box<BoxCollider2D>(go, new Vector2(0.5f, 0.5f)).enabled = false;
                Attack(go, 0.5f).IsGround = true;
                var a = go.AddComponent<Animator>();
                a.AddState("針山00_DownIdole");
                a.AddState("針山00_Up", 0.1f);
                a.AddState("針山00_UpIdole");
                a.AddState("針山00_Down", 0.1f);
                a.AddTransition("針山00_DownIdole", "Up", "針山00_Up");
                a.AddTransition("針山00_Up", null, "針山00_UpIdole");
                a.AddTransition("針山00_UpIdole", "Down", "針山00_Down");
                a.AddTransition("針山00_Down", null, "針山00_DownIdole");
                var n = go.AddComponent<GroundNeedle>();
                n.UpInterval = 0.8f;
                n.DownInterval = 0.5f;
            }).GetComponent<GroundNeedle>();
            bool Up() => needle.GetComponent<BoxCollider2D>().enabled;

            bool Idle(string state) => needle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("針山00_" + state + "Idole");
            Engine.RunSeconds(0.5f); // the patrol: 2 units a half second, along its points and back to the first
            Near(new Vector2(7, 5), patrol.transform.position);
            Near(new Vector2(-5, 6), fire.transform.position); // a quarter turn round its centre
            Assert.False(Up() || P.DamageMuteki.IsMuteki);
            Engine.RunSeconds(0.5f); // the needle rose at 0.8 s and hit the player beside it
            Near(new Vector2(7, 7), patrol.transform.position);
            Assert.True(Up() && Idle("Up"));
            Assert.True(P.DamageMuteki.IsMuteki);
            Engine.RunSeconds(0.7f); // down again 0.5 s after it stood up
            Near(new Vector2(5, 5), patrol.transform.position);
            Assert.False(Up());
            Engine.RunSeconds(0.8f);
            Assert.True(Up() && Idle("Up"));
            needle.Stop();
            Engine.RunSeconds(3);
            Assert.False(Up());
            Assert.True(Idle("Down"));
            Assert.Equal(1, fire.transform.localPosition.magnitude, 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnAttackWithAnIntervalHitsOncePerInterval()
        {
            Start();
            NewGameOnField();
            int Hits(float interval)
            {
                var enemy = Obj("おばけ", new Vector2(3, interval * 4), "Character", go =>
                {
                    go.AddComponent<Rigidbody2D>();
                    go.AddComponent<MutekiAbility>().Time = 0.1f;
                    go.AddComponent<SpriteRenderer>();
                    go.AddComponent<FieldEnemy>().Hp = 100;
                    HitArea(go);
                }).GetComponent<FieldEnemy>();
                Obj("とげ", enemy.transform.position, "Default", go => { Box<BoxCollider2D>(go, Vector2.one); Attack(go, interval); });
                Engine.RunSeconds(1.3f);
                return 100 - enemy.Hp;
            }
            Assert.Equal(3, Hits(0.5f)); // at 0, 0.5 and 1 s, though its muteki ends after 0.1 s
            Assert.InRange(Hits(0), 7, 10); // each time the muteki ends
            Assert.Empty(Engine.Exceptions);
        }

        // A floor tile: its arrow's sprite, a trigger on the ground layer.
        static MoveTile Tile(Vector2 at, MoveTile.DirectionType arrow) => Obj("床", at, "GimmickGround", go =>
        {
            go.AddComponent<SpriteRenderer>();
            Box<BoxCollider2D>(go, Vector2.one);
            var t = go.AddComponent<MoveTile>();
            t.Direction = arrow;
            t.Speed = 4;
            t.sprites = new[] { new Sprite { name = "上" }, new Sprite { name = "下" }, new Sprite { name = "左" }, new Sprite { name = "右" } };
        }).GetComponent<MoveTile>();
        static GameObject Pot(string name, Vector2 at) => Obj(name, at, "Gimmick", go => { go.AddComponent<Rigidbody2D>(); go.AddComponent<MoveGroundAbility>(); go.AddComponent<FieldObject>(); Ground(go); });

        [Fact]
        public void MoveTilesCarryWhatStandsOnThemWhenTheWayIsFree()
        {
            Start();
            NewGameOnField();
            Assert.Equal("右", Tile(new Vector2(1, 0), MoveTile.DirectionType.Right).GetComponent<SpriteRenderer>().sprite.name);
            Tile(new Vector2(2, 0), MoveTile.DirectionType.Up);
            Host.Drag(100, 0, 0.1f);
            Assert.True(P.MoveGroundTo.IsMove);
            Host.Wait(1);
            Near(new Vector2(2, 0.8f), P.transform.position); // along the first arrow, then the second

            Tile(new Vector2(-2, 0), MoveTile.DirectionType.Left);
            Tile(new Vector2(-2, 3), MoveTile.DirectionType.Left);
            Wall(new Vector2(-3, 3), Vector2.one * 0.5f);
            var free = Pot("つぼ", new Vector2(-2, 0));
            var blocked = Pot("つぼ2", new Vector2(-2, 3));
            Host.Wait(1);
            Near(new Vector2(-3, -0.2f), free.transform.position);
            Near(new Vector2(-2, 3), blocked.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASlipTileSlidesThePlayerUntilItMeetsSomething()
        {
            Start();
            NewGameOnField();
            var ice = Obj("氷", new Vector2(3.5f, 0), "Map", go => Box<BoxCollider2D>(go, new Vector2(6, 4)));
            ice.tag = "SlipTile";
            Wall(new Vector2(5, 0), new Vector2(0.5f, 1));
            Hold(100, 0, 0.1f);
            Steer(-100, 100, 0.4f); // the stick up: nothing ahead, the slide goes on
            Assert.Equal(IxledexActor.Direction.Right, P.Actor.GetDirection());
            Assert.Equal(0, At.y);
            Assert.InRange(At.x, 1.5f, 4.4f);
            Engine.RunSeconds(0.6f); // at the wall it turns the way of the stick
            Assert.Equal(IxledexActor.Direction.Up, P.Actor.GetDirection());
            Assert.InRange(At.x, 4.4f, 4.5f);
            Assert.True(At.y > 0.5f);
            Release();
            Host.Wait(1); // let go, it slides on up until the ice ends
            Assert.InRange(At.y, 2.2f, 2.4f);
            Assert.Equal(FieldCharacter.STATE_WAIT, P.GetState());
            Assert.True(P.Move.IsStop);
            Assert.Empty(Engine.Exceptions);
        }

        static Encounter Encounter(double rate) => Obj("エンカウント", Vector2.zero, "Default", go =>
        {
            var e = go.AddComponent<Encounter>();
            e.Enemys = new[] { EnemyData.Id.げるるん, EnemyData.Id.じじ };
            e.Encount = rate;
        }).GetComponent<Encounter>();
        static bool Battle => BattleController.Instance.IsRun;

        [Fact]
        public void WalkingInAnEncounterRoomStartsABattle()
        {
            Start();
            NewGameOnField();
            Encounter(1);
            Host.Drag(100, 0, 0.5f);
            Assert.True(Battle);
            Assert.InRange(At.x, 1, 1.3f); // after the first whole unit walked
            Assert.Equal("げるるんが\nあらわれた！", TextOf("BattleMessage"));
            Assert.Equal("バトル雑魚", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
            var at = At;
            Host.Drag(100, 0, 0.3f);
            Assert.Equal(at, At);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void NoBattleWithTheFlagOrInsideNonEncount()
        {
            Start();
            NewGameOnField();
            Encounter(1);
            SaveData.Instance.SetFlag(SaveData.Flags.エンカウントなし, true);
            Host.Drag(100, 0, 0.5f);
            Assert.False(Battle);
            Assert.Equal(0, P.Encount);
            SaveData.Instance.SetFlag(SaveData.Flags.エンカウントなし, false);
            Obj("安全地帯", new Vector2(2, 2.5f), "Default", go => Box<BoxCollider2D>(go, new Vector2(4, 3))).tag = "NonEncount";
            Host.Drag(0, 100, 0.5f);
            Assert.True(P.IsNonEncount);
            Assert.False(Battle);
            Assert.True(P.Encount > 2);
            Host.Drag(0, 100, 0.7f); // out of it
            Assert.True(Battle);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ProvokeAndSneakChangeTheRateAndWearOff()
        {
            int FirstBattle(SaveData.Encount type)
            {
                Start();
                NewGameOnField();
                Encounter(0.25);
                SaveData.Instance.EncountType = type;
                for (int i = 1; i <= 6; i++)
                {
                    Host.Drag(i % 2 == 1 ? 100 : -100, 0, 0.4f);
                    if (Battle) return i;
                }
                return 0;
            }
            Assert.Equal(1, FirstBattle(SaveData.Encount.High));
            Assert.True(FirstBattle(SaveData.Encount.Normal) > 1);
            Assert.Equal(0, FirstBattle(SaveData.Encount.Low));

            foreach (var (type, message, walked) in new[] { (SaveData.Encount.Low, "しのびあしの効果が消えた", 60), (SaveData.Encount.High, "挑発の効果が消えた", 30) })
            {
                Start();
                NewGameOnField();
                Encounter(0.000001);
                SaveData.Instance.EncountType = type;
                SaveData.Instance.EncountTypeWalk = walked - 1;
                for (int i = 0; i < 40 && !GameDialog.Instance.IsShow; i++) Host.Drag(i % 2 == 0 ? 100 : -100, 0, 0.4f);
                Assert.Equal(message, GameDialog.Instance.text.text);
                Assert.Equal(SaveData.Encount.Normal, SaveData.Instance.EncountType);
                Assert.False(Battle);
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FlagDrivenObjectsFollowTheirFlags()
        {
            Start();
            NewGameOnField();
            var key = Obj("カギ", new Vector2(5, 5));
            AutoEnable Door(string name, bool negative) => Obj(name, new Vector2(3, negative ? 2 : 0), "Map", go =>
            {
                Box<BoxCollider2D>(go, Vector2.one, false);
                Obj("絵", go.transform.position, "Default", g => g.AddComponent<SpriteRenderer>(), go.transform);
                go.AddComponent<AutoEnable>().Flags = new[] { new AutoEnable.Tmp { gameObject = key, Negative = negative } };
            }).GetComponent<AutoEnable>();
            bool Showing(AutoEnable a) => a.GetComponentInChildren<SpriteRenderer>().enabled && a.GetComponent<Collider2D>().enabled;
            var door = Door("扉", false);
            var wall = Door("板", true);
            int on = 0, off = 0;
            Obj("合図", Vector2.zero, "Default", go =>
            {
                var e = go.AddComponent<SaveFlagEvent>();
                e.flag.value = SaveData.Flags.エンディング;
                e.OnFlags.AddListener(() => on++);
                e.OffFlags.AddListener(() => off++);
            });
            var lights = new[] { false, true }.Select(negative => Obj("明かり", Vector2.zero, "Default", go =>
            {
                Obj("光1", Vector2.zero, "Default", null, go.transform);
                Obj("光2", Vector2.zero, "Default", null, go.transform);
                go.AddComponent<LightUse>().IsNegative = negative;
            })).ToArray();
            bool Lit(GameObject l) => l.transform.GetChild(0).gameObject.activeSelf && l.transform.GetChild(1).gameObject.activeSelf;
            Host.Settle();
            Assert.False(Showing(door));
            Assert.True(Showing(wall));
            Assert.Equal((0, 1), (on, off));
            Assert.False(Lit(lights[0]));
            Assert.True(Lit(lights[1]));

            SaveData.Instance.SetFlag("洋館外観_カギ", true);
            SaveData.Instance.SetFlag(SaveData.Flags.エンディング, true);
            SaveData.Instance.AddItemNum(ItemData.Id.電池入りライト, 1);
            Engine.RunFrames(3);
            Assert.True(Showing(door));
            Assert.False(Showing(wall));
            Assert.Equal((1, 1), (on, off));
            Assert.True(Lit(lights[0]));
            Assert.False(Lit(lights[1]));
            SaveData.Instance.SetFlag(SaveData.Flags.エンディング, false);
            Engine.RunFrames(3);
            Assert.Equal((1, 2), (on, off));

            var beam = Obj("光", Vector2.zero, "Default", go =>
            {
                var t = go.AddComponent<LightTrace>();
                (t.up, t.down, t.left, t.right) = (new Vector3(0, 1), new Vector3(0, -1), new Vector3(-1, 0), new Vector3(1, 0));
            }).transform;
            foreach (var (dx, dy, angle) in new[] { (-100f, 0f, 90f), (0f, 100f, 0f), (100f, 0f, 270f), (0f, -100f, 180f) })
            {
                Host.Drag(dx, dy, 0.1f);
                Near(At + new Vector2(dx, dy) / 100, beam.position);
                Assert.Equal(angle, beam.localRotation.eulerAngles.z, 3);
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AttacksBreakGrassAndEnemiesWhichDropTheirItems()
        {
            Start();
            NewGameOnField();
            SaveData.Instance.SetFlag(SaveData.Flags.エンカウントなし, true);
            var broken = new List<Vector3>();
            FieldGrass Grass(float x, float chance, SaveData.Flags on = default, SaveData.Flags off = default) => Obj("草" + x, new Vector2(x, 2), "Gimmick", go =>
            {
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<FieldGrass>()._BreakCallback.AddListener(b => broken.Add(b.Position));
                HitArea(go);
                Drop(go, ItemData.Id.キャンディー, chance, on, off);
            }).GetComponent<FieldGrass>();
            Grass(1, 100);
            Grass(2, 0); // never
            Grass(3, 100, SaveData.Flags.エンディング); // only once the flag holds
            Grass(4, 100, default, SaveData.Flags.エンカウントなし); // not while it holds
            var enemies = Obj("敵たち", new Vector2(-3, 2));
            enemies.tag = "Enemys";
            var enemy = Obj("おばけ", new Vector2(-3, 2), "Character", go =>
            {
                go.AddComponent<Rigidbody2D>();
                go.AddComponent<MutekiAbility>().Time = 0.3f;
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<FieldEnemy>().Hp = 2;
                HitArea(go);
                Drop(go, ItemData.Id.チョコ, 100);
            }, enemies.transform);
            int allDie = 0;
            Obj("扉", Vector2.zero, "Default", go => go.AddComponent<EnemyAllDie>().OnAllDie.AddListener(() => allDie++));
            Engine.RunFrames(2);
            Assert.Equal(0, allDie);

            // a blow (its own rigidbody) over the grass, another over the enemy
            Obj("一撃", new Vector2(2.5f, 2), "Default", go => { go.AddComponent<Rigidbody2D>(); Box<BoxCollider2D>(go, new Vector2(4, 0.5f)); Attack(go); });
            Obj("一撃", new Vector2(-3, 2), "Default", go => { go.AddComponent<Rigidbody2D>(); Box<BoxCollider2D>(go, new Vector2(0.5f, 0.5f)); Attack(go); });
            Engine.RunSeconds(0.25f);
            Assert.Equal(new[] { 1f, 2, 3, 4 }, broken.Select(p => p.x).OrderBy(x => x));
            Assert.True(enemy != null && enemy.GetComponent<FieldEnemy>().Hp == 1); // hit once; its muteki keeps the next away
            Host.Wait(1);
            Assert.True(enemy == null);
            Assert.Equal(1, allDie);
            Assert.True(SaveData.Instance.IsFlag("洋館外観_扉"));
            var items = UnityEngine.Object.FindObjectsOfType<FieldItem>().OrderBy(i => i.transform.position.x).ToArray();
            Assert.Equal(new[] { ItemData.Id.チョコ, ItemData.Id.キャンディー }, items.Select(i => (ItemData.Id)i.Id));
            Assert.Equal(new Vector3(1, 2), items[1].transform.position);
            Assert.Equal("洋館外観_草1", items[1].SaveId);

            var candies = SaveData.Instance.GetItemNum(ItemData.Id.キャンディー);
            Host.Drag(40, 200, 0.5f); // onto the candy
            Assert.True(items[1] == null);
            Assert.Equal(candies + 1, SaveData.Instance.GetItemNum(ItemData.Id.キャンディー));
            Assert.True(SaveData.Instance.IsFlag("洋館外観_草1"));
            Assert.Equal(1, allDie);
            Assert.Empty(Engine.Exceptions);
        }

        // A pot the player can lift: its picture has a collider (off while carried), it stands on a ground circle.
        static LiftObjectAbility Liftable(string name, Vector2 at, bool canBreak) => Obj(name, at, "Gimmick", go =>
        {
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<FieldObject>();
            Obj("絵", at, "Default", p => { p.AddComponent<SpriteRenderer>(); Box<BoxCollider2D>(p, Vector2.one * 0.5f, false); }, go.transform);
            Ground(go);
            go.AddComponent<LiftObjectAbility>().CanBreak = canBreak;
            Drop(go, ItemData.Id.ケーキ, 100);
        }).GetComponent<LiftObjectAbility>();

        [Fact]
        public void LiftingCarriesAPotAndThrowingLandsOrBreaksIt()
        {
            Start();
            NewGameOnField();
            SaveData.Instance.SetFlag(SaveData.Flags.エンカウントなし, true);
            var hands = P.gameObject.AddComponent<LiftAbility>();
            var pot = Liftable("つぼ", new Vector2(0.5f, 0), false);
            Engine.Frame();
            hands.Lift(pot);
            Assert.True(pot.IsLift && hands.IsLift);
            Assert.False(pot.FieldObject.Renderer.GetComponent<Collider2D>().enabled);
            Host.Drag(0, 100, 0.3f);
            Assert.Equal(P.transform.position, pot.transform.position);
            Assert.Equal(new Vector3(0, 0.7f), pot.FieldObject.Renderer.transform.localPosition);
            var from = At;
            hands.Throw(LayerMask.NameToLayer("Default"), Vector2.right);
            Assert.False(hands.IsLift || pot.IsLift);
            Engine.RunSeconds(0.1f);
            Assert.True(pot.IsThrow && pot.ThrowAttackCollider.enabled);
            Assert.False(pot.FieldObject.GroundHitArea.enabled);
            Host.Wait(1); // it lands: whole again, where it fell
            Assert.False(pot.IsThrow);
            Assert.True(pot != null && pot.FieldObject.Renderer.GetComponent<Collider2D>().enabled && pot.FieldObject.GroundHitArea.enabled);
            Assert.Equal(Vector3.zero, pot.FieldObject.Renderer.transform.localPosition);
            Assert.InRange(pot.transform.position.x - from.x, 3, 7);
            Assert.Null(UnityEngine.Object.FindObjectOfType<FieldItem>());

            // One that breaks: it cuts the grass on its way, stops at the enemy it hits, breaks and drops its item there.
            var start = At.x;
            var grass = Obj("草", At + new Vector2(-1, 0), "Gimmick", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<FieldGrass>(); HitArea(go); });
            var enemy = Obj("おばけ", At + new Vector2(-3, 0), "Character", go =>
            {
                go.AddComponent<Rigidbody2D>();
                go.AddComponent<MutekiAbility>();
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<FieldEnemy>();
                HitArea(go);
            });
            var jar = Liftable("かめ", At, true);
            Engine.Frame();
            hands.Lift(jar);
            Engine.Frame();
            hands.Throw(LayerMask.NameToLayer("Default"), Vector2.left);
            Host.Wait(1);
            Assert.True(jar == null && grass == null && enemy == null);
            var cake = Assert.Single(UnityEngine.Object.FindObjectsOfType<FieldItem>());
            Assert.Equal(ItemData.Id.ケーキ, (ItemData.Id)cake.Id);
            Assert.InRange(cake.transform.position.x, start - 3, start - 2);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AJumpArcsOverAHole()
        {
            Start();
            NewGameOnField();
            Obj("穴", new Vector2(2, 0), "Hole", go => Box<BoxCollider2D>(go, Vector2.one));
            Hold(100, 0, 0.1f);
            P.Jump.JumpVelocity = 10;
            P.Jump.IsJump = true;
            float top = 0;
            for (int i = 0; i < 36; i++)
            {
                Engine.Frame();
                top = Mathf.Max(top, P.Jump.JumpY);
                Assert.Equal(P.Jump.JumpY, P.Renderer.transform.localPosition.y);
                Assert.NotEqual(P.Jump.IsJump, P.GroundHitArea.enabled);
            }
            Release();
            Assert.InRange(top, 1.2f, 1.4f); // about 10² / (2 * 40), in steps of 0.02 s
            Assert.False(P.Jump.IsJump || P.IsHole);
            Assert.Equal(0, P.Renderer.transform.localPosition.y);
            Assert.True(At.x > 2.7f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSwordSwingsTheWayThePlayerFacesAndTheShieldFollowsIt()
        {
            Start();
            NewGameOnField();
            SaveData.Instance.SetFlag(SaveData.Flags.エンカウントなし, true);
            Host.Drag(100, 0, 0.05f);
            // the blade points up its local y; the shield has a picture for each way
            var sword = Obj("剣", At, "Default", go =>
            {
                go.AddComponent<SpriteRenderer>();
                Box<BoxCollider2D>(go, new Vector2(0.2f, 0.8f)).offset = new Vector2(0, 0.6f);
                Attack(go);
                go.AddComponent<Sword>();
            }, P.transform).GetComponent<Sword>();
            var shield = Obj("盾", At, "Default", go =>
            {
                go.AddComponent<SpriteRenderer>();
                var s = go.AddComponent<Shield>();
                (s.UpSprite, s.DownSprite, s.LeftSprite, s.RightSprite) = (new Sprite { name = "上" }, new Sprite { name = "下" }, new Sprite { name = "左" }, new Sprite { name = "右" });
            }, P.transform).GetComponent<Shield>();
            FieldGrass Grass(float dx) => Obj("草", At + new Vector2(dx, 0), "Gimmick", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<FieldGrass>(); HitArea(go); }).GetComponent<FieldGrass>();
            var front = Grass(1.1f);
            var behind = Grass(-1.1f);
            Engine.RunFrames(3);
            Assert.True(front != null && !shield.gameObject.activeSelf);

            sword.Attak();
            sword.Attak(); // already swinging: nothing more
            Assert.True(sword.IsAttack);
            Engine.RunSeconds(0.3f);
            Assert.True(front == null && behind != null);
            Assert.False(sword.IsAttack || sword.GetComponent<Collider2D>().enabled);
            Assert.Equal(180, sword.transform.localEulerAngles.z, 1); // from 315 down through the front
            Assert.Equal(new Vector3(0.2f, 0.2f), sword.transform.localPosition);

            shield.gameObject.SetActive(true);
            foreach (var (dx, dy, name, at, above) in new[] { (0f, -100f, "下", new Vector2(0, -0.15f), true), (0f, 100f, "上", new Vector2(0, 1), false),
                                                            (-100f, 0f, "左", new Vector2(-0.5f, 0.25f), true), (100f, 0f, "右", new Vector2(0.5f, 0.25f), true) })
            {
                Host.Drag(dx, dy, 0.05f);
                var picture = shield.GetComponent<SpriteRenderer>();
                Assert.Equal(name, picture.sprite.name);
                Near(at, shield.transform.localPosition);
                Assert.Equal(above, picture.sortingOrder > P.Renderer.sortingOrder);
            }
            Assert.Empty(Engine.Exceptions);
        }
    }
}
