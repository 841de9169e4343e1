/*
 * The base class for field objects the player can search, use items on, ask a hint for or touch.
 * Every hook returns false or does nothing until a subclass overrides it. Each object keys its
 * state on its scene name and object name. IsSave is kept in the save data, while IsSaveHint is
 * kept in config data, which is written out each time the flag is set.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 調べる・アイテムを使う・ヒント・接触で動くオブジェクトの基底
    /// FieldPlayerが各フックを呼ぶ
    /// </summary>
    public class Script : MonoBehaviour
    {
        /// <summary>
        /// Start（派生クラスはbase.Start()を呼ぶ）
        /// </summary>
        protected void Start()
        {
        }

        /// <summary>
        /// セーブフラグの名前（シーン名_オブジェクト名）
        /// </summary>
        protected virtual string SaveName
        {
            get
            {
                // For example, object 扉 in scene 洋館外観 gives 洋館外観_扉, so two objects with the same
                // name in one scene share one flag.
                return gameObject.scene.name + "_" + gameObject.name;
            }
        }

        /// <summary>
        /// セーブフラグ（セーブデータに保存）
        /// </summary>
        public bool IsSave
        {
            get { return SaveData.Instance.IsFlag(SaveName); }
            set { SaveData.Instance.SetFlag(SaveName, value); }
        }

        /// <summary>
        /// ヒントを見たフラグの名前
        /// </summary>
        protected string SaveHint
        {
            get
            {
                return SaveName + "_Hint";
            }
        }

        /// <summary>
        /// ヒントを見たか（設定データに保存するのでセーブスロットをまたいで残る）
        /// </summary>
        public bool IsSaveHint
        {
            get { return ConfigData.Instance.IsFlag(SaveHint); }
            set
            {
                ConfigData.Instance.SetFlag(SaveHint, value);
                // Config is written out at once, so a hint that was seen stays marked even if the
                // game is never saved.
                GameData.Instance.SaveConfig();
            }
        }

        /// <summary>
        /// 調べることができるか
        /// </summary>
        public virtual bool IsRunSearch()
        {
            return false;
        }

        /// <summary>
        /// 調べた時（接触で動く時も）の処理
        /// </summary>
        public virtual void RunScript()
        {
        }

        /// <summary>
        /// ヒントがあるか
        /// </summary>
        public virtual bool IsRunHint()
        {
            return false;
        }

        /// <summary>
        /// ヒントを出す
        /// </summary>
        public virtual void RunHint()
        {
        }

        /// <summary>
        /// まだヒントを見ていない時：動画をみたらヒントを出す
        /// </summary>
        public virtual void ShowHintChoice()
        {
            // Choice 0 (みる) plays a rewarded video, and only when it succeeds is the hint marked
            // seen and shown; any other choice does nothing.
            GameChoiceDialog.Instance.ShowChoice("動画をみることで\nヒントをみることができます", new string[] { "みる", "みない" }, (int id) =>
            {
                if (id == 0)
                {
                    MyAdmob.Instance.ShowRewardedVideo(() =>
                    {
                        IsSaveHint = true;
                        RunHint();
                    }, () =>
                    {
                        // If the video fails to load, no flag is set, so the offer appears again
                        // next time.
                        GameDialog.Instance.ShowMessage("動画広告の読み込みに失敗しました");
                    });
                }
            });
        }

        /// <summary>
        /// アイテムを使えるか
        /// </summary>
        public virtual bool IsRunUseItem(ItemData.Id id)
        {
            return false;
        }

        /// <summary>
        /// アイテムを使った時の処理
        /// </summary>
        public virtual void RunUseItem(ItemData.Id id)
        {
        }

        /// <summary>
        /// 接触した時にRunScriptを呼ぶか
        /// </summary>
        public virtual bool IsRunOnTrigger()
        {
            return false;
        }
    }
}
