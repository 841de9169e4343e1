/*
 * Drives an in-game memo window that lists one entry per InformationId and shows a detail panel
 * for the chosen entry. Initialize fills the content list from the saved states, Open pauses the
 * game, refreshes every entry's button and shows the window, and Close hides it and unpauses.
 * OnClickItem writes the detail panel and moves the entry's saved state forward. Onとじる closes the
 * detail panel first if it is showing, otherwise the whole window. Initialize must run before
 * Open, since Open and Onとじる walk the children that Initialize creates.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class Information : SingletonMonoBehaviour<Information>
    {
        /// <summary>
        /// Initialize turns the loop index into an id by casting, so the values must stay numbered
        /// 0 to N-1 in order; each name's ToString is also the text shown in the list and as the
        /// detail title.
        /// </summary>
        public enum InformationId
        {
            情報について,
            移動方法,
            調べる,
            城の外へ,
            料理の手伝い,
            スコップはどこ,
            メイドに変装,
            宿題,
            執事の部屋,
            衣裳部屋,
            変装,
            隠し通路,
            厚底の靴のお礼,
            かくれんぼ,
            牢屋のおじいさん,
            伝説の装備,
            占い師の姉はどこ,
            女王の石像,
            教会,
        };

        /// <summary>
        /// インスペクター設定値
        /// </summary>
        public GameObject informationItemPrefab;
        /// <summary>
        /// Every child of this object is treated as an InformationItem by Open and Onとじる.
        /// </summary>
        public GameObject content;

        public GameObject detailInfo;
        
        public Text detailTitleText;
        public Text detailText;
        public Image image;
        public ScrollRect scrollRect;

        public void Initialize()
        {
            // Three passes set the list order: never-happened ids in enum order, then happened or
            // happenedLook ids in informationHappenedOrder, then ended ids in that same order; for
            // example ids 1 noHappened, 3 happened and 0 end, with order list [3, 0], give the
            // list 1, 3, 0.
            for (int i = 0; i < System.Enum.GetNames(typeof(InformationId)).Length; i++)
            {
                SaveData.InformationState state = SaveData.Instance.GetInformationState((InformationId)i);
                if(state == SaveData.InformationState.noHappened)
                {
                    var obj = Instantiate(informationItemPrefab);
                    obj.transform.SetParent(content.transform, false);
                    obj.GetComponent<InformationItem>().text.text = ((InformationId)i).ToString();
                }
            }

            // An id with a happened or end state that is missing from informationHappenedOrder
            // gets no entry.
            foreach (InformationId id in SaveData.Instance.informationHappenedOrder)
            {
                SaveData.InformationState state = SaveData.Instance.GetInformationState(id);
                if (state == SaveData.InformationState.happened ||
                    state == SaveData.InformationState.happenedLook)
                {
                    var obj = Instantiate(informationItemPrefab);
                    obj.transform.SetParent(content.transform, false);
                    obj.GetComponent<InformationItem>().text.text = id.ToString();
                }
            }

            foreach (InformationId id in SaveData.Instance.informationHappenedOrder)
            {
                SaveData.InformationState state = SaveData.Instance.GetInformationState(id);
                if (state == SaveData.InformationState.end)
                {
                    var obj = Instantiate(informationItemPrefab);
                    obj.transform.SetParent(content.transform, false);
                    obj.GetComponent<InformationItem>().text.text = id.ToString();
                }
            }
        }

        public void Open()
        {
            PauseManager.Instance.pausing = true;

            foreach(Transform child in content.transform)
            {
                child.GetComponent<InformationItem>().UpdateButton();
            }

            MyCommon.ShowWindow(transform);
        }

        public void Close()
        {
            // The pause flag clears only in the tween's OnComplete, so the game stays paused until
            // the hide animation has finished.
            MyCommon.HideWindow(transform).OnComplete(() => 
            {
                PauseManager.Instance.pausing = false;
            });
        }

        public void Onとじる()
        {
            // The button refresh after closing the detail panel lets the list pick up any state
            // change made by OnClickItem.
            if(detailInfo.activeSelf)
            {
                MyCommon.HideWindow(detailInfo.transform);
                foreach (Transform child in content.transform)
                {
                    child.GetComponent<InformationItem>().UpdateButton();
                }
            }
            else
            {
                Close();
            }
        }

        public void OnClickItem(InformationId id)
        {
            // スクロールを先頭に戻す
            scrollRect.verticalNormalizedPosition = 1f;
            detailTitleText.text = id.ToString();
            // Hidden on every click so a previous tutorial image does not linger; only the cases
            // with a picture turn it back on.
            image.gameObject.SetActive(false);

            // 終了済みなら状態を更新しない
            if (SaveData.Instance.GetInformationState(id) != SaveData.InformationState.end)
            {
                // Ended entries keep end; any other state becomes happenedLook, and the three
                // cases below then move straight on to end.
                SaveData.Instance.SetInformationState(id, SaveData.InformationState.happenedLook);
            }

            switch (id)
            {
                case InformationId.情報について:
                    detailText.text = MyCommon.GetGameText("ここにはやりかけのことや終わったことをメモしていくわ\n" +
                        "内容もちょくちょく【書き換え】ているから、【悩んだら】確認してみるといいわ");
                    SaveData.Instance.SetInformationState(id, SaveData.InformationState.end);
                    break;
                case InformationId.移動方法:
                    detailText.text = MyCommon.GetGameText("画面のどこでもいいからスワイプすると移動するわ\n" +
                        "スワイプの移動量によって進むスピードが変化するわよ！");
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Information/tutorial_move");
                    SaveData.Instance.SetInformationState(id, SaveData.InformationState.end);
                    break;
                case InformationId.調べる:
                    detailText.text = MyCommon.GetGameText("！や人がいるところで【調べる】ボタンを押下すると調べたり話しかけたりできるわ\n" +
                        "複数対象がある場合、移動せずにそのまま【調べる】ボタンを押下すれば順番に調べていくわよ");
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Information/tutorial_search");
                    SaveData.Instance.SetInformationState(id, SaveData.InformationState.end);
                    break;
                // Any other id shows an empty body but still keeps the happenedLook state set
                // above.
                default:
                    detailText.text = string.Empty;
                    break;
            }

            MyCommon.ShowWindow(detailInfo.transform);
        }
    }
}
