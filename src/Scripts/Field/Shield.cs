/*
 * Draws a shield sprite on the field player and, each frame, changes its sprite, offset and draw
 * order to match the player's facing.
 */
using UnityEngine;

namespace Game
{
    public class Shield : MonoBehaviour
    {
        public Sprite DownSprite;
        public Sprite UpSprite;
        public Sprite RightSprite;
        public Sprite LeftSprite;

        SpriteRenderer Renderer;

        private void Start()
        {
            // The renderer is cached first, then the object deactivates itself. The shield starts
            // hidden, and LateUpdate runs only once other code activates it.
            Renderer = GetComponent<SpriteRenderer>();
            gameObject.SetActive(false);
        }

        void LateUpdate()
        {
            // Runs after the frame's Update calls, so it uses the facing the player ended the
            // frame with. Facing down, left or right draws the shield 50 sorting steps in front of
            // the player. Facing up draws it 50 steps behind, so it is drawn behind the player.
            switch (FieldPlayer.Instance.Actor.GetDirection())
            {
                case IxledexActor.Direction.Down:
                    Renderer.sprite = DownSprite;
                    Renderer.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder + 50;
                    transform.localPosition = new Vector3(0, -0.15f);
                    break;
                case IxledexActor.Direction.Up:
                    Renderer.sprite = UpSprite;
                    Renderer.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder - 50;
                    transform.localPosition = new Vector3(0, 1f);
                    break;
                case IxledexActor.Direction.Left:
                    Renderer.sprite = LeftSprite;
                    Renderer.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder + 50;
                    transform.localPosition = new Vector3(-0.5f, 0.25f);
                    break;
                case IxledexActor.Direction.Right:
                    Renderer.sprite = RightSprite;
                    Renderer.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder + 50;
                    transform.localPosition = new Vector3(0.5f, 0.25f);
                    break;
            }
        }
    }
}
