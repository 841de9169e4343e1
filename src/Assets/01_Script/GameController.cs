/*
 * Starts up the game and handles switching between room scenes. Awake loads the static data
 * tables, input and config, then either restores the auto save or creates a fresh SaveData. Start
 * fades in and loads either the first open scene other than 常駐, as a debug start placed at that
 * scene's DebugPlayerPosition marker, or the タイトル scene. LoadRoomScene deactivates other rooms and
 * loads the target additively if it isn't loaded. EndLoadRoom then runs the caller's callback
 * before unloading every other scene. _isLoadingRoom blocks both IsUpdate and Update for the whole
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game
{
    public class GameController : SingletonMonoBehaviour<GameController>
    {
        public Rect CameraClamp;

        /// <summary>
        /// Set by LoadRoomScene and cleared at the end of EndLoadRoom. While it is true, IsUpdate
        /// is false and Update does nothing.
        /// </summary>
        public bool _isLoadingRoom;
        // 更新Off判定
        public bool IsUpdate
        {
            get
            {
                // Gameplay updates only when no script is running and there is no fade, room load,
                // config menu, battle or dialog. Any one of these pauses components such as
                // HitArea.
                return ScriptEngine.Instance.IsEnd && !Fade.IsFade() && !_isLoadingRoom
                    && !GameControllerManager.Instance.IsConfig &&
                    !BattleController.Instance.IsRun && !GameDialog.Instance.IsShow;
            }
        }

        new void Awake()
        {
            base.Awake();

            // Tweens created without an explicit ease use Linear from here on.
            DG.Tweening.DOTween.Init();
            DG.Tweening.DOTween.defaultEaseType = DG.Tweening.Ease.Linear;

            // The static tables are loaded in Awake, so they are ready before this Start or any
            // room scene uses them.
            EmotionIcon.Load();
            ItemData.Load();
            EnemyData.Load();
            LevelData.Load();

            MyInput.Init();

            //コンフィグ読み込み
            if (!GameData.Instance.LoadConfig())
            {
                //コンフィグデータがない場合作る
                ConfigData cf = new ConfigData();
            }

            //オートロード実行
            if (GameData.Instance.Load("auto"))
            {
                //ロードされたらロードしたフラグを経るので
                GameData.Instance.isLoad[GameData.Instance.isLoad.Length - 1] = true;
            }
            else
            {
                //ロードされなかったら壊れないように作っておく
                SaveData.Instance = new SaveData();
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            ConfigData.Instance.UpdateConfig();

            Fade.StartAlphaFade(Color.black, false, null);
            MyInput.Enable = true;
            ScriptEngine.instance.gameController = true;


            // デバッグ用の開始シーンを探す
            string debugStartScene = string.Empty;
            // Any scene already present besides 常駐 is treated as a debug start, and the first one
            // found is used.
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene s = SceneManager.GetSceneAt(i);
                if (s.name != "常駐")
                {
                    debugStartScene = s.name;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(debugStartScene))
            {
                // If the scene is already loaded, LoadRoomScene runs this callback right away,
                // inside this call.
                LoadRoomScene(debugStartScene, () =>
                {
                    Scene debugStartSceneParam = SceneManager.GetSceneByName(debugStartScene);
                    var ps = GameObject.FindGameObjectsWithTag("DebugPlayerPosition");
                    for (int i = 0; i < ps.Length; i++)
                    {
                        // Only markers in the debug scene count. If none is found, the position
                        // from the auto save or the new SaveData stays.
                        if (ps[i].scene == debugStartSceneParam)
                        {
                            SaveData.Instance.Position = ps[i].transform.position;
                            break;
                        }
                    }

                    // DefaultBgm is looked up only on the scene's first root object.
                    DefaultBgm defaultBgm = debugStartSceneParam.GetRootGameObjects()[0].GetComponent<DefaultBgm>();
                    if (defaultBgm)
                    {
                        SoundManager.Instance.PlayBgmFade(defaultBgm.bgm);
                    }

                    // The camera is pointed at the player first. Then the player's position,
                    // OldPositon and facing are all taken from SaveData.
                    InitRoomScene();
                    FieldPlayer.Instance.gameObject.SetActive(true);
                    FieldPlayer.Instance.transform.position = SaveData.Instance.Position;
                    FieldPlayer.Instance.OldPositon = SaveData.Instance.Position;
                    FieldPlayer.Instance.Actor.SetDirection(SaveData.Instance.Direction);
                    Fade.StartAlphaFade(Color.black, true, null, 0.4f);
                });
            }
            else
            {
                LoadRoomScene("タイトル", () =>
                {
                    Fade.StartAlphaFade(Color.black, true, null, 0.4f);
                });
            }

            ScriptEngine.Instance.allDisp = true;
        }

        /// <summary>強制的に部屋シーン読み込み</summary>
        /// <param name="roomSceneName"></param>
        /// <param name="onComplete">読み込み後の処理</param>
        public void LoadRoomScene(string roomSceneName, System.Action onComplete = null)
        {
            _isLoadingRoom = true;
            // sceneを非表示
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene s = SceneManager.GetSceneAt(i);
                // Other rooms are only deactivated here. They are unloaded in EndLoadRoom, after
                // the callback has run.
                if (s.isLoaded && s.name != "常駐" && s.name != roomSceneName)
                {
                    var objs = s.GetRootGameObjects();
                    for (int j = 0; j < objs.Length; j++)
                    {
                        objs[j].SetActive(false);
                    }
                }
            }
            // ディレイアクションを解除
            DelayActionManager.Instance.DelayActionList.Clear();
            // RoomScene is set before loading starts, because EndLoadRoom and InitRoomScene read
            // it to decide which scene to keep and make active.
            SaveData.Instance.RoomScene = roomSceneName;
            // 読み込むシーンがなければ読み込んでから完了処理
            if (!SceneManager.GetSceneByName(roomSceneName).isLoaded)
            {
                // The target isn't loaded yet, so the callback waits for LoadSceneOnComplete,
                // which adds a frame after isLoaded.
                StartCoroutine(LoadSceneOnComplete(roomSceneName, () => { EndLoadRoom(onComplete); }));
            }
            else
            {
                EndLoadRoom(onComplete);
            }
        }

        /// <summary>部屋遷移が終わった後の処理</summary>
        /// <param name="onComplete">コールバック</param>
        private void EndLoadRoom(System.Action onComplete)
        {
            // The callback runs while the old rooms still exist, though inactive.
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            // 読み込んでないシーンをアンロードする
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene s = SceneManager.GetSceneAt(i);
                // UnloadSceneAsync only starts the unload, and the scenes disappear over later
                // frames.
                if (s.isLoaded && s.name != "常駐" && s.name != SaveData.Instance.RoomScene)
                {
                    SceneManager.UnloadSceneAsync(s.name);
                }
            }
            _isLoadingRoom = false;
        }

        /// <summary>カメラ追従、スクロールの設定</summary>
        public void InitRoomScene()
        {
            Scene roomScene = SceneManager.GetSceneByName(SaveData.Instance.RoomScene);
            SceneManager.SetActiveScene(roomScene);

            var objs = GameObject.FindGameObjectsWithTag("CameraClamp");
            for (int i = 0; i < objs.Length; i++)
            {
                // Only the marker in the current room counts. If there is none, neither the camera
                // target nor the clamp is changed.
                if (objs[i].scene == roomScene)
                {
                    Transform t = objs[i].transform;
                    CameraController.Instance.LookAtObject = FieldPlayer.Instance.gameObject;
                    if (t)
                    {
                        // スクロール範囲を設定
                        Sprite spr = t.GetComponent<SpriteRenderer>().sprite;
                        // Moves from the pivot to the sprite's bottom-left corner in world units.
                        // Example: position x 10, scale x 20 and a centred pivot give x = 10 -
                        // 20*0.5 = 0 and width 20.
                        CameraClamp.x = t.position.x - t.localScale.x * (spr.pivot.x / spr.rect.size.x);
                        CameraClamp.y = t.position.y - t.localScale.y * (spr.pivot.y / spr.rect.size.y);
                        CameraClamp.width = t.localScale.x;
                        CameraClamp.height = t.localScale.y;
                        CameraController.Instance.ClampArea = CameraClamp;
                        CameraController.Instance.IsClamp = true;
                    }
                    break;
                }
            }
        }

        IEnumerator LoadSceneOnComplete(string sceneName, System.Action onComplete)
        {
            // An additive LoadScene finishes on a later frame, so the loop polls GetSceneByName
            // until isLoaded is true.
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            // Counts the loaded polls, and the callback fires on the second one.
            int loadedCount = 0;
            while (true)
            {
                Scene s = SceneManager.GetSceneByName(sceneName);
                if (s.isLoaded)
                {
                    // 1フレーム猶予を持たせて、各オブジェクトのAwakeが確実に完了してからコールバック
                    if (1 <= loadedCount)
                    {
                        if (onComplete != null)
                        {
                            onComplete.Invoke();
                        }
                        break;
                    }
                    loadedCount++;
                    yield return 0;
                }
                else
                {
                    yield return 0;
                }
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if (_isLoadingRoom)
            {
                return;
            }

            // During a fade or a save load, input isn't polled, but the player actor's Update2
            // still runs.
            if (Fade.IsFade() || GameData.Instance.loadingScene)
            {
                FieldPlayer.Instance.Actor.Update2();
                return;
            }

            MyInput.Update();
        }

        new public void OnDestroy()
        {
            base.OnDestroy();
            // Unity's null check on ScriptEngine also covers one that has already been destroyed.
            if (ScriptEngine.instance)
            {
                ScriptEngine.instance.gameController = false;
            }
        }

        //---ステータス計算
        /// <summary>小回復量計算</summary>
        /// <returns></returns>
        public static int GetHealHpSmall()
        {
            return MyCommon.GetRange(25, 40);
        }

        /// <summary>中回復量計算</summary>
        /// <returns></returns>
        public static int GetHealHpMiddle()
        {
            return MyCommon.GetRange(85, 110);
        }

        /// <summary>
        /// Big heals are a flat 999, while small and middle heals are random ranges.
        /// </summary>
        public static int GetHealHpBig()
        {
            return 999;
        }

        /// <summary>MP小回復量計算</summary>
        /// <returns></returns>
        public static int GetHealMpSmall()
        {
            return MyCommon.GetRange(25, 40);
        }

        public static int GetHealMpBig()
        {
            return 999;
        }

    }
}
