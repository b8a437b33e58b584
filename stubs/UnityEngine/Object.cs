// Stand-in for the Unity engine's object model (Unity 4 API): Object, GameObject, Component,
// Behaviour, MonoBehaviour. Plain: no rendering; messages, life cycle and cloning work as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed, bNull = b is null || b.m_Destroyed;
            if (aNull || bNull) { return aNull && bNull; }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>Removed at the end of the frame; a GameObject leaves the scene with its children.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) { Host.s_DestroyQueue.Add(obj); }
        }

        /// <summary>Removed once t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj != null) { Host.s_DelayedDestroy.Add((obj, Time.time + t)); }
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var clone = Cloner.Clone(original);
            var t = clone is GameObject g ? g.transform : ((Component)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>Only components of active objects in the scene, as in Unity.</summary>
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Host.s_Components.Where(c => type.IsInstanceOfType(c) && c != null && c.gameObject.activeInHierarchy && c.gameObject.inScene)
                .Cast<Object>().ToArray();
        }

        /// <summary>
        /// Gives the bare name; Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        readonly Transform m_Transform;
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Host.s_Roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return !m_Destroyed && m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool inScene { get { return Host.s_Roots.Contains(transform.root.gameObject); } }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public void SetActive(bool value)
        {
            if (m_Active == value) { return; }
            m_Active = value;
            if (value) { Host.Awaken(this); }
            else { Host.StopCoroutines(this); }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            Host.s_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitFields(c);
            Attach(c);
            Host.Awaken(this);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c != null); }
        public T[] GetComponents<T>() where T : Component { return m_Components.OfType<T>().Where(c => c != null).ToArray(); }

        /// <summary>The first match on this object or an active child, depth first.</summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
        {
            if (!includeInactive && !go.activeInHierarchy) { return; }
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_Children) { Collect(child.gameObject, includeInactive, list); }
        }

        /// <summary>Calls the method on every MonoBehaviour of this object, with the argument or without
        /// a parameter; with no receiver it logs an error and goes on.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var b in m_Components.OfType<MonoBehaviour>().ToArray())
            {
                received |= Host.Invoke(b, methodName, value);
            }
            if (!received) { Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")"); }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            // Only sets the flag; Unity also sends OnEnable or OnDisable when enabled changes on
            // an active object.
            set { m_Enabled = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;

        /// <summary>Runs the routine at once up to its first yield; refused on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Host.s_Coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    /// <summary>A running coroutine: a stack of nested routines and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal bool m_Done;
        internal int m_StepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

        internal void Step()
        {
            m_Wait = null;
            m_StepFrame = Host.FrameCount;
            while (m_Stack.Count > 0)
            {
                bool more;
                try { more = m_Stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); m_Done = true; return; }
                if (!more) { m_Stack.Pop(); continue; }
                var current = m_Stack.Peek().Current;
                if (current is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (current is WaitForSeconds w) { w.m_Until = Time.time + w.m_Seconds; }
                m_Wait = current;
                return;
            }
            m_Done = true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Clones a GameObject tree as Instantiate does: serialized fields are copied and
    /// references into the original tree are pointed at the matching clones.</summary>
    static class Cloner
    {
        public static Object Clone(Object original)
        {
            var source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, null, map);
            Host.s_Roots.Remove(root);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform)) { CopyFields(c, (Component)pair.Value, map); }
            }
            root.name = source.name + "(Clone)";
            Host.s_Roots.Add(root);
            Host.Awaken(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, isStatic = source.isStatic };
            go.m_Active = source.m_Active;
            map[source] = go;
            map[source.transform] = go.transform;
            var st = source.transform;
            if (parent != null) { go.transform.SetParentRaw(parent); Host.s_Roots.Remove(go); }
            go.transform.m_LocalPosition = st.m_LocalPosition;
            go.transform.m_LocalScale = st.m_LocalScale;
            go.transform.m_Rotation = st.m_Rotation;
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c == null) { continue; }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in st.m_Children.ToArray()) { CloneTree(child.gameObject, go.transform, map); }
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) { yield return f; }
                }
            }
        }

        /// <summary>As the serializer does: a serialized field of a [Serializable] class or an array is
        /// never null.</summary>
        internal static void InitFields(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var type = f.FieldType;
                if (f.GetValue(target) != null) { continue; }
                if (type.IsArray) { f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0)); }
                else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
                {
                    var value = Activator.CreateInstance(type, true);
                    InitFields(value);
                    f.SetValue(target, value);
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) { f.SetValue(to, CopyValue(f.GetValue(from), map)); }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) { arr.SetValue(CopyValue(a.GetValue(i), map), i); }
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) { newList.Add(CopyValue(item, map)); }
                    return newList;
            }
            var type = value.GetType();
            // A field whose class is not [Serializable] ends up sharing the original's object in
            // the clone here; Unity does not serialize such a field, so the clone keeps what its
            // new instance was constructed with.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly) { return value; }
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
