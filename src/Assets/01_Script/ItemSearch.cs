using UnityEngine;

namespace Game
{
    public class ItemSearch : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnTriggerExit2D(Collider2D col)
        {
            SearchPopup s = col.gameObject.GetComponent<SearchPopup>();
            //対象か判定する
            if (s)
            {
                s.HideExclamation();
            }
        }

    }
}
