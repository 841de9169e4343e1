namespace Game
{
    /// <summary>
    /// 攻撃を受け取る（HitAreaが呼ぶ）
    /// </summary>
    public interface IHitReceiver
    {
        /// <summary>
        /// 攻撃を受けた時
        /// </summary>
        /// <param name="attack">攻撃</param>
        /// <param name="hit">被攻撃</param>
        /// <returns>攻撃を受けた=true（インターバルの間は同じ攻撃を受けない）</returns>
        bool HitCallback(AttackArea attack, HitArea hit);
    }
}
