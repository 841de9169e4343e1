/*
 * Builds the skills menu text and shows it in a window. For each saved character it writes the
 * name, then each skill SkillData returns for that character's index and level, with its cost from
 * SkillData.GetMp, or なし when there are none. Show refreshes the text before opening the window
 * (child 0).
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// とくぎの一覧（メニュー）
    /// </summary>
    public class TokugiUi : SingletonMonoBehaviour<TokugiUi>
    {
        /// <summary>
        /// 各キャラクターのとくぎを表示するテキスト
        /// </summary>
        public Text List;

        /// <summary>
        /// 表示非表示（ウィンドウは子0）
        /// </summary>
        public void Show(bool flag)
        {
            if (flag)
            {
                UpdateUi();
            }

            this.transform.GetChild(0).gameObject.SetActive(flag);
        }

        /// <summary>
        /// 一覧を更新
        /// </summary>
        public void UpdateUi()
        {
            string text = string.Empty;
            for (int i = 0; i < SaveData.Instance.Character.Length; ++i)
            {
                var chara = SaveData.Instance.Character[i];
                text += chara.Name + "\n";

                var skills = SkillData.GetSkill(i, chara.Level, true, true);
                if (skills.Count <= 0)
                {
                    text += "\u3000なし\n";
                }

                foreach (var skill in skills)
                {
                    int mp = SkillData.GetMp(skill);
                    text += string.Format("\u3000{0}\u3000精神 {1}\n", SkillData.GetName(skill), mp == -1 ? "すべて" : mp.ToString().ToZenkaku());
                }
            }

            // Removes the newline after the last line so the text doesn't end with an empty line.
            List.text = text.TrimEnd('\n');
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void OnClickCancel()
        {
            Show(false);
        }
    }
}
