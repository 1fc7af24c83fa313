// Stand-in for the engine (Unity): the world, its frames, messages by name, coroutines and copies.
// The host builds a scene with Building set, calls Load, then Step; Reset clears the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static int frame, fixedSteps;
        static double clock;
        /// <summary>Frames a second; each frame runs the physics steps of 0.02 s that its time has reached.</summary>
        public static int FrameRate = 50;

        /// <summary>While set, new components wait for Load before they wake, as in a scene being loaded.</summary>
        internal static bool Building;
        /// <summary>Exceptions thrown by the scripts' messages; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Reset()
        {
            objects.Clear();
            invokes.Clear();
            destroys.Clear();
            Errors.Clear();
            Physics.contacts.Clear();
            Resources.assets.Clear();
            Input.keys.Clear();
            frame = fixedSteps = 0;
            clock = 0;
            FrameRate = 50;
            Time.time = 0;
            Building = true;
        }

        /// <summary>Keeps an object out of play, where the engine keeps prefabs.</summary>
        public static void MakePrefab(GameObject go) => go.prefab = true;

        public static IEnumerable<GameObject> Roots() => objects.FindAll(o => o.transform.parent == null && o.inPlay);

        public static void Load()
        {
            Building = false;
            foreach (GameObject go in Roots()) Wake(go);
        }

        /// <summary>Runs one frame: the FixedUpdates and physics steps due, Update, coroutines, LateUpdate, OnGUI, destroys.</summary>
        public static void Step()
        {
            frame++;
            clock += 1.0 / FrameRate;
            Time.time = (float)clock;
            Time.deltaTime = 1f / FrameRate;
            RunStarts();
            // While FixedUpdate runs, Time.deltaTime stays at the frame's value and Time.time at
            // the frame's clock, where the engine gives fixedDeltaTime and the fixed time instead.
            // At FrameRate 50 each frame runs one fixed step, at 25 two, and at 100 one every
            // other frame.
            for (; (fixedSteps + 1) * (double)Time.fixedDeltaTime <= clock + 1e-6; fixedSteps++)
            {
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            RunStarts();
            Broadcast("Update");
            foreach (var call in invokes.FindAll(i => i.time <= Time.time + 1e-4f))
            {
                invokes.Remove(call);
                if (call.target) Send(call.target, call.method);
            }
            foreach (MonoBehaviour b in Live<MonoBehaviour>(false))
            {
                foreach (Coroutine c in b.coroutines.ToArray())
                {
                    if (c.lastFrame < frame && c.resumeAt <= Time.time + 1e-4f && b.coroutines.Contains(c)) Advance(b, c);
                }
            }
            Broadcast("LateUpdate");
            // OnGUI is sent once a frame here, while the engine sends it once for each GUI event,
            // which is often several times a frame.
            Broadcast("OnGUI");
            foreach (var d in destroys.FindAll(d => d.time <= Time.time + 1e-4f))
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            Input.keys.Clear();
            GUILayout.typedText = null;
            GUILayout.pressedButton = null;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * FrameRate); i > 0; i--) Step();
        }

        /// <summary>Components of type T on active objects in play; enabled ones only when asked.</summary>
        internal static List<T> Live<T>(bool enabledOnly) where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.inPlay || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed && (!enabledOnly || !(c is Behaviour b) || b.enabled)) list.Add(t);
                }
            }
            return list;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>(true))
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>(true))
            {
                if (b.started && b.isActiveAndEnabled) Send(b, message);
            }
        }

        /// <summary>Calls a message by name, private ones included; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = Array.Find(t.GetMethods(Members), m => m.Name == message);
                }
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                object result = method.Invoke(b, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Advance(MonoBehaviour b, Coroutine c)
        {
            c.lastFrame = frame;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Errors.Add(e);
                Console.Error.WriteLine(e);
                more = false;
            }
            if (!more)
            {
                b.coroutines.Remove(c);
                return;
            }
            // Only WaitForSeconds delays here: any other yielded value, a coroutine or
            // WaitForFixedUpdate included, resumes on the next frame after Update, where the
            // engine would wait for that coroutine to finish or for the fixed step.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void WakeBehaviour(Behaviour b)
        {
            if (Building || !b.gameObject.inPlay || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour m) Send(m, "Awake");
            }
            if (b.enabled && !b.enableSent && b.gameObject.activeInHierarchy)
            {
                b.enableSent = true;
                if (b is MonoBehaviour m) Send(m, "OnEnable");
            }
        }

        /// <summary>Awake and OnEnable for the behaviours of an object tree that is now active.</summary>
        internal static void Wake(GameObject go)
        {
            if (Building || !go.inPlay || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b) WakeBehaviour(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void Disable(Behaviour b)
        {
            b.enableSent = false;
            if (b is MonoBehaviour m) Send(m, "OnDisable");
        }

        /// <summary>OnDisable, the end of coroutines and fresh contacts for a tree that is deactivated or destroyed.</summary>
        internal static void Sleep(GameObject go, bool destroying)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Collider col) col.epoch++;
                if (c is Behaviour b && b.enableSent) Disable(b);
                if (c is MonoBehaviour m)
                {
                    m.coroutines.Clear();
                    if (destroying && m.awoken) Send(m, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (destroying || child.gameObject.activeSelf) Sleep(child.gameObject, destroying);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null) return;
            destroys.Add((obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                // Only an object that is active in play when it is destroyed gets OnDisable and
                // OnDestroy here; the engine also sends OnDestroy to the components of an object
                // that was awake once and has been deactivated since.
                if (go.activeInHierarchy && go.inPlay) Sleep(go, true);
                go.transform.parent?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.enableSent) Disable(b);
                if (c is MonoBehaviour m && m.awoken) Send(m, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary>Copies an object tree with its components and their serialized fields; references inside the tree point at the copy.</summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = (original as GameObject) ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool building = Building;
            Building = true;
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            copy.transform.SetParent(parent, false);
            Building = building;
            Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform rt ? new[] { typeof(RectTransform) } : new Type[0]);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (copy.transform is RectTransform copyRect) copyRect.rect = ((RectTransform)source.transform).rect;
            foreach (Component c in source.components)
            {
                if (!(c is Transform)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool script = from is MonoBehaviour;
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    // Fields are copied by assignment, so lists, class instances and arrays of
                    // non-Object values stay shared between original and copy, and public fields
                    // marked NonSerialized or of types the engine does not serialize are copied as
                    // well, where the engine's Instantiate gives the copy its own serialized data
                    // and skips the rest.
                    if (script && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        }
                        value = copy;
                    }
                    f.SetValue(to, value);
                }
            }
        }
    }
}
