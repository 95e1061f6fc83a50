// Stand-in for the game engine's API (not the engine): Object, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal int id = ++Engine.nextId;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => id;

        /// <summary>Engine equality: a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null) return (object)y == null || y.destroyed;
            if ((object)y == null) return x.destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        public static Object Instantiate(Object original) => Engine.Instantiate(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original);
        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>Keeps the object (every caller passes a root GameObject) across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) { ((GameObject)target).dontDestroy = true; }
    }

    public class Component : Object
    {
        readonly GameObject go;

        /// <summary>The engine attaches the component before its constructor body runs.</summary>
        public Component() { go = Engine.constructing; }

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        /// <summary>Update and the like run only while enabled; OnEnable/OnDisable follow the flag.</summary>
        public bool enabled { get => isEnabled; set => Engine.SetEnabled(this, value); }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        /// <summary>Runs the first step now; the rest follows the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        /// <summary>Stops the coroutine running this very enumerator; another enumerator is a no-op.</summary>
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.routine == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
    }

    public enum SendMessageOptions { DontRequireReceiver = 1 }
    public enum Space { World = 0 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
