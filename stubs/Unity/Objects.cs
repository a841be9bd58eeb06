// Stand-in for Unity's UnityEngine object model: Object, GameObject, Component, Behaviour, MonoBehaviour, transforms, coroutine handles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // Done at the end of the frame, as Unity does.
        public static void Destroy(Object obj) { if (obj) Host.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Host.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { } // one scene: nothing to keep

        // Like Unity, a destroyed object is "null" to ==, != and bool tests.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name) {
            this.name = name;
            transform = new RectTransform(); // every transform is a RectTransform
            Host.objects.Add(this);
            Host.Attach(this, transform);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.up is null || transform.up.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (active != value) Host.ChangeActivation(this, () => active = value);
        }

        public T AddComponent<T>() where T : Component {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Host.Attach(this, c);
            return c;
        }

        public T GetComponent<T>() {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }

        // Self first, then children depth-first, active or not.
        public T GetComponentInChildren<T>() {
            var found = GetComponent<T>();
            if (found != null) return found;
            foreach (var child in transform.children) {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>() {
            for (var t = transform; !(t is null); t = t.up) {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object {
        internal GameObject owner;
        internal bool awoken, live, started; // live: OnEnable called and no OnDisable since

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component {
        bool on = true;
        public bool enabled {
            get => on;
            set {
                if (on == value) return;
                on = value;
                if (value) Host.Activate(this); else Host.Deactivate(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.CanStart(this) ? Host.StartCoroutine(this, routine, null) : null;

        // By method name, private too; StopCoroutine(string) stops those started this way.
        public Coroutine StartCoroutine(string methodName, object value = null) {
            if (!Host.CanStart(this)) return null;
            var args = value == null ? Array.Empty<object>() : new[] { value };
            for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && m.GetParameters().Length == args.Length && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                        return Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null), methodName);
            Debug.Log("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(Coroutine routine) => Host.Stop(routine);
        public void StopCoroutine(string methodName) => Host.StopWhere(c => c.owner == this && c.name == methodName);
    }

    public class Transform : Component {
        internal Transform up;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        // World position: the parent's plus the local one (no rotation or scale).
        public Vector3 position {
            get => up is null ? localPosition : up.position + localPosition;
            set => localPosition = up is null ? value : value - up.position;
        }

        // Keeps the world position, as Unity's parent setter does.
        public Transform parent {
            get => up;
            set {
                if (ReferenceEquals(value, up)) return;
                var world = position;
                Host.ChangeActivation(gameObject, () => {
                    up?.children.Remove(this);
                    up = value;
                    up?.children.Add(this);
                });
                position = world;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public sealed class RectTransform : Transform {
        internal RectTransform() { }
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done, running;
        internal int kind, frame;   // what it waits for (Host.Next...), and the first frame it may resume in
        internal double until;      // WaitForSeconds: simulated time to resume at
        internal Coroutine inner;   // a nested coroutine it waits for
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }
}
