/*
 * Keeps a list of timed callbacks and counts each one down by the frame time in Update. A callback
 * runs once its time reaches zero, unless its owner is gone by then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>時間をおいて処理を実行する（このオブジェクトを非アクティブにすると止まる）</summary>
    public class DelayActionManager : SingletonMonoBehaviour<DelayActionManager>
    {
        /// <summary>待っている処理</summary>
        public class DelayAction
        {
            public GameObject owner;
            public float time;
            public System.Action action;
        }

        /// <summary>待っている処理のリスト</summary>
        public List<DelayAction> DelayActionList = new List<DelayAction>();

        /// <summary>delay秒後にactionを実行する。ownerが破棄されていたら実行しない</summary>
        public void RunAction(GameObject owner, float delay, System.Action action)
        {
            DelayActionList.Add(new DelayAction { owner = owner, time = delay, action = action });
        }

        void Update()
        {
            // 実行中に追加・削除されてもよいようにコピーを回す
            foreach (DelayAction d in DelayActionList.ToArray())
            {
                // Skips an entry that a callback run earlier in this frame has already removed.
                if (!DelayActionList.Contains(d))
                {
                    continue;
                }
                // Uses Unity's null check, so a destroyed owner, or a null owner passed in, drops
                // the action without running it.
                if (d.owner == null)
                {
                    DelayActionList.Remove(d);
                    continue;
                }
                d.time -= Time.deltaTime;
                if (d.time <= 0f)
                {
                    // The entry is removed before it runs, so it can never run twice. A delay of
                    // zero or less runs on the next Update.
                    DelayActionList.Remove(d);
                    d.action();
                }
            }
        }
    }
}
