// The field on a new game; each room object built as its scene would hold it, next to the player.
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
using D = Game.IxledexActor.Direction;
using F = Game.SaveData.Flags;
using I = ItemData.Id;

namespace Game.Tests;

/// <summary>
/// xUnit makes a new instance for each test. The constructor starts a fresh game on the field, and
/// Dispose fails the test when the engine logged an exception.
/// </summary>
public class FieldTests : IDisposable
{
    public FieldTests() { Start(); NewGameOnField(); }
    public void Dispose() => Assert.Empty(Engine.Exceptions);

    static FieldPlayer P => FieldPlayer.Instance;
    static Vector2 At => P.transform.position;
    /// <summary>
    /// The direction the player's actor faces; tests compare it with the Direction values under D.
    /// </summary>
    static D Facing => P.Actor.GetDirection();
    static SaveData Save => SaveData.Instance;
    static bool Battle => BattleController.Instance.IsRun;
    static Vector2 V(float x, float y) => new Vector2(x, y);
    static GameObject Axis => GameObject.Find("Axis");
    static void Run(float seconds) => Engine.RunSeconds(seconds);
    /// <summary>
    /// The name of the clip on the SoundManager's AudioSource, which is the current BGM.
    /// </summary>
    static string Bgm => SoundManager.Instance.GetComponent<AudioSource>().clip.name;

    // The joystick held (dx, dy) pixels off, not yet let go.
    static void Hold(float dx, float dy, float seconds) { Pointer.Down(Axis); Pointer.Drag(Axis, V(0, 0)); Engine.Frame(); Pointer.Drag(Axis, V(dx, dy)); Run(seconds); }
    /// <summary>
    /// Lets go of the stick and settles the engine.
    /// </summary>
    static void Release() { Pointer.Up(Axis); Host.Settle(); }
    /// <summary>
    /// Passes when the two positions are within 0.1 of each other.
    /// </summary>
    static void Near(Vector2 expected, Vector3 actual) => Assert.InRange(((Vector2)actual - expected).magnitude, 0, 0.1f);

