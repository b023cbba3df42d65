// Stand-in for the Unity player loop: scene loads, frames, messages by name, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour target; public string method; public float at; }
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public object wait; public float until; public int frame; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int frameCount;
        internal static bool building;
        internal static string pendingLevel;

        // The scenes the host builds, by name.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool QuitRequested;

        // Runs on the main thread at the start of the next frame; safe from any thread.
        public static void Post(Action action) { posted.Enqueue(action); }

        // Sends a message by name to every behaviour of every active object in the scene.
        public static void Broadcast(string methodName, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (Live(b)) Call(b, methodName, args);
            }
        }

        // Keeps a prefab out of the scene, as an asset that Instantiate copies.
        public static void MakeAsset(GameObject prefab) { prefab.isAsset = true; }

        // Destroys the scene's objects but those kept with DontDestroyOnLoad, builds the named scene and wakes it.
        public static void LoadScene(string name)
        {
            foreach (GameObject g in objects.ToList())
            {
                if (g.inScene && g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
            }
            Application.loadedLevelName = name;
            building = true;
            try { Scenes[name](); }
            finally { building = false; }
            foreach (MonoBehaviour b in behaviours.ToList()) Awake(b);
        }

        // One frame: posted work, Awake/Start for behaviours that have not had them, Update, Invoke, coroutines,
        // the end of the frame, destroys, then a level asked for with Application.LoadLevel.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            frameCount++;
            Input.NextFrame();
            while (posted.TryDequeue(out Action action)) Run(action);
            List<MonoBehaviour> current = behaviours.ToList();
            foreach (MonoBehaviour b in current)
            {
                Awake(b);
                if (Live(b) && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in current)
            {
                if (Live(b) && b.started)
                {
                    Call(b, "FixedUpdate");
                    Call(b, "Update");
                }
            }
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.target != null) Call(i.target, i.method);
            }
            foreach (Routine r in routines.Where(r => !(r.wait is WaitForEndOfFrame) && r.frame < frameCount && Time.time >= r.until).ToList()) Resume(r);
            foreach (MonoBehaviour b in current)
            {
                if (Live(b) && b.started) Call(b, "OnGUI");
            }
            foreach (Routine r in routines.Where(r => r.wait is WaitForEndOfFrame).ToList()) Resume(r);
            foreach (Object o in destroyQueue.ToList())
            {
                if (o is GameObject g) DestroyNow(g);
                else if (o is Component c) c.destroyed = true;
            }
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                if (Scenes.ContainsKey(level)) LoadScene(level);
                else Debug.Log("Level '" + level + "' couldn't be loaded: it is not in the build");
            }
        }

        // Clears the scene, the loop's queues and time, as a fresh start of the player.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            behaviours.Clear();
            invokes.Clear();
            routines.Clear();
            destroyQueue.Clear();
            while (posted.TryDequeue(out Action _)) { }
            pendingLevel = null;
            QuitRequested = false;
            Time.time = 0;
            Time.timeScale = 1;
        }

        internal static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.gameObject.inScene && b.gameObject.activeInHierarchy && b.enabled;
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || !b.gameObject.inScene || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        static void DestroyNow(GameObject g)
        {
            foreach (Transform child in g.transform) DestroyNow(child.gameObject);
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            g.transform.SetParent(null);
            objects.Remove(g);
            behaviours.RemoveAll(b => b.gameObject == null);
        }

        // Calls a method by name, public or private, as Unity's messages do; a missing method is no error.
        // An exception in a script is logged and the frame goes on, as in the player.
        internal static object Call(MonoBehaviour target, string methodName, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), methodName, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        static MethodInfo Find(Type type, string methodName, int argCount)
        {
            var key = (type, methodName, argCount);
            lock (methods)
            {
                if (!methods.TryGetValue(key, out MethodInfo found))
                {
                    for (Type t = type; t != null && found == null; t = t.BaseType)
                    {
                        found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(mi => mi.Name == methodName && mi.GetParameters().Length == argCount);
                    }
                    methods[key] = found;
                }
                return found;
            }
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Runs a coroutine up to its next yield and files it by what it waits for.
        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            if (r.owner == null || !r.owner.gameObject.activeInHierarchy) return;
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); return; }
            if (!more) return;
            r.wait = r.body.Current;
            r.until = Time.time + (r.wait is WaitForSeconds w ? w.seconds : 0);
            r.frame = frameCount;
            routines.Add(r);
        }
    }
}
