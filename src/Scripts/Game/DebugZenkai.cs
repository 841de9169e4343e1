/*
 * Button handler that sets heart and MP of every saved character to their maximums.
 */
using UnityEngine;

namespace Game{
    public class DebugZenkai : MonoBehaviour {
        public void OnClick(){
            for (int i = 0; i < SaveData.Instance.Character.Length; i++) {
                SaveData.CharacterStatus item = SaveData.Instance.Character[i];
                item.Heart = item.MaxHeart;
                item.Mp = item.MaxMp;
            }
        }
    }
}
