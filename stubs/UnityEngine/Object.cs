// Stand-in for the Unity engine, which these machines lack: objects, components, transforms and the
// frame loop, with only what the game's scripts and the host program in example/ use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // The engine's null rule: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Copies the object with its components and their fields. Fields that point into the original
        // point into the copy.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { layer = original.layer, activeSelf = original.activeSelf };
            Dictionary<Object, Object> map = original.components.ToDictionary(c => (Object)c, c => (Object)c.MemberwiseClone());
            map[original] = copy;
            copy.components = original.components.Select(c => (Component)map[c]).ToList();
            foreach (Component c in copy.components)
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object n))
                        {
                            f.SetValue(c, n);
                        }
                    }
                }
            }
            copy.transform.parent = null;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        // Destroys a GameObject or a component at the end of the frame, after t seconds.
        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.scene.Where(go => go.activeSelf).SelectMany(go => go.components).OfType<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        internal List<Component> components = new List<Component>();
        public Transform transform => GetComponent<Transform>();

        public GameObject(string name = "")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Objects here are flat, so the object itself is searched.
        public T GetComponentInChildren<T>() => GetComponent<T>();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        // Start, Update, FixedUpdate and OnTriggerEnter are found by name, private or public.
        internal void Send(string message, params object[] args) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    // Position and rotation are in world space, computed through the parent.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; internal set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        // Turns in local space.
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        // Keeps the world position and rotation.
        public void SetParent(Transform p)
        {
            (Vector3 pos, Quaternion rot) = (position, rotation);
            parent = p;
            (position, rotation) = (pos, rot);
        }
    }

    // The host's side: the scene's objects, scene loading and the frame loop.
    public static class Engine
    {
        public static List<GameObject> scene = new List<GameObject>();
        public static Action<int> build;
        public static int sceneIndex;
        internal static int pendingLoad = -1;
        internal static List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        // The old scene's objects go, and build makes the scene with that index.
        public static void Load(int index)
        {
            scene.ToList().ForEach(Remove);
            destroys.Clear();
            started.Clear();
            Physics.touching.Clear();
            sceneIndex = index;
            build(index);
        }

        // An object made during a frame starts on the next one.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour[] live = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour m in live.Where(started.Add))
            {
                m.Send("Start");
            }
            foreach (MonoBehaviour m in live)
            {
                m.Send("FixedUpdate");
            }
            Physics.Triggers();
            foreach (MonoBehaviour m in live)
            {
                m.Send("Update");
            }
            destroys.FindAll(d => d.at <= Time.time).ForEach(d => Remove(d.obj));
            destroys.RemoveAll(d => d.at <= Time.time);
            Input.EndFrame();
            if (pendingLoad >= 0)
            {
                Load(pendingLoad);
                pendingLoad = -1;
            }
        }

        static void Remove(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                scene.Remove(go);
                go.components.ForEach(c => c.destroyed = true);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }
    }
}
