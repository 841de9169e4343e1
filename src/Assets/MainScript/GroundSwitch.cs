/*
 * Flips a floor switch when the player's ground-contact collider enters its trigger, then notifies
 * listeners. A one-time switch locks after its first flip.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// 床のスイッチ：プレイヤーが踏むと切り替わる
    /// </summary>
    public class GroundSwitch : MonoBehaviour
    {
        /// <summary>
        /// プレイヤーが切り替えた時の通知
        /// </summary>
        public UnityEvent onChange = new UnityEvent();

        /// <summary>
        /// オンか
        /// </summary>
        public bool IsOn;

        /// <summary>
        /// 一度切り替えたらもう切り替わらない
        /// </summary>
        public bool IsOneTime;

        /// <summary>
        /// 切り替え済みで固定されている（もう切り替わらない）
        /// </summary>
        public bool IsChanged;

        /// <summary>
        /// プレイヤーの足元（GroundHitレイヤーのコライダー）が乗った時に切り替える
        /// </summary>
        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.layer != LayerMask.NameToLayer("GroundHit"))
                return;
            if (other.GetComponentInParent<FieldPlayer>() == null)
                return;
            if (IsChanged)
                return;
            // Stepping off and back on flips it again unless it is locked. Setting IsChanged to
            // true beforehand blocks every flip.
            IsOn = !IsOn;
            if (IsOneTime)
                IsChanged = true;
            onChange.Invoke();
        }
    }
}
