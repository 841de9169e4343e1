/*
 * Runs a settings panel, the first child of this object, whose two frame-rate toggles read and
 * write ConfigData.Instance.fps. Open copies the stored rate into the toggles while _nowOpen is
 * set, so the change handlers those writes trigger update fps without showing a dialog. Close
 * hides the panel and saves the config. OnConfigButton hides the menu, status and panel while the
 * controller config is open, then restores them in its callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ConfigUi : SingletonMonoBehaviour<ConfigUi>
    {
        public Toggle fps30;
        public Toggle fps60;

        void Start()
        {
        }

        /// <summary>
        /// True only while Open sets the toggles, so user changes alone trigger explanatory
        /// messages.
        /// </summary>
        private bool _nowOpen;

        public void Open()
        {
            _nowOpen = true;

            fps30.isOn = (ConfigData.Instance.fps == 30);
            // Any value other than 30 selects fps60; for example, a stored 45 turns fps60 on.
            fps60.isOn = !(ConfigData.Instance.fps == 30);

            _nowOpen = false;
            this.transform.GetChild(0).gameObject.SetActive(true);
        }

        public void Close()
        {
            this.transform.GetChild(0).gameObject.SetActive(false);
            GameData.Instance.SaveConfig();
        }

        public void OnChangeFps30(bool flag)
        {
            // A call with false leaves fps unchanged, so only the toggle switched on decides the
            // rate.
            if (flag)
            {
                ConfigData.Instance.fps = 30;
            }
            if (!_nowOpen)
            {
                GameDialog.instance.ShowMessage("バッテリー消費は抑えられますが\n多少動きが荒くなることがあります");
            }
        }

        public void OnChangeFps60(bool flag)
        {
            if (flag)
            {
                ConfigData.Instance.fps = 60;
            }
            if (!_nowOpen)
            {
                GameDialog.instance.ShowMessage("動きがなめらかになりますが\n多少バッテリー消費が早くなることがあります");
            }
        }

        public void OnConfigButton()
        {
            Debug.Log("ボタン変更");
            Menu.Instance.transform.GetChild(0).gameObject.SetActive(false);
            MiniStatus.Instance.Show(false);
            this.transform.GetChild(0).gameObject.SetActive(false);
            // The callback re-shows the three objects hidden above once the controller config
            // closes.
            GameControllerManager.Instance.OpenConfig(() =>
            {
                Menu.Instance.transform.GetChild(0).gameObject.SetActive(true);
                MiniStatus.Instance.Show(true);
                this.transform.GetChild(0).gameObject.SetActive(true);
            });
        }
    }
}
