/*
 * Maps touch names to shared MyTouchInfo records and creates an empty one on first request, so
 * every writer and reader using a name shares one object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
    public static class MyTouch
    {
        private static Dictionary<string, MyTouchInfo> _touches = new Dictionary<string, MyTouchInfo>();

        public static MyTouchInfo GetTouchInfo(string touchName)
        {
            if (!_touches.ContainsKey(touchName))
            {
                _touches.Add(touchName, new MyTouchInfo());
            }
            return _touches[touchName];
        }
    }
}
