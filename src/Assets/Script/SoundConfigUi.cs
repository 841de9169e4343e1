/*
 * A volume dialog whose first child is the window. Opening refreshes the three level labels, and
 * closing hides the window and saves the config. Each up or down handler moves one volume in
 * ConfigData by one step within range, then redraws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>音量設定ダイアログ（子0がウィンドウ）</summary>
    public class SoundConfigUi : SingletonMonoBehaviour<SoundConfigUi>
    {
        // 音量（ミキサーのdB）の範囲と1段階の幅
        const int MinVolume = -80;
        const int MaxVolume = 0;
        const int Step = 8;

        /// <summary>音量の段階（0～10）の表示</summary>
        public Text MasterVolumeText;
        public Text BgmVolumeText;
        public Text SeVolumeText;

        /// <summary>開く・閉じる（閉じるときに設定を保存する）</summary>
        public void Show(bool flag)
        {
            if (flag)
            {
                UpdateUi();
            }
            // On opening, the labels are filled before the window shows; on closing, the save
            // happens after the window hides.
            transform.GetChild(0).gameObject.SetActive(flag);
            if (!flag)
            {
                GameData.Instance.SaveConfig();
            }
        }

        void UpdateUi()
        {
            MasterVolumeText.text = GetLevel(ConfigData.Instance.masterVolume).ToString();
            BgmVolumeText.text = GetLevel(ConfigData.Instance.bgmVolume).ToString();
            SeVolumeText.text = GetLevel(ConfigData.Instance.seVolume).ToString();
        }

        int GetLevel(int volume)
        {
            // Maps dB to a level: -80 gives 0, -40 gives 5 and 0 gives 10. A value off the 8 dB
            // grid rounds toward zero, so -44 gives 36 / 8 = 4.
            return (volume - MinVolume) / Step;
        }

        int Add(int volume, int add)
        {
            // Clamping holds every volume inside -80 to 0. Pressing Up at 0 stays at 0, and an
            // off-grid value ends exactly on the limit, so -4 plus 8 becomes 0.
            return Mathf.Clamp(volume + add, MinVolume, MaxVolume);
        }

        public void OnMasterVolumeUp()
        {
            ConfigData.Instance.masterVolume = Add(ConfigData.Instance.masterVolume, Step);
            UpdateUi();
        }

        public void OnMasterVolumeDown()
        {
            ConfigData.Instance.masterVolume = Add(ConfigData.Instance.masterVolume, -Step);
            UpdateUi();
        }

        public void OnBgmVolumeUp()
        {
            ConfigData.Instance.bgmVolume = Add(ConfigData.Instance.bgmVolume, Step);
            UpdateUi();
        }

        public void OnBgmVolumeDown()
        {
            ConfigData.Instance.bgmVolume = Add(ConfigData.Instance.bgmVolume, -Step);
            UpdateUi();
        }

        public void OnSeVolumeUp()
        {
            ConfigData.Instance.seVolume = Add(ConfigData.Instance.seVolume, Step);
            UpdateUi();
        }

        public void OnSeVolumeDown()
        {
            ConfigData.Instance.seVolume = Add(ConfigData.Instance.seVolume, -Step);
            UpdateUi();
        }
    }
}
