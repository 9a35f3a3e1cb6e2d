// Stand-in for the Unity engine's GameObject: the tree, activation, components and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;
        Transform cachedTransform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            cachedTransform = new Transform();
            cachedTransform.owner = this;
            components.Add(cachedTransform);
            PlayerLoop.Register(this);
        }

        internal GameObject(string name, bool inactive) : this(name) { activeSelfFlag = !inactive; }

        public Transform transform { get { return cachedTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            var before = transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).ToList();
            activeSelfFlag = value;
            if (value)
            {
                foreach (var t in transform.SelfAndDescendants().ToList())
                    if (t.gameObject.activeInHierarchy && !before.Contains(t)) t.gameObject.Activated();
            }
            else
            {
                foreach (var t in before) t.gameObject.Deactivated();
            }
        }

        internal void Activated()
        {
            if (PlayerLoop.Loading) return;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed || !activeInHierarchy) continue;
                mb.Wake();
                if (mb.enabled && !mb.destroyed && activeInHierarchy) mb.Message("OnEnable");
            }
        }

        internal void Deactivated()
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.awoken) continue;
                if (mb.enabled) mb.Message("OnDisable");
                mb.StopAllCoroutines();
            }
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !PlayerLoop.Loading)
            {
                mb.Wake();
                if (mb.enabled && activeInHierarchy) mb.Message("OnEnable");
            }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => !c.destroyed).ToArray(); }

        public T GetComponentInChildren<T>() where T : Component
        {
            return transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
                .Select(t => t.gameObject.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
        public Component GetComponentInChildren(Type type)
        {
            return transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
                .Select(t => t.gameObject.GetComponent(type)).FirstOrDefault(c => c != null);
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        }

        public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options); }

        void Send(string methodName, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed && Messages.Invoke(mb, methodName, value, hasArg)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (var root in PlayerLoop.AllGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return PlayerLoop.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return PlayerLoop.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children.ToList()) child.gameObject.DestroyNow();
            if (activeInHierarchy) Deactivated();
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken) mb.Message("OnDestroy");
                if (c is Behaviour b) b.Teardown();
                c.destroyed = true;
            }
            destroyed = true;
            transform.DetachFromParent();
            PlayerLoop.Unregister(this);
        }
    }
}
