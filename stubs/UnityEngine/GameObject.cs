// Stand-in for the game engine's API (not the engine): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool live, activeFlag = true, activeSent, dontDestroy;
        readonly Transform tr;

        /// <summary>A new scene object, at the root, active.</summary>
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool live)
        {
            this.name = name;
            var prev = Engine.constructing;
            Engine.constructing = this;
            try { tr = new Transform(); } finally { Engine.constructing = prev; }
            components.Add(tr);
            if (live) Engine.MakeLive(new[] { this });
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            if (live) Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components) if (c is T t) r.Add(t);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            var r = new List<T>();
            Collect(this, false, r, true);
            return r.Count > 0 ? r[0] : default(T);
        }
        /// <summary>Self first, then the children depth-first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r, false);
            return r.ToArray();
        }
        static bool Collect<T>(GameObject g, bool inactive, List<T> r, bool first)
        {
            if (!inactive && !g.activeInHierarchy) return false;
            foreach (var c in g.components)
                if (c is T t) { r.Add(t); if (first) return true; }
            foreach (var ch in g.tr.children)
                if (Collect(ch.gameObject, inactive, r, first)) return true;
            return false;
        }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentT)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        /// <summary>Calls the method of that name (any access, inherited) on every script of the object;
        /// none is no error (DontRequireReceiver, the only option).</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, value);

        /// <summary>An active scene object by name.</summary>
        public static GameObject Find(string name) => Engine.FindActive(name);
    }
}
