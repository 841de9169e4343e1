/*
 * A list entry that holds an item id and shows two lines of text, which are read and written
 * through the Text components on its first and second child.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ListItem : MonoBehaviour
    {
        public int ItemId;

        private void Start()
        {
        }
        private void Update()
        {
        }

        /// <summary>
        /// Writes both lines through the properties below, so the prefab needs at least two
        /// children carrying a Text.
        /// </summary>
        public void SetItemText(string main, string sub)
        {
            MainText = main;
            SubText = sub;
        }
        public string MainText
        {
            get { return this.transform.GetChild(0).GetComponent<Text>().text; }
            set { this.transform.GetChild(0).GetComponent<Text>().text = value; }
        }

        public string SubText
        {
            get { return this.transform.GetChild(1).GetComponent<Text>().text; }
            set { this.transform.GetChild(1).GetComponent<Text>().text = value; }
        }
    }
}
