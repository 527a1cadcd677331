// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, TMPro): plain objects with only what
// the plug-in, the game stand-in and the example call. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>A copy of the object with its children and components, under the parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Unlike in Unity, the copied components do not get Awake. Each is a shallow copy, so
            // reference fields are shared with the original.
            var copy = new GameObject(original.name, (RectTransform)original.transform.Clone());
            copy.activeSelf = original.activeSelf;
            foreach (Component component in original.components) copy.Add(component.Clone());
            foreach (Transform child in original.transform) Instantiate(child.gameObject, copy.transform);
            copy.transform.SetParent(parent);
            return copy;
        }

        /// <summary>
        /// This takes effect at once: children are detached and OnDestroy runs, but the object
        /// stays usable and never compares equal to null. Unity destroys at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.Cast<Transform>().ToList()) Destroy(child.gameObject);
            foreach (Component component in gameObject.components) component.Call("OnDestroy");
            gameObject.transform.SetParent(null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name) : this(name, new RectTransform())
        {
        }

        internal GameObject(string name, RectTransform transform)
        {
            this.name = name;
            this.transform = transform;
            transform.gameObject = this;
        }

        /// <summary>
        /// This only sets the flag, where Unity would also run OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the component's Awake, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Add(component);
            component.Call("Awake");
            return component;
        }

        internal void Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Clone() => (Component)MemberwiseClone();

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component, IEnumerable
    {
        private List<Transform> children = new List<Transform>();
        private Transform parent;

        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public IEnumerator GetEnumerator() => children.GetEnumerator();

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            parent?.children.Add(this);
        }

        internal override Component Clone()
        {
            var copy = (Transform)base.Clone();
            copy.children = new List<Transform>();
            copy.parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition;
        public Vector2 anchorMin;
        public Vector2 offsetMin;
        private Vector2 size;

        public Rect rect => new Rect { width = size.x };

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            if (axis == Axis.Horizontal) size.x = value;
            else size.y = value;
        }
    }

    public struct Rect
    {
        public float width;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private List<Action> listeners = new List<Action>();

        public void AddListener(Action listener) => listeners.Add(listener);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (Action listener in listeners.ToList()) listener();
        }

        internal UnityEvent Copy() => new UnityEvent { listeners = new List<Action>(listeners) };
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();

        /// <summary>A copied button gets its own list of listeners, not the original's.</summary>
        internal override Component Clone()
        {
            var copy = (Button)base.Clone();
            // The copy keeps listeners added with AddListener. Unity's Instantiate carries over
            // only persistent listeners, not ones added at run time.
            copy.onClick = onClick.Copy();
            return copy;
        }
    }
}

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1 }

    public enum HorizontalAlignmentOptions { Left = 1, Center = 2 }

    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
        public UnityEngine.Color color;
        public FontStyles fontStyle;
        public HorizontalAlignmentOptions horizontalAlignment = HorizontalAlignmentOptions.Center;
    }
}
