/*
 * Draws a full-screen overlay from a 1x1 texture and animates its alpha to fade the screen in or
 * out. Awake stores the component in a static instance. The static StartAlphaFade sets up that
 * instance with start and target colors, start and end times and a finish callback. Each OnGUI
 * pass interpolates the alpha, and once the end time passes it applies the target color, clears
 * the fading flag and runs the callback. StartAlphaFadeEnumerator wraps a fade for coroutines by
 * yielding until the flag clears.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Game{
    public class Fade : MonoBehaviour {

        /// <summary>
        /// The last Fade to run init; all static calls drive this one overlay.
        /// </summary>
        static Fade instance;

        public Texture2D m_FadeTexture;
        public GUIStyle m_BackgroundStyle = new GUIStyle();
        public Color m_StartScreenOverlayColor = new Color(0.0f,0.0f,0.0f,0.0f);
        public Color m_TargetScreenOverlayColor = new Color(0.0f,0.0f,0.0f,0.0f);
        

        /// <summary>
        /// Lower GUI depth draws on top, so -1000 keeps the overlay above other OnGUI drawing.
        /// </summary>
        public int m_FadeGUIDepth = -1000;
        
        public Action m_OnFadeFinish;

        public bool _isFade = false;
        
        public float m_EndTime;
        public float m_StartTime;

        public const float defalutFadeDuration = 0.4f;
        public const float defalutFadeDelay = 0f;

        void Awake()
        {
            init();
        }

        public void init () {
            instance = this;

            // One pixel stretched across the screen by GUI.Label; its color is the overlay color.
            m_FadeTexture = new Texture2D(1,1);

            m_BackgroundStyle.normal.background = m_FadeTexture;

            SetScreenOverlayColor (new Color(0.0f,0.0f,0.0f,0.0f));
        }
        

        void OnGUI()
        {
            if (IsFade ()) {
                if (Time.time < m_EndTime) {
                    // Normalized progress: with start 10, end 10.4 and time 10.1, t is 0.25, so
                    // alpha moves a quarter of the way to the target. Only alpha animates; RGB
                    // comes from the start color.
                    float time = (Time.time - m_StartTime)/(m_EndTime - m_StartTime);
                    Color color = m_StartScreenOverlayColor;
                    color.a = Mathf.Lerp (instance.m_StartScreenOverlayColor.a, instance.m_TargetScreenOverlayColor.a, time);
                    SetScreenOverlayColor (color);
                } else {
                    SetScreenOverlayColor (m_TargetScreenOverlayColor);
                    _isFade = false;
                    if (m_OnFadeFinish != null) {
                        // The callback runs after the flag is cleared, so it may start a new fade;
                        // in that case the callback that new fade stored must not be wiped.
                        m_OnFadeFinish ();
                        // フェード中にフェードされた場合には、フラグをクリアしない
                        if (!IsFade ()) {
                            m_OnFadeFinish = null;
                        }
                    }

                }
            }
            GUI.depth = m_FadeGUIDepth;
            // Drawn on every GUI pass, even when not fading, so a finished fade-out keeps the
            // screen covered.
            GUI.Label(new Rect(-10, -10, Screen.width+10, Screen.height+10), m_FadeTexture, instance.m_BackgroundStyle);
            
        }


        static void SetScreenOverlayColor(Color newScreenOverlayColor)
        {
            instance.m_FadeTexture.SetPixel(0, 0, newScreenOverlayColor);
            // Apply uploads the changed pixel; without it the drawn texture would not change.
            instance.m_FadeTexture.Apply();
        }

        public static void StartAlphaFade (Color newScreenOverlayColor, bool isFadeIn, Action OnFadeFinish = null, float fadeDuration = defalutFadeDuration)
        {
            // A zero or negative duration jumps straight to the end and calls the callback at
            // once; a fade-in then ends fully transparent whatever color was given.
            if (fadeDuration <= 0) {
                if (isFadeIn) {
                    SetScreenOverlayColor (new Color(0,0,0,0));
                } else {
                    SetScreenOverlayColor (newScreenOverlayColor);
                }
                instance._isFade = false;
                if (OnFadeFinish != null) {
                    OnFadeFinish();
                }
                return ;
            }

            instance.m_OnFadeFinish = OnFadeFinish;
            instance._isFade = true;
            instance.m_EndTime = Time.time + fadeDuration;

            instance.m_StartTime = Time.time;

            // Fade-in runs from the given color to its transparent copy, and fade-out runs from
            // transparent up to the given color's alpha; a fade-out with opaque black goes from
            // alpha 0 to 1 over 0.4 seconds by default.
            if (isFadeIn) {
                instance.m_StartScreenOverlayColor = newScreenOverlayColor;

                instance.m_TargetScreenOverlayColor = newScreenOverlayColor;
                instance.m_TargetScreenOverlayColor.a = 0.0f;
                SetScreenOverlayColor (instance.m_StartScreenOverlayColor);
            }else {

                instance.m_StartScreenOverlayColor = newScreenOverlayColor;
                instance.m_StartScreenOverlayColor.a = 0.0f;

                instance.m_TargetScreenOverlayColor = newScreenOverlayColor;
                SetScreenOverlayColor (instance.m_StartScreenOverlayColor);
            }
        }

        public static IEnumerator StartAlphaFadeEnumerator (Color newScreenOverlayColor, bool isFadeIn, Action OnFadeFinish = null, float fadeDuration = defalutFadeDuration)
        {
            StartAlphaFade (newScreenOverlayColor, isFadeIn, OnFadeFinish, fadeDuration);

            // Yields one frame at a time; it ends immediately when there is no instance, because
            // IsFade then returns false.
            while (IsFade ()) {
                yield return null;
            }
        }

        public static bool IsFade()
        {
            if (instance != null) {
                return instance._isFade;
            }
            return false;
        }

	} 
}
