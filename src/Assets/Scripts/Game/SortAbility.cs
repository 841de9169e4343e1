/*
 * Sorts a sprite by height on screen: the order is y × -100, so lower objects draw in front. Start
 * falls back to the first SpriteRenderer in children when none is assigned. The order is also
 * updated in the editor.
 */
using UnityEngine;

/// <summary>
/// Transform.Y値に応じてfront,back設定
/// </summary>
[ExecuteInEditMode]
public class SortAbility : MonoBehaviour
{
    public SpriteRenderer Renderer;

    void Start()
    {
        if (!Renderer)
        {
            Renderer = GetComponentInChildren<SpriteRenderer>();
        }
    }

    void LateUpdate()
    {
        // y = 1.25 gives -125 and y = -0.5 gives 50; the int cast means heights within 0.01 can
        // share an order.
        if (Renderer)
            Renderer.sortingOrder = (int)(this.transform.position.y * -100.0f);
    }
}
