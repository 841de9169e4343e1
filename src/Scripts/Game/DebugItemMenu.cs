/*
 * Debug panel that lists every item with its saved count and plus/minus buttons. Start clones the
 * first row until there is one row per item, labels row i-1 with id i, and stores that id as text
 * in both buttons. Add and Dec parse it back, change the saved count by one and redraw the counts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game{
    public class DebugItemMenu : MonoBehaviour {
        public Transform Content; 

        private void Start(){
            ItemData.Load();
            // Example: five names left after filtering give four rows, for ids 1 to 4.
            var e = Array.FindAll(Enum.GetNames(typeof(ItemData.Id)), n => n != nameof(ItemData.Id.None)); // アイテム一つに一行：別名の None は数えない
            // Loop runs e.Length - 2 times; with the template row that makes e.Length - 1 rows.
            for (int i = 1; i < e.Length - 1; i++) {
                var obj = Instantiate(Content.GetChild(0));
                obj.SetParent(Content, false);
            }
            for (int i = 1; i < e.Length; i++) {
                var obj = Content.GetChild(i - 1);
                obj.GetChild(0).GetComponent<Text>().text = ItemData.GetName((ItemData.Id)i);
                // Buttons 2 and 3 carry the id as a string for Add and Dec to parse.
                obj.GetChild(2).GetComponent<MyButton>().Value = string.Empty + i;
                obj.GetChild(3).GetComponent<MyButton>().Value = string.Empty + i;
            }
            UpdateUi();
        }

        private void UpdateUi(){
            var e = Array.FindAll(Enum.GetNames(typeof(ItemData.Id)), n => n != nameof(ItemData.Id.None)); // アイテム一つに一行：別名の None は数えない
            for (int i = 1; i < e.Length; i++) {
                var obj = Content.GetChild(i - 1);
                obj.GetChild(1).GetComponent<Text>().text = string.Empty + SaveData.Instance.GetItemNum((ItemData.Id)i);
            }
        }

        /// <summary>
        /// obj must carry a MyButton whose Value holds an integer id; otherwise int.Parse throws.
        /// </summary>
        public void Add(GameObject obj){
            SaveData.Instance.AddItemNum((ItemData.Id)int.Parse(obj.GetComponent<MyButton>().Value), 1);
            UpdateUi();
        }

        public void Dec(GameObject obj){
            SaveData.Instance.AddItemNum((ItemData.Id)int.Parse(obj.GetComponent<MyButton>().Value), -1);
            UpdateUi();
        }

        public void Open(){
            UpdateUi();
            transform.GetChild(0).gameObject.SetActive(true);
        }

        public void Close(){
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
