/*
 * Runs the room's floor-switch puzzle. Each time a switch changes, OnChangeSwitch tallies the
 * switched-on children of Content by SwitchType. On an exact match it saves the SaveName flag and
 * queues a camera cutscene that reveals takarabako. Start restores the scene from that flag: once
 * solved it shows the chest and marks every switch as changed, and otherwise it resets every
 * switch to off. Both methods assume every child of Content carries a 洋館２階部屋04_スイッチ.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace Game
{
    [ExecuteInEditMode]
    public class 洋館２階部屋04_スイッチイベント : Script
    {
        public GameObject takarabako;

        public Transform Content;

        void Start()
        {
            takarabako.SetActive(SaveData.Instance.IsFlag(SaveName));
            for (int i = 0; i < Content.childCount; i++)
            {
                var s = Content.GetChild(i).GetComponent<洋館２階部屋04_スイッチ>();
                if (SaveData.Instance.IsFlag(SaveName))
                {
                    s.IsChanged = true;
                }
                else
                {
                    s.IsOn = false;
                    s.IsChanged = false;
                }
            }
        }

        public void OnChangeSwitch()
        {
            var sunCount = 0;
            var starCount = 0;
            var moonCount = 0;
            for (int i = 0; i < Content.childCount; i++)
            {
                var s = Content.GetChild(i).GetComponent<洋館２階部屋04_スイッチ>();
                if (s.IsOn)
                {
                    switch (s.type)
                    {
                        case 洋館２階部屋04_スイッチ.SwitchType.太陽:
                            sunCount++;
                            break;
                        case 洋館２階部屋04_スイッチ.SwitchType.星:
                            starCount++;
                            break;
                        case 洋館２階部屋04_スイッチ.SwitchType.月:
                            moonCount++;
                            break;
                    }
                }
            }

            // Counts must match exactly: 6 sun, 7 star and 8 moon switches on. One moon too many
            // or one sun too few fails silently, and the check runs again on the next change.
            if (sunCount == 6 && starCount == 7 && moonCount == 8)
            {
                // Marks every switch as changed, the same state Start restores for a room that is
                // already solved.
                for (int i = 0; i < Content.childCount; i++)
                {
                    var s = Content.GetChild(i).GetComponent<洋館２階部屋04_スイッチ>();
                    s.IsChanged = true;
                }
                //正解
                FieldPlayer.Instance.Move.Stop();
                SaveData.Instance.SetFlag(SaveName, true);

                // Clamping and the look-at target are cleared before the pan starts; clamping
                // comes back only in the final queued step.
                SingletonMonoBehaviour<CameraController>.Instance.IsClamp = false;
                SingletonMonoBehaviour<CameraController>.Instance.LookAtObject = null;
                // The camera position is captured now, before any queued step runs, so the last
                // move returns the camera to where it was when the puzzle was solved.
                var p = SingletonMonoBehaviour<CameraController>.Instance.gameObject.transform.position;
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.2f);
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveToObjForSpeed(Camera.main.gameObject, takarabako, 8);
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.2f);
                // Runs once the camera has reached the chest. It plays the correct-answer sound,
                // shows the chest and makes it hop once in place with height 1 over 0.3 s.
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
                {
                    SoundManager.Instance.PlaySe(SoundManager.Se.正解);
                    takarabako.SetActive(true);
                    takarabako.transform.DOJump(takarabako.transform.position, 1, 1, 0.3f, false);
                });
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.5f);
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveToForSpeed(Camera.main.gameObject, p.x, p.y, 8);
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
                {
                    SingletonMonoBehaviour<CameraController>.Instance.IsClamp = true;
                });
                SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
            }
        }
    }
}
