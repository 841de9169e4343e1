/*
 * Shows a reusable list of buttons for skills or items and reports the chosen index, or -1 on
 * cancel, to a callback. Show makes buttons only when the list is longer than any seen before and
 * hides the extra ones, so buttons are pooled across calls. Each button keeps its own index.
 * OnSelect ignores disabled entries, and both select and cancel hide the window before calling
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 戦闘のアイテム・スキルの選択ウィンドウ
    /// </summary>
    public class BattleItem : MonoBehaviour
    {
        /// <summary>
        /// 一覧の項目
        /// </summary>
        public class Entry
        {
            /// <summary>名前</summary>
            public string Name;

            /// <summary>個数や消費精神</summary>
            public string Value;

            /// <summary>選べるか</summary>
            public bool Enabled;

            public Entry(string name, string value, bool enabled)
            {
                Name = name;
                Value = value;
                Enabled = enabled;
            }
        }

        /// <summary>
        /// 項目を並べる親
        /// </summary>
        public Transform Content;

        /// <summary>
        /// 項目のひな形（子0に名前のText、子1に個数や消費精神のText）
        /// </summary>
        public Button Prefab;

        /// <summary>
        /// 作った項目
        /// </summary>
        List<Button> buttons = new List<Button>();

        List<Entry> entries;
        Action<int> callback;

        /// <summary>
        /// 一覧を表示する。選んだ番号（キャンセルは-1）をコールバックに返す
        /// </summary>
        public void Show(List<Entry> entries, Action<int> callback)
        {
            this.entries = entries;
            this.callback = callback;

            // Only the missing buttons are made and earlier ones are kept; for example, showing 5
            // entries and then 3 leaves 5 buttons with the last 2 hidden.
            for (int i = buttons.Count; i < entries.Count; ++i)
            {
                var button = Instantiate(Prefab);
                button.transform.SetParent(Content, false);
                // Copies the loop variable so that each listener captures its own index and not
                // the final value of i.
                int index = i;
                button.onClick.AddListener(() => OnSelect(index));
                buttons.Add(button);
            }

            for (int i = 0; i < buttons.Count; ++i)
            {
                var button = buttons[i];
                if (i < entries.Count)
                {
                    // Relies on the prefab layout: child 0 holds the name Text and child 1 the
                    // value Text.
                    button.transform.GetChild(0).GetComponent<Text>().text = entries[i].Name;
                    button.transform.GetChild(1).GetComponent<Text>().text = entries[i].Value;
                    // A disabled entry is greyed out here and also rejected again in OnSelect.
                    button.interactable = entries[i].Enabled;
                    button.gameObject.SetActive(true);
                }
                else
                {
                    button.gameObject.SetActive(false);
                }
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 項目を選んだ
        /// </summary>
        void OnSelect(int index)
        {
            // Ignores a disabled entry even if a click on it comes through.
            if (!entries[index].Enabled)
            {
                return;
            }

            // Hides the window before the callback, so the callback can reopen it with Show.
            Hide();
            callback(index);
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        public void OnCancel()
        {
            Hide();
            callback(-1);
        }
    }
}
