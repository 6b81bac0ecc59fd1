// Stand-in for the engine's player loop: lifecycle messages, frames, fixed steps, coroutines,
// Invoke and Instantiate. EngineHost is this stand-in's own host API (not Unity's) for the example
// and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>> invokes =
            new List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static float fixedTime;

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                Activate(go);
            }
            else if (wasActive && !now)
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            // Re-checked at each visit: an Awake or OnEnable may deactivate what comes later.
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Wake(c);
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script != null && script.awoken)
                {
                    if (script.enabledSelf)
                    {
                        Send(script, "OnDisable", null);
                    }
                    script.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void Wake(Component c)
        {
            MonoBehaviour script = c as MonoBehaviour;
            if (script == null)
            {
                return;
            }
            if (!script.awoken)
            {
                script.awoken = true;
                Send(script, "Awake", null);
            }
            if (script.enabledSelf && script.owner.activeInHierarchy)
            {
                Send(script, "OnEnable", null);
            }
        }

        internal static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        /// <summary>
        /// Calls the named method (private ones too, as the engine does) and starts it as a coroutine
        /// when it returns one. Returns whether the component has such a method.
        /// </summary>
        internal static bool Send(Component target, string message, object value)
        {
            MethodInfo method = Find(target.GetType(), message, value != null);
            if (method == null)
            {
                return false;
            }
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                {
                    ((MonoBehaviour)target).StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                EngineHost.Report(e.InnerException);
            }
            return true;
        }

        private static MethodInfo Find(Type type, string message, bool withValue)
        {
            string key = type.FullName + ":" + message + ":" + withValue;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == message && (count == 0 || (withValue && count == 1)))
                    {
                        found = m;
                        if (count == (withValue ? 1 : 0))
                        {
                            break;
                        }
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        internal static void Advance(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            c.resumedFrame = Time.frameCount;
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                EngineHost.Report(e);
            }
        }

        private static void Resume(Func<object, bool> waitsFor, bool nextFrameOnly)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && (!nextFrameOnly || c.resumedFrame < Time.frameCount) && waitsFor(c.routine.Current))
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void Broadcast(string message, bool onlyStarted)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour script = c as MonoBehaviour;
                    if (script != null && script.awoken && script.enabledSelf && go.activeInHierarchy && (script.started || !onlyStarted))
                    {
                        if (message == "Start")
                        {
                            if (script.started)
                            {
                                continue;
                            }
                            script.started = true;
                        }
                        Send(script, message, null);
                    }
                }
            }
        }

        internal static void Frame(float delta)
        {
            Time.frameCount++;
            float scaled = delta * Time.timeScale;
            Broadcast("Start", false);

            fixedTime += scaled;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate", true);
                Resume(w => w is WaitForFixedUpdate, false);
            }

            // During the fixed steps above, Time.time still holds the previous frame's value here,
            // unlike Unity, where it reads as the fixed-step time inside FixedUpdate.
            Time.deltaTime = scaled;
            Time.time += scaled;
            Time.timeSinceLevelLoad += scaled;
            Broadcast("Update", true);
            // A routine that yields a Coroutine matches none of the three passes in Frame, so it
            // is never resumed here, unlike Unity, which resumes it once that coroutine ends.
            Resume(w => !(w is YieldInstruction), true);
            foreach (var call in invokes.ToArray())
            {
                if (call.Key <= Time.time)
                {
                    invokes.Remove(call);
                    Send(call.Value.Key, call.Value.Value, null);
                }
            }
            Broadcast("LateUpdate", true);
            Resume(w => w is WaitForEndOfFrame, false);
        }

        /// <summary>
        /// Copies the object, its children and their components; public and [SerializeField] fields are
        /// copied, and references into the copied tree point at the copies.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> originals = new List<Component>();
            GameObject copy = CloneTree(original, map, originals);
            copy.name = original.name + "(Clone)";
            foreach (Component c in originals)
            {
                CopyFields(c, (Component)map[c], map);
            }
            copy.active = false;
            copy.SetActive(original.activeSelf);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<Component> originals)
        {
            GameObject copy = new GameObject(original.name);
            copy.active = false;
            copy.tag = original.tag;
            map[original] = copy;
            foreach (Component c in original.components)
            {
                Component made = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    copy.Attach(made);
                }
                map[c] = made;
                originals.Add(c);
            }
            foreach (Transform child in original.transform)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, originals);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.active = child.gameObject.activeSelf;
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == engine;
                    if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
            Behaviour behaviour = from as Behaviour;
            if (behaviour != null)
            {
                ((Behaviour)to).enabledSelf = behaviour.enabledSelf;
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object reference = value as Object;
            Object mapped;
            if (reference != null && map.TryGetValue(reference, out mapped))
            {
                return mapped;
            }
            // Only arrays of Object are copied and remapped. A List or any other class-type field
            // is shared by the original and the copy here, unlike Unity, which gives the copy its
            // own deserialized instance with references into the copied tree remapped.
            Array array = value as Array;
            if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }

    /// <summary>
    /// The stand-in's own host API (not Unity's): steps frames, sets the screen, touches, platform and
    /// identifier, and clears everything between tests.
    /// </summary>
    public static class EngineHost
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.ToString());
        }

        public static void Step(float delta)
        {
            Engine.Frame(delta);
        }

        /// <summary>Lets the given seconds pass in frames of frameDelta (30 frames a second by default).</summary>
        public static void Run(float seconds, float frameDelta = 1f / 30f)
        {
            for (float passed = 0; passed < seconds - 0.0001f; passed += frameDelta)
            {
                Engine.Frame(frameDelta);
            }
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetTouchCount(int count)
        {
            Input.touchCount = count;
        }

        public static void SetPlatform(RuntimePlatform platform)
        {
            Application.platform = platform;
        }

        public static void SetIdentifier(string identifier)
        {
            Application.identifier = identifier;
        }

        /// <summary>Sends OnApplicationPause to every active script, as the engine does when the app is suspended or resumed.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    go.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>Quits the application; the engine writes PlayerPrefs to disk then.</summary>
        public static void ApplicationQuit()
        {
            // Only PlayerPrefs are saved here, unlike Unity, which also sends OnApplicationQuit to
            // the scripts before quitting.
            PlayerPrefs.Save();
        }

        /// <summary>Clears the scene, time, prefs, screen, input and the other stand-ins' state.</summary>
        public static void Reset(int seed = 0)
        {
            Engine.objects.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.fixedTime = 0;
            Exceptions.Clear();
            Time.Reset();
            PlayerPrefs.Clear();
            Random.Seed(seed);
            SetScreen(1024, 768);
            SetTouchCount(0);
            SetPlatform(RuntimePlatform.LinuxPlayer);
            Services.Store.Reset();
            I2.Loc.LocalizationManager.Reload();
        }
    }
}
