// Stand-in for the Unity engine: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed, pendingDestroy;
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>A destroyed object converts to false and compares equal to null.</summary>
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            if (!aLive || !bLive) return !aLive && !bLive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj)
        {
            if (obj && !obj.pendingDestroy)
            {
                obj.pendingDestroy = true;
                Host.pending.Add(obj);
            }
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Host.Clone(original, position, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            Host.Clone(original, position, parent);

        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (var go in Host.objects)
            {
                var c = go.GetComponent<T>();
                if (c is not null) return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            inScene = true;
            Host.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() where T : Component
        {
            foreach (var c in components)
                if (c is T t) return t;
            return null;
        }

        /// <summary>The object itself first, then its parents.</summary>
        public T GetComponentInParent<T>() where T : Component
        {
            for (var t = transform; t is not null; t = t.parentTransform)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c is not null) return c;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (c is MonoBehaviour b && inScene && !Host.building) Host.Send(b, "Awake");
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t) transform = t;
            components.Add(c);
            c.OnAdded();
        }

        /// <summary>UI objects hold a RectTransform in place of their Transform, as in the engine.</summary>
        internal void UseRectTransform()
        {
            if (transform is RectTransform) return;
            var old = transform;
            var r = new RectTransform { localPosition = old.localPosition, localScale = old.localScale };
            r.gameObject = this;
            r.parentTransform = old.parentTransform;
            if (old.parentTransform is not null)
                old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = r;
            foreach (var child in old.children) child.parentTransform = r;
            r.children.AddRange(old.children);
            components[components.IndexOf(old)] = r;
            transform = r;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Host.objects)
                if (go.name == name) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.FindAll(go => go.CompareTag(tag)).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string t) => gameObject.CompareTag(t);

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();

        internal virtual void OnAdded() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null) Host.Stop(routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 rotation;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        internal Vector3 lossyScale =>
            parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>World position = parent position + parent scale × localPosition.</summary>
        public Vector3 position
        {
            get => parentTransform is null ? localPosition
                : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform is null ? value
                : Vector3.Divide(value - parentTransform.position, parentTransform.lossyScale);
        }

        /// <summary>Setting the parent keeps the world position and scale.</summary>
        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            localScale = newParent is null ? worldScale : Vector3.Divide(worldScale, newParent.lossyScale);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string n) => children.Find(c => c.name == n);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>The rotation is kept but moves nothing.</summary>
        public void Rotate(float x, float y, float z) => rotation += new Vector3(x, y, z);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
    }
}
