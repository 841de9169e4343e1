/*
 * A pause-menu singleton whose button handlers pass control to other UI singletons, save dialogs,
 * scene loading and a rewarded ad. Show(bool) switches the first child panel, MiniStatus and
 * PauseManager.pausing together, so the menu being visible and the game being paused stay in step.
 * Save, return to title and healing each ask for a choice first and act only inside the
 * GameChoiceDialog callback.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class Menu : SingletonMonoBehaviour<Menu>
    {
        public GameObject listItemPrefab;
        public GameObject 会話ログ;

        private void Start()
        {
            // Prepares the log once at start so that On会話ログ can later just open it.
            会話ログ.GetComponent<MessageLog>().Initialize();
        }

        public void On情報()
        {
            Show(false); // 情報画面が自分でフィールドを止め、とじるで戻す
            // 遊んでいるセーブデータの情報で一覧を作り直す
            foreach (Transform item in Information.Instance.content.transform) Destroy(item.gameObject);
            Information.Instance.Initialize();
            Information.Instance.Open();
        }
        public void On会話ログ()
        {
            会話ログ.GetComponent<Game.MessageLog>().Open();
        }
        public void Onステータス()
        {
            StatusUi.Instance.Show(0);
        }
        public void Onアイテム()
        {
            MenuItemUi.Instance.Show(ItemData.Type.Item);
        }

        public void On設定()
        {
            ConfigUi.Instance.Open();
        }
        public void Onとくぎ()
        {
            TokugiUi.Instance.Show(true);
        }
        public void Onセーブ()
        {
            // One slot fewer than isLoad has entries: with isLoad.Length 4 there are three
            // choices.
            string[] list = new string[GameData.Instance.isLoad.Length - 1];
            for (int i = 0; i < list.Length; ++i)
            {
                list[i] = "slot" + (i + 1) + " ";

                // The labels count from 1 but the files count from 0, so the entry shown as "slot1
                // " reads slot0.json, which matches the "slot"+id name used when saving.
                SaveData saveData = MyCommon.Load<SaveData>("slot" + i + ".json");
                if (saveData != null)
                {
                    list[i] += saveData.time;
                }
                else { list[i] += "セーブデータはありません"; }
            }
            GameChoiceDialog.Instance.ShowChoice("セーブスロットを\n選択してください", list, new GameChoiceDialog.EndAction((id) =>
            {
                // An id of -1 leaves the slots untouched.
                if (id != -1)
                {
                    GameDialog.Instance.ShowMessage("セーブしました", null);
                    GameData.Instance.Save("slot" + id, FieldPlayer.Instance.transform.position);
                }
            }));
        }
        public void Onタイトル()
        {
            GameChoiceDialog.Instance.ShowChoice("タイトルにもどりますか？", new string[] { "タイトルへ", "キャンセル" }, new GameChoiceDialog.EndAction((id) =>
            {
                if (id == 0)
                {
                    // Fades to black over 0.4 seconds, and the scene loads only once that fade has
                    // finished.
                    Fade.StartAlphaFade(Color.black, false, () =>
                    {
                        GameController.Instance.LoadRoomScene("タイトル", () =>
                        {
                            // The pause is lifted and the menu hidden after the title scene has
                            // loaded, and only then does the screen fade back in.
                            PauseManager.Instance.Resume();
                            Show(false);
                            Fade.StartAlphaFade(Color.black, true, null, 0.4f);
                        });
                    }, 0.4f);
                }
            }));
        }
        public void On回復()
        {
            GameChoiceDialog.Instance.ShowChoice("動画広告を見ることで回復することができます", new string[] { "動画をみる", "キャンセル" }, new GameChoiceDialog.EndAction((id) =>
            {
                if (id == 0)
                {
                    MyAdmob.Instance.ShowRewardedVideo(() =>
                    {
                        GameDialog.Instance.ShowMessage("回復しました", () =>
                        {
                            // Heart and Mp are refilled for every character after the message is
                            // closed, and then the mini status is redrawn.
                            for (int i = 0; i < SaveData.Instance.Character.Length; ++i)
                            {
                                SaveData.CharacterStatus ch = SaveData.Instance.Character[i];
                                ch.Heart = ch.MaxHeart;
                                ch.Mp = ch.MaxMp;
                            }
                            MiniStatus.Instance.UpdateUi();
                        });
                    }, () =>
                    {
                        // Runs when the ad fails to load, so nothing is restored.
                        GameDialog.Instance.ShowMessage("動画広告の読み込みに失敗しました", null);
                    });
                }
            }));
        }

        public void Show(bool flag)
        {
            if (flag)
            {
                // The menu cannot open while GameController is not updating, but closing it is
                // always allowed.
                if (!GameController.Instance.IsUpdate)
                {
                    return;
                }

                MiniStatus.Instance.UpdateUi();
            }

            this.transform.GetChild(0).gameObject.SetActive(flag);
            MiniStatus.Instance.Show(flag);
            PauseManager.Instance.pausing = flag;
        }
    }

}
