/*
 * A touch button that swaps sprite and tint between pressed and released looks and plays a sound
 * effect on press. It builds on MyTouchObject's shared touch record. IsActive gates both event
 * handling and Update. SetActive shows or hides the Image, and when turning on from off it clears
 * the record's press and one-frame flags and restores the released look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game
{
    [ExecuteInEditMode]
    public class MyTouchButton : MyTouchObject
    {
        public Sprite downImage = null;
        public Sprite upImage = null;
        public Color downColor = new Color(1,1,1,1);
        public Color upColor = new Color(1, 1, 1, 1);

        public SoundManager.SeEnum downSe;
        
        Image _sp;

        public bool IsActive = false;

        void Awake()
        {
            _sp = GetComponent<Image>();
            _sp.sprite = upImage;
            _sp.color = upColor;
            IsActive = true;
        }

        protected override void Update()
        {
            if (!IsActive) return;
            
            base.Update();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!IsActive) return;
            base.OnPointerDown(eventData);
            _sp.sprite = downImage;
            _sp.color = downColor;
            // downSe is stored as SeEnum and cast to SoundManager.Se for playback.
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe((SoundManager.Se)downSe);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (!IsActive) return;
            base.OnPointerUp(eventData);
            _sp.sprite = upImage;
            _sp.color = upColor;
        }

        public void SetActive(bool flag)
        {
            if(flag && !IsActive)
            {
                Initialize();
                _sp.sprite = upImage;
                _sp.color = upColor;
            }
            IsActive = flag;
            _sp.enabled = flag;
        }
    }
}
