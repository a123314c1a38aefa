// Stand-in for the engine's GameObject (Unity is not on this machine)
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// A named object in the scene holding components; its Transform is always the first one.
    /// </summary>
    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        // Marked as an asset (a prefab): in no scene, gets no messages.
        [NonSerialized] internal bool asset;
        // Given the messages of an active object (Awake, OnEnable) and not yet taken out of them.
        [NonSerialized] internal bool activated;
        // Being destroyed at the end of the frame; counts as inactive while its OnDisable calls run.
        [NonSerialized] internal bool destroying;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        // A RectTransform among the types becomes its transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            AttachTransform(transformType);
            Engine.objects.Add(this);
            Engine.Refresh(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        GameObject(string name, Type transformType, bool quiet)
        {
            this.name = name;
            AttachTransform(transformType);
            Engine.objects.Add(this);
        }

        // A new object for a copy, given no messages until Engine.Refresh.
        internal static GameObject Make(string name, Type transformType) => new GameObject(name, transformType, true);

        void AttachTransform(Type transformType)
        {
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.go = this;
            components.Add(t);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Active in a scene and not being destroyed: what decides the messages.
        internal bool LiveActive => !destroyed && !destroying && active && !asset
            && (transform.parent == null || transform.parent.gameObject.LiveActive);

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds the components it requires first; on an active object it gets Awake and OnEnable at once.
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                {
                    ReplaceTransform(type);
                }
                return transform;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.needed) == null)
                {
                    AddComponent(require.needed);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            if (activated && component is MonoBehaviour behaviour)
            {
                Engine.Awaken(behaviour);
            }
            return component;
        }

        // Turns the plain Transform into a RectTransform, keeping its place in the hierarchy.
        void ReplaceTransform(Type type)
        {
            Transform old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.go = this;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.children = old.children;
            foreach (Transform child in t.children)
            {
                child.parentTransform = t;
            }
            t.parentTransform = old.parentTransform;
            if (t.parentTransform != null)
            {
                List<Transform> siblings = t.parentTransform.children;
                siblings[siblings.IndexOf(old)] = t;
            }
            components[0] = t;
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        // Self and descendants; only those active in the hierarchy unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (this is MonoBehaviour behaviour)
                {
                    Engine.EnabledChanged(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled => enabledValue && go.activated;
    }

    /// <summary>
    /// The base of scripts: the engine sends it its messages by name (see StandIn.Engine).
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool startQueued;
        // OnEnable was sent and OnDisable not yet.
        [NonSerialized] internal bool onEnabled;

        // Runs the body at once up to its first yield.
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        // Calls the method of that name (private ones and base classes' too) after time seconds.
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

        public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method.Name == methodName);

        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method.Name == methodName);
    }
}
