// Stand-in for UnityEngine.SpriteRenderer (Unity engine): keeps sprite, colour and flips, and reports the
// sprite's bounds in world space; draws nothing.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        internal override bool LocalBounds(out Bounds local)
        {
            local = default;
            if (sprite == null) return false;
            Bounds b = sprite.bounds;
            Vector3 c = b.center;
            if (flipX) c.x = -c.x;
            if (flipY) c.y = -c.y;
            local = new Bounds(c, b.size);
            return true;
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is SpriteRenderer s)) return;
            sprite = s.sprite;
            color = s.color;
            flipX = s.flipX;
            flipY = s.flipY;
        }
    }
}
