// The start: the host's hands and eyes. It delivers taps and drags as Unity's event system would, runs the frames
// until the game waits for input, and tells what the screen shows.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Host
    {
        static Dictionary<Text, string> shown = new Dictionary<Text, string>();
        static List<string> scenes = new List<string>();

        internal static void Clear()
        {
            shown.Clear();
            scenes.Clear();
        }

        /// <summary>Pointer down, up and click on the active object of that name (the last one made if several), then Settle().</summary>
        public static void Tap(string name)
        {
            // Find runs outside Deliver, so an unknown name throws to the caller instead of being
            // logged as a handler error.
            var go = Find(name);
            Deliver(() => Pointer.Tap(go));
            Settle();
        }

        /// <summary>A click on the screen (the mouse down for a frame, then up), then Settle().</summary>
        public static void Tap()
        {
            var middle = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
            Input.SetMouse(middle, true);
            // The button stays down for one frame, so the game sees the press before the release.
            Engine.Frame();
            Input.SetMouse(middle, false);
            Settle();
        }

        /// <summary>The joystick: a finger down on Axis, moved by (dx, dy) pixels and held there for that time, then lifted; then Settle().</summary>
        public static void Drag(float dx, float dy, float seconds)
        {
            var axis = Find("Axis");
            // The finger lands and is seen at rest for a frame before it moves by (dx, dy).
            Deliver(() => { Pointer.Down(axis); Pointer.Drag(axis, Vector2.zero); });
            Engine.Frame();
            Deliver(() => Pointer.Drag(axis, new Vector2(dx, dy)));
            Engine.RunSeconds(seconds);
            Deliver(() => Pointer.Up(axis));
            Settle();
        }

        /// <summary>Runs the frames of that time, then Settle().</summary>
        public static void Wait(float seconds)
        {
            Engine.RunSeconds(seconds);
            Settle();
        }

        /// <summary>Runs frames until the game waits for input (for two frames in a row), at most 30 seconds of them.</summary>
        public static void Settle()
        {
            // Two idle frames in a row end the loop, not one. The 1800 frames are 30 seconds at 60
            // a second, and after them it returns even if the game is still busy.
            for (int quiet = 0, n = 0; quiet < 2 && n < 1800; n++)
            {
                Engine.Frame();
                quiet = Busy() ? 0 : quiet + 1;
            }
        }

        // Fading, loading a room, a tween playing (one that ends, not a room object's own move: a gimmick may restart it
        // forever), or a script or a battle going on without asking anything.
        static bool Busy()
        {
            var game = GameController.Instance;
            if (Fade.IsFade() || GameData.Instance.loadingScene || (game != null && game._isLoadingRoom)) return true;
            // Loops() is -1 for an endless tween such as the tutorial arrow's yoyo, so that tween
            // never counts as busy.
            if (DOTween.PlayingTweens().Exists(t => t.Loops() >= 0 && !(t is Tweener { target: Component c } && c.gameObject.scene.name != "常駐"))) return true;
            var script = ScriptEngine.Instance;
            var battle = BattleController.Instance;
            bool running = (script != null && !script.IsEnd && !script.isTapWait) || (battle != null && battle.IsRun);
            // A running script or battle that is asking something counts as settled.
            return running && !Asks();
        }

        // A choice, a message, a name to type, a lock's panels (its hint button shows), or the battle's touch, commands or lists.
        static bool Asks()
        {
            var battle = BattleController.Instance;
            // Every singleton here but BattleController must exist, since they are read without a
            // null check.
            return Shown(MessageWindowController.Instance.Choice) || GameDialog.Instance.IsShow || Shown(GameChoiceDialog.Instance.Title)
                || Shown(GameInputDialog.Instance.Title) || Shown(GameHintDialog.Instance.button) || Shown(ChoiceCharacter.Instance.Title) || !NameInput.Instance.IsEnd
                || battle != null && (Shown(battle.AnyTouch) || Shown(battle.BattleCommand.Commands) || Shown(battle.BattleItem) || Shown(battle.BattleSkill));
        }

        static bool Shown(Component c) => c.gameObject.activeInHierarchy;
        static bool Shown(GameObject go) => go.activeInHierarchy;

        /// <summary>What the screen shows since the last call: each scene loaded or unloaded, and each active Text that
        /// appeared or changed ("Name: text", or the text alone when it is the object's own name).</summary>
        public static List<string> Screen()
        {
            var lines = new List<string>();
            var now = new List<string>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
                if (SceneManager.GetSceneAt(i).isLoaded) now.Add(SceneManager.GetSceneAt(i).name);
            foreach (var s in scenes) if (!now.Contains(s)) lines.Add("[" + s + " unloaded]");
            foreach (var s in now) if (!scenes.Contains(s)) lines.Add("[" + s + " loaded]");
            scenes = now;
            var visible = new Dictionary<Text, string>();
            foreach (var t in Object.FindObjectsOfType<Text>())
            {
                if (!t.enabled) continue;
                // Rich text tags and line breaks are dropped: "<b>はい</b>\nいいえ" reads "はい いいえ".
                var text = Regex.Replace(t.text, "<[^>]*>", "").Replace("\n", " ");
                visible[t] = text;
                // An empty text is recorded but not printed, so a text that goes "A", "", "A"
                // prints "A" twice.
                if (text != "" && (!shown.TryGetValue(t, out var old) || old != text)) lines.Add(text == t.name ? text : t.name + ": " + text);
            }
            shown = visible;
            return lines;
        }

        static GameObject Find(string name)
        {
            GameObject found = null;
            // FindObjectsOfType skips inactive objects; if several share the name, the last one it
            // returns wins.
            foreach (var t in Object.FindObjectsOfType<Transform>()) if (t.name == name) found = t.gameObject;
            return found ?? throw new ArgumentException("no such object: " + name);
        }

        // Like Unity's event system, an exception in a handler is logged and the game goes on.
        static void Deliver(Action a)
        {
            try { a(); }
            catch (Exception e) { Engine.Exceptions.Add(e); }
        }
    }
}
