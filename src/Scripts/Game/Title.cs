/*
 * Drives the title screen. Start hides the game controller manager, starts the title music unless
 * the エンディング flag is set, fixes the frame rate at 60 and reads every save file into save, with the
 * autosave in the last entry. The new-game and continue handlers prepare SaveData.Instance and
 * then call GameStart. GameStart fades out, loads the room scene named in SaveData and only then
 * turns the game controller back on. The remaining handlers share the game through
 * SocialConnector, open fixed addresses, or show the sound settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using SocialConnector;
using System.IO;

namespace Game
{
    /// <summary>
    /// タイトル
    /// </summary>
    public class Title : MonoBehaviour
    {
        public GameObject つづきから;
        public GameObject ボタン無効;

        /// <summary>
        /// Indexed like GameData.Instance.isLoad. Entries 0 to length-2 hold the slot files and the
        /// last entry holds the autosave; null means that file did not load.
        /// </summary>
        SaveData[] save;

        //-----------------------------------
        // unity default function.
        //-----------------------------------
        /// <summary>
        /// 初回
        /// </summary>
        void Start()
        {
            // Kept inactive on the title screen. GameStart turns it back on after the room scene
            // has loaded.
            SingletonMonoBehaviour<GameControllerManager>.Instance.gameObject.SetActive(false);

            if(!SaveData.Instance.IsFlag(SaveData.Flags.エンディング))
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBgmFade(SoundManager.Bgm.タイトル, 0.4f);
            }

            // フレームレート.
            Application.targetFrameRate = 60;

            //ロード
            save = new SaveData[GameData.Instance.isLoad.Length];

            // With an isLoad of length 4, this line reads auto.json into save[3], and the loop
            // below reads slot0.json to slot2.json into save[0] to save[2].
            save[save.Length - 1] = MyCommon.Load<SaveData>("auto.json");
            GameData.Instance.isLoad[save.Length - 1] = (save[save.Length - 1] != null);
            // The つづきから object starts out reflecting the autosave alone. The loop below can only
            // switch it on, never off.
            つづきから.SetActive(GameData.Instance.isLoad[save.Length - 1]);

            for (int i = 0; i < GameData.Instance.isLoad.Length - 1; ++i)
            {
                save[i] = MyCommon.Load<SaveData>("slot" + i + ".json");
                GameData.Instance.isLoad[i] = (save[i] != null);

                if (GameData.Instance.isLoad[i])
                {
                    //つづきからをアクティブにする
                    つづきから.SetActive(true);
                }
            }
        }

        //-----------------------------------
        // event function.
        //-----------------------------------
        /// <summary>
        /// はじめから
        /// </summary>
        public void Onはじめから()
        {
            ボタン無効.SetActive(false);

            // Replaces the whole save with a fresh SaveData before the starting room is set.
            SaveData.Instance = new SaveData();
            SaveData.Instance.RoomScene = "洋館外観";

            GameStart(false);
        }

        /// <summary>
        /// つづきから
        /// </summary>
        public void Onつづきから()
        {
            List<string> titles = new List<string>();

            // titles gets an entry only for each non-null save, so an index from the dialog need
            // not match an index into save.
            for (int i = 0; i < save.Length; ++i )
            {
                if(save[i] != null)
                {
                    if (i == save.Length - 1)
                    {
                        titles.Add("auto  " + save[i].time);
                    }
                    else
                    {
                        // Slot labels are one-based, so save[0] is shown as slot1.
                        titles.Add("slot" + (i + 1) + " " + save[i].time);
                    }
                }
            }

            //スロット選択
            SingletonMonoBehaviour<GameChoiceDialog>.Instance.ShowChoice(
                "セーブデータを\n選択してください", 
                titles.ToArray(),
                (index => 
                {
                    //選択終了時
                    if(index != -1)
                    {
                        ボタン無効.SetActive(false);

                        // The label prefix maps back to a file name and undoes the one-based
                        // numbering, so slot2 loads slot1. An index of -1 skips this whole block.
                        if(titles[index].StartsWith("auto"))
                        {
                            GameData.Instance.Load("auto");
                        }
                        else if(titles[index].StartsWith("slot1"))
                        {
                            GameData.Instance.Load("slot0");
                        }
                        else if(titles[index].StartsWith("slot2"))
                        {
                            GameData.Instance.Load("slot1");
                        }
                        else if (titles[index].StartsWith("slot3"))
                        {
                            GameData.Instance.Load("slot2");
                        }

                        GameStart(true);
                    }
                }));
        }

        /// <summary>
        /// ゲーム開始
        /// </summary>
        void GameStart(bool load, bool debug = false)
        {
            // The music fades over the same 0.4 seconds as the screen fade below.
            SingletonMonoBehaviour<SoundManager>.Instance.StopBgmFade(0.4f);

            Fade.StartAlphaFade(Color.black, false, () => {
                if (load)
                {
                    // Player placement happens while the screen is black and before the room scene
                    // loads. It uses the position and direction stored in SaveData.
                    FieldPlayer.Instance.gameObject.SetActive(true);
                    FieldPlayer.Instance.transform.position = SaveData.Instance.Position;   
                    FieldPlayer.Instance.OldPositon = SaveData.Instance.Position;
                    FieldPlayer.Instance.Actor.SetDirection(SaveData.Instance.Direction);
                }

                // Activation and InitRoomScene wait for this callback, so they run only after the
                // room scene has loaded.
                SingletonMonoBehaviour<GameController>.Instance.LoadRoomScene(SaveData.Instance.RoomScene, () => {

                    SingletonMonoBehaviour<GameControllerManager>.Instance.gameObject.SetActive(true);
                    SingletonMonoBehaviour<GameController>.Instance.InitRoomScene();

                    if (load)
                    {
                        Scene scene = SceneManager.GetSceneByName(SaveData.Instance.RoomScene);
                        // Reads DefaultBgm from the first root object of the loaded scene. If that
                        // object has none, no music is started here.
                        DefaultBgm d = scene.GetRootGameObjects()[0].GetComponent<DefaultBgm>();

                        if(d)
                        {
                            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgmFade(d.bgm, 0.3f);
                        }

                        // In this method only the load and debug paths start the fade back in.
                        Fade.StartAlphaFade(Color.black, true, null, 0.4f);
                    }
                    else if(debug)
                    {
                        Fade.StartAlphaFade(Color.black, true, null, 0.4f);
                        // A debug start places the player at the first object tagged
                        // DebugPlayerPosition, so at least one such object must exist in the
                        // loaded scene.
                        GameObject[] objs = GameObject.FindGameObjectsWithTag("DebugPlayerPosition");
                        FieldPlayer.Instance.transform.position = objs[0].transform.position;
                        FieldPlayer.Instance.OldPositon = objs[0].transform.position;
                        FieldPlayer.Instance.gameObject.SetActive(true);
                    }
                });
            }, 0.4f);
        }

        public void OnClickShare()
        {
            // Shares a fixed text, a fixed address and the image bundled under StreamingAssets.
            StartCoroutine(ShareWithImage("謎解きＲＰＧ はっぴーはろうぃん", "https://play.google.com/store/apps/details?id=com.example.halloween", Application.streamingAssetsPath + "/shareimage.png"));
        }

        public void OnClickReview()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.halloween");
        }

        public void OnClickOtherApp()
        {
            Application.OpenURL("https://play.google.com/store");
        }


        IEnumerator ShareWithImage(string text, string url, string streamAssetsImagePath)
        {
            // The streaming asset is read through WWW rather than File, because on Android that
            // folder sits inside the compressed package and is not a plain file path.
            WWW www = new WWW(streamAssetsImagePath);
            yield return www;

            string imagePath = Application.temporaryCachePath + "/shareimage.png";
            // Copies the image to the temporary cache so the share call gets a real file path.
            File.WriteAllBytes(imagePath, www.bytes);
            www.Dispose();

            SocialConnector.SocialConnector.Share(text, url, imagePath);
        }

        IEnumerator ShareWithScreenshot(string text, string url)
        {
            string imageName = "Screenshot.png";
            string imagePath = imageName;
            // imageName is passed to CaptureScreenshot as a relative name, which on mobile is
            // written under persistentDataPath. imagePath is where the code then looks for the
            // file.
            imagePath = Path.Combine(Application.persistentDataPath, imageName);

            // Deleting the old file first stops the wait loop below from finding a stale
            // screenshot.
            if (File.Exists(imagePath))
            {
                File.Delete(imagePath);
            }

            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
            Handheld.StartActivityIndicator();

            ScreenCapture.CaptureScreenshot(imageName);

            float latency = 0f;
            float latencyLimit = 2f;

            // Polls once per frame until the file appears or about 2 seconds of frame time have
            // passed. At 60 fps that is roughly 120 frames.
            while (latency < latencyLimit)
            {
                if (File.Exists(imagePath))
                {
                    break;
                }

                latency += Time.deltaTime;
                yield return null;
            }

            Handheld.StopActivityIndicator();
            // Shares even if the file never appeared within the time limit.
            SocialConnector.SocialConnector.Share(text, url, imagePath);

        }

        public void OnSound()
        {
            // Shows the SoundConfigUi singleton over the title screen.
            SingletonMonoBehaviour<SoundConfigUi>.Instance.Show(true);
        }

    }
}
