// Stand-in for the game engine's API: Object (engine null semantics, Instantiate, Destroy,
// DontDestroyOnLoad, FindObjectOfType), GameObject, Component, Behaviour, MonoBehaviour.
// Messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnTriggerEnter, OnCollisionEnter)
// go by reflection to every Behaviour, so engine-side Behaviours may declare them too.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string _name;
        internal bool destroyed;

        public string name
        {
            get => this is Component c && !ReferenceEquals(c.go, null) ? c.go._name : _name;
            set { if (this is Component c && !ReferenceEquals(c.go, null)) c.go._name = value; else _name = value; }
        }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, true, (position, rotation));

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (!Alive(g)) return;
            if (g.tr.parentTr != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else g.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (var g in Engine.objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) return g;
                foreach (var c in g.components) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, keep;
        private string _tag = "Untagged";

        public GameObject(string name, params Type[] components) : this(name, Array.Find(components ?? Type.EmptyTypes, t => typeof(Transform).IsAssignableFrom(t)), true)
        {
            foreach (var t in components ?? Type.EmptyTypes) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool register)
        {
            _name = name;
            tr = (Transform)Activator.CreateInstance(transformType ?? typeof(Transform), true);
            tr.go = this;
            this.components.Add(tr);
            if (register) Engine.objects.Add(this);
        }

        public Transform transform => tr;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            // Unity throws MissingReferenceException here, not InvalidOperationException.
            if (destroyed) throw new InvalidOperationException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            Engine.SetActive(this, value);
        }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => _tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // As with SetActive, Unity throws MissingReferenceException here.
            if (destroyed) throw new InvalidOperationException("The object of type 'GameObject' has been destroyed.");
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var need = rc.m_Type0;
                if (need == null || need.IsAbstract || need.IsInterface) continue;
                if (typeof(Transform).IsAssignableFrom(need)) { if (!need.IsInstanceOfType(tr)) ReplaceTransform(need); }
                else if (GetComponent(need) == null) AddComponent(need);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(tr)) ReplaceTransform(type);
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b && activeInHierarchy && !Engine.building) Engine.Wake(b);
            return c;
        }

        private void ReplaceTransform(Type type)
        {
            var old = tr;
            var n = (Transform)Activator.CreateInstance(type, true);
            n.go = this;
            n.CopyFrom(old);
            n.parentTr = old.parentTr;
            if (n.parentTr != null) n.parentTr.children[n.parentTr.children.IndexOf(old)] = n;
            n.children.AddRange(old.children);
            foreach (var ch in n.children) ch.parentTr = n;
            components[0] = n;
            old.destroyed = true;
            tr = n;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>() => (T)(object)FindInChildren(typeof(T));

        private Component FindInChildren(Type type)
        {
            if (activeInHierarchy)
            {
                var c = GetComponent(type);
                if (c != null) return c;
            }
            foreach (var ch in tr.children)
            {
                var c = ch.go.FindInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in Engine.objects) if (!g.destroyed && g._tag == tag && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true, awoken, enableSent, started;
        public bool enabled { get => enabledField; set => Engine.SetEnabled(this, value); }
        public bool isActiveAndEnabled => enableSent;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!Alive(go) || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Unity calls Awake and OnEnable on a new ScriptableObject; this stub sends neither.
            var o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = "";
            return o;
        }
    }
}
