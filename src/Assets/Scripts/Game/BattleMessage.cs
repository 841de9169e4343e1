/*
 * A battle message log that keeps only the newest LineNum lines and shows them in one Text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 戦闘のメッセージウィンドウ
    /// </summary>
    public class BattleMessage : MonoBehaviour
    {
        /// <summary>
        /// メッセージを表示するテキスト
        /// </summary>
        public Text Text;

        /// <summary>
        /// 表示する行数（古い行から消える）
        /// </summary>
        public int LineNum = 4;

        /// <summary>
        /// 表示中の行
        /// </summary>
        List<string> lines = new List<string>();

        /// <summary>
        /// 表示非表示
        /// </summary>
        public void Show(bool flag)
        {
            gameObject.SetActive(flag);
        }

        /// <summary>
        /// メッセージを消す
        /// </summary>
        public void Clear()
        {
            lines.Clear();
            Text.text = string.Empty;
        }

        /// <summary>
        /// メッセージを行の後ろに追加
        /// </summary>
        public void Add(string message)
        {
            // A message with several lines is split so each line counts on its own; for example,
            // with LineNum 4, three lines followed by a two-line message drop the oldest line.
            lines.AddRange(message.Split('\n'));
            while (LineNum < lines.Count)
            {
                lines.RemoveAt(0);
            }

            // The Text is rebuilt from the kept lines on every add.
            Text.text = string.Join("\n", lines);
        }
    }
}
