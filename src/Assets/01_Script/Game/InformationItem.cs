/*
 * Drives one entry in an information list from its saved state. Start parses the entry's id from
 * the text of its second child, so that label must match an InformationId name exactly or
 * Enum.Parse throws. UpdateButton hides entries that haven't happened, greys completed ones, and
 * shows the first child's new badge only in the happened state. Clicking passes the id to
 * Information and then refreshes the entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class InformationItem : MonoBehaviour
    {
        #region Property
        private Information.InformationId id;
        public Information.InformationId title => id;
        public Text text => transform.GetChild(1).GetComponent<Text>();
        public Image newImage => transform.GetChild(0).GetComponent<Image>();
        #endregion

        #region UnityMethod
        // Use this for initialization
        private void Start()
        {
            // Runs once, so later changes to the label text don't change the id.
            id = (Information.InformationId)System.Enum.Parse(typeof(Information.InformationId), text.text);
            UpdateButton();
        }
        #endregion

        #region PublicMethod
        public void UpdateButton()
        {
            gameObject.SetActive(IsHappen());
            if(IsComplete())
            {
                // Half-intensity grey marks a completed entry. The same colour is copied to this
                // object's Image below so it shows at once.
                GetComponent<MyButton>().defaultColor = new Color(0.5f, 0.5f, 0.5f);
            }
            else
            {
                GetComponent<MyButton>().defaultColor = new Color(1f, 1f, 1f);
            }
            newImage.enabled = SaveData.Instance.GetInformationState(title) == SaveData.InformationState.happened;
            GetComponent<Image>().color = GetComponent<MyButton>().defaultColor;
        }

        public void OnItemClick()
        {
            Information.Instance.OnClickItem(title);
            UpdateButton();
        }

        public bool IsComplete()
        {
            return SaveData.Instance.GetInformationState(title) == SaveData.InformationState.end;
        }

        public bool IsHappen()
        {
            return SaveData.Instance.GetInformationState(title) != SaveData.InformationState.noHappened;
        }
        #endregion
    }
}
