// Stand-in for SocialConnector (the native share sheet plugin): records each share and writes it to the log.
using System.Collections.Generic;
using UnityEngine;

namespace SocialConnector
{
    public static class SocialConnector
    {
        // Every Share call since the last Engine.Reset, in order.
        public static readonly List<(string Text, string Url, string ImagePath)> Shared = new List<(string, string, string)>();
        static bool hooked;

        public static void Share(string text, string url, string textureUrl)
        {
            if (!hooked) { hooked = true; Engine.ResetHooks += Reset; }
            Shared.Add((text, url, textureUrl));
            Debug.Log("SocialConnector.Share: " + text + " | " + url + " | " + textureUrl);
        }

        static void Reset()
        {
            Shared.Clear();
            Engine.ResetHooks -= Reset;
            hooked = false;
        }
    }
}
