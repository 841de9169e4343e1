/*
 * Runs a three-step naming dialog, one character at a time, then a confirmation listing all three
 * before the names are written to SaveData. Open resets to the first character. OnEnter and
 * OnCancel store the field's text before stepping forward or back, and UpdateUi redraws the
 * controls for the current index. OnConformEnter commits the names, hides each child and sets
 * IsEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Game
{
    public class NameInput : SingletonMonoBehaviour<NameInput>
    {
        /// <summary>
        /// Working names, indexed like CharacterIcons and SaveData.Character. Edits stay here until
        /// OnConformEnter, and Open does not reset them.
        /// </summary>
        private string[] names = new string[3] { "ゆうき", "とものぶ", "あい" };
        public GameObject Background;
        public GameObject NameInputDialog;
        public Image Character;
        public InputField Name;
        public MyButton Cancel;
        public MyButton Enter;

        public GameObject ConformDialog;
        public GameObject[] ConformCharacters;

        int character = 0;

        public bool IsEnd = true;

        private void UpdateUi(int character)
        {
            Character.sprite = PrefabManager.Instance.CharacterIcons[character];
            Name.text = names[character];
            // There is no back button on the first character. The Enter label changes on the last
            // one (index 2), since Enter there opens the confirmation.
            Cancel.gameObject.SetActive(character != 0);
            Enter.transform.GetChild(0).GetComponent<Text>().text = character == 2 ? "決定" : "次へ";
        }
        
        public void OnCancel()
        {
            // An empty name blocks stepping back as well as forward, so an empty entry is never
            // stored.
            if (string.IsNullOrEmpty(Name.text))
            {
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("１文字以上の名前をつけてください");
                return;
            }
            names[character] = Name.text;
            if (1 <= character)
            {
                character--;
                UpdateUi(character);
            }
        }

        public void OnEnter()
        {
            if (string.IsNullOrEmpty(Name.text))
            {
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("１文字以上の名前をつけてください");
                return;
            }
            names[character] = Name.text;
            if (character < 2)
            {
                character++;
                UpdateUi(character);
            }
            else
            {
                ConformDialog.gameObject.SetActive(true);
                // Index i reads names and CharacterIcons, so ConformCharacters must not outnumber
                // them. Child 0 holds the icon and child 1 the name label.
                for (int i = 0; i < ConformCharacters.Length; i++)
                {
                    ConformCharacters[i].transform.GetChild(0).GetComponent<Image>().sprite = PrefabManager.Instance.CharacterIcons[i];
                    ConformCharacters[i].transform.GetChild(1).GetComponent<Text>().text = names[i];
                }
            }
        }

        public void OnConformCancel()
        {
            ConformDialog.gameObject.SetActive(false);
        }

        public void OnConformEnter()
        {
            for (int i = 0; i < names.Length; i++)
            {
                SaveData.Instance.Character[i].Name = names[i];
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
                IsEnd = true;
            }
        }

        public void Open()
        {
            IsEnd = false;
            Background.SetActive(true);
            NameInputDialog.SetActive(true);
            ConformDialog.SetActive(false);

            character = 0;
            UpdateUi(character);
        }
    }
}
