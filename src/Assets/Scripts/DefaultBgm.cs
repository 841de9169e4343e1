/*
 * Holds the BGM that plays in a room scene, chosen in the Inspector.
 */
using UnityEngine;

namespace Game
{
    /// <summary>部屋シーンの最初のルートオブジェクトに置く、その部屋で流すBGM</summary>
    public class DefaultBgm : MonoBehaviour
    {
        public SoundManager.Bgm bgm;
    }
}
