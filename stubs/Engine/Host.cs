// Stands in for the Unity player loop: scenes, frames, lifecycle calls, coroutines, 2D triggers and the host's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal bool running = true;
        internal int frame;
        internal int fixedStep;
    }

    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> pendingWake = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static List<Action> later = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static int building, nextOrder, frameCount, fixedSteps;
        internal static float fixedTime;
        internal static int pendingScene = -1;
        internal static AsyncOperation pendingLoad;

        public static int Scene { get; private set; }

        public static void Reset(string dataPath)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            pendingWake.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            scenes.Clear();
            touching.Clear();
            later = new List<Action>();
            building = frameCount = fixedSteps = 0;
            fixedTime = Time.time = 0f;
            pendingScene = -1;
            pendingLoad = null;
            SceneManager.sceneLoaded = null;
            Input.Reset();
            Debug.exceptions.Clear();
            Application.persistentDataPath = dataPath;
            System.IO.Directory.CreateDirectory(dataPath);
            PlayerPrefs.Load();
            GameSparks.Core.GS.Reset();
            Facebook.Unity.FB.Reset();
            Purchasing.UnityPurchasing.Reset();
        }

        public static void AddScene(int buildIndex, Action build)
        {
            scenes[buildIndex] = build;
        }

        // Loads a scene now, as the player loads the first one.
        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject go in Live().Where(go => !go.transform.root.gameObject.kept).ToList())
                DestroyNow(go);
            Scene = buildIndex;
            building++;
            scenes[buildIndex]();
            EndBuild();
            SceneManager.sceneLoaded?.Invoke(new Scene { buildIndex = buildIndex }, LoadSceneMode.Single);
        }

        public static void Later(Action callback)
        {
            later.Add(callback);
        }

        // Marks an object and its hierarchy as a prefab: outside every scene, asleep, kept.
        public static GameObject Asset(GameObject go)
        {
            go.asset = true;
            foreach (Transform child in go.transform.children)
                Asset(child.gameObject);
            return go;
        }

        public static void Press(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
            Input.touchCount = 1;
            Input.phase = TouchPhase.Began;
            foreach (IPointerDownHandler handler in Handlers<IPointerDownHandler>())
                Call(() => handler.OnPointerDown(new PointerEventData()));
        }

        public static void Move(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
            Input.phase = TouchPhase.Moved;
        }

        public static void Release()
        {
            Input.touchCount = 0;
            foreach (IPointerUpHandler handler in Handlers<IPointerUpHandler>())
                Call(() => handler.OnPointerUp(new PointerEventData()));
        }

        public static void Key(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        public static IEnumerable<GameObject> ActiveObjects()
        {
            return Live().Where(go => go.activeInHierarchy).ToList();
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 0.0001f)
                Frame();
        }

        public static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;

            List<Action> callbacks = later;
            later = new List<Action>();
            callbacks.ForEach(callback => Call(callback));

            foreach (MonoBehaviour script in Scripts().Where(s => !s.started).ToList())
            {
                if (script.on && !script.started)
                {
                    script.started = true;
                    Invoke(script, "Start");
                }
            }

            while (fixedTime + Time.fixedDeltaTime <= Time.time + 0.0001f)
            {
                fixedTime += Time.fixedDeltaTime;
                fixedSteps++;
                Scripts().Where(s => s.started).ToList().ForEach(s => Invoke(s, "FixedUpdate"));
                Physics();
                Resume(c => c.routine.Current is WaitForFixedUpdate && c.fixedStep < fixedSteps);
            }

            Scripts().Where(s => s.started).ToList().ForEach(s => Invoke(s, "Update"));
            foreach (ParticleSystem particles in Live().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<ParticleSystem>()))
            {
                if (particles.isPlaying && !particles.isPaused)
                    particles.time = Mathf.Min(particles.time + Time.deltaTime, particles.duration);
            }
            // A yielded Coroutine, a nested IEnumerator or a WaitForEndOfFrame falls to the last
            // case and resumes on the next frame here, whereas Unity waits for a yielded coroutine
            // to finish before going on.
            Resume(c => c.frame < frameCount && c.routine.Current switch
            {
                WaitForSeconds wait => Time.time >= wait.until - 0.0001f,
                WaitForFixedUpdate => false,
                AsyncOperation operation => operation.isDone,
                _ => true,
            });

            foreach (var entry in destroyQueue.Where(e => e.time <= Time.time + 0.0001f).ToList())
            {
                destroyQueue.Remove(entry);
                // A component destroyed on its own is only taken off its object here, with neither
                // the OnDisable nor the OnDestroy message that Unity sends.
                if (entry.obj is GameObject go)
                    DestroyNow(go);
                else if (entry.obj is Component component && component)
                    component.gameObject.components.Remove(component);
                entry.obj.destroyed = true;
            }

            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadScene(index);
                pendingLoad.isDone = true;
            }

            Input.EndFrame();
        }

        internal static IEnumerable<GameObject> Live()
        {
            return objects.Where(go => !go.asset);
        }

        static IEnumerable<MonoBehaviour> Scripts()
        {
            return objects.Where(go => !go.asset && go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(s => s.on);
        }

        static IEnumerable<T> Handlers<T>()
        {
            return Scripts().OfType<T>().ToList();
        }

        internal static void EndBuild()
        {
            if (--building > 0)
                return;
            List<GameObject> created = pendingWake.ToList();
            pendingWake.Clear();
            foreach (GameObject go in created.Where(go => !go.destroyed && !go.asset && go.activeInHierarchy))
                go.components.OfType<MonoBehaviour>().ToList().ForEach(Wake);
        }

        // Awake once, then OnEnable, for a script whose object is active.
        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour script) || script.destroyed)
                return;
            if (!script.awoken)
            {
                script.awoken = true;
                Invoke(script, "Awake");
            }
            if (script.enabled && !script.on && !script.destroyed && script.gameObject.activeInHierarchy)
            {
                script.on = true;
                Invoke(script, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour script)
        {
            if (!script.on)
                return;
            script.on = false;
            Invoke(script, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeSelf || go.destroyed)
                return;
            go.components.OfType<MonoBehaviour>().ToList().ForEach(Wake);
            go.transform.children.ToList().ForEach(child => Activate(child.gameObject));
        }

        internal static void Deactivate(GameObject go)
        {
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            go.components.OfType<MonoBehaviour>().ToList().ForEach(Disable);
            go.transform.children.ToList().ForEach(child => Deactivate(child.gameObject));
        }

        /// <summary>
        /// Destroying an object sends OnDisable through Deactivate but never OnDestroy, which Unity
        /// calls on each script of a destroyed object.
        /// </summary>
        static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            if (go.activeInHierarchy)
                Deactivate(go);
            go.transform.children.ToList().ForEach(child => DestroyNow(child.gameObject));
            go.transform.parentTransform?.children.Remove(go.transform);
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            objects.Remove(go);
        }

        internal static void Step(Coroutine coroutine)
        {
            coroutine.frame = frameCount;
            coroutine.fixedStep = fixedSteps;
            try
            {
                coroutine.running = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                coroutine.running = false;
            }
            if (coroutine.routine.Current is WaitForSeconds wait)
                wait.until = Time.time + wait.seconds;
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine coroutine in coroutines.Where(ready).ToList())
            {
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                    continue;
                }
                Step(coroutine);
                if (!coroutine.running)
                    coroutines.Remove(coroutine);
            }
        }

        // Moves every body by its velocity, then reports circle triggers that start or stop overlapping.
        static void Physics()
        {
            // Bodies move only by their velocity, with no gravity, drag or collision response,
            // though a new Rigidbody2D in Unity falls under a gravity scale of 1.
            foreach (Rigidbody2D body in Live().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody2D>()).ToList())
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);

            List<CircleCollider2D> colliders = Live().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<CircleCollider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    // Only the local x scale widens each circle, and collider offsets are ignored;
                    // Unity scales a circle collider by the larger of its world x and y scale.
                    float reach = a.radius * Mathf.Abs(a.transform.localScale.x) + b.radius * Mathf.Abs(b.transform.localScale.x);
                    // Any two enabled circle colliders on different objects raise trigger messages
                    // here, whether or not either is a trigger or has a Rigidbody2D; Unity needs
                    // one of them to be a trigger and one to carry a Rigidbody2D.
                    if (a.gameObject != b.gameObject && Vector3.Distance(a.transform.position, b.transform.position) < reach)
                        now.Add((a, b));
                }
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
                Trigger(pair, "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (pair.Item1 && pair.Item2 && pair.Item1.enabled && pair.Item2.enabled)
                    Trigger(pair, "OnTriggerExit2D");
            }
            touching.Clear();
            touching.UnionWith(now.Where(p => p.Item1 && p.Item2));
        }

        static void Trigger((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (MonoBehaviour script in pair.a.gameObject.components.OfType<MonoBehaviour>().Where(s => s.on).ToList())
                Invoke(script, message, pair.b);
            foreach (MonoBehaviour script in pair.b.gameObject.components.OfType<MonoBehaviour>().Where(s => s.on).ToList())
                Invoke(script, message, pair.a);
        }

        static void Invoke(MonoBehaviour script, string message, params object[] args)
        {
            if (!methods.TryGetValue((script.GetType(), message), out MethodInfo method))
            {
                method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(script.GetType(), message)] = method;
            }
            if (method == null || script.destroyed)
                return;
            object result = null;
            Call(() => result = method.Invoke(script, method.GetParameters().Length == 0 ? null : args));
            // Unity runs Start and the collision and trigger messages as coroutines when they
            // return an IEnumerator, but not Awake or Update; here any message that returns one is
            // started.
            if (result is System.Collections.IEnumerator routine)
                script.StartCoroutine(routine);
        }

        // A script's exception is logged and the frame goes on, as in Unity.
        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }
    }
}
