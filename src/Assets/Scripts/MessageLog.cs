/*
 * Keeps a scrollable message log. Name/message pairs are stored in static lists shared by all
 * instances, so they outlive one log window, and each entry is shown as a prefab instantiated
 * under content. Initialize rebuilds the visible entries from the stored pairs, while Add()
 * reserves an empty entry and Set then fills the newest one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

namespace Game
{
    public class MessageLog : MonoBehaviour
    {
        public GameObject logItemPrefab;
        public GameObject content;
        public ScrollRect scroll;

        /// <summary>
        /// These are parallel lists where index i of each holds one entry; Add() and Set keep them
        /// the same length.
        /// </summary>
        private static List<string> nameList = new List<string>();
        private static List<string> messageList = new List<string>();

        /// <summary>
        /// Once the stored count exceeds this, Add() drops the oldest pair and the first child
        /// entry, so at most 100 are kept.
        /// </summary>
        private int maxCount = 100;

        /// <summary>
        /// Replays through Add(name, message), which does not touch the lists, so the stored pairs
        /// are not duplicated. Blank messages are skipped, so fewer items can show than are stored.
        /// </summary>
        public void Initialize()
        {
            for(int i = 0; i < nameList.Count; ++i)
            {
                this.Add(nameList[i], messageList[i]);
            }
        }

        public void Open()
        {
            MyInput.Enable = false;
            MyCommon.ShowWindow(this.transform);
            // 0 scrolls to the bottom, where new entries are appended.
            scroll.verticalNormalizedPosition = 0;
        }
        public void Close()
        {
            MyInput.Enable = true;
            MyInput.SetDisableTime(0.01f);
            MyCommon.HideWindow(this.transform);
        }
        public void Add()
        {
            //　コンテンツにログアイテムを登録
            GameObject g = Instantiate(logItemPrefab);
            g.transform.SetParent(content.transform, false);

            nameList.Add(string.Empty);
            messageList.Add(string.Empty);

            if(maxCount < nameList.Count)
            {
                nameList.RemoveAt(0);
                messageList.RemoveAt(0);

                GameObject.Destroy(content.transform.GetChild(0).gameObject);
            }
        }

        /// <summary>
        /// Fills the last-added entry, so Add() must have run first: this writes the last list slot
        /// and the last child of content, with a non-empty name placed on its own line above the
        /// message.
        /// </summary>
        public void Set(string name, string message)
        {
            Text t = content.transform.GetChild(content.transform.childCount - 1).GetChild(0).GetComponent<Text>();
            nameList[nameList.Count - 1] = name;
            messageList[messageList.Count - 1] = message;
            if (name != string.Empty)
            {
                t.text = string.Format("{0}\n{1}", name, message);
            }
            else
            {
                t.text = message;
            }
        }
        /// <summary>
        /// Only builds the visual entry and does not record the pair in the lists. Messages that
        /// are empty after trimming whitespace are dropped.
        /// </summary>
        public void Add(string name, string message)
        {
            if(message.Trim() == string.Empty)
            {
                return;
            }
            GameObject g = Instantiate(logItemPrefab);
            if (name != string.Empty)
            {
                g.transform.GetChild(0).GetComponent<Text>().text = string.Format("{0}\n{1}", name, message);
            }
            else
            {
                g.transform.GetChild(0).GetComponent<Text>().text = message;
            }

            g.transform.SetParent(content.transform, false);
        }
    }
}
