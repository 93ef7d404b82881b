// Stand-in for UnityEngine.Sprite (Unity engine): a named region of a texture with a pivot and a pixels-per-unit
// scale; holds no pixels of its own.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D _texture;
        Rect _rect;
        Vector2 _pivot;
        float _pixelsPerUnit = 100f;

        Sprite() { name = ""; }

        public Texture2D texture => _texture;
        public Rect rect => _rect;
        public Vector2 pivot => _pivot;
        public float pixelsPerUnit => _pixelsPerUnit;

        // Local bounds in world units, around the pivot.
        public Bounds bounds => new Bounds(
            new Vector3((_rect.width * 0.5f - _pivot.x) / _pixelsPerUnit, (_rect.height * 0.5f - _pivot.y) / _pixelsPerUnit, 0f),
            new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        // pivot is relative to rect (0..1); rect is in texture pixels from the bottom-left and must lie inside it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.width <= 0f || rect.height <= 0f || rect.x < 0f || rect.y < 0f
                || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height
                    + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            if (pixelsPerUnit <= 0f) pixelsPerUnit = 100f;
            return new Sprite
            {
                _texture = texture,
                _rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit,
            };
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is Sprite s)) return;
            _texture = s._texture;
            _rect = s._rect;
            _pivot = s._pivot;
            _pixelsPerUnit = s._pixelsPerUnit;
        }
    }
}
