// Steps the tests share: a fresh world, a new game on the field, a room object placed as its scene would hold it.
using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
    static class Play
    {
        /// <summary>
        /// Each call makes a new, empty folder under the system temp directory, so saves from one
        /// test never reach another.
        /// </summary>
        public static string NewFolder() => Directory.CreateTempSubdirectory("halloween-test").FullName;

        /// <summary>Boots a fresh world in a save folder (a fresh one by default) and runs it to the title.</summary>
        public static string Start(string folder = null)
        {
            folder ??= NewFolder();
            Boot.Start(folder);
            Host.Settle();
            return folder;
        }

        /// <summary>はじめから; the player shows as 洋館外観's opening script would show it (rooms are not built here).</summary>
        public static void NewGameOnField()
        {
            Host.Tap("はじめから");
            // Only the player object is turned on here, with no room scene loaded, so tests place
            // the objects they need beside it.
            FieldPlayer.Instance.gameObject.SetActive(true);
            Host.Settle();
        }

        /// <summary>A room object as the scene holds it: a GameObject of that name in the room, on its layer, with a
        /// box collider, the component T (set up before it wakes), placed at offset from the player.</summary>
        public static T Place<T>(string name, Vector2 offset, Action<T> setup = null, string layer = "Gimmick", bool trigger = false) where T : Component
        {
            var go = new GameObject(name);
            // The object stays inactive while its components are added and set up. Awake and
            // OnEnable run only at SetActive(true), so they already see what setup wrote.
            go.SetActive(false);
            go.layer = LayerMask.NameToLayer(layer);
            // The offset is relative to wherever the player stands now, not to the world origin.
            go.transform.position = FieldPlayer.Instance.transform.position + (Vector3)offset;
            go.AddComponent<BoxCollider2D>().isTrigger = trigger;
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        public static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
        /// <summary>
        /// GameObject.Find returns only active objects, so this is false for an object that exists
        /// but is hidden.
        /// </summary>
        public static bool Shown(string name) => GameObject.Find(name) != null;
        /// <summary>
        /// Throws if no active object has that name.
        /// </summary>
        public static string TextOf(string name) => GameObject.Find(name).GetComponentInChildren<Text>().text;
    }
}
