/*
 * A switch that flips when searched or when hit, both through Change, which refuses once a
 * one-time switch has locked. On Awake it registers itself with every HitArea under it, so hits on
 * those areas reach HitCallback. Each successful flip fires the plain event and then the event
 * that carries the switch.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// スイッチ（レバー）：調べるか攻撃を当てると切り替わる
    /// </summary>
    public class FieldSwitch : Script, IHitReceiver
    {
        /// <summary>
        /// 切り替わった時の通知（切り替わったスイッチ）
        /// </summary>
        [System.Serializable]
        public class SwitchEvent : UnityEvent<FieldSwitch>
        {
        }

        /// <summary>
        /// プレイヤーが切り替えた時の通知
        /// </summary>
        public UnityEvent onChange = new UnityEvent();

        /// <summary>
        /// プレイヤーが切り替えた時の通知（切り替わったスイッチ付き）
        /// </summary>
        public SwitchEvent onChangeSwitch = new SwitchEvent();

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

        void Awake()
        {
            //子供の被攻撃エリアに登録
            var hitAreaArray = GetComponentsInChildren<HitArea>();
            for (var i = 0; i < hitAreaArray.Length; i++)
            {
                // The Contains check keeps the switch from being listed twice if the area already
                // holds it.
                if (!hitAreaArray[i].hitReceiverList.Contains(this))
                    hitAreaArray[i].hitReceiverList.Add(this);
            }
        }

        /// <summary>
        /// 切り替えられるときは調べられる
        /// </summary>
        public override bool IsRunSearch()
        {
            // Once locked, the switch no longer offers itself to search.
            return !IsChanged;
        }

        /// <summary>
        /// 調べた時：切り替える
        /// </summary>
        public override void RunScript()
        {
            Change();
        }

        /// <summary>
        /// 攻撃を受けた時：切り替える
        /// </summary>
        public bool HitCallback(AttackArea attack, HitArea hit)
        {
            // The result reports whether the hit flipped the switch; it is false once the switch
            // is locked.
            return Change();
        }

        /// <summary>
        /// オン・オフを切り替えて通知する
        /// </summary>
        /// <returns>切り替えた=true</returns>
        bool Change()
        {
            if (IsChanged)
            {
                return false;
            }
            IsOn = !IsOn;
            if (IsOneTime)
            {
                IsChanged = true;
            }
            onChange.Invoke();
            onChangeSwitch.Invoke(this);
            return true;
        }
    }
}
