// Stand-in for Unity: the host's own part, which Unity does and src/ never calls by name. It runs the
// frames, Unity's messages, coroutines, scene loads, Instantiate and Destroy, plain physics and agents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float Step = 0.02f;
        // The start sets up each scene's objects by its name.
        public static readonly Dictionary<string, Action> Scenes = new();
        // What a frame adds to a background load's progress; a test may slow the load down.
        public static float LoadStep = .3f;
        internal static readonly List<GameObject> objects = new();
        static readonly List<GameObject> doomed = new();
        static readonly List<Coroutine> routines = new();
        static HashSet<(SphereCollider, SphereCollider)> touching = new();
        static AsyncOperation loading;
        static string next;
        static double time;
        static int frame;

        public static IReadOnlyList<GameObject> Objects => objects;
        public static string SceneName { get; private set; }
        public static bool Quit { get; internal set; }

        public static void Reset()
        {
            foreach (var o in objects.ToList()) Remove(o);
            doomed.Clear();
            routines.Clear();
            touching.Clear();
            (loading, next, time, frame, Quit, SceneName, LoadStep) = (null, null, 0, 0, false, null, .3f);
            (Cursor.visible, Cursor.lockState) = (true, CursorLockMode.None);
            Random.generator = new(0);
        }

        // One frame of Step seconds, in Unity's order; input comes in after Start, as Unity routes it before Update.
        public static void Frame(Action input = null)
        {
            time = ++frame * (double)Step;
            var live = objects.Where(o => o.woken).ToList();
            Send(live, "Start", started: false);
            if (input != null) Guard(input);
            Send(live, "FixedUpdate");
            Simulate(live);
            Send(live, "Update");
            Resume(endOfFrame: false);
            Send(live, "LateUpdate");
            Resume(endOfFrame: true);
            if (loading != null)
            {
                if (loading.allowSceneActivation && loading.progress >= .9f)
                    (next, loading.isDone, loading) = (loading.scene, true, null);
                else
                    loading.progress = MathF.Min(.9f, loading.progress + LoadStep);
            }
            foreach (var o in doomed.ToList()) Remove(o);
            doomed.Clear();
            if (next != null) Load(next);
        }

        // Every object but those kept goes; the scene's objects are set up, then woken, then sceneLoaded is raised.
        public static void Load(string scene)
        {
            foreach (var o in objects.Where(o => !o.kept).ToList()) Remove(o);
            (next, SceneName) = (null, scene);
            int first = objects.Count;
            Scenes[scene]();
            foreach (var o in objects.Skip(first).Where(o => o.activeSelf).ToList()) Wake(o);
            Guard(() => SceneManager.Loaded(scene));
        }

        internal static void LoadAtEndOfFrame(string scene) => next = scene;

        internal static AsyncOperation LoadAsync(string scene) => loading = new AsyncOperation { scene = scene };

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine(e is TargetInvocationException { InnerException: { } inner } ? inner : e); }
        }

        static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Guard(() => method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args));
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject o) => o.components.OfType<MonoBehaviour>().ToList();

        static bool Alive(GameObject o) => o.activeSelf && !o.destroyed;

        // Start goes to the enabled behaviours not started yet, every other message to those started.
        static void Send(List<GameObject> live, string message, bool started = true)
        {
            foreach (var o in live)
                foreach (var b in Behaviours(o))
                    if (Alive(o) && b.enabled && b.started == started)
                    {
                        b.started = true;
                        Call(b, message);
                    }
        }

        static void Wake(GameObject o)
        {
            o.woken = true;
            foreach (var b in Behaviours(o))
            {
                Call(b, "Awake");
                if (b.enabled) Call(b, "OnEnable");
            }
        }

        internal static void Destroy(GameObject o)
        {
            if (!doomed.Contains(o)) doomed.Add(o);
        }

        static void Remove(GameObject o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            objects.Remove(o);
            if (o.woken && o.activeSelf)
                foreach (var b in Behaviours(o))
                {
                    if (b.enabled) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
        }

        // The copy gets the original's field values, its references to the original's parts pointed at the copy's.
        internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The copy always starts active and is woken at once, even from an inactive original
            // such as the bullet or spider templates, and MemberwiseClone carries over every
            // field; Unity's Instantiate keeps the original's activeSelf, so an inactive clone
            // gets no Awake, and it copies serialized fields only.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            (copy.transform.position, copy.transform.rotation) = (position, rotation);
            var parts = new Dictionary<object, object> { [original] = copy, [original.transform] = copy.transform };
            foreach (var part in original.components.Skip(1))
            {
                var clone = part.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                parts[part] = clone;
            }
            foreach (var part in copy.components)
                for (var type = part.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(part) is Object value && parts.TryGetValue(value, out var mine))
                            field.SetValue(part, mine);
            Wake(copy);
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            routines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.ForEach(c => c.done |= c.owner == owner);

        static void Advance(Coroutine c)
        {
            // A routine that ends or throws is done; one stopped while it ran stays stopped.
            bool running = false;
            Guard(() => running = c.routine.MoveNext());
            if (!running) c.done = true;
            (c.wait, c.frame) = (c.routine.Current, frame);
            if (c.wait is WaitForSeconds wait) c.until = time + wait.seconds;
        }

        // null waits for the next frame, WaitForSeconds for its game time, WaitForEndOfFrame for this frame's end.
        static void Resume(bool endOfFrame)
        {
            foreach (var c in routines.ToList())
                if (!c.done && !c.owner.gameObject.destroyed && (c.wait is WaitForEndOfFrame
                        ? endOfFrame
                        : !endOfFrame && c.frame < frame && (c.wait is not WaitForSeconds || time + 1e-6 >= c.until)))
                    Advance(c);
            routines.RemoveAll(c => c.done || c.owner.gameObject.destroyed);
        }

        internal static List<SphereCollider> Colliders(IEnumerable<GameObject> live) =>
            live.Where(Alive).SelectMany(o => o.components.OfType<SphereCollider>()).ToList();

        // Bodies move by their velocity, agents walk; spheres that start or stop overlapping get the messages.
        static void Simulate(List<GameObject> live)
        {
            foreach (var o in live.Where(Alive))
            {
                if (o.GetComponent<Rigidbody>() is { isKinematic: false } body)
                    o.transform.position += body.velocity * Step;
                if (o.GetComponent<NavMeshAgent>() is { enabled: true } agent)
                    agent.Walk();
            }
            var spheres = Colliders(live);
            var now = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < spheres.Count; i++)
                for (int j = i + 1; j < spheres.Count; j++)
                    if (spheres[i].gameObject != spheres[j].gameObject &&
                        (spheres[i].transform.position - spheres[j].transform.position).magnitude < spheres[i].radius + spheres[j].radius)
                        now.Add((spheres[i], spheres[j]));
            // Any two overlapping spheres get these messages here, with no Rigidbody needed; Unity
            // sends them only when one of the pair has a Rigidbody, and it also sends
            // OnTriggerStay and OnCollisionExit, which this stub never does.
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)))
                if (a.isTrigger || b.isTrigger)
                    Touch(a, b, "OnTriggerEnter", b, a);
                else
                    Touch(a, b, "OnCollisionEnter", new Collision { collider = b }, new Collision { collider = a });
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)))
                if ((a.isTrigger || b.isTrigger) && Alive(a.gameObject) && Alive(b.gameObject))
                    Touch(a, b, "OnTriggerExit", b, a);
            touching = now;
        }

        static void Touch(Collider a, Collider b, string message, object toA, object toB)
        {
            foreach (var behaviour in Behaviours(a.gameObject)) Call(behaviour, message, toA);
            foreach (var behaviour in Behaviours(b.gameObject)) Call(behaviour, message, toB);
        }
    }
}
