/*
 * Modal picker that lists characters and reports the one clicked to a callback. Choice activates
 * the panel, hides every character slot, and UpdateUi then shows one slot per requested id with
 * its face icon and either heart/MP or total attack/defense. A click passes the id behind that
 * slot, redraws so changes made by the callback show, and closes unless selectedHide is false.
 * Cancel reports -1 and always closes. Close clears the callback and ids, so UpdateUi does nothing
 * until the next Choice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game{
    public class ChoiceCharacter : SingletonMonoBehaviour<ChoiceCharacter> {
        public Text Title;

        public enum ShowParamater {
            HpAndMp,
            AttackAndDefense,
        }

        public delegate void ChoiceCallback(int characterId);

        public Transform Characters;

        /// <summary>
        /// Slot i shows character _characterIds[i]; null whenever the picker is closed.
        /// </summary>
        private int[] _characterIds;

        private ChoiceCallback _callback;
        private bool _selectedHide;

        private ShowParamater _show;

        /// <summary>
        /// A null characterIds means characters 0, 1 and 2; Characters needs at least as many
        /// children as ids.
        /// </summary>
        public void Choice(string title, ShowParamater show, int[] characterIds, ChoiceCallback callback, bool selectedHide = true){
            this._selectedHide = selectedHide;
            this._show = show;

            if(characterIds == null){
                characterIds = new int[] { 0, 1, 2 };
            }

            for (int i = 0; i < transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(true);
            }

            Title.text = title;
            _characterIds = characterIds;
            _callback = callback;

            // Hide every slot first so slots beyond the new id count stay hidden.
            for (int i = 0; i < Characters.childCount; i++) {
                Characters.GetChild(i).gameObject.SetActive(false);
            }
            UpdateUi();
        }

        public void UpdateUi(){
            if (_characterIds == null) {
                return;
            }
            for (int i = 0; i < _characterIds.Length; i++) {
                Transform child = Characters.GetChild(i);
                SaveData.CharacterStatus status = SaveData.Instance.Character[_characterIds[i]];
                child.gameObject.SetActive(true);
                child.GetChild(0).GetChild(0).GetComponent<Image>().sprite = SingletonMonoBehaviour<PrefabManager>.Instance.FaceIcons[_characterIds[i]];
                switch (_show){
                    case ShowParamater.HpAndMp:
                        child.GetChild(1).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", status.Heart, status.MaxHeart);
                        child.GetChild(2).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", status.Mp, status.MaxMp);
                        break;
                    case ShowParamater.AttackAndDefense:
                        child.GetChild(1).GetComponent<Text>().text = string.Format("攻 {0,3}", status.GetTotalAttack());
                        child.GetChild(2).GetComponent<Text>().text = string.Format("防 {0,3}", status.GetTotalDefense());
                        break;
                }
            }
        }

        public void OnClickCharacter(Transform chara){
            if(_callback != null){
                // The slot's sibling index selects the id, e.g. ids {2, 0} with the second slot
                // clicked gives 0.
                _callback(_characterIds[chara.transform.GetSiblingIndex()]);
                // Redraw after the callback so any change it made to the stats shows while the
                // picker stays open.
                UpdateUi();
            }
            if (_selectedHide) {
                Close();
            }
        }

        public void OnClickCancel(){
            if (_callback != null) {
                _callback(-1);
            }
            Close();
        }

        /// <summary>
        /// Hides every child of this object.
        /// </summary>
        public void Close(){
            for (int i = 0; i < transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            _callback = null;
            _characterIds = null;
        }
    }
}
