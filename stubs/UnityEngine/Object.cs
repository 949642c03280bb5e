// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour) and its one scene; not Unity's code. Messages run at once by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        bool m_destroyed;

        public string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject original works here, and the copy keeps the original's name,
            // unlike Unity, which also clones components and appends "(Clone)" to the name.
            return (original as GameObject).Clone(null) as T;
        }

        public static void Destroy(Object obj)
        {
            // Destroys at once, unlike Unity, which waits until the end of the current frame.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
                go.transform.SetParent(null, false);
            if (obj is Component component)
                component.gameObject.m_components.Remove(component);
            obj.OnDestroyed();
        }

        // No scene is ever unloaded here, so every object already outlives scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void OnDestroyed()
        {
            m_destroyed = true;
        }

        // Unity's comparison: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_destroyed;
            bool bNull = (object)b == null || b.m_destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_scene = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { m_gameObject = this };
            m_components.Add(transform);
            if (inScene)
                s_scene.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;

        bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public static GameObject Find(string name)
        {
            return s_scene.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.m_gameObject = this;
            m_components.Add(component);
            component.SendMessage("Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        // Depth first over active objects, as Unity does by default.
        public T GetComponentInChildren<T>()
        {
            return Hierarchy().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        // This object, then its children depth first in hierarchy order.
        internal IEnumerable<GameObject> Hierarchy()
        {
            return new[] { this }.Concat(transform.m_children.SelectMany(child => child.gameObject.Hierarchy()));
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            // Component copies are shallow member copies and get no Awake, unlike Unity, which
            // runs Awake on clones of active objects.
            foreach (Component component in m_components.Skip(1))
                copy.m_components.Add(component.CopyTo(copy));
            foreach (Transform child in transform.m_children)
                child.gameObject.Clone(copy.transform);
            return copy;
        }

        internal override void OnDestroyed()
        {
            foreach (Transform child in transform.m_children)
                child.gameObject.OnDestroyed();
            foreach (Component component in m_components.ToArray())
                component.OnDestroyed();
            s_scene.Remove(this);
            base.OnDestroyed();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName)
        {
            // Calls only this component's method and does nothing when it is missing, unlike
            // Unity, which calls every script on the object and logs an error when none receives
            // the message.
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.m_gameObject = owner;
            return copy;
        }

        internal override void OnDestroyed()
        {
            SendMessage("OnDestroy");
            base.OnDestroyed();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine through at once; what it yields (WaitForSeconds) is not waited for.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
        }
    }
}
