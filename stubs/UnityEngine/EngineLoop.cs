// Stand-in for the Unity engine: the player loop. The host builds scenes through it, feeds input
// and runs frames of a fixed length; messages reach MonoBehaviours by name, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(GameObject target, Collider other)> contacts = new List<(GameObject, Collider)>();
        internal static long frame;
        internal static double time;
        static bool loading;
        static int? sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Builds scene n; registered by the host and called again by SceneManager.LoadScene.</summary>
        public static Action<int> SceneLoader;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every live object, in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        /// <summary>Destroys everything and builds scene n: fields are set first, then Awake runs.</summary>
        public static void LoadScene(int n)
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); contacts.Clear(); destroyQueue.Clear();
            QuitRequested = false;
            loading = true;
            try { SceneLoader(n); }
            finally { loading = false; }
            foreach (var go in objects.ToList()) if (go.transform.parent == null) Activate(go);
        }

        internal static void RequestScene(int n) { sceneToLoad = n; }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
            Step();
            Input.keysDown.Clear();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>
        /// Contacts exist only through TriggerEnter and TriggerExit here: no overlap is detected
        /// from colliders and isTrigger is not checked, unlike Unity's physics.
        /// </summary>
        public static void TriggerEnter(GameObject target, Collider other)
        {
            if (!contacts.Contains((target, other))) contacts.Add((target, other));
            SendTrigger(target, other, "OnTriggerEnter");
        }

        public static void TriggerExit(GameObject target, Collider other)
        {
            if (!contacts.Remove((target, other))) return;
            SendTrigger(target, other, "OnTriggerExit");
        }

        static void SendTrigger(GameObject target, Collider other, string message)
        {
            if (!target.activeInHierarchy || !other.gameObject.activeInHierarchy) return;
            foreach (var mb in target.components.OfType<MonoBehaviour>().ToList()) Send(mb, message, other);
            foreach (var mb in other.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(mb, message, target.GetComponent<Collider>());
        }

        public static void Step()
        {
            frame++;
            time += FrameTime;
            var live = behaviours.ToList();
            StartNew(live);
            foreach (var go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody>();
                if (rb != null) go.transform.position += rb.velocity * FrameTime;
            }
            foreach (var (target, other) in contacts.ToList()) SendTrigger(target, other, "OnTriggerStay");
            // No FixedUpdate or LateUpdate is sent in this loop, unlike Unity; Rigidbody motion
            // and Update each run once per frame.
            foreach (var mb in live)
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (var co in coroutines.ToList())
                if (!co.done && co.lastFrame < frame && time + 1e-6 >= co.resumeAt) co.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (var go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var animator in go.components.OfType<Animator>()) if (animator.enabled) animator.Advance(FrameTime);
            }
            var cam = Camera.main;
            if (cam != null)
                foreach (var mb in cam.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (mb.isActiveAndEnabled) Send(mb, "OnRenderImage", Camera.frameSource, Camera.frameTarget);
            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
            if (sceneToLoad is int n) { sceneToLoad = null; LoadScene(n); StartNew(behaviours.ToList()); }
        }

        /// <summary>Start for every woken, enabled behaviour that has not started yet.</summary>
        static void StartNew(List<MonoBehaviour> live)
        {
            foreach (var mb in live)
                if (!mb.destroyed && mb.awoken && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
        }

        /// <summary>Awake for every behaviour under go that is now active and has not woken yet.</summary>
        internal static void Activate(GameObject go)
        {
            if (loading || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            foreach (var child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components)
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    foreach (var co in coroutines) if (co.owner == mb) co.done = true;
                    // OnDisable goes to every woken behaviour, even one whose enabled is false,
                    // unlike Unity, which sends it only to enabled ones.
                    Send(mb, "OnDisable");
                }
            foreach (var child in go.transform.children) if (child.gameObject.active) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is Component comp && !(obj is Transform)) { obj = comp.gameObject; }
            if (!(obj is GameObject go) || go.destroyed) return;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (var c in go.components)
            {
                // Only OnDestroy is sent here, unlike Unity, which first sends OnDisable to
                // active, enabled behaviours.
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                c.destroyed = true;
            }
            foreach (var co in coroutines) if (co.owner.gameObject == go) co.done = true;
            contacts.RemoveAll(p => p.target == go || p.other.gameObject == go);
            go.destroyed = true;
            go.transform.SetParent(null);
            objects.Remove(go);
            behaviours.RemoveAll(b => b.gameObject == go);
        }

        /// <summary>Calls the most derived method of that name, private or not; errors are logged as Unity does.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
