// Stand-in for UnityEngine.GameObject (Unity engine): components, activation with Awake/OnEnable/OnDisable,
// scenes, the Find helpers and the tree cloning that Instantiate uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> _all = new List<GameObject>();
        internal readonly List<Component> ComponentList = new List<Component>();
        internal SceneManagement.SceneData _scene;
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && components.Any(c => typeof(RectTransform).IsAssignableFrom(c));
            var t = rect ? new RectTransform() : new Transform();
            t._gameObject = this;
            ComponentList.Add(t);
            _all.Add(this);
            _scene = SceneManagement.SceneManager.ActiveSceneData;
            _scene.Roots.Add(this);
            if (components != null)
                foreach (var c in components)
                    if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }
        GameObject(bool bare) { }

        internal static IEnumerable<GameObject> AllLive() => _all.Where(g => !g._destroyed).ToList();
        internal static void ForgetAll() => _all.Clear();

        public Transform transform => (Transform)ComponentList[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool CompareTag(string t) => tag == t;
        public SceneManagement.Scene scene => new SceneManagement.Scene(transform.root.gameObject._scene);

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = Tree().Where(g => g.activeInHierarchy).ToList();
            _activeSelf = value;
            if (value) Awaken();
            else foreach (var g in before) if (!g.activeInHierarchy) g.Deactivated();
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.Children.ToList())
                foreach (var g in child.gameObject.Tree()) yield return g;
        }

        // Runs Awake and OnEnable on the components of the active part of this tree that have not had them.
        internal void Awaken()
        {
            foreach (var g in Tree().ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.ComponentList.ToList())
                    if (c is MonoBehaviour mb && !mb._destroyed) mb.Activated();
            }
        }

        void Deactivated()
        {
            foreach (var c in ComponentList.ToList())
                if (c is MonoBehaviour mb) mb.Deactivated();
        }

        internal void MoveToScene(SceneManagement.SceneData scene)
        {
            if (transform.parent != null) return;
            _scene?.Roots.Remove(this);
            _scene = scene;
            if (!scene.Roots.Contains(this)) scene.Roots.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                if (transform is RectTransform existing) return existing;
                var rt = new RectTransform();
                rt.TakeOver(transform);
                ComponentList[0] = rt;
                return rt;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            // DisallowMultipleComponent is not checked here, so a second copy is added; Unity
            // refuses it.
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            c.name = name;
            ComponentList.Add(c);
            if (activeInHierarchy && c is MonoBehaviour mb) mb.Activated();
            return c;
        }

        public Component GetComponent(Type type) => ComponentList.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => ComponentList.FirstOrDefault(c => !c._destroyed && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => ComponentList.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => ComponentList.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            foreach (var g in Tree())
                if (includeInactive || g.activeInHierarchy) result.AddRange(g.GetComponents(type));
            return result.ToArray();
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in ComponentList.ToList())
                if (c is MonoBehaviour mb) Messages.Send(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (var g in AllLive())
            {
                if (!g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == path[i]; }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that no object uses gives null here; Unity throws if the tag is not defined at
        /// all.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => AllLive().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => AllLive().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(true) { name = name, tag = tag, layer = layer, _activeSelf = _activeSelf };
            _all.Add(clone);
            map[this] = clone;
            foreach (var c in ComponentList)
            {
                if (c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = clone;
                copy.name = clone.name;
                clone.ComponentList.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
            }
            clone.transform.CopyLocal(transform);
            foreach (var child in transform.Children)
            {
                if (child._destroyed) continue;
                var cc = child.gameObject.CloneTree(map);
                cc.transform.AttachTo(clone.transform);
            }
            return clone;
        }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            var tree = Tree().ToList();
            foreach (var g in tree) if (g.activeInHierarchy) g.Deactivated();
            foreach (var g in Enumerable.Reverse(tree))
                foreach (var c in g.ComponentList.ToList())
                    if (c is MonoBehaviour mb) mb.DestroyedMessage();
            transform.Detach();
            _scene?.Roots.Remove(this);
            foreach (var g in tree)
            {
                g._destroyed = true;
                foreach (var c in g.ComponentList) c._destroyed = true;
                _all.Remove(g);
            }
        }
    }
}
