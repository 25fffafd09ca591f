// Stand-in for UnityEngine's object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour): the hierarchy, activation and the calls the scripts make on it. The lifecycle
// itself runs in PlayerLoop.cs. Written from the scripts' calls, not from Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// This gives the name alone, where Unity's Object.ToString appends the type in brackets,
        /// as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).transform.root.gameObject.keepOnLoad = true;
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var root in PlayerLoop.roots.ToArray()) found.AddRange(root.GetComponentsInChildren<T>());
            return found.ToArray();
        }
        public static Object Instantiate(Object original) => PlayerLoop.Clone(original);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool _activeSelf = true;
        public int layer;
        public bool isStatic;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.roots.Add(this);
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) PlayerLoop.ActiveChanged(this);
        }

        public Component AddComponent(string className) => AddComponent(PlayerLoop.FindType(className));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            PlayerLoop.Added(c);
            return c;
        }

        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() where T : class => GetComponent(typeof(T)) as T;
        public T[] GetComponents<T>() where T : class
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : class
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= PlayerLoop.Call(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                PlayerLoop.Log("SendMessage " + methodName + " has no receiver on " + name + "!");
        }

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;
        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() where T : class => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentsInChildren<T>(includeInactive);

        public Renderer renderer => gameObject.renderer;
        public Collider collider => gameObject.collider;
        public Rigidbody rigidbody => gameObject.rigidbody;
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == _parent) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this); else PlayerLoop.roots.Remove(gameObject);
            _parent = newParent;
            if (_parent != null) _parent.children.Add(this); else PlayerLoop.roots.Add(gameObject);
            // Only position and rotation are kept. Unity's SetParent with worldPositionStays also
            // adjusts localScale so the world scale stays the same, which this stub does not do.
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (was != gameObject.activeInHierarchy) PlayerLoop.ActiveChanged(gameObject);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; if (this is MonoBehaviour mb) PlayerLoop.Refresh(mb); }
        }
    }

    public sealed class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => PlayerLoop.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public Coroutine StartCoroutine(string methodName) => PlayerLoop.StartCoroutine(this, methodName);
        public void StopCoroutine(string methodName) => PlayerLoop.coroutines.RemoveAll(c => c.owner == this && c.method == methodName);
        public static void print(object message) => PlayerLoop.Log(message);
    }
}
