// Stand-in for UnityEngine.EventSystems (Unity UI): the event data, the pointer handler interfaces and an EventSystem
// with no raycasting; the host or a test drives the pointer through the static Enter/Exit/Down/Up/Click helpers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        static GameObject _pointerOver;

        static EventSystem() => EngineLoop.Resetting += () => { _current = null; _pointerOver = null; };

        // Unity's scenes each hold an EventSystem; the stand-in makes one the first time it is asked for.
        public static EventSystem current
        {
            get
            {
                if (_current == null) new GameObject("EventSystem").AddComponent<EventSystem>();
                return _current;
            }
        }

        protected virtual void OnEnable() => _current = this;
        protected virtual void OnDisable() { if (_current == this) _current = null; }

        public bool IsPointerOverGameObject() => _pointerOver != null && _pointerOver.activeInHierarchy;

        /// <summary>Stand-in only: the pointer moves onto go; calls OnPointerEnter on its active handlers.</summary>
        public static bool Enter(GameObject go)
        {
            _pointerOver = go;
            return Send<IPointerEnterHandler>(go, false, (h, e) => h.OnPointerEnter(e));
        }

        /// <summary>Stand-in only: the pointer leaves go; calls OnPointerExit on its active handlers.</summary>
        public static bool Exit(GameObject go)
        {
            if (_pointerOver == go) _pointerOver = null;
            return Send<IPointerExitHandler>(go, false, (h, e) => h.OnPointerExit(e));
        }

        /// <summary>Stand-in only: presses the left button on go (or the nearest parent with a handler).</summary>
        public static bool Down(GameObject go) => Send<IPointerDownHandler>(go, true, (h, e) => h.OnPointerDown(e));

        /// <summary>Stand-in only: releases the left button on go (or the nearest parent with a handler).</summary>
        public static bool Up(GameObject go) => Send<IPointerUpHandler>(go, true, (h, e) => h.OnPointerUp(e));

        /// <summary>Stand-in only: clicks go (or the nearest parent with a handler); Button and Toggle react.</summary>
        public static bool Click(GameObject go) => Send<IPointerClickHandler>(go, true, (h, e) => h.OnPointerClick(e));

        static bool Send<T>(GameObject go, bool bubble, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            if (go == null) return false;
            var data = new PointerEventData(_current)
            {
                position = Input.mousePosition,
                button = PointerEventData.InputButton.Left,
                pointerId = -1
            };
            for (Transform t = go.transform; t != null; t = bubble ? t.parent : null)
            {
                var handlers = new List<T>();
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) EngineLoop.Guard(() => call(h, data));
                return true;
            }
            return false;
        }
    }
}
