/*
 * Limits UI raycast hits on this Image to points over texels with alpha above zero. Each query
 * maps the screen point into the rect with a bottom-left origin, then converts it to a texel in
 * the sprite's texture region and reads that pixel. Sliced images keep the borders at fixed size
 * and stretch the centre; Simple and every other type scale linearly. If reading the pixel throws,
 * the component logs an error, destroys itself and reports a miss.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;

    void Start()
    {
        _image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        _sprite = _image.sprite;
        var rect = (RectTransform)transform;
        Vector2 localPos;

        // local座標を取得
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out localPos);
        // Pivotで座標をずらす。左下原点に。
        var pos = new Vector2(localPos.x + rect.pivot.x * rect.rect.width, localPos.y + rect.pivot.y * rect.rect.height);

        var textureRect = _sprite.textureRect;
        var imageRect = rect.rect;
        int x = 0;
        int y = 0;

        switch (_image.type)
        {
            case Image.Type.Sliced:
                // Spriteから分割境界線を取得
                var border = _sprite.border;
                // Border is left, bottom, right, top. Points inside a border map one-to-one onto
                // texels, with no scaling.
                if (pos.x < border.x)
                {
                    x = Mathf.FloorToInt(textureRect.x + pos.x);
                }
                else if (pos.x > imageRect.width - border.z)
                {
                    x = Mathf.FloorToInt(textureRect.x + textureRect.width - (imageRect.width - pos.x));
                }
                else
                {
                    // The centre is stretched. For example, with image width 300, borders of 10
                    // and 10, and a texture width of 100 at x 0, pos.x 150 gives 10 + 140/280 × 80
                    // = 50.
                    x = Mathf.FloorToInt(textureRect.x + border.x + ((pos.x - border.x) / (imageRect.width - border.x - border.z) * (textureRect.width - border.x - border.z)));
                }
                if (pos.y < border.y)
                {
                    y = Mathf.FloorToInt(textureRect.y + pos.y);
                }
                else if (pos.y > imageRect.height - border.w)
                {
                    y = Mathf.FloorToInt(textureRect.y + textureRect.height - (imageRect.height - pos.y));
                }
                else
                {
                    y = Mathf.FloorToInt(textureRect.y + border.y + ((pos.y - border.y) / (imageRect.height - border.y - border.w) * (textureRect.height - border.y - border.w)));
                }
                break;
            case Image.Type.Simple:
            default:
                // For example, a texture width of 64 at x 128 with image width 200 maps pos.x 100
                // to 128 + 32 = 160.
                x = Mathf.FloorToInt(textureRect.x + textureRect.width * pos.x / imageRect.width);
                y = Mathf.FloorToInt(textureRect.y + textureRect.height * pos.y / imageRect.height);
                break;
        }

        try
        {
            // GetPixel throws on a texture that is not readable, which sends control to the catch.
            var color = _sprite.texture.GetPixel(x, y);
            return color.a > 0;
        }
        catch
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }
}
