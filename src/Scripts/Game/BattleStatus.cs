/*
 * Draws one status row per party member during battle and moves a selection cursor beside one of
 * them. UpdateUi fills row i from SaveData character i and BattleController status-change entry i,
 * so the rows must not outnumber either array. Show and ShowCursor reset the cursor's sliding
 * offset, and Show also refreshes every row. LateUpdate then places the cursor each frame from
 * CursorPosition and the current offset.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Game{
    public class BattleStatus : MonoBehaviour {
        public Transform Content;
        public Image Cursor;

        /// <summary>
        /// Row index the cursor points at; any value outside 0 to 2 makes LateUpdate hide the
        /// cursor.
        /// </summary>
        public int CursorPosition;

        /// <summary>
        /// Horizontal slide offset of the cursor, kept within (-32, 0] by LateUpdate.
        /// </summary>
        public float CursorMoveX;

        /// <summary>
        /// Base cursor X, taken as the width (sizeDelta.x) of the first row, so the cursor sits at
        /// its right edge.
        /// </summary>
        public float CursorStartX{
            get{
                RectTransform r = Content.GetChild(0).GetComponent<RectTransform>();
                return r.sizeDelta.x;
            }
        }

        public void UpdateUi(){
            for (int i = 0; i < Content.childCount; i++) {
                SaveData.CharacterStatus status = SaveData.Instance.Character[i];
                Content.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = status.Name;
                Content.GetChild(i).GetChild(0).GetChild(1).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", status.Heart, status.MaxHeart);
                Content.GetChild(i).GetChild(0).GetChild(2).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", status.Mp, status.MaxMp);
                BattleController.StatusChange statusChange = SingletonMonoBehaviour<BattleController>.Instance.statusChange[i];
                // One mark per effect whose timer is above zero, joined in this fixed order; with
                // no active effects the text is empty.
                Content.GetChild(i).GetChild(0).GetChild(3).GetComponent<Text>().text = string.Empty + (0 < statusChange.熱血Time ? "熱" : string.Empty) + (0 < statusChange.根性Time ? "根" : string.Empty) + (0 < statusChange.努力Time ? "努" : string.Empty) +
                    (0 < statusChange.応援Time ? "応" : string.Empty) + (0 < statusChange.混乱Time ? "混" : string.Empty) + (0 < statusChange.睡眠Time ? "眠" : string.Empty) + (0 < statusChange.封印Time ? "封" : string.Empty);

                // Hearts at or below zero give red, under 30% of max gives orange, otherwise
                // white; e.g. Heart 2 of 10 gives 0.2, which is orange.
                Color color;
                if(status.Heart <= 0){
                    color = new Color(1f, 0f, 0f);
                }else if((float)status.Heart / (float)status.MaxHeart < 0.3f){
                    color = new Color(1f, 0.5f, 0f);
                }else{
                    color = new Color(1f, 1f, 1f);
                }

                // The same tint goes on the row background and on all four texts.
                Content.GetChild(i).GetComponent<Image>().color = color;
                Content.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().color = color;
                Content.GetChild(i).GetChild(0).GetChild(1).GetComponent<Text>().color = color;
                Content.GetChild(i).GetChild(0).GetChild(2).GetComponent<Text>().color = color;
                Content.GetChild(i).GetChild(0).GetChild(3).GetComponent<Text>().color = color;
            }
        }

        public void Show(bool flag){
            CursorMoveX = 0f;
            gameObject.SetActive(flag);
            UpdateUi();
        }

        public void ShowCursor(bool flag){
            CursorMoveX = 0f;
            Cursor.gameObject.SetActive(flag);
        }

        private void LateUpdate(){
            if (0 <= CursorPosition && CursorPosition < 3) {
                // Slides left at 64 units per second, and the modulo wraps it; float % keeps the
                // sign, so -31.5 minus a 1/60 s step (about -32.57) becomes about -0.57, snapping
                // back to the start roughly every half second.
                CursorMoveX -= 64f * Time.deltaTime;
                CursorMoveX %= 32f;
                RectTransform cur = Cursor.rectTransform;
                RectTransform child = Content.GetChild(CursorPosition).GetComponent<RectTransform>();
                Vector2 pos = cur.anchoredPosition;
                pos.x = CursorStartX + CursorMoveX;
                // Y follows the chosen row; only X is animated.
                pos.y = child.anchoredPosition.y;
                cur.anchoredPosition = pos;
            }else{
                Cursor.gameObject.SetActive(false);
            }
        }
    }
}
