// Stand-in for UnityEngine.Renderer and UnityEngine.Material (Unity engine): keeps the state the game sets and
// reads (enabled, sorting, material colour and texture offsets); draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        bool _materialOwned;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Unity reports isVisible only while some camera, the Scene view included, sees the
        /// renderer. This stub checks only enabled and whether the object is active in the
        /// hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!_materialOwned || _material == null)
                {
                    _material = _material == null ? new Material() : new Material(_material) { name = _material.name + " (Instance)" };
                    _materialOwned = true;
                }
                return _material;
            }
            set { _material = value; _materialOwned = false; }
        }

        // World-space axis-aligned box around what the renderer would draw.
        public Bounds bounds
        {
            get
            {
                if (!LocalBounds(out Bounds local)) return new Bounds(transform.position, Vector3.zero);
                return WorldBounds(transform, local);
            }
        }

        internal virtual bool LocalBounds(out Bounds local) { local = default; return false; }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity, minZ = float.PositiveInfinity;
            float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity, maxZ = float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z));
                Vector3 w = t == null ? corner : t.TransformPoint(corner);
                if (w.x < minX) minX = w.x; if (w.x > maxX) maxX = w.x;
                if (w.y < minY) minY = w.y; if (w.y > maxY) maxY = w.y;
                if (w.z < minZ) minZ = w.z; if (w.z > maxZ) maxZ = w.z;
            }
            return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f),
                              new Vector3(maxX - minX, maxY - minY, maxZ - minZ));
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is Renderer r)) return;
            enabled = r.enabled;
            sortingOrder = r.sortingOrder;
            sortingLayerName = r.sortingLayerName;
            // The clone refers to whatever material the original uses, and copies it when it reads material.
            _material = r._material;
            _materialOwned = false;
        }
    }

    public class Material : Object
    {
        const string MainColor = "_Color", MainTex = "_MainTex";
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
        readonly HashSet<string> _properties = new HashSet<string>();

        // The default sprite material: a tint colour and a main texture.
        internal Material()
        {
            name = "Sprites-Default";
            _properties.Add(MainColor);
            _properties.Add(MainTex);
            _colors[MainColor] = Color.white;
        }

        public Material(Material source) : this()
        {
            if (ReferenceEquals(source, null)) throw new System.ArgumentNullException(nameof(source));
            name = source.name;
            CopyState(source);
        }

        public Color color
        {
            get => _colors.TryGetValue(MainColor, out var c) ? c : Color.white;
            set { _colors[MainColor] = value; _properties.Add(MainColor); }
        }

        public Vector2 mainTextureOffset
        {
            get => _offsets.TryGetValue(MainTex, out var o) ? o : Vector2.zero;
            set { _offsets[MainTex] = value; _properties.Add(MainTex); }
        }

        /// <summary>
        /// This stub knows only the two default names and those set through color,
        /// mainTextureOffset or SetTextureScale. In Unity, the material's shader decides which
        /// properties exist.
        /// </summary>
        public bool HasProperty(string name) => name != null && _properties.Contains(name);

        public void SetTextureScale(string name, Vector2 scale)
        {
            _scales[name] = scale;
            _properties.Add(name);
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is Material m) || ReferenceEquals(m, this)) return;
            _colors.Clear(); foreach (var p in m._colors) _colors[p.Key] = p.Value;
            _offsets.Clear(); foreach (var p in m._offsets) _offsets[p.Key] = p.Value;
            _scales.Clear(); foreach (var p in m._scales) _scales[p.Key] = p.Value;
            _properties.Clear(); _properties.UnionWith(m._properties);
        }
    }
}
