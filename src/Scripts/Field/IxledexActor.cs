/*
 * Drives a sprite character's frame animation from a facing and an action. SetDirection,
 * SetAction, ChangeDirection and LookAt can all reach ChangeAnimation, which builds fresh
 * animation data from the matching row of a 3 by 4 sheet and hands it to the base controller.
 * Frames advance only when something outside calls Update2, since the Update hidden here is empty.
 * Angles count counter-clockwise from 0 for right, and both setters skip the rebuild when nothing
 * changed and the animation is still playing.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// スプライトのキャラクター
    /// 向き（上下左右）と行動（待機・歩き・攻撃）でキャラチップのアニメーションを切り替える
    /// アニメーションはUpdate2で進める
    /// </summary>
    public class IxledexActor : MyAnimationController
    {
        /// <summary>
        /// 向き（None=未設定）
        /// </summary>
        public enum Direction
        {
            None,
            Up,
            Down,
            Left,
            Right,
        }

        /// <summary>
        /// 行動
        /// </summary>
        public enum Action
        {
            Wait,
            Walk,
            Attack,
        }

        /// <summary>
        /// キャラチップ（横3コマ×縦4行、行は下・左・右・上の順）
        /// </summary>
        public Sprite[] sprites;

        /// <summary>
        /// 1コマの時間（秒）
        /// </summary>
        public float frameTime = 0.2f;

        private Direction _direction = Direction.Down;
        private Action _action = Action.Wait;

        /// <summary>
        /// Update：アニメーションはUpdate2で進めるのでここでは進めない
        /// </summary>
        private new void Update()
        {
        }

        /// <summary>
        /// アニメーションを1フレーム進める
        /// </summary>
        public void Update2()
        {
            // The SpriteRenderer is fetched on first use, both here and in ChangeAnimation, so
            // whichever of the two runs first finds it.
            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
            UpdateAnimation();
        }

        /// <summary>
        /// 向きを変える（Noneは無視）
        /// </summary>
        public void SetDirection(Direction direction)
        {
            // None is ignored, so this method never stores None and the default branches below
            // only meet Down from here.
            if (direction == Direction.None)
            {
                return;
            }
            // The same facing while State is Play returns early, so a per-frame call does not
            // restart the animation. Once State is anything else, the same facing rebuilds and
            // replays it.
            if (_direction == direction && State == AnimationState.Play)
            {
                return;
            }
            _direction = direction;
            ChangeAnimation();
        }

        /// <summary>
        /// 向きを取得
        /// </summary>
        public Direction GetDirection()
        {
            return _direction;
        }

        /// <summary>
        /// 行動を変える
        /// </summary>
        public void SetAction(Action action)
        {
            // Same rule as SetDirection: calling SetAction(Walk) every frame keeps the walk
            // running instead of restarting it at its first frame.
            if (_action == action && State == AnimationState.Play)
            {
                return;
            }
            _action = action;
            ChangeAnimation();
        }

        /// <summary>
        /// 角度（度、0=右 90=上 180=左 270=下、マイナスも可）に一番近い上下左右を向く
        /// </summary>
        public void ChangeDirection(float degrees)
        {
            // C#'s % keeps the sign of its left operand, so -90 % 360 is -90; adding 360 brings it
            // to 270, which faces Down. 450 becomes 90, which faces Up.
            var deg = degrees % 360f;
            if (deg < 0)
            {
                deg += 360f;
            }
            // Each facing owns a 90-degree sector centred on its axis. The exact borders fall to
            // the next facing counter-clockwise: 45 is Up, 135 Left, 225 Down and 315 Right.
            if (deg < 45f || 315f <= deg)
            {
                SetDirection(Direction.Right);
            }
            else if (deg < 135f)
            {
                SetDirection(Direction.Up);
            }
            else if (deg < 225f)
            {
                SetDirection(Direction.Left);
            }
            else
            {
                SetDirection(Direction.Down);
            }
        }

        /// <summary>
        /// 指定座標の方を向く
        /// </summary>
        public void LookAt(Vector3 position)
        {
            var v = position - transform.position;
            // A zero offset is skipped, because Atan2(0, 0) would give 0 and turn the character
            // Right.
            if (v.x == 0 && v.y == 0)
            {
                return;
            }
            // Example: a target one unit left and one unit up gives Atan2(1, -1) = 135 degrees, on
            // the Up/Left border, so the character faces Left.
            ChangeDirection(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg);
        }

        /// <summary>
        /// 向いている角度（度、0以上360未満、0=右 90=上 180=左 270=下）
        /// </summary>
        public float GetAngle()
        {
            switch (_direction)
            {
                case Direction.Right: return 0f;
                case Direction.Up: return 90f;
                case Direction.Left: return 180f;
                // Both Down and None land here.
                default: return 270f;
            }
        }

        /// <summary>
        /// 向いている方向の単位ベクトル
        /// </summary>
        public Vector2 GetAngleVector2()
        {
            switch (_direction)
            {
                case Direction.Right: return new Vector2(1, 0);
                case Direction.Up: return new Vector2(0, 1);
                case Direction.Left: return new Vector2(-1, 0);
                default: return new Vector2(0, -1);
            }
        }

        /// <summary>
        /// 今の向きと行動のアニメーションを作って最初から再生する
        /// </summary>
        void ChangeAnimation()
        {
            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
            // Rows follow the sheet order down, left, right, up; anything else, meaning Down, uses
            // row 0.
            int row;
            switch (_direction)
            {
                case Direction.Left: row = 1; break;
                case Direction.Right: row = 2; break;
                case Direction.Up: row = 3; break;
                default: row = 0; break;
            }
            // Fresh data is made on every change, and nothing here stores it in MyAnimationCache.
            var data = new MyAnimationData();
            switch (_action)
            {
                case Action.Wait:
                    // 立ち姿（真ん中のコマ）
                    data.endType = AnimationEndType.Loop;
                    data.Add(new MyAnimationFrame(GetSprite(row, 1), frameTime));
                    break;
                case Action.Walk:
                    data.endType = AnimationEndType.Loop;
                    // The walk cycle is middle, one side, middle, other side: four frames of
                    // frameTime each, so one loop takes 0.8 seconds with the default 0.2.
                    data.Add(new MyAnimationFrame(GetSprite(row, 1), frameTime));
                    data.Add(new MyAnimationFrame(GetSprite(row, 0), frameTime));
                    data.Add(new MyAnimationFrame(GetSprite(row, 1), frameTime));
                    data.Add(new MyAnimationFrame(GetSprite(row, 2), frameTime));
                    break;
                case Action.Attack:
                    // 歩きのコマを速く1回だけ再生して最後のコマで止まる
                    data.endType = AnimationEndType.Stop;
                    // Each frame lasts half of frameTime, so the whole attack takes 0.3 seconds
                    // with the default, after which the Stop end type holds the last frame.
                    data.Add(new MyAnimationFrame(GetSprite(row, 0), frameTime * 0.5f));
                    data.Add(new MyAnimationFrame(GetSprite(row, 1), frameTime * 0.5f));
                    data.Add(new MyAnimationFrame(GetSprite(row, 2), frameTime * 0.5f));
                    break;
            }
            // Stop is called before Play so that the new data starts from its first frame, as the
            // method's summary says, even if the old animation was mid-loop.
            SetData(data);
            Stop();
            Play();
        }

        /// <summary>
        /// キャラチップのコマ（無ければnull）
        /// </summary>
        Sprite GetSprite(int row, int column)
        {
            // Each row has three columns, so Up (row 3), column 2 is index 11. A missing sheet, or
            // one shorter than that, gives a null frame instead of an exception.
            var index = row * 3 + column;
            if (sprites == null || sprites.Length <= index)
            {
                return null;
            }
            return sprites[index];
        }
    }
}
