/*
 * When searched, queues a fade-in, a recovery message and an action that sets every character's
 * Heart to their MaxHeart, then starts the script engine.
 */
using UnityEngine;
using System;
using Game;

namespace Game
{
    public class Hunsui : Script
    {
        static Action ls;

        public override bool IsRunSearch()
        {
            return true;
        }

        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddFadeIn(0.5f, 1.0f, 1f, 1f, true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("体力が回復した[tap]", true);
            // This step is queued after the message, so hearts refill only when the engine reaches
            // it.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(delegate ()
            {
                foreach (SaveData.CharacterStatus c in SaveData.Instance.Character)
                {
                    c.Heart = c.MaxHeart;
                }
            });

            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
