/*
 * A process-wide singleton made on first access that holds which save files exist, the script
 * queue and the scene-loading flag. Load and Save move SaveData.Instance to and from JSON files
 * through MyCommon. MoveScene keeps loadingScene set until the room scene has loaded and been
 * initialised.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// セーブ・ロードとスクリプトの実行待ちを持つ
    /// </summary>
    public class GameData
    {
        private static GameData instance;

        public static GameData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameData();
                }
                return instance;
            }
        }

        /// <summary>セーブファイルがあるか（slot0～slot2、最後がauto）</summary>
        public bool[] isLoad = new bool[4];

        /// <summary>ScriptEngineの実行待ち（string、Action、IEnumerator）</summary>
        public List<object> script = new List<object>();

        /// <summary>シーン移動中</summary>
        public bool loadingScene;

        /// <summary>コンフィグを読み込む（ConfigDataのコンストラクタがConfigData.Instanceを設定する）</summary>
        public bool LoadConfig()
        {
            // Returns false when the load gives null; the loaded object is not kept here.
            return MyCommon.Load<ConfigData>("config.json") != null;
        }

        public void SaveConfig()
        {
            MyCommon.Save("config.json", ConfigData.Instance);
        }

        /// <summary>name.jsonを読み込んでプレイ中のセーブデータにする</summary>
        public bool Load(string name)
        {
            SaveData data = MyCommon.Load<SaveData>(name + ".json");
            // On failure the current SaveData.Instance is left as it was.
            if (data == null)
            {
                return false;
            }
            SaveData.Instance = data;
            return true;
        }

        /// <summary>プレイヤーの位置と向き、日時を入れてname.jsonに書き込む</summary>
        public void Save(string name, Vector3 playerPos)
        {
            SaveData data = SaveData.Instance;
            data.Position = playerPos;
            // The direction is updated only when a field player exists; otherwise the stored
            // direction is kept.
            if (FieldPlayer.Instance)
            {
                data.Direction = FieldPlayer.Instance.Actor.GetDirection();
            }
            // InvariantCulture keeps / as the date separator whatever the device locale is.
            data.time = DateTime.Now.ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
            MyCommon.Save(name + ".json", data);

            if (name == "auto")
            {
                isLoad[isLoad.Length - 1] = true;
            }
            else
            {
                // Any other name must be slot followed by a number, and that number is the index;
                // for example, slot2 sets isLoad[2].
                isLoad[int.Parse(name.Substring("slot".Length))] = true;
            }
        }

        /// <summary>部屋シーンへ移動する</summary>
        public void MoveScene(string scene)
        {
            // Set before loading starts and cleared only in the load callback, after InitRoomScene
            // has run.
            loadingScene = true;
            GameController.Instance.LoadRoomScene(scene, () =>
            {
                GameController.Instance.InitRoomScene();
                loadingScene = false;
            });
        }
    }
}
