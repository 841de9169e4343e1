/*
 * Drives a locked shelf that opens by toggling buttons on four panels. RunScript queues a message,
 * opens the panel UI (child 0) and queues the WaitEndEdit coroutine. The coroutine shows a hint
 * button and waits until child 0 is closed, either by OnCansel or by a solve. OnClickPanel toggles
 * one button, and when every button matches answer it saves the SaveName flag and closes the UI
 * after 0.5 s. WaitEndEdit then queues the unlock sound, the messages and the ItemGet contents.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class 洋館３階部屋02_棚パネル : Lock
    {
        /// <summary>
        /// Holds one child per panel in answer order, each with one MyButton child per answer
        /// entry.
        /// </summary>
        public Transform Content;

        // ４こどボタンがあり
        // 15要素ずつに分ける(入力するとそれらを使用したパネルになる)
        // 1=おもてすじいり
        public int[][] answer = new int[][]
        {
            new int[] { 0,0,1,0,0,1,0,0,1,0,0,1,0,0,1 },
            new int[] { 1,1,1,1,0,1,1,0,1,1,0,1,1,1,1 },
            new int[] { 1,0,1,1,0,1,1,1,1,0,0,1,0,0,1 },
            new int[] { 1,1,1,0,0,1,1,1,1,0,0,1,1,1,1 }
        };

        /// <summary>
        /// 閉じるボタンを押されたとき
        /// </summary>
        public void OnCansel()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
        /// <summary>
        /// パネルが押されたとき
        /// </summary>
        public void OnClickPanel(Transform t)
        {
            //ロックはずれてるなら何もしない
            if (SaveData.Instance.IsFlag(SaveName))
            {
                // Once solved, further clicks change nothing, so the saved solution cannot be
                // toggled away.
                return;
            }

            SoundManager.Instance.PlaySe(SoundManager.Se.パネルボタン);

            MyButton b = t.GetComponent<MyButton>();
            // Toggles before checking, so the click that completes the pattern is the one that
            // solves the lock.
            b.Select = !b.Select;

            if (IsCheckAnswer())
            {
                SaveData.Instance.SetFlag(SaveName, true);
                // The 0.5 s delay leaves the final pattern on screen before the UI closes, and
                // closing it ends WaitEndEdit's loop.
                var seq = DOTween.Sequence();
                seq.AppendInterval(0.5f);
                seq.AppendCallback(() =>
                {
                    transform.GetChild(0).gameObject.SetActive(false);
                });
                seq.Play();
            }
        }
        private bool IsCheckAnswer()
        {
            // Compares every button with its answer entry, where 1 means selected and any other
            // value means unselected, and returns false at the first mismatch. All 60 buttons (4
            // panels × 15) must match, and Content needs that many children or GetChild throws.
            for (int i = 0; i < answer.Length; i++)
            {
                for (int n = 0; n < answer[i].Length; n++)
                {
                    MyButton b = Content.GetChild(i).GetChild(n).GetComponent<MyButton>();
                    if (b.Select != (answer[i][n] == 1))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギがかかっている棚がある\nその棚の面に４つのパネルがある\nどうやらボタンになっているようだ[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                transform.GetChild(0).gameObject.SetActive(true);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(WaitEndEdit());
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }

        IEnumerator WaitEndEdit()
        {
            //ヒント
            SingletonMonoBehaviour<GameHintDialog>.Instance.ShowHintButton(SaveHint, () =>
            {
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("４つのパネルは時計の時間と関係がある\nたとえば１の入力は下記のようになる\n□□■\n□□■\n□□■\n□□■\n□□■", null);
            });

            // Polls once per frame while the panel UI is open.
            while (transform.GetChild(0).gameObject.activeInHierarchy)
            {
                yield return null;
            }
            SingletonMonoBehaviour<GameHintDialog>.Instance.HideHintButton();
            //解除されたなら
            if (SaveData.Instance.IsFlag(SaveName))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddSe(SoundManager.Se.カギ外れる);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギが外れた[tap]", true);
                //中身
                GetComponent<ItemGet>().RunScript();
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("しかし、あかりはつかない\nどうやら電池が入っていないようだ[tap]", true);
            }
        }

    }
}
