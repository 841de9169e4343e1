/*
 * Runs the first-room tutorial as a small state machine kept in state. In state 0 it waits for the
 * player to reach arrowTansu's circle. In state 1 it shows the search button there and waits for
 * both reward items. Run disables every Script under disableScriptObject and queues the movement
 * instructions with a bouncing arrow. EndTutorial re-enables those Scripts and saves the チュートリアル
 * flag. Once that flag is set, Start deactivates the object, so Update and LateUpdate stop
 * running.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class 洋館４階部屋00_チュートリアル : MonoBehaviour
    {
        /// <summary>
        /// Takes the values 0 (StateMove), 1 and 2; only 0 and 1 trigger any behaviour.
        /// </summary>
        public int state;

        private const int StateMove = 0;

        public GameObject arrowTansu;
        public CircleCollider2D arrowTansuCollider;

        public GameObject[] disableScriptObject;
        private bool IsSave
        {
            get
            {
                return SaveData.Instance.IsFlag("チュートリアル");
            }
            set
            {
                SaveData.Instance.SetFlag("チュートリアル", true);
            }
        }

        void Start()
        {
            if (IsSave)
            {
                gameObject.SetActive(false);
            }

            // The arrow stays hidden until the queued step in Run shows it.
            arrowTansu.SetActive(false);
        }

        public void Run()
        {
            for (int i = 0; i < disableScriptObject.Length; i++)
            {
                // GetComponentsInChildren includes the object itself, so Scripts on each listed
                // object and beneath it stay disabled until EndTutorial.
                var s = disableScriptObject[i].GetComponentsInChildren<Script>();
                for (int j = 0; j < s.Length; j++)
                {
                    s[j].enabled = false;
                }
            }

            arrowTansu.SetActive(false);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("移動は画面をスワイプすることで移動を行います[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                arrowTansu.SetActive(true);
                // Bounces the arrow 1 unit right and back every 0.5 s, looping until Update kills
                // the tween.
                arrowTansu.transform.DOMove(arrowTansu.transform.position + new Vector3(1, 0, 0), 0.5f)
                .SetLoops(-1, LoopType.Yoyo);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("指アイコンが表示されている場所まで移動してください[tap]", true);
        }

        // Update is called once per frame
        void Update()
        {
            // Only in state 0: once any Player-layer collider overlaps the circle at
            // arrowTansuCollider's position and radius, state moves to 1 and the arrow tween is
            // killed.
            if (state == StateMove)
            {
                //↓範囲は適当です
                if (Physics2D.OverlapCircle(
                arrowTansuCollider.transform.position,
                arrowTansuCollider.radius,
                LayerMask.GetMask("Player")))
                {
                    //インクリメント
                    state = 1;
                    arrowTansu.SetActive(false);
                    arrowTansu.transform.DOKill();
                    // Stops both movement and the actor so the player stands still while the
                    // search instructions play.
                    FieldPlayer.Instance.Move.Stop();
                    FieldPlayer.Instance.Actor.Stop();

                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("調べられるものがあると虫メガネボタンが表示されます[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("虫メガネボタンをタッチすることで調べることができます[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("調べられるものが複数ある場合は近い方を優先して調べます[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("調べ終わったあとに移動せずに虫メガネボタンをタッチすることで、次は違う方を調べることができます[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("虫メガネボタンをタッチしてタンスを調べてください[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
                }
            }
        }
        private void LateUpdate()
        {
            // Hidden every frame and shown again only in state 1 while the player is inside the
            // circle, so in every other case the tutorial keeps the search button off.
            SingletonMonoBehaviour<GameControllerManager>.Instance.Search.SetActive(false);
            if (state == 1) //調べたらボタン表示
            {
                //調べるボタンの表示を行う
                //↓範囲は適当です
                if (Physics2D.OverlapCircle(
                arrowTansuCollider.transform.position,
                arrowTansuCollider.radius,
                LayerMask.GetMask("Player")))
                {
                    //表示
                    SingletonMonoBehaviour<GameControllerManager>.Instance.Search.SetActive(true);
                }
                //調べ終わったらキャンディとお守りが取れている
                if (1 <= SaveData.Instance.GetItemNum(ItemData.Id.お守り) && 1 <= SaveData.Instance.GetItemNum(ItemData.Id.キャンディー))
                {
                    // The check is on held items, not on the search itself: holding at least one
                    // お守り and one キャンディー ends the tutorial, however they were obtained.
                    state = 2;
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("歯車ボタンをタッチすることでメニューをひらくことができます[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("メニューからアイテムを装備することができます[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("またこのゲームではオートセーブ機能があります[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("オートセーブは部屋の出入り時に行いますがメニューから任意でセーブすることも可能です[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("またこの部屋の上にある像をしらべると体力と精神が回復します[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("特に消費するものはないので小まめに回復することをおすすめします[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("それではゲームをお楽しみください[tap]", true);
                    EndTutorial();
                }
            }
        }

        private void EndTutorial()
        {
            // Saving first means a reload starts with the object deactivated, and deactivating it
            // now stops further Update and LateUpdate calls.
            IsSave = true;
            gameObject.SetActive(false);
            // Hidden explicitly because LateUpdate, which would otherwise hide it each frame,
            // stops along with the object.
            SingletonMonoBehaviour<GameControllerManager>.Instance.Search.SetActive(false);
            //有効
            for (int i = 0; i < disableScriptObject.Length; i++)
            {
                var s = disableScriptObject[i].GetComponentsInChildren<Script>();
                for (int j = 0; j < s.Length; j++)
                {
                    s[j].enabled = true;
                }
            }
        }

    }
}
