// Stand-in for UnityEngine's object model: objects with Unity's null, game objects, components,
// behaviours and their messages, transforms, serialized-field cloning and coroutines. A plain
// stand-in for the engine; Headless.Host steps its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name = "";

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// This stub uses the short type name, but Unity prints the full name with its namespace,
        /// as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            var go = GameObjectOf(original);
            return Clone(original, null, go.transform.position, go.transform.rotation, true);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var t = GameObjectOf(original).transform;
            return Clone(original, parent, t.position, t.rotation, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, position, rotation, true);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj) Headless.Host.ScheduleDestroy(obj, Time.time + t);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in GameObject.all.ToList())
                if (go && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T found && c) return found;
            return null;
        }

        /// <summary>
        /// This stub throws for anything that is not a game object or a component. Unity can also
        /// instantiate other objects, such as a ScriptableObject.
        /// </summary>
        static GameObject GameObjectOf(Object o) => o as GameObject ?? (o as Component)?.gameObject
            ?? throw new ArgumentException("Only game objects and components can be instantiated here");

        static T Clone<T>(T original, Transform parent, Vector3 position, Quaternion rotation, bool world) where T : Object
        {
            var source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>();
            var copy = CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    Serialization.CopyFields(c, (Component)pair.Value, map);
            var src = source.transform;
            copy.transform.localScale = src.localScale;
            copy.transform.SetParent(parent, false);
            if (world)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            else
            {
                copy.transform.localPosition = src.localPosition;
                copy.transform.localRotation = src.localRotation;
            }
            foreach (var go in copy.Hierarchy()) go.building = false;
            if (copy.activeInHierarchy) copy.Activate();
            return (T)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            map[source] = copy;
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            var t = copy.transform;
            map[source.transform] = t;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform || !c) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(t, false);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool building;
        internal bool pendingDestroy;
        public bool activeSelf { get; internal set; } = true;
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// This stub always gives the active scene. Unity gives the scene the object belongs to,
        /// which can differ when several scenes are loaded.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool building)
        {
            this.name = name;
            this.building = building;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !building && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool before = activeInHierarchy;
            activeSelf = value;
            if (!before && activeInHierarchy) Activate();
            else if (before && !activeInHierarchy) Deactivate();
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var go in child.gameObject.Hierarchy()) yield return go;
        }

        /// <summary>Sends Awake and OnEnable down a hierarchy that has just become active.</summary>
        internal void Activate()
        {
            foreach (var go in Hierarchy().ToList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var b in go.components.OfType<Behaviour>().ToList()) b.Wake();
            }
        }

        internal void Deactivate()
        {
            foreach (var go in Hierarchy().ToList())
                foreach (var b in go.components.OfType<Behaviour>().ToList())
                    if (b.awoken && b.enabled && b.enabledSent) b.SendDisable();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serialization.FillDefaults(c, 0);
            components.Add(c);
            if (activeInHierarchy && c is Behaviour b) b.Wake();
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && c);
        public T[] GetComponents<T>() => components.Where(c => c is T && c).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Hierarchy())
                if (includeInactive || go.activeInHierarchy)
                {
                    var c = go.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }
        /// <summary>
        /// This stub searches inactive parents too. Unity's GetComponentInParent&lt;T&gt;() with no
        /// argument skips components on inactive game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        /// <summary>
        /// This stub copies the name once, when the owner is set. Unity's Component.name reads and
        /// writes the game object's name, so a later rename of the game object shows on its
        /// components in Unity but not here.
        /// </summary>
        public GameObject gameObject { get => owner; internal set { owner = value; name = value.name; } }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool awoken, enabledSent, started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) SendEnable();
                else if (enabledSent) SendDisable();
            }
        }
        public bool isActiveAndEnabled => m_Enabled && awoken && gameObject.activeInHierarchy && !destroyed;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
            }
            if (m_Enabled && !enabledSent && gameObject.activeInHierarchy && !destroyed) SendEnable();
        }
        void SendEnable()
        {
            enabledSent = true;
            if (!started) Headless.Host.pendingStarts.Add(this);
            Messages.Send(this, "OnEnable");
        }
        internal void SendDisable()
        {
            enabledSent = false;
            if (this is MonoBehaviour mb && !gameObject.activeInHierarchy) mb.StopAllCoroutines();
            Messages.Send(this, "OnDisable");
        }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal float resumeAt;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// This stub starts the routine even when the game object is inactive. Unity refuses in
        /// that case and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Headless.Host.coroutines.Add(co);
            Headless.Host.Resume(co);
            return co;
        }
        public void StopAllCoroutines()
        {
            foreach (var co in Headless.Host.coroutines) if (co.owner == (object)this) co.done = true;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This stub sends no Awake or OnEnable to the new object. Unity calls both on a
        /// ScriptableObject when it is created.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Serialization.FillDefaults(so, 0);
            return so;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;
        /// <summary>
        /// This stub has only the one-type form. Unity's attribute also takes two or three required
        /// types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>Sends messages by name to a behaviour's own or inherited method, as Unity does.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string message)
        {
            if (cache.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message);
                if (found != null) break;
            }
            return cache[(type, message)] = found;
        }

        internal static void Send(Behaviour target, string message, params object[] args)
        {
            var method = Find(target.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    /// <summary>
    /// Unity's serializer as the scripts see it: public or [SerializeField] fields are filled on a
    /// new object and copied deep by Instantiate, with references inside the copy pointed at the
    /// copies.
    /// </summary>
    internal static class Serialization
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        yield return f;
        }

        static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static void FillDefaults(object target, int depth)
        {
            // This stub fills nested objects only while depth is at most 7, which is fewer levels
            // than the ten that Unity's serializer allows.
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    var value = Activator.CreateInstance(t, true);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType()))
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Quaternion) || type == typeof(Color))
                return value;
            // This stub copies deep any dictionary whose type carries [Serializable]. Unity never
            // serializes dictionaries, so in Unity the clone keeps whatever its own field
            // initializer gave.
            if (value is IDictionary dict && type.IsDefined(typeof(SerializableAttribute), true))
            {
                var copy = (IDictionary)Activator.CreateInstance(type, true);
                foreach (DictionaryEntry e in dict) copy[Copy(e.Key, map)] = Copy(e.Value, map);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            // For any other type this stub returns null, so the clone's field is cleared. Unity
            // leaves fields it cannot serialize at whatever the clone's constructor and field
            // initializers set.
            return null;
        }
    }
}
