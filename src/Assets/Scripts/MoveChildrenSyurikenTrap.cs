/*
 * Sends an object round a closed loop through its children's world positions while spinning it on
 * Z. Start builds the waypoint array and loop length once, and DoPath chains one lap after
 * another.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

namespace Game
{
    public class MoveChildrenSyurikenTrap : FieldObject
    {
        public float Speed = 1;

        private Vector3[] _path;
        private float _pathMagnitude;
        private float _angle;
        private Tween tween;

        private void Start()
        {
            base.Start();
            
            List<Vector3> list = new List<Vector3>();
            if (0 < transform.childCount)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    list.Add(transform.GetChild(i).transform.position);
                    if (0 < i)
                    {
                        _pathMagnitude += (list[i] - list[i - 1]).magnitude;
                    }
                }

                // Repeating the first point closes the loop. For example, children at (0,0), (3,0)
                // and (3,4) give segments of 3 and 4 plus a closing 5, so 12 units.
                list.Add(list[0]);
                _pathMagnitude += (list[list.Count - 1] - list[list.Count - 2]).magnitude;

            }
            
            _path = list.ToArray();

            DoPath();
        }

        private void Update()
        {
            transform.localRotation = Quaternion.Euler(0, 0, _angle);
            // Adds 900 degrees per second (360 × 2.5).
            _angle += 360 * Time.deltaTime * 2.5f;
        }

        private void DoPath()
        {
            // Duration is length over Speed, so 12 units at Speed 2 take 6 s. OnComplete starts
            // the next lap and replaces the stored tween that the pause hooks act on.
            tween = transform.DOPath(_path, _pathMagnitude / Speed, PathType.Linear, PathMode.Full3D).OnComplete(DoPath);
        }

        public override void OnPause()
        {
            tween.Pause();
        }

        public override void OnResume()
        {
            tween.Play();
        }
    }

    public class MoveChildrenSyurikenTrapChild : MonoBehaviour
    {
        private Vector3 _startPosition;

        private void Start()
        {
            _startPosition = transform.position;
        }

        private void LateUpdate()
        {
            // Runs after the parent has moved each frame, undoing the inherited offset so the
            // child stays a fixed waypoint.
            transform.position = _startPosition;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawIcon(transform.position, string.Format("tile_number{0:D3}.png", transform.GetSiblingIndex()), true);
        }
    }

}
