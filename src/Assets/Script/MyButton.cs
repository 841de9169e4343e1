/*
 * A clickable Image that runs OnClick while enabled and can hold a selected state, shown by
 * swapping its sprite. When onPointerDownChangeSelect is set, each press toggles the selection
 * before the click fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game
{
    /// <summary>選択状態を持つボタン（Imageに付ける）</summary>
    public class MyButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        /// <summary>通常時の画像</summary>
        public Sprite defaultImage;
        /// <summary>選択時の画像</summary>
        public Sprite selectImage;
        /// <summary>色</summary>
        public Color defaultColor = Color.white;
        /// <summary>押したときに選択状態を切り替えるか</summary>
        public bool onPointerDownChangeSelect;
        /// <summary>押せるか（falseならOnClickしない）</summary>
        public bool enable = true;
        /// <summary>クリック時の処理</summary>
        public UnityEvent OnClick = new UnityEvent();
        /// <summary>ボタンに持たせる値</summary>
        public string Value;

        [SerializeField]
        bool _select;

        /// <summary>選択状態（見た目も変わる）</summary>
        public bool Select
        {
            get { return _select; }
            set
            {
                _select = value;
                // Setting Select redraws at once, even when the value is unchanged. Writing
                // _select directly, as serialization does, does not redraw.
                UpdateImage();
            }
        }

        void UpdateImage()
        {
            Image image = GetComponent<Image>();
            Sprite sprite = _select ? selectImage : defaultImage;
            // If the state has no sprite, the current sprite stays, but the colour is always reset
            // to defaultColor.
            if (sprite)
            {
                image.sprite = sprite;
            }
            image.color = defaultColor;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // With enable set to false, a press neither toggles the selection nor clicks.
            if (enable && onPointerDownChangeSelect)
            {
                Select = !Select;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (enable)
            {
                OnClick.Invoke();
            }
        }
    }
}