    // A room object at a world position, built inactive so that its parts are there when it wakes.
    static GameObject Obj(string name, Vector2 at, Action<GameObject> build = null, string layer = "Default", Transform parent = null)
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        // SetParent keeps the local transform, so this position is in world space even under a
        // parent.
        go.transform.position = at;
        build?.Invoke(go);
        go.SetActive(true);
        return go;
    }
    static void Add(GameObject go, params Type[] parts) { foreach (var t in parts) go.AddComponent(t); }
    /// <summary>
    /// A trigger by default; walls pass false to get a solid box.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = true)
    {
        var c = go.AddComponent<BoxCollider2D>();
        (c.isTrigger, c.size) = (trigger, V(w, h));
        return c;
    }
    /// <summary>
    /// Walls are solid boxes on the Map layer. Holes are 1x1 triggers on the Hole layer.
    /// </summary>
    static GameObject Wall(Vector2 at, float w, float h) => Obj("壁", at, go => Box(go, w, h, false), "Map");
    static GameObject Hole(Vector2 at) => Obj("穴", at, go => Box(go, 1, 1), "Hole");
    static AttackArea Attack(GameObject go, float interval = 0, float power = 0) { var a = go.AddComponent<AttackArea>(); (a.intervalTime, a.forcePower) = (interval, power); return a; }
    /// <summary>
    /// These sprites carry only a name, so tests check which picture is shown by its name.
    /// </summary>
    static Sprite[] Pictures(params string[] names) => names.Select(n => new Sprite { name = n }).ToArray();
    // A HitArea child that takes attacks; a ground circle that feels holes.
    static void Hits(GameObject go) => Obj("HitArea", go.transform.position, h => { Box(h, 0.8f, 0.8f); h.AddComponent<HitArea>(); }, "EnemyDamage", go.transform);
    static void Ground(GameObject go) => Obj("GroundHit", go.transform.position, g => { var c = g.AddComponent<CircleCollider2D>(); (c.isTrigger, c.radius) = (true, 0.2f); }, "GroundHit", go.transform);
    static GameObject Grass(Vector2 at, Action<GameObject> more = null) => Obj("草", at, go => { Add(go, typeof(SpriteRenderer), typeof(FieldGrass)); Hits(go); more?.Invoke(go); }, "Gimmick");
    /// <summary>
    /// An enemy on the Character layer with the given hp and muteki time, plus a HitArea child so
    /// that attacks reach it.
    /// </summary>
    static GameObject Enemy(Vector2 at, int hp, float muteki, Action<GameObject> more = null, Transform parent = null) => Obj("おばけ", at, go =>
    {
        Add(go, typeof(Rigidbody2D), typeof(MutekiAbility), typeof(SpriteRenderer), typeof(FieldEnemy));
        (go.GetComponent<MutekiAbility>().Time, go.GetComponent<FieldEnemy>().Hp) = (muteki, hp);
        Hits(go);
        more?.Invoke(go);
    }, "Character", parent);
    /// <summary>
    /// A single entry with kakuritu set to chance, itemValue 1 and the scene-and-object save flag.
    /// A grass named 草1 in 洋館外観 drops an item whose SaveId is "洋館外観_草1".
    /// </summary>
    static void Drop(GameObject go, I id, float chance, F on = default, F off = default)
    {
        var item = new DropItem.AppearItem { kakuritu = chance, itemValue = 1, id = new ItemId(), SaveFlagId = new SaveData.FlagId(), OnFlagId = new SaveData.FlagId(), OffFlagId = new SaveData.FlagId() };
        (item.id.value, item.SaveFlagId.value, item.OnFlagId.value, item.OffFlagId.value) = (id, F.シーン名_オブジェクト名, on, off);
        go.AddComponent<DropItem>().items = new[] { item };
    }
    /// <summary>
    /// Sorted by x, so that tests can index the items from left to right.
    /// </summary>
    static FieldItem[] Items => UnityEngine.Object.FindObjectsOfType<FieldItem>().OrderBy(i => i.transform.position.x).ToArray();

    [Fact]
    public void WalkingMovesAndFacesTheWay()
    {
        Hold(100, 0, 0.3f);
        // The state and speed are checked while the stick is still held.
        Assert.Equal((FieldCharacter.STATE_WALK, P.WalkSpeed), (P.GetState(), P.Move.Speed));
        Release();
        Assert.Equal((FieldCharacter.STATE_WAIT, V(0, 0)), (P.GetState(), P.rb.velocity));
        // After release, the player stands still with the picture for facing right.
        Assert.Equal("プレイヤー7", P.Renderer.sprite.name); // standing, facing right
        // Four drags: up, left, down, and (100,40). The last one faces Right because its x is
        // larger than its y.
        foreach (var (dx, dy, facing) in new[] { (0f, 100f, D.Up), (-100f, 0f, D.Left), (0f, -100f, D.Down), (100f, 40f, D.Right) })
        {
            var before = At;
            Host.Drag(dx, dy, 0.5f);
            var moved = At - before;
            Assert.Equal(facing, Facing);
            // The move keeps the drag's direction within 0.02 of the unit vector.
            Assert.InRange((moved.normalized - V(dx, dy).normalized).magnitude, 0, 0.02f);
            Assert.InRange(moved.magnitude, 2.4f, 3f); // WalkSpeed 6 less its drag, for 0.5 s
        }
    }

    [Fact]
    public void NoWalkingDuringScriptFadeOrDialog()
    {
        var party = new FieldCharacter[] { FieldCharacter1.Instance, FieldCharacter2.Instance };
        // The two followers are placed at (-1,0) and (-2,0) and each moved up 2 at speed 4. While
        // the script waits on those tweens, dragging does not move the player.
        foreach (var c in party) { c.transform.position = V(c == party[0] ? -1 : -2, 0); c.gameObject.SetActive(true); ScriptEngine.Instance.AddMoveByForSpeed(c.gameObject, 0, 2, 4); }
        ScriptEngine.Instance.AddWaitTween();
        ScriptEngine.Instance.Run();
        Host.Drag(100, 0, 0.3f);
        Assert.Equal(V(0, 0), At);
        Near(V(-1, 2), party[0].transform.position);
        Near(V(-2, 2), party[1].transform.position);

        GameDialog.Instance.ShowMessage("まって", () => GameDialog.Instance.ShowMessage("まだ")); // the next message as the first closes
        Host.Drag(100, 0, 0.3f);
        Assert.Equal(V(0, 0), At);
        Host.Tap("ダイアログ");
        Assert.Equal("まだ", GameDialog.Instance.text.text);
        Host.Drag(100, 0, 0.3f);
        Assert.Equal(V(0, 0), At);
        Host.Tap("ダイアログ");
        // A 1 s fade-out blocks walking. After a 0.2 s fade-in and a settle, the same drag moves
        // the player past x 1.
        Fade.StartAlphaFade(Color.black, false, null, 1f);
        Host.Drag(100, 0, 0.3f);
        Assert.Equal(V(0, 0), At);
        Fade.StartAlphaFade(Color.black, true, null, 0.2f);
        Host.Settle();
        Host.Drag(100, 0, 0.3f);
        Assert.True(At.x > 1);
    }

    [Fact]
    public void MoveRoomToAnotherRoom()
    {
        // The room: its first root names its BGM, a MoveTo point, the camera's clamp area.
        Engine.RegisterScene("庭", scene =>
        {
            Obj("庭", V(0, 0), go => go.AddComponent<DefaultBgm>().bgm = SoundManager.Bgm.バトルボス);
            // The target room's MoveTo point at (8,-5) faces Up, which is where the player must
            // arrive and how the player must face.
            Obj("入口", V(8, -5), go => go.AddComponent<MovePosition>().Direction = D.Up).tag = "MoveTo";
            Obj("範囲", V(0, 0), go => { go.AddComponent<SpriteRenderer>().sprite = new Sprite(); go.transform.localScale = new Vector3(20, 12); }).tag = "CameraClamp";
        });
        // A MoveTo point in the current room, so the test checks that the target room's point is
        // the one used.
        Obj("入口", V(-4, 4)).tag = "MoveTo"; // one in the room left
        Place<MoveRoom>("扉", V(1.5f, 0), m => (m.SceneName, m.PositionName) = ("庭", "入口"), trigger: true);
        Host.Screen();
        Host.Drag(100, 0, 0.5f);
        Assert.Equal(new[] { "[洋館外観 unloaded]", "[庭 loaded]" }, Host.Screen());
        Assert.Equal(("庭", V(8, -5), D.Up), (Save.RoomScene, At, Facing));
        Assert.Equal("バトルボス", Bgm);
        // Changing rooms writes auto.json with the new room and position.
        var auto = MyCommon.Load<SaveData>("auto.json");
        Assert.Equal(("庭", new Vector3(8, -5)), (auto.RoomScene, auto.Position));
        // The camera keeps its view (5 high, 5 * 640 / 1136 wide each way) in the area -10..10, -6..6, else follows.
        Assert.Equal(V(10 - 5 * 640f / 1136, -1), (Vector2)Camera.main.transform.position);
        Host.Drag(-100, 0, 0.5f);
        // Walking left, the camera follows the player's x while y stays clamped at -1.
        Assert.Equal(V(At.x, -1), (Vector2)Camera.main.transform.position);
    }

    [Fact]
    public void FadeAndSlideMovesInTheRoom()
    {
        var top = Obj("上", V(0, 5));
        Place<MoveRoom>("階段", V(1.5f, 0), m => (m.SceneName, m.PositionObj, m._MoveType) = ("洋館外観", top, MoveRoom.MoveType.FadeMove), trigger: true);
        Hold(100, 0, 0.3f);
        // A FadeMove within the same room is fading while the stick is held, and it places the
        // player on top at (0,5).
        Assert.True(Fade.IsFade());
        Release();
        Assert.Equal((V(0, 5), true), (At, Loaded("洋館外観")));
        Assert.Null(MyCommon.Load<SaveData>("auto.json")); // same room: not saved

        var far = Obj("向こう", V(6, 5));
        Place<MoveRoom>("氷", V(1.5f, 0), m => (m.SceneName, m.PositionObj, m._MoveType) = ("洋館外観", far, MoveRoom.MoveType.SlideMove), trigger: true);
        Hold(100, 0, 0.2f);
        Pointer.Up(Axis);
        Run(0.3f);
        // During a SlideMove the map collider is off and the picture is at half alpha, somewhere
        // between the start and the target.
        Assert.Equal((false, 0.5f), (P.ToMapCollider.enabled, P.Renderer.color.a));
        Assert.InRange(At.x, 1.5f, 5.9f);
        Host.Settle();
        // Once settled, the player is at the target with the collider and alpha back, and the
        // camera looks at the player again.
        Assert.Equal((V(6, 5), true, 1f), (At, P.ToMapCollider.enabled, P.Renderer.color.a));
        Assert.Same(P.gameObject, CameraController.Instance.LookAtObject);
    }

    [Fact]
    public void SearchTakesTheObjectFaced()
    {
        // Facing down: a note 90° off to the right, one 142° off up left.
        foreach (var at in new[] { V(0.5f, 0), V(-0.45f, 0.35f) }) Place<洋館２階部屋04_紙>("紙" + at.x, at).GetComponent<BoxCollider2D>().size = V(0.2f, 0.2f);
        Host.Settle();
        Assert.True(Shown("Search"));
        Host.Tap("Search");
        // Searching turns the player to face the note being searched.
        Assert.Equal(D.Right, Facing);
        Assert.Contains("太陽と星と月", TextOf("MessageWindow"));
        Host.Tap();
        Host.Tap("Search"); // the one searched less comes first
        Assert.Equal(D.Left, Facing);
        Host.Tap();
    }

    [Fact]
    public void HolesSwallowAndGiveThePlayerBack()
    {
        Hole(V(2, 0));
        // The player's damage child is turned off while the player is in the hole.
        var damage = P.transform.Find("PlayerDamage").gameObject;
        Hold(100, 0, 0.3f);
        Pointer.Up(Axis);
        Run(0.5f);
        Assert.True(P.IsHole && !damage.activeSelf);
        // While the player is swallowed, the scale shrinks below 0.9.
        Assert.InRange(P.transform.localScale.x, 0, 0.9f);
        Host.Settle();
        Assert.Equal((false, Vector3.one), (P.IsHole, P.transform.localScale));
        // The player comes back with full scale, off every Hole collider, and with damage muteki
        // on.
        Assert.Null(Physics2D.OverlapCircle(P.GroundHitArea.transform.position, P.GroundHitArea.radius, LayerMask.GetMask("Hole")));
        Assert.True(P.DamageMuteki.IsMuteki && damage.activeSelf);

        // A pot with a Rigidbody and a ground circle, 1.5 above the row of the hole at y 0.
        FieldObject Pot(float x) => Obj("つぼ", V(x, 1.5f), go => { Add(go, typeof(Rigidbody2D), typeof(FieldObject)); Ground(go); }, "Gimmick").GetComponent<FieldObject>();
        var (pot, stays) = (Pot(2), Pot(4));
        // The pot at x 2 falls into the hole, which is also at x 2. The one at x 4 misses it.
        pot.rb.velocity = V(0, -4);
        Run(0.5f);
        Assert.True(pot.IsHole);
        Host.Wait(1);
        // A destroyed object compares equal to null, so the pot was swallowed and removed.
        Assert.True(pot == null && !stays.IsHole);
    }

    [Fact]
    public void SyurikenTrapDashesAndHits()
    {
        var trap = Obj("手裏剣", V(4, 0), go =>
        {
            Box(go, 0.4f, 0.4f);
            Attack(go, 0.5f, 5);
            var t = go.AddComponent<SyurikenTrap>();
            (t.attackSpeed, t.reverseSpeed) = (8, 4);
            // The Left child's box is centred at 2.3 and 2.8 wide, so it spans x 0.9 to 3.7
            // between the player and the trap.
            Obj("Left", V(2.3f, 0), line => { Box(line, 2.8f, 0.5f); line.AddComponent<SyurikenTrapAttackTriggerCollision>(); }, parent: go.transform);
        }).GetComponent<SyurikenTrap>();
        Wall(V(-3, 0), 0.5f, 2);
        Wall(V(4.5f, 0), 0.5f, 2);
        // A 0.1 s walk from the origin does not reach the line, and the trap stays Idole.
        Host.Drag(100, 0, 0.1f);
        Assert.Equal(SyurikenTrap.State.Idole, trap._state);
        // Another 0.1 s of walking enters the line, and the trap dashes.
        Hold(100, 0, 0.1f);
        Pointer.Up(Axis);
        Assert.Equal(SyurikenTrap.State.Attack, trap._state);
        var blinks = new HashSet<bool>();
        float hitAt = 0;
        // hitAt keeps the x from just before the frame that gave muteki; 60 frames at most.
        for (int i = 0; i < 60 && !P.DamageMuteki.IsMuteki; i++) { hitAt = At.x; Engine.Frame(); }
        for (int i = 0; i < 30; i++) { Engine.Frame(); blinks.Add(P.Renderer.enabled); }
        // The player was pushed back more than 0.2, and over 30 frames Renderer.enabled took both
        // values.
        Assert.True(At.x < hitAt - 0.2f && blinks.Count == 2); // knocked back, blinking
        Run(1);
        Assert.True(P.Renderer.enabled && !P.DamageMuteki.IsMuteki);
        Assert.Equal(SyurikenTrap.State.Reverse, trap._state); // after a second at the wall
        Host.Drag(0, 100, 0.3f); // out of its line
        Host.Wait(3);
        // After about three seconds out of its line, the trap is idle again near its start, past x
        // 3.7.
        Assert.True(trap._state == SyurikenTrap.State.Idole && trap.transform.position.x > 3.7f);
    }

    [Fact]
    public void HostWaitsForThePlayer_NotForARoomsPatrol()
    {
        Obj("手裏剣", V(5, 5), go => { foreach (var p in new[] { V(5, 5), V(7, 5), V(7, 7) }) Obj("点", p, c => c.AddComponent<MoveChildrenSyurikenTrapChild>(), parent: go.transform); go.AddComponent<MoveChildrenSyurikenTrap>().Speed = 4; });
        // Takes checks that a step advances Time.time by at least the given seconds and by no more
        // than 0.1 beyond them.
        void Takes(float seconds, Action step) { var start = Time.time; step(); Assert.InRange(Time.time - start, seconds, seconds + 0.1f); }
        // A search tap takes no game time even with a trap patrolling the room.
        Takes(0, () => Host.Tap("Search"));
        Takes(0.5f, () => Host.Drag(100, 0, 0.5f));
        Takes(1, () => Host.Wait(1));
    }

    [Fact]
    public void TrapsPatrolOrbitAndRise()
    {
        var patrol = Obj("手裏剣", V(5, 5), go => { foreach (var p in new[] { V(5, 5), V(7, 5), V(7, 7) }) Obj("点", p, c => c.AddComponent<MoveChildrenSyurikenTrapChild>(), parent: go.transform); go.AddComponent<MoveChildrenSyurikenTrap>().Speed = 4; }).transform;
        // The fire is 1 unit right of its parent at (-5,5). At 180°/s, half a second turns it to
        // (-5,6).
        var fire = Obj("炎", V(-4, 5), c => c.AddComponent<RollingFireChild>().Speed = 180, parent: Obj("回る炎", V(-5, 5)).transform).transform;
        var needle = Obj("針山", V(0.3f, 0), go =>
        {
            // The needle's box starts disabled; Up() reads it to know whether the needle is
            // raised.
            Box(go, 0.5f, 0.5f).enabled = false;
            Attack(go, 0.5f).IsGround = true;
            var a = go.AddComponent<Animator>();
            // Four states in a loop. DownIdole goes to Up on the trigger Up, Up goes on to
            // UpIdole, UpIdole goes to Down on the trigger Down, and Down goes back to DownIdole.
            foreach (var (state, length, trigger, next) in new[] { ("DownIdole", 1f, "Up", "Up"), ("Up", 0.1f, null, "UpIdole"), ("UpIdole", 1f, "Down", "Down"), ("Down", 0.1f, null, "DownIdole") })
            { a.AddState("針山00_" + state, length); a.AddTransition("針山00_" + state, trigger, "針山00_" + next); }
            var n = go.AddComponent<GroundNeedle>();
            (n.UpInterval, n.DownInterval) = (0.8f, 0.5f);
        }).GetComponent<GroundNeedle>();
        bool Up() => needle.GetComponent<BoxCollider2D>().enabled;
        bool Idle(string state) => needle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("針山00_" + state + "Idole");

        // At speed 4, the patrol covers 2 units in 0.5 s, from (5,5) to (7,5).
        Run(0.5f); // the patrol goes 2 units a half second, the fire a quarter turn
        Near(V(7, 5), patrol.position);
        Near(V(-5, 6), fire.position);
        Assert.False(Up() || P.DamageMuteki.IsMuteki);
        Run(0.5f); // the needle rose at 0.8 s
        Near(V(7, 7), patrol.position);
        Assert.True(Up() && Idle("Up") && P.DamageMuteki.IsMuteki);
        // From (7,7) back to (5,5) is 2√2, about 2.83 units, which takes about 0.71 s at 4, so the
        // patrol arrives near 1.7 s.
        Run(0.7f); // back to its first point; the needle down 0.5 s after it stood up
        Near(V(5, 5), patrol.position);
        Assert.False(Up());
        Run(0.8f);
        Assert.True(Up() && Idle("Up"));
        // Once stopped, the needle goes down and stays there.
        needle.Stop();
        Run(3);
        Assert.True(!Up() && Idle("Down"));
        // The fire keeps its 1 unit radius around its parent.
        Assert.Equal(1, fire.localPosition.magnitude, 3);
    }

    [Fact]
    public void AttackIntervalHitsOncePerInterval()
    {
        int Hits(float interval)
        {
            // Each call places its enemy at y interval × 4 (0 or 2), so the two runs do not meet.
            var enemy = Enemy(V(3, interval * 4), 100, 0.1f).GetComponent<FieldEnemy>();
            Obj("とげ", enemy.transform.position, go => { Box(go, 1, 1); Attack(go, interval); });
            Run(1.3f);
            return 100 - enemy.Hp;
        }
        Assert.Equal(3, Hits(0.5f)); // at 0, 0.5 and 1 s; muteki is 0.1 s
        // With no interval, the count is bounded by the 0.1 s muteki alone.
        Assert.InRange(Hits(0), 7, 10);
    }

    [Fact]
    public void MoveTilesCarryWhenTheWayIsFree()
    {
        MoveTile Tile(Vector2 at, MoveTile.DirectionType arrow) => Obj("床", at, go =>
        {
            go.AddComponent<SpriteRenderer>();
            Box(go, 1, 1);
            var t = go.AddComponent<MoveTile>();
            (t.Direction, t.Speed, t.sprites) = (arrow, 4, Pictures("上", "下", "左", "右"));
        }, "GimmickGround").GetComponent<MoveTile>();
        Assert.Equal("右", Tile(V(1, 0), MoveTile.DirectionType.Right).GetComponent<SpriteRenderer>().sprite.name);
        Tile(V(2, 0), MoveTile.DirectionType.Up);
        Host.Drag(100, 0, 0.1f);
        Assert.True(P.MoveGroundTo.IsMove);
        Host.Wait(1);
        // The right arrow carries the player onto the up tile, and the up tile carries the player
        // to about (2,0.8).
        Near(V(2, 0.8f), P.transform.position); // one arrow, then the next
        Host.Drag(100, 0, 0.5f);
        Assert.True(At.x > 3 && !P.MoveGroundTo.IsMove); // and it walks off the end

        Tile(V(-2, 0), MoveTile.DirectionType.Left);
        Tile(V(-2, 3), MoveTile.DirectionType.Left);
        // A wall just left of the upper tile. That pot cannot move, while the lower pot is carried
        // to about (-3,-0.2).
        Wall(V(-3, 3), 0.5f, 0.5f);
        Transform Pot(Vector2 at) => Obj("つぼ", at, go => { Add(go, typeof(Rigidbody2D), typeof(MoveGroundAbility), typeof(FieldObject)); Ground(go); }, "Gimmick").transform;
        var (free, blocked) = (Pot(V(-2, 0)), Pot(V(-2, 3)));
        Host.Wait(1);
        Near(V(-3, -0.2f), free.position);
        Near(V(-2, 3), blocked.position);
    }

    [Fact]
    public void SlipTileSlidesUntilSomethingIsAhead()
    {
        // Ice centred at (3.5,0), 6 by 4, so it spans x 0.5 to 6.5 and y -2 to 2. The wall at
        // (5,0) lies on the slide's way.
        Obj("氷", V(3.5f, 0), go => Box(go, 6, 4), "Map").tag = "SlipTile";
        Wall(V(5, 0), 0.5f, 1);
        Hold(100, 0, 0.1f);
        // The stick turns up mid-slide, but the player keeps sliding right while nothing is ahead.
        Pointer.Drag(Axis, V(-100, 100)); // the stick up: nothing ahead
        Run(0.4f);
        Assert.Equal((D.Right, 0f), (Facing, At.y));
        Assert.InRange(At.x, 1.5f, 4.4f);
        Run(0.6f); // the wall ahead: it turns
        // When the wall is ahead, the slide turns to the stick's direction, up.
        Assert.True(Facing == D.Up && At.x > 4.4f && At.x < 4.5f && At.y > 0.5f);
        Release();
        Host.Wait(1); // it slides on off the ice
        // After release the player slides on up to the ice's top edge near y 2 and stops there.
        Assert.InRange(At.y, 1.9f, 2.1f);
        Assert.True(P.GetState() == FieldCharacter.STATE_WAIT && P.Move.IsStop);
    }

    /// <summary>
    /// Each encounter object lists げるるん then じじ, with the given rate.
    /// </summary>
    static void Encounter(double rate) => Obj("エンカウント", V(0, 0), go => (go.AddComponent<Encounter>().Enemys, go.GetComponent<Encounter>().Encount) = (new[] { EnemyData.Id.げるるん, EnemyData.Id.じじ }, rate));

    [Fact]
    public void WalkingStartsABattleButNotWithTheFlagOrInNonEncount()
    {
        Encounter(1);
        Save.SetFlag(F.エンカウントなし, true);
        Host.Drag(100, 0, 0.5f);
        Assert.Equal((false, 0f), (Battle, P.Encount));
        Save.SetFlag(F.エンカウントなし, false);
        // This area spans y 1.2 to 4.2. Walking through it still counts Encount past 2, but no
        // battle starts.
        Obj("安全地帯", V(2, 2.7f), go => Box(go, 4, 3)).tag = "NonEncount";
        Host.Drag(0, 100, 0.5f);
        Assert.True(P.IsNonEncount && !Battle && P.Encount > 2);
        Host.Drag(0, 100, 0.7f); // out of it at y 4.2, on to the next whole unit walked
        // The battle comes at the first whole unit walked after leaving the area, at y 5.
        Assert.True(Battle && At.y >= 5 && At.y < 5.2f);
        Assert.Equal("げるるんが\nあらわれた！", TextOf("BattleMessage"));
        Assert.Equal("バトル雑魚", Bgm);
        var at = At;
        Host.Drag(100, 0, 0.3f);
        // During the battle, drags do not move the player.
        Assert.Equal(at, At);
    }

    [Fact]
    public void ProvokeAndSneakWearOff()
    {
        int FirstBattle(SaveData.Encount type)
        {
            // Each call starts a new game, so the three runs share no state.
            Start();
            NewGameOnField();
            Encounter(0.25);
            Save.EncountType = type;
            // Up to six 0.4 s walks, alternating right and left. The return is the walk that
            // started a battle, or 0 if none did.
            for (int i = 1; i <= 6; i++)
            {
                Host.Drag(i % 2 == 1 ? 100 : -100, 0, 0.4f);
                if (Battle) return i;
            }
            return 0;
        }
        Assert.Equal(1, FirstBattle(SaveData.Encount.High)); // 挑発
        Assert.True(FirstBattle(SaveData.Encount.Normal) > 1);
        Assert.Equal(0, FirstBattle(SaveData.Encount.Low)); // しのびあし

        foreach (var (type, message, walked) in new[] { (SaveData.Encount.Low, "しのびあしの効果が消えた", 60), (SaveData.Encount.High, "挑発の効果が消えた", 30) })
        {
            Start();
            NewGameOnField();
            Encounter(0.000001);
            (Save.EncountType, Save.EncountTypeWalk) = (type, walked - 1);
            for (int i = 0; i < 40 && !GameDialog.Instance.IsShow; i++) Host.Drag(i % 2 == 0 ? 100 : -100, 0, 0.4f);
            Assert.Equal((message, SaveData.Encount.Normal, false), (GameDialog.Instance.text.text, Save.EncountType, Battle));
        }
    }

    [Fact]
    public void FlagDrivenObjects()
    {
        var key = Obj("カギ", V(5, 5));
        Component Door(bool negative) => Obj(negative ? "板" : "扉", V(3, negative ? 2 : 0), go =>
        {
            Box(go, 1, 1, false);
            Obj("絵", go.transform.position, g => g.AddComponent<SpriteRenderer>(), parent: go.transform);
            // Each AutoEnable watches the flag of the object カギ, which reads as "洋館外観_カギ". The
            // Negative one shows only while that flag is unset.
            go.AddComponent<AutoEnable>().Flags = new[] { new AutoEnable.Flag { gameObject = key, Negative = negative } };
        }, "Map").transform;
        bool Showing(Component a) => a.GetComponentInChildren<SpriteRenderer>().enabled && a.GetComponent<Collider2D>().enabled;
        var (door, wall) = (Door(false), Door(true));
        int on = 0, off = 0;
        Obj("合図", V(0, 0), go => { var e = go.AddComponent<SaveFlagEvent>(); e.flag.value = F.エンディング; e.OnFlags.AddListener(() => on++); e.OffFlags.AddListener(() => off++); });
        var lights = new[] { false, true }.Select(negative => Obj("明かり", V(0, 0), go => { Obj("光", V(0, 0), parent: go.transform); go.AddComponent<LightUse>().IsNegative = negative; })).ToArray();
        bool Lit(GameObject l) => l.transform.GetChild(0).gameObject.activeSelf;
        Host.Settle();
        // At start the SaveFlagEvent has fired OffFlags once. The plain light is off, and the
        // negative one is on.
        Assert.Equal((false, true, 0, 1, false, true), (Showing(door), Showing(wall), on, off, Lit(lights[0]), Lit(lights[1])));

        Save.SetFlag("洋館外観_カギ", true);
        Save.SetFlag(F.エンディング, true);
        // Setting both flags and getting the light flips the door, the wall and the two lights,
        // and fires OnFlags. Clearing the flag again fires OffFlags a second time.
        Save.AddItemNum(I.電池入りライト, 1);
        Engine.RunFrames(3);
        Assert.Equal((true, false, 1, 1, true, false), (Showing(door), Showing(wall), on, off, Lit(lights[0]), Lit(lights[1])));
        Save.SetFlag(F.エンディング, false);
        Engine.RunFrames(3);
        Assert.Equal((1, 2), (on, off));

        var beam = Obj("光", V(0, 0), go => { var t = go.AddComponent<LightTrace>(); (t.up, t.down, t.left, t.right) = (Vector3.up, Vector3.down, Vector3.left, Vector3.right); }).transform;
        // In each direction the beam sits one unit ahead of the player, turned 90 for left, 0 for
        // up, 270 for right and 180 for down.
        foreach (var (dx, dy, angle) in new[] { (-100f, 0f, 90f), (0f, 100f, 0f), (100f, 0f, 270f), (0f, -100f, 180f) })
        {
            Host.Drag(dx, dy, 0.1f);
            Near(At + V(dx, dy) / 100, beam.position);
            Assert.Equal(angle, beam.localRotation.eulerAngles.z, 3);
        }
    }

    [Fact]
    public void AttacksBreakAndDrop()
    {
        // No battles. The same flag is also the off flag of the grass at 4.
        Save.SetFlag(F.エンカウントなし, true);
        var broken = new List<float>();
        void Cut(float x, float chance, F on = default, F off = default) => Grass(V(x, 2), go =>
        {
            go.name = "草" + x;
            go.GetComponent<FieldGrass>()._BreakCallback.AddListener(b => broken.Add(b.Position.x));
            Drop(go, I.キャンディー, chance, on, off);
        });
        // All four grasses break. Only the one at 1 drops: 2 has chance 0, 3 needs エンディング, which
        // is unset, and 4 is blocked by エンカウントなし.
        Cut(1, 100);
        Cut(2, 0); // never
        Cut(3, 100, F.エンディング); // only with that flag
        Cut(4, 100, default, F.エンカウントなし); // not with that flag
        var enemies = Obj("敵たち", V(-3, 2));
        enemies.tag = "Enemys";
        var enemy = Enemy(V(-3, 2), 2, 0.3f, go => Drop(go, I.チョコ, 100), enemies.transform);
        int allDie = 0;
        Obj("扉", V(0, 0), go => go.AddComponent<EnemyAllDie>().OnAllDie.AddListener(() => allDie++));
        Engine.RunFrames(2);
        Assert.Equal(0, allDie);

        // A box 4 wide at (2.5,2) covers all four grasses. A narrow box hits only the enemy at
        // (-3,2).
        foreach (var (x, w) in new[] { (2.5f, 4f), (-3f, 0.5f) })
            Obj("一撃", V(x, 2), go => { go.AddComponent<Rigidbody2D>(); Box(go, w, 0.5f); Attack(go); });
        Run(0.25f);
        Assert.Equal(new[] { 1f, 2, 3, 4 }, broken.OrderBy(x => x));
        // The enemy has 2 hp, so one hit leaves it 1, and its 0.3 s muteki is still on at 0.25 s.
        Assert.Equal(1, enemy.GetComponent<FieldEnemy>().Hp); // its muteki keeps the next hit off
        Host.Wait(1);
        // Once the last enemy under the Enemys object dies, EnemyAllDie fires once and sets the
        // flag of its object 扉.
        Assert.True(enemy == null && Save.IsFlag("洋館外観_扉"));
        Assert.Equal(1, allDie);
        var items = Items;
        // Sorted by x: the chocolate at -3, then the candy from the grass at 1.
        Assert.Equal(new[] { I.チョコ, I.キャンディー }, items.Select(i => (I)i.Id));
        Assert.Equal((new Vector3(1, 2), "洋館外観_草1"), (items[1].transform.position, items[1].SaveId));

        var candies = Save.GetItemNum(I.キャンディー);
        Host.Drag(40, 200, 0.5f); // onto the candy
        // Picking up the candy sets its SaveId flag and adds one, and it does not fire the all-die
        // event again.
        Assert.True(items[1] == null && Save.IsFlag("洋館外観_草1"));
        Assert.Equal((candies + 1, 1), (Save.GetItemNum(I.キャンディー), allDie));

        // A door whose enemies are all gone when it wakes opens once.
        int opened = 0;
        Obj("扉2", V(0, 0), go => go.AddComponent<EnemyAllDie>().OnAllDie.AddListener(() => opened++));
        Engine.RunFrames(2);
        Assert.Equal(1, opened);
    }

    // A pot to lift: its picture has a collider (off while carried).
    static LiftObjectAbility Liftable(Vector2 at, bool canBreak) => Obj("つぼ", at, go =>
    {
        Add(go, typeof(Rigidbody2D), typeof(FieldObject));
        Obj("絵", at, p => { p.AddComponent<SpriteRenderer>(); Box(p, 0.5f, 0.5f, false); }, parent: go.transform);
        // The ground circle lets the thrown pot feel holes, and the picture's solid box is off
        // while the pot is carried.
        Ground(go);
        go.AddComponent<LiftObjectAbility>().CanBreak = canBreak;
        Drop(go, I.ケーキ, 100);
    }, "Gimmick").GetComponent<LiftObjectAbility>();

    [Fact]
    public void LiftAndThrow()
    {
        var hands = P.gameObject.AddComponent<LiftAbility>();
        var pot = Liftable(V(0.5f, 0), false);
        var picture = pot.FieldObject.Renderer;
        Engine.Frame();
        hands.Lift(pot);
        Assert.True(pot.IsLift && hands.IsLift && !picture.GetComponent<Collider2D>().enabled);
        Host.Drag(0, 100, 0.3f);
        Assert.Equal(P.transform.position, pot.transform.position);
        // While carried, the pot follows the player and its picture is raised 0.7.
        Assert.Equal(new Vector3(0, 0.7f), picture.transform.localPosition);
        var from = At.x;
        hands.Throw(LayerMask.NameToLayer("Default"), Vector2.right);
        Assert.False(hands.IsLift || pot.IsLift);
        Run(0.1f);
        // In flight the throw attack collider is on and the ground circle is off.
        Assert.True(pot.IsThrow && pot.ThrowAttackCollider.enabled && !pot.FieldObject.GroundHitArea.enabled);
        Host.Wait(1); // lands whole
        Assert.True(pot != null && !pot.IsThrow && picture.GetComponent<Collider2D>().enabled && pot.FieldObject.GroundHitArea.enabled);
        Assert.Equal(Vector3.zero, picture.transform.localPosition);
        Assert.InRange(pot.transform.position.x - from, 3, 7);
        // CanBreak is false, so the pot lands whole 3 to 7 units away and drops nothing.
        Assert.Empty(Items);

        // One that breaks: it cuts the grass, stops at the enemy, breaks and drops its item there.
        var start = At.x;
        // Grass 1 to the left, an enemy with 1 hp 3 to the left, and a breakable jar in the
        // player's hands.
        var (grass, enemy, jar) = (Grass(At + V(-1, 0)), Enemy(At + V(-3, 0), 1, 0.7f), Liftable(At, true));
        Engine.Frame();
        hands.Lift(jar);
        Engine.Frame();
        hands.Throw(LayerMask.NameToLayer("Default"), Vector2.left);
        Host.Wait(1);
        Assert.True(jar == null && grass == null && enemy == null);
        var cake = Assert.Single(Items);
        // The jar cuts the grass, breaks on the enemy, and drops its cake 2 to 3 units left of the
        // start.
        Assert.True((I)cake.Id == I.ケーキ && cake.transform.position.x > start - 3 && cake.transform.position.x < start - 2);
    }

    [Fact]
    public void JumpOverAHole()
    {
        Hole(V(2, 0));
        Hold(100, 0, 0.1f);
        (P.Jump.JumpVelocity, P.Jump.IsJump) = (10, true);
        float top = 0;
        for (int i = 0; i < 36; i++)
        {
            Engine.Frame();
            top = Mathf.Max(top, P.Jump.JumpY);
            // Each frame the picture's height equals JumpY, and the ground circle is off for as
            // long as IsJump holds.
            Assert.Equal((P.Jump.JumpY, !P.Jump.IsJump), (P.Renderer.transform.localPosition.y, P.GroundHitArea.enabled));
        }
        Release();
        Assert.InRange(top, 1.2f, 1.4f); // about 10² / (2 * 40)
        // The hole spans x 1.5 to 2.5. The player lands past 2.7, on the ground and not in the
        // hole.
        Assert.True(!P.Jump.IsJump && !P.IsHole && P.Renderer.transform.localPosition.y == 0 && At.x > 2.7f);
    }

    [Fact]
    public void SwordAndShieldFaceTheWay()
    {
        // A short drag to face right before the sword and shield are added.
        Host.Drag(100, 0, 0.05f);
        // the blade points up its local y
        var sword = Obj("剣", At, go => { go.AddComponent<SpriteRenderer>(); Box(go, 0.2f, 0.8f).offset = V(0, 0.6f); Attack(go); go.AddComponent<Sword>(); }, parent: P.transform).GetComponent<Sword>();
        var shield = Obj("盾", At, go =>
        {
            var (s, p) = (go.AddComponent<Shield>(), Pictures("上", "下", "左", "右"));
            go.AddComponent<SpriteRenderer>();
            (s.UpSprite, s.DownSprite, s.LeftSprite, s.RightSprite) = (p[0], p[1], p[2], p[3]);
        }, parent: P.transform).GetComponent<Shield>();
        var (front, behind) = (Grass(At + V(1.1f, 0)), Grass(At + V(-1.1f, 0)));
        Engine.RunFrames(3);
        // Three frames pass and nothing is cut. The shield, left active by Obj, is inactive by
        // now.
        Assert.True(front != null && !shield.gameObject.activeSelf);

        sword.Attak();
        // A second Attak during the swing changes nothing.
        sword.Attak(); // swinging: nothing more
        Assert.True(sword.IsAttack);
        Run(0.3f);
        // The swing cuts the grass in front and leaves the one behind. When it ends, the sword's
        // collider is off.
        Assert.True(front == null && behind != null);
        Assert.False(sword.IsAttack || sword.GetComponent<Collider2D>().enabled);
        Assert.Equal((180f, new Vector3(0.2f, 0.2f)), (Mathf.Round(sword.transform.localEulerAngles.z), sword.transform.localPosition)); // from 315

        shield.gameObject.SetActive(true);
        // For each facing: the sprite name, the local position, and whether the shield is drawn
        // above the player (all but up).
        foreach (var (dx, dy, name, at, above) in new[] { (0f, -100f, "下", V(0, -0.15f), true), (0f, 100f, "上", V(0, 1), false),
                                                        (-100f, 0f, "左", V(-0.5f, 0.25f), true), (100f, 0f, "右", V(0.5f, 0.25f), true) })
        {
            Host.Drag(dx, dy, 0.05f);
            var picture = shield.GetComponent<SpriteRenderer>();
            Assert.Equal(name, picture.sprite.name);
            Near(at, shield.transform.localPosition);
            Assert.Equal(above, picture.sortingOrder > P.Renderer.sortingOrder);
        }
    }
}
