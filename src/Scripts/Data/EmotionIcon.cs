using UnityEngine;

namespace Game
{
    [ExecuteInEditMode]
    public class EmotionIcon : MyAnimationController
    {
        /// <summary>
        /// Each value from 0 up is the index of a three-sprite group in "pipo-emotionset", so
        /// inserting or reordering members changes which icon shows.
        /// </summary>
        public enum Id
        {

            /// <summary>
            /// None hides the renderer instead of looking up an animation.
            /// </summary>
            None = -1,

            ビックリ = 0,
            クエスチョン,
            ヒラメキ,
            音符,
            星,
            キラキラ,
            花,
            ハート,
            ハート割れ,
            照れ,
            イライラ,
            涙,
            モヤモヤ,
            三点リーダー,
            グチャグチャ,
            グルグル,
            寝る,
            ガイコツ,
            ヒラメキ２,
            岩,
            ドンヨリ,
            汗,
            汗汗,
            電球,
            炎,
            キラーン,
            悪だくみ,
            呪文,
            音符２,
            計算,
            コイン,
            肉,
            リンゴ,
            ケーキ,
            ビール,
            太陽,
            雲,
            雷,
            雨,
            雪,
            虹,
            バトル,
            時計,
            アゲアゲ,
            サゲサゲ,
            マル,
            バツ,
            ジャンケングー,
            ジャンケンチョキ,
            ジャンケンパー,
            数字０,
            数字１,
            数字２,
            数字３,
            数字４,
            数字５,
            数字６,
            数字７,
            数字８,
            数字９,
            上,
            下,
            左,
            右,
            上左,
            上右,
            下左,
            下右,
            チェック,
            チェック２,
            テキストCheck,
            テキストStart,
            テキストGoal,
            テキストExit,
            テキストPlayer,
            テキストEnemy,
            テキストBoss,
            テキストTarget,
            テキストItem,
            テキストTreasure,
            テキストCheck2,
            テキストStart2,
            テキストGoal2,
            テキストExit2,
            テキストPlayer2,
            テキストEnemy2,
            テキストBoss2,
            テキストTarget2,
            テキストItem2,
            テキストTreasure2,
            花マル,
            紙吹雪,
            当たり,
            眼差し,
            キス,
            流れ星,
            ナンダッテ,
            パチクリ,
            パッ,
            ムンク,
            点滅,
            罠,
            爆弾,
            ダメ,
            ヒビ割れ,
            血,
            氷,
            スケベ,
            ヨダレ,
            数字,
            点滅２,
            魔法陣,
            トランプスペード,
            トランプハート,
            トランプクローバー,
            トランプダイヤ,
            オス,
            メス,
            三角,
            四角,
            ヒヨコ,
            天使,
            悪魔,
            オバケ,
            ウンコ,
            手紙,
            ノート,
            トンカチ,
            ボタン,
            夜,
            コーヒー,
            魚,
            パン,
            キノコ,
            ダイアモンド,
            宝物,
            プレゼント,
            優勝カップ,
            メダル,
            王冠
        }

        private GameObject _targetObject;

        public GameObject targetObject
        {
            get
            {
                return _targetObject;
            }
            set
            {
                _targetObject = value;
                updatePosition();
            }
        }

        [SerializeField]
        private Id id = Id.None;

        /// <summary>
        /// Static guard so the sprite sheet is split into cache entries only once per run.
        /// </summary>
        private static bool load = false;

        public static void Load()
        {
            if (load) return;
            load = true;

            float speed = 0.3f;

            // Sprites are taken three at a time; any remainder when the count isn't a multiple of
            // 3 is dropped. For example, 10 sprites give icons 0 to 2.
            var sprites = Resources.LoadAll<Sprite>("pipo-emotionset");
            for (int i = 0; i < (sprites.Length / 3); ++i)
            {
                var data = new MyAnimationData();
                data.endType = MyAnimationController.AnimationEndType.Loop;
                // Frames run 0,1,2,1 and loop, so the motion swings back and forth without
                // repeating the end frames.
                data.Add(new MyAnimationFrame(sprites[i * 3 + 0], speed));
                data.Add(new MyAnimationFrame(sprites[i * 3 + 1], speed));
                data.Add(new MyAnimationFrame(sprites[i * 3 + 2], speed));
                data.Add(new MyAnimationFrame(sprites[i * 3 + 1], speed));
                // The key suffix is the group index, which the Emotion setter rebuilds from the Id
                // value.
                MyAnimationCache.Instance.Add("感情アイコン" + i, data);
            }
        }

        public Id Emotion
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                // Any value other than None needs Load to have run first, or the cache lookup
                // below has no entry.
                if (Emotion == Id.None)
                {
                    Stop();
                    _renderer.enabled = false;
                }
                else
                {
                    Stop();
                    SetData(MyAnimationCache.Instance.chache["感情アイコン" + (int)id]);
                    Play();
                    _renderer.enabled = true;
                }
            }
        }

        void Start()
        {
            base.Start();

            // Re-applies the serialized id so an icon set in the inspector shows from the start.
            Emotion = id;
        }

        public void Update()
        {
            base.Update();

            // Runs every frame so the icon follows the target's current sprite bounds.
            updatePosition();
        }

        void updatePosition()
        {
            // Unity's null check, so a destroyed target also stops positioning.
            if (!_targetObject) return;

            Vector3 pos = Vector3.zero;

            var spriteRenderer = _targetObject.GetComponentInChildren<SpriteRenderer>();
            var boxCollider = _targetObject.GetComponent<BoxCollider2D>();

            if (spriteRenderer)
            {
                var sprite = spriteRenderer.sprite;
                pos.x += sprite.bounds.center.x;
                pos.y += sprite.bounds.center.y;
            }
            else if (boxCollider)
            {
                pos.x += boxCollider.offset.x;
                pos.y += boxCollider.offset.y;
            }

            // Characters and the player get a higher offset (1 unit) than other objects (0.7).
            if (_targetObject.layer == LayerMask.NameToLayer("Character") || _targetObject.layer == LayerMask.NameToLayer("Player"))
            {
                pos.y += 1f;
            }
            else
            {
                pos.y += 0.7f;
            }
            this.transform.localPosition = pos;
            // worldPositionStays is false, so pos is taken as local to the target.
            this.transform.SetParent(_targetObject.transform, false);
        }

        public void SetActive( bool flag )
        {
            gameObject.SetActive(flag);
            if (flag == false)
            {
                // The target is cleared and the icon is moved back under the controller, so a
                // hidden icon stays off the old target.
                _targetObject = null;
                this.transform.SetParent(SingletonMonoBehaviour<EmotionIconController>.Instance.transform, false);
            }
        }
    }
}
