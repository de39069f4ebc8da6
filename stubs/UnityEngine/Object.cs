// Stand-in for the engine (not the engine itself): objects, components, behaviours and transforms,
// doing the plain work the shell's scripts rely on. No renderer, physics or audio.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed;
            bool bn = (object)b == null || b.destroyed;
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object o)
        {
            return o is Object && this == (Object)o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives only the name, where Unity also appends the type in brackets, as "Name
            // (Type)".
            return name;
        }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            // The delay t is ignored, so an object always goes at the end of the current frame,
            // while Unity waits t seconds.
            if ((object)obj != null && !Engine.s_destroy.Contains(obj))
                Engine.s_destroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            // A component or other non-GameObject is handed back as the same object, unlike Unity,
            // which clones it together with its GameObject.
            if (go == null)
                return original;
            GameObject clone = Clone(go, null);
            clone.name = go.name + "(Clone)";
            Engine.s_roots.Add(clone);
            Engine.Refresh(clone);
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>A new hierarchy with new components of the same types, public fields copied.</summary>
        static GameObject Clone(GameObject src, Transform parent)
        {
            GameObject go = new GameObject(src.name, false);
            go.activeSelf = src.activeSelf;
            RectTransform t = (RectTransform)go.transform, st = (RectTransform)src.transform;
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            t.sizeDelta = st.sizeDelta;
            if (parent != null)
            {
                t.parent_ = parent;
                parent.children.Add(t);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform)
                    continue;
                Component n = go.Add(c.GetType());
                for (Type type = c.GetType(); type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Copies every public field, and private ones only for engine types,
                        // whereas Unity copies serialized fields, including private ones marked
                        // SerializeField but not public ones marked NonSerialized; references into
                        // the copied hierarchy also keep pointing at the source objects here,
                        // while Unity redirects them to the clones.
                        if (f.IsPublic || type.Assembly == typeof(Object).Assembly)
                            f.SetValue(n, f.GetValue(c));
                    }
                }
            }
            foreach (Transform child in st.children)
                Clone(child.gameObject, t);
            return go;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool keep;
        public bool activeSelf { get; internal set; }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject() : this("New Game Object", true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            activeSelf = true;
            Add(typeof(RectTransform));
            if (inScene)
                Engine.s_roots.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool inScene
        {
            get { return Engine.s_roots.Contains(transform.root.gameObject); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Refresh(this);
        }

        internal Component Add(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            // The name is copied once, so renaming the GameObject later leaves its components'
            // names behind, while in Unity a component's name always reads the GameObject's name.
            c.name = name;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Add(type);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                    return (T)(object)c;
            }
            return default(T);
        }

        /// <summary>Calls the named method on every component (how native code or physics calls in).</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
                Engine.Call(c, methodName, value);
        }

        /// <summary>"/A/B" from a root, "Name" (or "A/B") anywhere, active objects only.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject root in Engine.s_roots.ToArray())
            {
                GameObject found = null;
                Engine.Walk(root, go =>
                {
                    if (found == null && go.name == parts[0] && (!name.StartsWith("/") || go == root))
                    {
                        Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                            found = t.gameObject;
                    }
                });
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, enabledCalled, started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Engine.Refresh(gameObject);
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            Engine.s_coroutines.Add(co);
            co.Resume();
            return co;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.s_invokes.Add(new KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>(Time.time + time, new KeyValuePair<MonoBehaviour, string>(this, methodName)));
        }

    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parent_; }
        }

        public Transform root
        {
            get { return parent_ == null ? this : parent_.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        /// <summary>A child by name or a/b path; "" is this transform.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            if (n == string.Empty)
                return t;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part && !c.gameObject.destroyed);
                if (t == null)
                    return null;
            }
            return t;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // worldPositionStays is ignored and localPosition stays as it was, whereas Unity with
            // true changes the local position so that the world position is kept.
            Transform old = parent_;
            if (old != null)
                old.children.Remove(this);
            else
                Engine.s_roots.Remove(gameObject);
            parent_ = p;
            if (p != null)
                p.children.Add(this);
            else
                Engine.s_roots.Add(gameObject);
            gameObject.SendMessage("OnTransformParentChanged");
            if (old != null)
                old.gameObject.SendMessage("OnTransformChildrenChanged");
            if (p != null)
                p.gameObject.SendMessage("OnTransformChildrenChanged");
            Engine.Refresh(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical,
        }

        public Vector2 sizeDelta;

        public Rect rect
        {
            // The rect is always centred and sized by sizeDelta, as in Unity only when the anchors
            // coincide and the pivot is in the middle; anchors and pivot are not modelled.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta.x = size;
            else
                sizeDelta.y = size;
        }
    }

    /// <summary>A running coroutine: resumes when what it yielded is ready.</summary>
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitFor is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || frame >= Time.frameCount)
                return false;
            if (waitFor is WWW)
                return ((WWW)waitFor).isDone;
            if (waitFor is AsyncOperation)
                return ((AsyncOperation)waitFor).isDone;
            if (waitFor is Coroutine)
                return ((Coroutine)waitFor).done;
            return true;
        }

        internal void Resume()
        {
            frame = Time.frameCount;
            while (stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                waitFor = e.Current;
                if (waitFor is IEnumerator)
                {
                    stack.Push((IEnumerator)waitFor);
                    continue;
                }
                return;
            }
            done = true;
            Engine.s_coroutines.Remove(this);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }
}
