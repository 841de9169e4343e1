/*
 * A tile that pushes field objects on it about one unit in its direction. Awake shows the sprite
 * for that direction, and ExecuteInEditMode makes this apply in the editor too. While a collider
 * stays in the trigger, its FieldObject is moved by its ground-move ability, but only if it has
 * one, is not already moving, and has no non-null LiftAbility on its LiftObjectAbility. The
 * destination box must also hold nothing but the object itself.
 */
using UnityEngine;

namespace Game
{
    [ExecuteInEditMode]
    public class MoveTile : MonoBehaviour
    {
        public enum DirectionType
        {
            Up,
            Down,
            Left,
            Right,
        }
        public DirectionType Direction;
        public float Speed;

        /// <summary>
        /// Indexed by Direction's value in the order Up, Down, Left, Right, so at least four
        /// sprites are needed.
        /// </summary>
        public Sprite[] sprites;

        void Awake()
        {
            GetComponent<SpriteRenderer>().sprite = sprites[(int)Direction];
        }


        void OnTriggerStay2D(Collider2D collision)
        {
            FieldObject f = collision.gameObject.transform.GetComponentInParent<FieldObject>();
            if (f == null)
            {
                return;
            }
            MoveGroundAbility move = f.MoveGroundTo;
            if ( move == null )
            {
                return;
            }

            LiftObjectAbility lift = f.GetComponent<LiftObjectAbility>();
            if( lift != null )
            {
                if( lift.LiftAbility != null )
                {
                    return;
                }
            }


            // Waiting for IsMove to be false stops the tile from issuing a new move on every
            // physics step while one is in progress. Any running MoveAbility is stopped before the
            // push.
            if ( !move.IsMove && CheckMoveEndPosition(f))
            {
                MoveAbility ma = f.GetComponent<MoveAbility>();
                if(ma != null)
                {
                    ma.Stop();
                }


                // Targets are relative to the tile, not the object: one unit in the direction with
                // every y lowered by 0.2. For example, Up goes to tile + (0, 0.8) and Left to tile
                // + (-1, -0.2).
                switch (Direction)
                {
                    case DirectionType.Up: move.MoveTo(transform.transform.position + new Vector3(0, 0.8f, 0), Speed); break;
                    case DirectionType.Down: move.MoveTo(transform.transform.position + new Vector3(0, -1.2f, 0), Speed); break;
                    case DirectionType.Left: move.MoveTo(transform.transform.position + new Vector3(-1, -0.2f, 0), Speed); break;
                    case DirectionType.Right: move.MoveTo(transform.transform.position + new Vector3(1, -0.2f, 0), Speed); break;
                }
                
            }

            
        }
        /// <summary>
        /// Checks a 0.9 × 0.9 box centered half a unit from the tile in its direction, on the
        /// Default, Map and Gimmick layers. Any collider not under obj blocks the push, for example
        /// a wall there returns false; an empty overlap returns true.
        /// </summary>
        bool CheckMoveEndPosition(FieldObject obj)
        {
            Vector2 center = transform.position;
            switch (Direction)
            {
                case DirectionType.Up: center += Vector2.up * 0.5f; break;
                case DirectionType.Down: center += Vector2.down * 0.5f; break;
                case DirectionType.Right: center += Vector2.right * 0.5f; break;
                case DirectionType.Left: center += Vector2.left * 0.5f; break;
            }
            
            Collider2D[] overlap = Physics2D.OverlapBoxAll( center, new Vector2(0.9f,0.9f), 0, LayerMask.GetMask("Default", "Map", "Gimmick") );
            for( int i = 0; i < overlap.Length; ++i)
            {
                if (!overlap[i].gameObject.transform.IsChildOf(obj.transform))
                {
                    return false;
                }
            }
            return true;
        }


    }

}
