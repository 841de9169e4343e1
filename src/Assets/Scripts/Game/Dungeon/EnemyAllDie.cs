/*
 * Fires OnAllDie once the object tagged "Enemys" in this scene has no children left. It also
 * records a save flag keyed by scene and object name. Start checks once on load, and invokes again
 * if the flag was set earlier. Update polls afterwards and stops invoking once the flag is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Dungeon
{
    /// <summary>
    /// Enemysタグをゲームオブジェクトをもつオブジェクトの子オブジェクトがすべて削除されたときイベントを発生させる
    /// </summary>
    public class EnemyAllDie : MonoBehaviour
    {
        public UnityEvent OnAllDie;

        string SaveIdString;

        Transform _enemys;

        void Start()
        {
            SaveIdString = this.gameObject.scene.name + "_" + this.gameObject.name;

            var enemyTagObjs = GameObject.FindGameObjectsWithTag("Enemys");
            for (int i = 0; i < enemyTagObjs.Length; i++)
            {
                // Takes the first tagged object belonging to this component's own scene, ignoring
                // tagged objects in other loaded scenes.
                if (enemyTagObjs[i].scene == this.gameObject.scene)
                {
                    _enemys = enemyTagObjs[i].transform;
                    break;
                }
            }

            // A flag saved by an earlier run also triggers the event here, even if children
            // remain, so the result is reapplied on reload.
            if (_enemys.childCount <= 0 || SaveData.Instance.IsFlag(SaveIdString))
            {
                SaveData.Instance.SetFlag(SaveIdString, true);
                OnAllDie.Invoke();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The flag check stops the event from firing again on later frames.
            if (0 < _enemys.childCount || SaveData.Instance.IsFlag(SaveIdString)) return;

            SaveData.Instance.SetFlag(SaveIdString, true);

            OnAllDie.Invoke();
        }
    }
}
