// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = string.Empty;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }
        internal virtual bool Dead => destroyed;

        /// <summary>A destroyed object is false and equals null, as in Unity.</summary>
        public static implicit operator bool(Object o) => !(o is null) && !o.Dead;
        public static bool operator ==(Object a, Object b) => (a is null || a.Dead) && (b is null || b.Dead) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && Dead;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Engine.Clone(original, false);
            // Only a GameObject original works here, while Unity also accepts a component and
            // returns the clone of that component.
            Transform t = ((GameObject)clone).transform;
            t.localPosition = position;
            t.localRotation = rotation;
            Engine.Wake((GameObject)clone);
            return clone;
        }

        /// <summary>Carried out at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            if (o) Engine.toDestroy.Add(o);
        }

        public static void DestroyImmediate(Object o) => Engine.Kill(o);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        public Transform transform;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            Engine.objects.Add(this);
            foreach (Type t in types)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => !asset && !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (Engine.started && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() where T : class => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() where T : class => components.OfType<T>().ToArray();

        public Component GetComponent(Type type)
        {
            if (type.IsInstanceOfType(transform)) return transform;
            return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            List<Behaviour> wereActive = Engine.Behaviours(this);
            activeSelf = value;
            if (value) Engine.Wake(this);
            else Engine.Sleep(wereActive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Dead => destroyed || gameObject.destroyed;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs at once up to the first yield, then on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));

        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add(new Engine.Pending { owner = this, method = methodName, at = Time.time + time });
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal int frame;
        internal float until;
        internal bool done;

        internal bool Ready()
        {
            if (Engine.frameCount <= frame) return false;
            if (waitFor is WaitForSeconds) return Engine.Reached(until);
            if (waitFor is WWW www) www.Finish();
            // Any other yielded value, including another Coroutine, resumes on the next frame,
            // while Unity waits for a yielded Coroutine to finish.
            return true;
        }

        internal void Step()
        {
            if (!routine.MoveNext()) { done = true; return; }
            waitFor = routine.Current;
            frame = Engine.frameCount;
            if (waitFor is WaitForSeconds w) until = Time.time + w.seconds;
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string n) => children.Find(c => c.name == n);

        public Quaternion rotation => _parent == null ? localRotation : _parent.rotation * localRotation;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
        }

        Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            // Only world position and rotation are kept, while Unity also adjusts localScale to
            // keep the world scale.
            if (!worldPositionStays) return;
            position = pos;
            localRotation = p == null ? rot : Quaternion.Inverse(p.rotation) * rot;
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
    }

    public class RectTransform : Transform { }
}
