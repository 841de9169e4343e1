/*
 * Moves the field player to another room, or to a spot in the current one, by queuing steps on the
 * script engine and then running it. Move optionally autosaves, plays a sound and stops the
 * player. If the target scene differs, it also queues loading that scene, waiting for the load,
 * initializing the room and starting the scene's default BGM. Movea then pans the camera, snaps it
 * or slides the player to the target and places the player there; a final step autosaves when the
 * room changed. The target is PositionObj if set, otherwise the MoveTo-tagged object named
 * PositionName in the current room scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;

namespace Game
{
    public class MoveRoom : MonoBehaviour
    {
        // 移動先ルーム
        [HideInInspector]
        public string SceneName;
        // 移動先座標名
        // シーン内に「MoveTo」タグを付けることで使用可能
        public string PositionName;
        public GameObject PositionObj;
        // 直前ルームのセーブデータがあったら上書きするか
        public bool SavePrevRoom;
        // 効果音
        public SoundManager.SeEnum SeId;

        public MoveType _MoveType = MoveType.Move;
        public enum MoveType
        {
            Move,
            FadeMove,
            SlideMove,
        }
        // 移動
        // scriptRunCheck : スクリプトが動作中だったら、スクリプトが終わってから動く

        // 鍵と同じく、移動もスクリプトに登録して、スムーズにイベントを起こせるようにする
        public void Move(bool scriptRunCheck = false)
        {
            // Saves before leaving, only when the scene changes, with the player offset one unit
            // by this object's name. For example, an object named 上 saves at y - 1; any other name
            // saves the current position.
            if (SavePrevRoom)
            {
                if (SaveData.Instance.RoomScene != SceneName)
                {
                    Vector3 pos = FieldPlayer.Instance.transform.position;
                    switch (this.gameObject.name)
                    {
                        case "上": pos = FieldPlayer.Instance.transform.position + new Vector3(0, -1, 0); break;
                        case "下": pos = FieldPlayer.Instance.transform.position + new Vector3(0, 1, 0); break;
                        case "左": pos = FieldPlayer.Instance.transform.position + new Vector3(1, 0, 0); break;
                        case "右": pos = FieldPlayer.Instance.transform.position + new Vector3(-1, 0, 0); break;
                    }
                    GameData.Instance.Save("auto", pos);
                }
            }
            SoundManager.Instance.PlaySe(SeId);
            FieldPlayer.Instance.Move.Stop();
            FieldPlayer.Instance.SetState("wait");

            // Captured before RoomScene is overwritten below, so the queued save step can tell
            // whether the room changed.
            string prevRoom = SaveData.Instance.RoomScene;

            // The fade-out is queued first so the screen is dark during loading and placement; the
            // matching fade-in is queued last.
            if(_MoveType == MoveType.FadeMove)
            {
                ScriptEngine.Instance.AddFadeOut(0.3f, 0, 0, 0);
            }
            // 最初に移動
            // ルームが違う場合はワールド移動を開始して、ロード待ち
            // スクリプトが終わるまで画面を暗転させておく
            if (SaveData.Instance.RoomScene != SceneName)
            {
                // Set now, so the queued lambdas and FindMoveTo inside Movea read the new scene
                // name.
                SaveData.Instance.RoomScene = SceneName;
                ScriptEngine.Instance.Add(() =>
                {
                    GameController.Instance.LoadRoomScene(SaveData.Instance.RoomScene);
                });
                ScriptEngine.Instance.AddWaitLoadScene(SaveData.Instance.RoomScene);
                ScriptEngine.Instance.Add(() =>
                {
                    GameController.Instance.InitRoomScene();/// ここを消すと鍵と宝箱が使用不可になる

                    var scene = SceneManager.GetSceneByName(SaveData.Instance.RoomScene);
                    // Reads DefaultBgm from the loaded scene's first root object; if that
                    // component is absent, no BGM call is made.
                    DefaultBgm bgm = scene.GetRootGameObjects()[0].GetComponent<DefaultBgm>();
                    if(bgm != null)
                    {
                        SoundManager.Instance.PlayBgmFade(bgm.bgm);
                    }
                });
            }

            ScriptEngine.Instance.Add(Movea());

            // Skipped when SavePrevRoom already saved before leaving, so one move makes at most
            // one autosave.
            ScriptEngine.Instance.Add( ()=> {
                // 直前シーンのデータ保存
                if (SaveData.Instance.RoomScene != prevRoom && !SavePrevRoom)
                {
                    GameData.Instance.Save("auto", FieldPlayer.Instance.transform.position);
                }
            });
            if (_MoveType == MoveType.FadeMove)
            {
                ScriptEngine.Instance.AddFadeIn(0.3f, 0, 0, 0);
            }

            // When a script is already running, Run is not called again; the steps were appended
            // to the engine's queue.
            if (scriptRunCheck)
            {
                if (ScriptEngine.Instance.IsEnd)
                {
                    ScriptEngine.Instance.Run();
                }
            }
            else
            {
                ScriptEngine.Instance.Run();
            }
        }
        /// <summary>
        /// Falls back to Vector3.zero when neither PositionObj nor a matching MoveTo object exists.
        /// Camera follow and clamping are released during the transition and restored at the end.
        /// </summary>
        IEnumerator Movea()
        {
            GameObject findMoveTo = null;
            MovePosition movePosition = null;
            Vector3 pos = Vector3.zero;
            if (PositionObj)
            {
                pos = PositionObj.transform.position;
            }
            else if (!string.IsNullOrEmpty(PositionName))
            {
                findMoveTo = FindMoveTo(PositionName);
                if (findMoveTo)
                {
                    movePosition = findMoveTo.GetComponent<MovePosition>();
                    pos = findMoveTo.transform.position;
                }
            }
            // The camera target is clamped into the camera's allowed area, while the player still
            // goes to the unclamped pos.
            var to = CameraController.Instance.GetPositionIntoClampArea(pos);

            if (_MoveType == MoveType.Move)
            {
                CameraController.Instance.LookAtObject = null;
                CameraController.Instance.IsClamp = false;
                // カメラの移動を待つ
                var tween = Camera.main.transform.DOMove(new Vector3(to.x, to.y, Camera.main.transform.position.z), 0.5f);
                while (tween.IsPlaying())
                {
                    yield return null;
                }
            }
            else if (_MoveType == MoveType.FadeMove)
            {
                CameraController.Instance.LookAtObject = null;
                CameraController.Instance.IsClamp = false;
                Camera.main.transform.position = new Vector3(to.x, to.y, Camera.main.transform.position.z);
            }
            else if(_MoveType == MoveType.SlideMove)
            {
                // SlideMove turns off the map collider and makes the player half transparent while
                // sliding, then restores both.
                yield return new WaitForSeconds(0.2f);
                //移動
                FieldPlayer.Instance.ToMapCollider.enabled = false;
                FieldPlayer.Instance.Actor.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);

                // The duration is distance / 6, which is 6 units per second, so a 3-unit slide
                // lasts 0.5 s.
                var tween = FieldPlayer.Instance.transform.DOMove(pos, (FieldPlayer.Instance.transform.position - pos).magnitude / 6.0f);
                while (tween.IsPlaying())
                {
                    yield return null;
                }

                FieldPlayer.Instance.ToMapCollider.enabled = true;
                FieldPlayer.Instance.Actor.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                yield return new WaitForSeconds(0.1f);
            }
            // A Direction of 0 leaves the player's facing unchanged.
            if (movePosition && movePosition.Direction != 0)
            {
                FieldPlayer.Instance.Actor.SetDirection(movePosition.Direction);
            }
            FieldPlayer.Instance.transform.position = pos;
            // Set along with position so both hold the target after the jump.
            FieldPlayer.Instance.OldPositon = pos;
            CameraController.Instance.LookAtObject = FieldPlayer.Instance.gameObject;
            CameraController.Instance.IsClamp = true;
        }
        /// <summary>
        /// Returns the first MoveTo-tagged object with this name in the current RoomScene, or null
        /// if there is none. Same-named objects in other loaded scenes are skipped, and inactive
        /// objects are not found by FindGameObjectsWithTag.
        /// </summary>
        GameObject FindMoveTo(string name)
        {
            GameObject[] objects = GameObject.FindGameObjectsWithTag("MoveTo");
            foreach (var v in objects)
            {
                if (v.name == name)
                {
                    if (v.scene.name == SaveData.Instance.RoomScene)
                    {
                        return v;
                    }
                }
            }
            return null;
        }
    }
}
