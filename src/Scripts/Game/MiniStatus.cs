/*
 * Shows each party member's name, HP and MP in the menu and colours the row by how much HP is
 * left; Show opens or closes the window and refreshes the text only when opening.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>メニューで表示する仲間のHP・MP</summary>
    public class MiniStatus : SingletonMonoBehaviour<MiniStatus>
    {
        /// <summary>キャラクターごとの表示（子0:名前 子1:HP 子2:MP のText）</summary>
        public Transform Content;

        public void UpdateUi()
        {
            // Rows match SaveData.Instance.Character by index, so Content must not have more
            // children than there are characters.
            for (int i = 0; i < Content.childCount; i++)
            {
                SaveData.CharacterStatus status = SaveData.Instance.Character[i];
                Transform t = Content.GetChild(i);
                t.GetChild(0).GetComponent<Text>().text = status.Name;
                // {0,3} right-aligns each number in a width of three, so Heart 45 of MaxHeart 120
                // shows as " 45/120".
                t.GetChild(1).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", status.Heart, status.MaxHeart);
                t.GetChild(2).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", status.Mp, status.MaxMp);

                Color color;
                if (status.Heart <= 0)
                {
                    color = new Color(1f, 0f, 0f);
                }
                else if ((float)status.Heart / (float)status.MaxHeart < 0.3f)
                {
                    color = new Color(1f, 0.5f, 0f);
                }
                else
                {
                    color = new Color(1f, 1f, 1f);
                }
                t.GetChild(0).GetComponent<Text>().color = color;
                t.GetChild(1).GetComponent<Text>().color = color;
                t.GetChild(2).GetComponent<Text>().color = color;
            }
        }

        /// <summary>表示・非表示（子0がウィンドウ）</summary>
        public void Show(bool flag)
        {
            transform.GetChild(0).gameObject.SetActive(flag);
            if (flag)
            {
                UpdateUi();
            }
        }
    }
}
