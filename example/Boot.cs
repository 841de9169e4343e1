// The start: builds the resident scene 常駐 as Unity would load it (every manager, wired) and registers the タイトル scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Game;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Boot
    {
        static List<GameObject> roots;
        static Transform prefabs;

        /// <summary>A fresh world: 常駐 with every manager, and how タイトル is built. Runs no frame.</summary>
        public static void Start(string saveFolder = null)
        {
            Engine.Reset();
            ResetStatics();
            var repo = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(repo.FullName, "Game.csproj"))) repo = repo.Parent;
            Engine.ResourcesPath = Path.Combine(repo.FullName, "src", "Assets", "Resources");
            Engine.StreamingAssetsPath = Path.Combine(repo.FullName, "src", "Assets", "StreamingAssets");
            Engine.PersistentDataPath = saveFolder != null ? Directory.CreateDirectory(saveFolder).FullName : Temp();
            Engine.TemporaryCachePath = Temp();
            Host.Clear();

            // The project's layer collision matrix, as far as the code shows it: only the ground circle feels a hole
            // (JumpAbility turns that circle off to cross one, and FallHole measures the floor with it); only the
            // player's body touches an item (FieldPlayer adds the item once for each of its colliders that touch it).
            for (int layer = 0; layer < 32; layer++)
                if (layer != LayerMask.NameToLayer("GroundHit")) Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Hole"), layer);
            foreach (var part in new[] { "GroundHit", "PlayerDamage", "PlayerTrigger" })
                Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Item"), LayerMask.NameToLayer(part));
            // The search circle (Ignore Raycast) rides no conveyor (MoveTile moves whatever FieldObject touches it).
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("GimmickGround"));
            Engine.CreateScene("常駐");
            roots = new List<GameObject>();
            var prefabHolder = new GameObject("Prefabs");
            prefabHolder.SetActive(false);
            prefabs = prefabHolder.transform;

            Root("GameController").AddComponent<GameController>();
            Root("PauseManager").AddComponent<PauseManager>();
            Set(Root("ScriptEngine").AddComponent<ScriptEngine>(), "itemPrefab", ChoiceItem());
            Root("Fade").AddComponent<Fade>();
            Sound(Root("SoundManager"));
            Root("DelayActionManager").AddComponent<DelayActionManager>();
            Root("FieldObjectManager").AddComponent<FieldObjectManager>();
            Templates(Root("PrefabManager").AddComponent<PrefabManager>());
            Set(Root("EmotionIconController").AddComponent<EmotionIconController>(), "emotionIconPrefab",
                Template("EmotionIcon", typeof(EmotionIcon)));
            Root("MyAdmob").AddComponent<MyAdmob>();
            var camera = Root("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            Player();
            Character<FieldCharacter1>("キャラクター1");
            Character<FieldCharacter2>("キャラクター2");
            var information = Canvas(Root("Canvas").transform);
            DebugTools(Root("DebugCanvas").transform);

            foreach (var root in roots) root.SetActive(true);
            information.SetActive(false); // awake once (it registers itself), then hidden: it shows itself
            Engine.RegisterScene("タイトル", scene => Title());
        }

        static string Temp() => Directory.CreateTempSubdirectory("halloween").FullName;

        // Game statics that outlive Engine.Reset.
        static void ResetStatics()
        {
            Static(typeof(MyTouch), "_touches", new Dictionary<string, MyTouchInfo>());
            Static(typeof(MyInputAxis), "IsDragPrev", false);
            MyInputAxis.IsDrag = false;
            MyInputAxis.Axis = Vector2.zero;
            Static(typeof(MessageLog), "nameList", new List<string>());
            Static(typeof(MessageLog), "messageList", new List<string>());
            Static(typeof(GameData), "instance", null);
        }

        // ---- the managers outside the canvas ----

        static void Sound(GameObject go)
        {
            var sound = go.AddComponent<SoundManager>();
            sound.AudioMixer = new AudioMixer { name = "AudioMixer" };
            Set(sound, "_bgmSource", go.AddComponent<AudioSource>());
            var seSources = (List<AudioSource>)Get(sound, "_seSourceList");
            for (int i = 0; i < 4; i++) seSources.Add(go.AddComponent<AudioSource>());
        }

        static void Templates(PrefabManager pm)
        {
            pm.FaceIcons = Sprites("face", 3);
            pm.CharacterIcons = Sprites("character", 3);
            var item = Template("FieldItem", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(FieldItem));
            item.layer = LayerMask.NameToLayer("Item");
            item.GetComponent<CircleCollider2D>().isTrigger = true;
            pm.FieldItem = item.GetComponent<FieldItem>();
            pm.ThrowAttackCollider = Template("ThrowAttackCollider", typeof(BoxCollider2D), typeof(AttackArea));
            pm.ThrowAttackCollider.tag = "ThrowAttackCollider";
            pm.ThrowMapCollider = Template("ThrowMapCollider", typeof(BoxCollider2D));
            pm.ThrowMapCollider.tag = "ThrowMapCollider";
            pm.LiftCollider = Template("LiftCollider", typeof(BoxCollider2D));
            pm.LiftCollider.tag = "LiftCollider";
            pm.LiftCollider.layer = LayerMask.NameToLayer("LiftObject");
        }

        // ScriptEngine's choice row: [0] main text, [1] sub text.
        static GameObject ChoiceItem()
        {
            var row = Template("ChoiceItem", typeof(RectTransform), typeof(Image), typeof(MyButton), typeof(ListItem), typeof(LayoutElement));
            row.GetComponent<LayoutElement>().preferredHeight = 60;
            Txt("ChoiceItem", row.transform);
            Txt("ChoiceSub", row.transform);
            return row;
        }

        // プレイヤー: the actor's sprite is the first SpriteRenderer; ToMapCollider on the root; the search circle is a trigger of its own.
        // The body circles sit 0.2 above the feet, where MoveTile's targets and FieldPlayer's reads of their offsets put them.
        static void Player()
        {
            var go = Root("プレイヤー");
            go.layer = LayerMask.NameToLayer("Player");
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<MoveAbility>();
            go.AddComponent<MoveGroundAbility>();
            go.AddComponent<JumpAbility>();
            go.AddComponent<MutekiAbility>();
            var toMap = go.AddComponent<CircleCollider2D>();
            toMap.isTrigger = true;
            toMap.radius = 0.3f;
            toMap.offset = new Vector2(0, 0.2f);
            var player = go.AddComponent<FieldPlayer>();
            player.ToMapCollider = toMap;
            player.Actor = Actor(go);
            var ground = Child("GroundHit", go).AddComponent<CircleCollider2D>();
            ground.isTrigger = true;
            ground.radius = 0.2f;
            ground.offset = toMap.offset;
            ground.gameObject.layer = LayerMask.NameToLayer("GroundHit");
            // Where traps hit it (HitArea, hidden while it falls) and what sets traps off.
            foreach (var layer in new[] { "PlayerDamage", "PlayerTrigger" })
            {
                var area = Child(layer, go).AddComponent<CircleCollider2D>();
                area.isTrigger = true;
                area.radius = 0.3f;
                area.offset = toMap.offset;
                area.gameObject.layer = LayerMask.NameToLayer(layer);
            }
            go.transform.Find("PlayerDamage").gameObject.AddComponent<HitArea>();
            player.SearchArea = Child("SearchArea", go).AddComponent<CircleCollider2D>();
            player.SearchArea.radius = 0.6f;
            player.SearchArea.isTrigger = true; // with its own body, so its contacts are not the player's
            player.SearchArea.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            player.SearchArea.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            player.SearchArea.gameObject.AddComponent<ItemSearch>(); // hides the "!" of what leaves the circle
            player.Smoke = Child("Smoke", go).AddComponent<ParticleSystem>();
        }

        static void Character<T>(string name) where T : FieldCharacter
        {
            var go = Root(name);
            go.layer = LayerMask.NameToLayer("Character");
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<MoveAbility>();
            go.AddComponent<T>().Actor = Actor(go);
        }

        // The character chip: 3 frames by 4 directions.
        static IxledexActor Actor(GameObject owner)
        {
            var actor = Child("Actor", owner).AddComponent<IxledexActor>();
            actor.sprites = Sprites(owner.name, 12);
            return actor;
        }

        // ---- タイトル ----

        static void Title()
        {
            var root = new GameObject("Title", typeof(RectTransform));
            var title = root.AddComponent<Title>();
            Txt("ロゴ", root.transform, "謎解きＲＰＧ はっぴーはろうぃん");
            var buttons = Go("ボタン無効", root.transform);
            title.ボタン無効 = buttons;
            Btn("はじめから", buttons.transform, title.Onはじめから);
            title.つづきから = Btn("つづきから", buttons.transform, title.Onつづきから).gameObject;
            Btn("シェア", buttons.transform, title.OnClickShare);
            Btn("レビュー", buttons.transform, title.OnClickReview);
            Btn("ほかのアプリ", buttons.transform, title.OnClickOtherApp);
            Btn("サウンド", buttons.transform, title.OnSound);
        }

        // ---- building blocks ----

        // A root of 常駐, built inactive so that every field is wired before its Awake.
        static GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // A template kept under the inactive Prefabs holder (itself active, so its clones are).
        static GameObject Template(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabs, false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        // A UI object.
        static GameObject Go(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        static Text Txt(string name, Transform parent, string text = "")
        {
            var t = Go(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        // A button with its label (named like the button, so `tap NAME` reaches it either way).
        static Button Btn(string name, Transform parent, UnityAction onClick, bool label = true)
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            if (onClick != null) b.onClick.AddListener(onClick);
            if (label) Txt(name, go.transform, name);
            return b;
        }

        static MyButton MyBtn(string name, Transform parent, UnityAction onClick)
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            var b = go.AddComponent<MyButton>();
            if (onClick != null) b.OnClick.AddListener(onClick);
            Txt(name, go.transform, name);
            return b;
        }

        static Toggle Tgl(string name, Transform parent)
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            Txt(name, go.transform, name);
            return go.AddComponent<Toggle>();
        }

        // A ToggleGroup that allows no switching off: turning one on turns the others off first; a tap on the one that is
        // on changes nothing.
        static void Group(params Toggle[] toggles)
        {
            foreach (var t in toggles)
            {
                t.interactable = !t.isOn;
                t.onValueChanged.AddListener(on =>
                {
                    t.interactable = !on;
                    if (on) foreach (var other in toggles) if (other != t) other.isOn = false;
                });
            }
        }

        static GameObject Full(GameObject go)
        {
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(640, 1136);
            return go;
        }

        static Sprite[] Sprites(string name, int n)
        {
            var sprites = new Sprite[n];
            for (int i = 0; i < n; i++) sprites[i] = new Sprite { name = name + i };
            return sprites;
        }

        // Gives the component's empty GameObject / Component fields fresh objects named after the field, under parent.
        static void Fill(Component c, Transform parent)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    bool fillable = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
                    if (!serialized || !fillable || (Object)f.GetValue(c) != null) continue;
                    var go = Go(f.Name, parent);
                    f.SetValue(c, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Transform) ? go.transform : go.AddComponent(f.FieldType));
                }
        }

        static FieldInfo Field(Type t, string name, BindingFlags kind) => t.GetField(name, kind | BindingFlags.Public | BindingFlags.NonPublic);
        static void Set(object o, string name, object value) => Field(o.GetType(), name, BindingFlags.Instance).SetValue(o, value);
        static object Get(object o, string name) => Field(o.GetType(), name, BindingFlags.Instance).GetValue(o);
        static void Static(Type t, string name, object value) => Field(t, name, BindingFlags.Static).SetValue(null, value);
    }

    /// <summary>Calls target.method on a click, with the clicked object if the method takes one; Instantiate points a
    /// clone's relay at the clone's own component (as Unity does with a button's persistent listener).</summary>
    class Relay : MonoBehaviour, IPointerClickHandler
    {
        public MonoBehaviour target;
        public string method;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Delegate.CreateDelegate(typeof(Action<GameObject>), target, method, false, false) is Action<GameObject> withObject) withObject(gameObject);
            else ((Action)Delegate.CreateDelegate(typeof(Action), target, method))();
        }

        public static void Add(GameObject go, MonoBehaviour target, string method)
        {
            var r = go.AddComponent<Relay>();
            r.target = target;
            r.method = method;
        }
    }
}
