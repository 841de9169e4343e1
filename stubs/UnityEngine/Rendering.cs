// Stand-in for Unity's rendering (Renderer, SpriteRenderer, Sprite, Texture2D, ParticleSystem, GUI): they hold their state and draw nothing.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }

        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        public void Apply() { }

        int Index(int x, int y)
        {
            return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
        }
    }

    public class Sprite : Object
    {
        // A placeholder sprite: 100x100 pixels at 100 pixels per unit, pivot at its centre (1x1 world unit around the origin).
        public Sprite() : this(null, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f) { }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            this.pixelsPerUnit = pixelsPerUnit;
        }

        Texture2D tex;
        public Texture2D texture
        {
            get { return tex ?? (tex = new Texture2D((int)rect.width, (int)rect.height)); }
            private set { tex = value; }
        }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        // Pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get { return Vector4.zero; } }

        // In local world units, around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 center = (new Vector2(rect.width, rect.height) / 2f - pivot) / pixelsPerUnit;
                return new Bounds(center);
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop do nothing here; in Unity they start and stop emission.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    // Immediate-mode GUI: holds depth; drawing does nothing.
    public static class GUI
    {
        public static int depth { get; set; }

        public static void Label(Rect position, Texture image, GUIStyle style) { }
    }
}
