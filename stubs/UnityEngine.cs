// Stand-in for the Unity engine (not rebuilt): only the members that the project's scripts call.
// The engine's messages (Awake, OnEnable, Start, OnDisable) are sent when a built scene is loaded,
// on SetActive and on Instantiate. There are no frames: a coroutine runs to its end at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal Object Copy() { return (Object)MemberwiseClone(); }

        /// <summary>
        /// The clone keeps the original's name in this stub; Unity appends "(Clone)" to it.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject clone = original.Clone(copies);
            foreach (Object copy in copies.Values.Where(c => c is MonoBehaviour))
                foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (field.GetValue(copy) is Object value && copies.TryGetValue(value, out Object target))
                        field.SetValue(copy, target);
            clone.SetParent(parent);
            return clone;
        }

        /// <summary>
        /// In this stub a destroy only deactivates the object and detaches it from its parent, at
        /// once, and anything but a GameObject throws. Unity destroys the object at the end of the
        /// frame and also accepts components.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject;
            go.SetActive(false);
            go.transform.parent = null;
        }
    }

    public class GameObject : Object
    {
        bool active = true;
        bool loaded;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        bool Live { get { return activeInHierarchy && InScene; } }
        bool InScene { get { return transform.parent == null ? loaded : transform.parent.gameObject.InScene; } }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && Live)
                behaviour.Activate(true);
            return component;
        }

        public void SetActive(bool value) { Change(() => active = value); }

        /// <summary>Starts a built scene, as the engine does when it loads one.</summary>
        public void Load() { Change(() => loaded = true); }

        /// <summary>
        /// A message that no behaviour handles is silently dropped in this stub; Unity's
        /// one-argument SendMessage logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Send(methodName);
        }

        internal void SetParent(Transform parent) { Change(() => transform.parent = parent); }

        void Change(Action change)
        {
            bool wasLive = Live;
            change();
            if (wasLive != Live)
                Broadcast(Live);
        }

        void Broadcast(bool enable)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Activate(enable);
            foreach (var child in transform.children.ToList())
                if (child.gameObject.active)
                    child.gameObject.Broadcast(enable);
        }

        internal GameObject Clone(Dictionary<Object, Object> copies)
        {
            var clone = new GameObject(name) { active = active };
            copies[this] = clone;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1))
            {
                var copy = (Component)component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
                copies[component] = copy;
            }
            foreach (var child in transform.children)
                child.gameObject.Clone(copies).transform.parent = clone.transform;
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// The world position here is only the sum of the local positions up the chain; Unity also
        /// applies each parent's rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
    }

    public class MonoBehaviour : Component
    {
        bool awoken, started;

        internal void Send(string message)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, null);
                    return;
                }
            }
        }

        internal void Activate(bool enable)
        {
            if (!enable)
            {
                Send("OnDisable");
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
            if (!started)
            {
                started = true;
                Send("Start");
            }
        }

        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is IEnumerator nested)
                    StartCoroutine(nested);
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    }

    public record struct Color32(byte r, byte g, byte b, byte a)
    {
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public class HideInInspector : Attribute { }

    public class AudioClip : Object { }

    /// <summary>There is no sound device here: a clip played is not heard.</summary>
    public class AudioSource : Component
    {
        public float pitch = 1f;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
