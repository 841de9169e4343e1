/*
 * A serializable settings record for volumes, frame rate, key layouts and integer flags. Each
 * constructed instance replaces the static Instance, so the most recently created record wins. The
 * underscore fields hold raw values with no side effects. The property setters also push each
 * value to SoundManager's AudioMixer or to Application.targetFrameRate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    [System.Serializable]
    public class ConfigData
    {
        public static ConfigData Instance;

        public KeyConfig[] KeyConfigs;

        public int _masterVolume;
        public int _bgmVolume;
        public int _seVolume;
        /// <summary>
        /// Frame rate defaults to 60 until it is set or loaded.
        /// </summary>
        public int _fps = 60;

        [System.Serializable]
        public class KeyConfig
        {
            public Vector3 Position;
            public Vector3 Scale;
        }

        public Dictionary<string, int> flags = new Dictionary<string, int>();

        public int masterVolume
        {
            get { return _masterVolume; }

            set
            {
                _masterVolume = value;
                // The integer goes to the exposed mixer parameter unchanged, with no conversion.
                SoundManager.Instance.AudioMixer.SetFloat("MasterVolume", value);
            }
        }

        public int bgmVolume
        {
            get { return _bgmVolume; }
            set
            {
                _bgmVolume = value;
                SoundManager.Instance.AudioMixer.SetFloat("BgmVolume", value);
            }
        }

        public int seVolume
        {
            get { return _seVolume; }
            set
            {
                _seVolume = value;
                SoundManager.Instance.AudioMixer.SetFloat("SeVolume", value);
            }
        }

        public int fps
        {
            get { return _fps; }
            set
            {
                _fps = value;
                Application.targetFrameRate = fps;
            }
        }

        public ConfigData()
        {
            Instance = this;
        }

        /// <summary>
        /// Re-assigns each raw field through its setter, applying loaded values to the mixer and
        /// frame rate.
        /// </summary>
        public void UpdateConfig()
        {
            masterVolume = _masterVolume;
            bgmVolume = _bgmVolume;
            seVolume = _seVolume;
            fps = _fps;
        }

        /// <summary>
        /// フラグをオンにする.
        /// </summary>
        /// <param name="flagId">Flag identifier.</param>
        public void SetFlag(string flagId, bool flag)
        {
            // Flags are stored as 1 or 0; a new id is inserted and an existing one is overwritten.
            if (!flags.ContainsKey(flagId))
            {
                flags.Add(flagId, flag ? 1 : 0);
            }
            else
            {
                flags[flagId] = (flag ? 1 : 0);
            }
        }

        /// <summary>
        /// フラグを取得する.
        /// </summary>
        /// <returns><c>true</c>, if flag was ised, <c>false</c> otherwise.</returns>
        /// <param name="flagId">Flag identifier.</param>
        public bool IsFlag(string flagId)
        {
            // Reading an unknown flag inserts it as 0, so the query adds an entry and returns
            // false.
            if (!flags.ContainsKey(flagId))
            {
                flags.Add(flagId + "", 0);
            }
            return flags[flagId + ""] != 0;
        }
    }
}
