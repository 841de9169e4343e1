using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game
{

    public class MyAudio : SingletonMonoBehaviour<MyAudio>
    {
        [SerializeField]
        AudioSource _bgmSource;

        [SerializeField]
        List<AudioSource> _seSourceList;

        // 効果音リスト
        static Dictionary<string, AudioClip> _seDic;
  
        void Awake()
        {
            base.Awake();
            if (_seDic == null)
            {
                _seDic = new Dictionary<string, AudioClip>();
                AudioClip[] clips = Resources.LoadAll<AudioClip>("audio/se");
                foreach (AudioClip c in clips)
                {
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
    }

}
