// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component, MonoBehaviour):
// not the engine, only the members that the game's scripts and example/ call, doing their work in plain C#.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = original.CloneTree(null, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component component)
                {
                    ((Component)pair.Value).CopyFields(component, map);
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // Wake here runs Awake on every active behaviour in the scene that has not woken yet,
            // not only the clone's. Unity's Instantiate wakes only the new objects.
            MonoBehaviour.Wake();
            return clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            Attach(new Transform());
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity, which sends them when an object's
        /// activity changes.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                MonoBehaviour.Wake();
            }
            else
            {
                MonoBehaviour.StopInactive();
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            MonoBehaviour.Wake();
            return component;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here, unlike Unity, which throws for a tag
            // that is not defined.
            return all.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                MonoBehaviour.all.Add(behaviour);
            }
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name);
            clone.tag = tag;
            clone.layer = layer;
            clone.active = active;
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType());
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(clone.transform, map);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // Copies the inspector's values as the engine's Instantiate does: plain values as they are,
        // references into the cloned hierarchy (alone or in lists) pointing at the clone's own.
        internal void CopyFields(Component original, Dictionary<Object, Object> map)
        {
            // This differs from Unity in three ways. Private fields are copied too, where Unity
            // copies only serialized ones. Lists of plain classes, such as lists of GameManager's
            // entry types, are not copied, and the clone keeps what its constructor made. Arrays
            // are not generic, so arrays of engine objects are skipped, where Unity copies all
            // three kinds.
            for (Type type = GetType(); type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(Transform); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(original);
                    if (value is Object reference)
                    {
                        field.SetValue(this, map.TryGetValue(reference, out Object mapped) ? mapped : reference);
                    }
                    else if (value is IList list && field.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (Object item in list)
                        {
                            copy.Add(item != null && map.TryGetValue(item, out Object mapped) ? mapped : item);
                        }
                        field.SetValue(this, copy);
                    }
                    else if (value == null || field.FieldType.IsValueType || value is string)
                    {
                        field.SetValue(this, value);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal static bool loading;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        bool awake;
        bool started;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double resumeAt;
        }

        public void StartCoroutine(IEnumerator routine)
        {
            var running = new Routine { owner = this, steps = routine };
            if (Advance(running))
            {
                routines.Add(running);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            routines.RemoveAll(r => r.steps == routine);
        }

        static bool Advance(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                return false;
            }
            routine.resumeAt = Time.clock + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0);
            return true;
        }

        internal static void RunRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (Time.clock >= routine.resumeAt - 1e-6 && routines.Contains(routine) && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }
        }

        internal static void StopInactive()
        {
            routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        // Awake runs once an object is first active; while a scene is being built it waits for the build.
        internal static void Wake()
        {
            if (loading)
            {
                return;
            }
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].awake && all[i].gameObject.activeInHierarchy)
                {
                    all[i].awake = true;
                    all[i].Call("Awake");
                }
            }
        }

        internal static void UpdateAll()
        {
            foreach (MonoBehaviour behaviour in all.ToArray().Where(b => b.gameObject.activeInHierarchy))
            {
                behaviour.StartOnce();
            }
            foreach (MonoBehaviour behaviour in all.ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.StartOnce();
                    behaviour.Call("Update");
                }
            }
        }

        // Start runs once, before the object's first Update; the frame starts every active object before any Update.
        void StartOnce()
        {
            if (!started)
            {
                started = true;
                Call("Start");
            }
        }

        internal static void Clear()
        {
            GameObject.all.Clear();
            all.Clear();
            routines.Clear();
        }

        // Sends a message the way the engine does: to every behaviour on the object that has a
        // method of that name, private ones included.
        internal static void Send(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Call(message, argument);
            }
        }

        void Call(string message, params object[] arguments)
        {
            if (!methods.TryGetValue((GetType(), message), out MethodInfo method))
            {
                method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(GetType(), message)] = method;
            }
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : arguments, null);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
