/*
 * Freezes and restores gameplay by toggling components under the field objects. Update watches the
 * public pausing flag and, on each change, either pauses every object held by FieldObjectManager
 * or resumes. Pausing deactivates DelayActionManager's GameObject, stores velocities and sleeps
 * awake Rigidbody2Ds, and disables enabled MonoBehaviours and Animators. Components on
 * ignoreGameObjects are skipped, and each paused component is recorded in a public list. Resume
 * walks those lists to undo each step and then empties them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    /// <summary>
    /// Rigidbody2Dの現在速度格納データ.
    /// </summary>
    public class Rigidbody2DVelocity
    {
        public Vector3 velocity;
        public float angularVeloccity;

        /// <summary>
        /// Takes a copy of the two values at construction, so later changes to the body do not
        /// affect them.
        /// </summary>
        public Rigidbody2DVelocity(Rigidbody2D rigidbody) {
            velocity = rigidbody.velocity;
            angularVeloccity = rigidbody.angularVelocity;
        }
    }

    public class PauseManager : SingletonMonoBehaviour<PauseManager>
    {
        /// <summary>
        /// pauseするかのフラグ.
        /// </summary>
        public bool pausing;

        /// <summary>
        /// ポーズする対象から除外するオブジェクト.
        /// </summary>
        public GameObject[] ignoreGameObjects;

        /// <summary>
        /// Resume gives the i-th stored velocity to the i-th body in pausingRigidbodiy2Ds, so the
        /// two lists must stay index-aligned.
        /// </summary>
        public List<Rigidbody2DVelocity> rigidbody2DVelocities = new List<Rigidbody2DVelocity>();
        public List<Rigidbody2D> pausingRigidbodiy2Ds = new List<Rigidbody2D>();
        public List<MonoBehaviour> pausingMonoBehaviours = new List<MonoBehaviour>();
        public List<Animator> pausingAnimators = new List<Animator>();

        /// <summary>
        /// 前回のポーズ状態.
        /// </summary>
        private bool prevPausing;
        private void Update()
        {
            // Work happens only when the flag changes, so setting pausing to true on several
            // frames in a row pauses once.
            if(prevPausing != pausing)
            {
                if (pausing)
                {
                    // The field objects are copied out of the manager's dictionary and passed as
                    // MonoBehaviour[] through array covariance.
                    var array = new FieldObject[SingletonMonoBehaviour<FieldObjectManager>.Instance.FieldObjects.Values.Count];
                    SingletonMonoBehaviour<FieldObjectManager>.Instance.FieldObjects.Values.CopyTo(array, 0);
                    this.Pause(array);
                }
                else this.Resume();

                prevPausing = pausing;
            }
        }

        /// <summary>
        /// ポーズする.
        /// </summary>
        /// <param name="objs">対象の親オブジェクトのリスト.</param>
        public void Pause(MonoBehaviour[] objs)
        {
            // An inactive GameObject gets no Update calls until Resume reactivates it.
            DelayActionManager.Instance.gameObject.SetActive(false);
            var rigidbody2Ds = this.GetTypes<Rigidbody2D>(objs);
            // Bodies that are already asleep are not recorded, so Resume does not wake them.
            Rigidbody2D[] rigidbody2DsSleep = Array.FindAll(
                    rigidbody2Ds,
                    obj => !obj.IsSleeping() && Array.FindIndex(ignoreGameObjects, gameObject => gameObject == obj.gameObject) < 0 &&
                        Array.FindIndex(rigidbody2Ds, rigidbody2d => pausingRigidbodiy2Ds.Contains(rigidbody2d)) < 0
                );

            pausingRigidbodiy2Ds.AddRange(rigidbody2DsSleep);
            for(int i = 0; i < rigidbody2DsSleep.Length; i++)
            {
                rigidbody2DVelocities.Add(new Rigidbody2DVelocity(pausingRigidbodiy2Ds[i]));
                pausingRigidbodiy2Ds[i].Sleep();
            }

            var monoBehaviours = this.GetTypes<MonoBehaviour>(objs);
            var monoBehavioursEnable = Array.FindAll(
                monoBehaviours,
                obj => obj != null && obj.enabled && Array.FindIndex(ignoreGameObjects, gameObject => gameObject == obj.gameObject) < 0 &&
                    Array.FindIndex(monoBehaviours, monoBehaviour => pausingMonoBehaviours.Contains(monoBehaviour)) < 0
            );
            pausingMonoBehaviours.AddRange(monoBehavioursEnable);

            // Walks the whole list, including entries from earlier Pause calls. OnPause is called
            // while the component is still enabled.
            foreach (MonoBehaviour monoBehaviour in pausingMonoBehaviours)
            {
                var fieldObject = monoBehaviour.GetComponent<FieldObject>();
                if (fieldObject) fieldObject.OnPause();

                monoBehaviour.enabled = false;
            }

            var animators = this.GetTypes<Animator>(objs);
            var animatorsEnable = Array.FindAll(
                animators,
                obj => obj.enabled && Array.FindIndex(ignoreGameObjects, gameObject => gameObject == obj.gameObject) < 0 &&
                    Array.FindIndex(animators, animator => pausingAnimators.Contains(animator)) < 0
            );
            pausingAnimators.AddRange(animatorsEnable);

            foreach (Animator animator in pausingAnimators)
            {
                animator.enabled = false;
            }
        }

        /// <summary>
        /// ポーズを解除.
        /// </summary>
        public void Resume()
        {
            DelayActionManager.Instance.gameObject.SetActive(true);
            // Wakes each body and restores the velocity and angular velocity stored at the same
            // index.
            for (int i = 0; i < pausingRigidbodiy2Ds.Count; i++)
            {
                pausingRigidbodiy2Ds[i].WakeUp();

                pausingRigidbodiy2Ds[i].velocity = rigidbody2DVelocities[i].velocity;
                pausingRigidbodiy2Ds[i].angularVelocity = rigidbody2DVelocities[i].angularVeloccity;
            }
            pausingRigidbodiy2Ds.Clear();
            rigidbody2DVelocities.Clear();

            foreach (var monoBehaviour in pausingMonoBehaviours)
            {
                // Re-enabling before OnResume reverses Pause's order, so OnResume runs on an
                // enabled component.
                monoBehaviour.enabled = true;

                var fieldObject = monoBehaviour.GetComponent<FieldObject>();
                if (fieldObject) fieldObject.OnResume();
            }
            pausingMonoBehaviours.Clear();

            foreach (var animator in pausingAnimators)
            {
                animator.enabled = true;
            }
            pausingAnimators.Clear();
        }

        /// <summary>
        /// objsの中な<Type>型を取得.
        /// </summary>
        /// <returns>The types.</returns>
        private Type[] GetTypes<Type>(MonoBehaviour [] objs)
        {
            var resultTypeLists = new List<Type>();
            foreach (var obj in objs)
            {
                var Types = obj.GetComponentsInChildren<Type>();
                foreach (var type in Types)
                {
                    if (!resultTypeLists.Contains(type))
                    {
                        resultTypeLists.Add(type);
                    }
                }
            }

            return resultTypeLists.ToArray();
        }
    }
}
