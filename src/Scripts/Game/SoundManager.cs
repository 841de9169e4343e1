/*
 * Plays background music and sound effects loaded from Resources. Effect clips are cached by name
 * in a static dictionary, which Awake fills and PlaySe(Se) extends on demand. Each effect plays on
 * the first idle source in a pool, either at once or after a delay run as a coroutine. Background
 * music uses one looping source: PlayBgm switches at once, while PlayBgmFade runs a single fade
 * coroutine that ramps the old track down and the new one up. _bgm holds the target track, so a
 * repeated request for that track does nothing.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game
{

    public class SoundManager : SingletonMonoBehaviour<SoundManager>
    {
        /// <summary>BGM（Resources/audio/bgm のファイル名）</summary>
        public enum Bgm
        {
            None = 0,
            タイトル,
            洋館外観,
            バトル雑魚,
            バトルボス,
            エンディング,
        }

        /// <summary>効果音（Resources/audio/se のファイル名）。None は何も鳴らさない</summary>
        public enum Se
        {
            None = 0,
            いたわる,
            かんしゃく,
            ひらりとかわした,
            まわりこまれた,
            アイテムを使った,
            カギ外れる,
            カマ,
            ダメージ,
            バトル勝利,
            パネルボタン,
            ミス,
            レベルアップ,
            床がぬける,
            攻撃プレイヤー,
            敵ジャンプ,
            正解,
            水をそそぐ,
            身をまもる,
            逃げる,
            雪をガソリンで溶かす,
        }

        /// <summary>インスペクターで選択する効果音</summary>
        [Serializable]
        public class SeEnum : EnumString<Se> { }

        /// <summary>音量を調整するミキサー（MasterVolume, BgmVolume, SeVolume）</summary>
        public AudioMixer AudioMixer;

        [SerializeField]
        AudioSource _bgmSource;

        [SerializeField]
        List<AudioSource> _seSourceList;

        // 効果音リスト
        static Dictionary<string, AudioClip> _seDic;
  
        void Awake()
        {
            base.Awake();
            // _seDic is static, so only the first SoundManager to wake loads the clips, and later
            // instances reuse it.
            if (_seDic == null)
            {
                _seDic = new Dictionary<string, AudioClip>();
                AudioClip[] clips = Resources.LoadAll<AudioClip>("audio/se");
                foreach (AudioClip c in clips)
                {
                    // The keys are clip file names, which is how PlaySe(Se) looks clips up through
                    // Se.ToString().
                    _seDic[c.name] = c;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        List<bool> seWait = new List<bool>();

        public void PlaySe(string name, float delayTime = 0 )
        {
            if (delayTime == 0)
            {
                // Only the first source that is not playing is used; if every source is busy, the
                // effect is dropped without notice.
                foreach (AudioSource s in _seSourceList)
                {
                    if (!s.isPlaying)
                    {
                        s.PlayOneShot(_seDic[name]);
                        break;
                    }
                }
            }
            else
            {
                // The delayed path picks its source only when the delay ends, so a source that is
                // free now may be busy by then.
                StartCoroutine(_PlaySe(name, delayTime));
            }
        }

        IEnumerator _PlaySe( string name, float delayTime )
        {
            seWait.Add(true);
            yield return new WaitForSeconds(delayTime);
            seWait.RemoveAt(0);
            foreach (AudioSource s in _seSourceList)
            {
                if (!s.isPlaying)
                {
                    s.PlayOneShot(_seDic[name]);
                    break;
                }
            }
        }

        /// <summary>
        /// True while any effect source is sounding; delayed effects that are still waiting are not
        /// counted.
        /// </summary>
        public bool IsPlaySe()
        {
            foreach (AudioSource s in _seSourceList)
            {
                if (s.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>効果音を鳴らす</summary>
        /// <param name="se">効果音（None なら鳴らさない）</param>
        /// <param name="delay">鳴らすまでの秒数</param>
        /// <param name="channel">未使用（呼び出し元はすべて0）</param>
        public void PlaySe(Se se, float delay = 0f, int channel = 0)
        {
            if (se == Se.None)
            {
                return;
            }
            string name = se.ToString();
            // An effect not found by Awake is loaded by name on first use and cached, so later
            // calls skip Resources.Load.
            if (!_seDic.ContainsKey(name))
            {
                _seDic[name] = Resources.Load<AudioClip>("audio/se/" + name);
            }
            PlaySe(name, delay);
        }

        /// <summary>鳴っている効果音を止める</summary>
        public void StopSe()
        {
            foreach (AudioSource s in _seSourceList)
            {
                s.Stop();
            }
        }

        // 再生中（フェード先）のBGM
        Bgm _bgm;

        // BGMのフェード処理
        Coroutine _bgmFade;

        /// <summary>BGMをすぐに再生する（ループ）</summary>
        public void PlayBgm(Bgm bgm)
        {
            // A running fade is cancelled first, so it cannot go on changing the volume or swap
            // the clip after this immediate switch.
            if (_bgmFade != null)
            {
                StopCoroutine(_bgmFade);
                _bgmFade = null;
            }
            _bgm = bgm;
            _bgmSource.Stop();
            // Full volume is restored because a cancelled fade may have left it partway.
            _bgmSource.volume = 1f;
            if (bgm == Bgm.None)
            {
                return;
            }
            _bgmSource.clip = Resources.Load<AudioClip>("audio/bgm/" + bgm);
            _bgmSource.loop = true;
            _bgmSource.Play();
        }

        /// <summary>今のBGMをフェードアウトして、次のBGMをフェードインする。同じBGMなら何もしない</summary>
        public void PlayBgmFade(Bgm bgm, float fadeTime = 0.5f)
        {
            // The comparison is against the target of any fade still running, not the track being
            // heard, so asking again for the track being faded to does not restart the fade.
            if (_bgm == bgm)
            {
                return;
            }
            _bgm = bgm;
            if (_bgmFade != null)
            {
                // The old fade stops mid-ramp, and the new one fades out from whatever volume it
                // left.
                StopCoroutine(_bgmFade);
            }
            _bgmFade = StartCoroutine(_FadeBgm(bgm, fadeTime));
        }

        /// <summary>BGMをフェードアウトして止める</summary>
        public void StopBgmFade(float fadeTime = 0.5f)
        {
            PlayBgmFade(Bgm.None, fadeTime);
        }

        IEnumerator _FadeBgm(Bgm bgm, float fadeTime)
        {
            // フェードアウト
            if (_bgmSource.isPlaying)
            {
                // The fade-out starts from the current volume, so an interrupted fade-in still
                // goes down smoothly: with start 0.6 and fadeTime 0.5, the volume is 0.3 at t
                // 0.25.
                float start = _bgmSource.volume;
                for (float t = 0f; t < fadeTime; t += Time.deltaTime)
                {
                    _bgmSource.volume = start * (1f - t / fadeTime);
                    yield return null;
                }
            }
            // The source is stopped even if nothing was playing, and the volume is set to 0 so the
            // fade-in starts silent; with fadeTime 0 neither loop runs and the switch happens in
            // the first step.
            _bgmSource.Stop();
            _bgmSource.volume = 0f;
            if (bgm != Bgm.None)
            {
                // フェードイン
                _bgmSource.clip = Resources.Load<AudioClip>("audio/bgm/" + bgm);
                _bgmSource.loop = true;
                _bgmSource.Play();
                // The ramp is linear: at t 0.25 of 0.5 s the volume is 0.5. The loop exits before
                // reaching 1, so the volume is set to 1 after it.
                for (float t = 0f; t < fadeTime; t += Time.deltaTime)
                {
                    _bgmSource.volume = t / fadeTime;
                    yield return null;
                }
                _bgmSource.volume = 1f;
            }
            // This line is reached only when the fade finishes; a stopped fade never gets here,
            // and PlayBgm or PlayBgmFade resets the field instead.
            _bgmFade = null;
        }
    }

}
