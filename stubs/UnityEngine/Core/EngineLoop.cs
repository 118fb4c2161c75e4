// Stand-in for Unity's player loop (UnityEngine): the scene's objects and the frame loop a host drives (Step, RunFor, RunUntil).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const double FrameSeconds = 1.0 / 60.0;
        /// <summary>
        /// At most this many physics steps run in one frame, and any time still owed after that is
        /// dropped (see RunFixedUpdates). Unity does not count steps. It limits catch-up with
        /// Time.maximumDeltaTime, which is a span of time.
        /// </summary>
        private const int MaxFixedStepsPerFrame = 5;

        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<ScriptableObject> _scriptableObjects = new List<ScriptableObject>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> _timedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly ConcurrentQueue<Action> _mainThreadQueue = new ConcurrentQueue<Action>();
        private static readonly List<GameObject> _pendingActivation = new List<GameObject>();
        private static int _suspendActivation;
        private static double _fixedTimeAccumulator;
        private static bool _quitSent;
        private static bool _paused;
        private static bool _initializeMethodsRun;
        private static int _mainThreadId = Thread.CurrentThread.ManagedThreadId;

        // Raised once a frame, after LateUpdate.
        public static event Action onFrame;

        // The host's clock: 0 (the default) lets frames follow the real clock; above 0, each frame lasts exactly this many
        // seconds and Time (realtimeSinceStartup too) follows the frames, so that a run repeats whatever the machine's speed.
        public static double fixedFrameTime
        {
            get { return Time.fixedFrameSeconds; }
            set { Time.fixedFrameSeconds = value; }
        }

        // Set by Application.Quit (and SendApplicationQuit): the host should stop running frames.
        public static bool quitRequested { get; private set; }

        #region Host

        // One frame: Start for new behaviours, FixedUpdate (with WaitForFixedUpdate) at each physics step, Update, coroutines, animators, LateUpdate, end of frame, destroys.
        public static void Step()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.BeginFrame();
            RunMainThreadQueue();
            if (!_initializeMethodsRun)
            {
                _initializeMethodsRun = true;
                RunInitializeOnLoadMethods();
            }
            RunTimedDestroys();
            RunStarts();
            RunFixedUpdates();
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._startCalled && behaviour._enableDispatched && !behaviour._destroyed)
                {
                    MessageTable.Call(behaviour, MessageTable.For(behaviour.GetType()).Update);
                }
            }
            CoroutineRunner.RunFrame();
            Animator.UpdateAll();
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._startCalled && behaviour._enableDispatched && !behaviour._destroyed)
                {
                    MessageTable.Call(behaviour, MessageTable.For(behaviour.GetType()).LateUpdate);
                }
            }
            Action frame = onFrame;
            if (frame != null)
            {
                try
                {
                    frame();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            CoroutineRunner.RunEndOfFrame();
            RunDestroyQueue();
            if (quitRequested && !_quitSent)
            {
                SendApplicationQuit();
            }
        }

        // Runs frames (about 60 a second) until the condition holds or the time is up; returns the condition.
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= timeoutSeconds)
                {
                    return false;
                }
                PacedStep(clock);
            }
            return true;
        }

        // Runs frames (about 60 a second) for this many real seconds, or until quit is requested.
        public static void RunFor(double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds && !quitRequested)
            {
                PacedStep(clock);
            }
        }

        // While the app is in the background no frame runs: the time passes all the same.
        private static void PacedStep(Stopwatch clock)
        {
            double start = clock.Elapsed.TotalSeconds;
            if (!_paused)
            {
                Step();
            }
            double rest = FrameSeconds - (clock.Elapsed.TotalSeconds - start);
            if (rest > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        // The app goes to the background (true: no frames run until it comes back) or comes back (false: at the end of the
        // first frame after, as Unity sends it at the end of the frame that sees the change): OnApplicationPause on every active behaviour.
        public static void SendApplicationPause(bool paused)
        {
            if (_paused && !paused)
            {
                Step();
            }
            _paused = paused;
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._awakeCalled && !behaviour._destroyed && behaviour._gameObject.activeInHierarchy)
                {
                    MessageTable.Call(behaviour, MessageTable.For(behaviour.GetType()).OnApplicationPause, paused);
                }
            }
            if (paused)
            {
                PlayerPrefs.Save();
            }
        }

        // The app quits: OnApplicationQuit on every behaviour, PlayerPrefs saved, quitRequested set.
        public static void SendApplicationQuit()
        {
            if (_quitSent)
            {
                return;
            }
            _quitSent = true;
            quitRequested = true;
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._awakeCalled && !behaviour._destroyed)
                {
                    MessageTable.Call(behaviour, MessageTable.For(behaviour.GetType()).OnApplicationQuit);
                }
            }
            PlayerPrefs.Save();
        }

        // Destroys every object (with their OnDisable/OnDestroy) and clears the scene, so a new boot can start in this process.
        public static void Reset()
        {
            Action pending;
            while (_mainThreadQueue.TryDequeue(out pending))
            {
            }
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go._destroyed && go._transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in _scriptableObjects.ToArray())
            {
                DestroyNow(so);
            }
            CoroutineRunner.Clear();
            _gameObjects.Clear();
            _behaviours.Clear();
            _scriptableObjects.Clear();
            _destroyQueue.Clear();
            _timedDestroys.Clear();
            _pendingActivation.Clear();
            _suspendActivation = 0;
            _fixedTimeAccumulator = 0;
            _quitSent = false;
            _paused = false;
            _initializeMethodsRun = false;
            quitRequested = false;
            onFrame = null;
            Animator.ClearPending();
            Resources.ClearCache();
            AssetBundle.UnloadAllAssetBundles(true);
            PlayerPrefs.Reload();
            Input.Reset();
            Time.Reset();
        }

        // Runs the action on the frame loop's thread at the start of the next frame.
        public static void QueueOnMainThread(Action action)
        {
            if (action != null)
            {
                _mainThreadQueue.Enqueue(action);
            }
        }

        internal static void RequestQuit()
        {
            quitRequested = true;
        }

        internal static bool isMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == _mainThreadId; }
        }

        #endregion

        #region Frame phases

        private static void RunMainThreadQueue()
        {
            int count = _mainThreadQueue.Count;
            Action action;
            while (count-- > 0 && _mainThreadQueue.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Unity calls the game's [RuntimeInitializeOnLoadMethod] static methods once the first scene is loaded, before its first frame.
        private static void RunInitializeOnLoadMethods()
        {
            // Every static, parameterless, non-generic method carrying the attribute runs in one
            // pass on the first Step, in reflection order. Only assemblies that reference this one
            // are searched. The attribute's RuntimeInitializeLoadType is ignored here, whereas in
            // Unity it decides when each method runs relative to scene load.
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly == typeof(EngineLoop).Assembly || assembly.GetReferencedAssemblies().All(n => n.Name != typeof(EngineLoop).Assembly.GetName().Name))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type type in types)
                {
                    foreach (System.Reflection.MethodInfo method in type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && method.GetParameters().Length == 0 && !method.ContainsGenericParameters)
                        {
                            MessageTable.Call(null, method);
                        }
                    }
                }
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (!behaviour._startCalled && behaviour._enableDispatched && !behaviour._destroyed)
                {
                    behaviour._startCalled = true;
                    object result = MessageTable.Call(behaviour, MessageTable.For(behaviour.GetType()).Start);
                    System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                    if (routine != null && !behaviour._destroyed)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
        }

        private static void RunFixedUpdates()
        {
            _fixedTimeAccumulator += Time.deltaTime;
            int steps = 0;
            // Within a physics step deltaTime is the step's, as Unity gives it there.
            float frameDeltaTime = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            while (_fixedTimeAccumulator >= Time.fixedDeltaTime && steps < MaxFixedStepsPerFrame)
            {
                _fixedTimeAccumulator -= Time.fixedDeltaTime;
                steps++;
                // In this stub the 2D physics step runs before FixedUpdate. In Unity, FixedUpdate
                // runs first and the physics step follows, so velocities and forces set in
                // FixedUpdate act within that same step.
                Rigidbody2D.Simulate(Time.fixedDeltaTime);
                foreach (MonoBehaviour behaviour in _behaviours.ToArray())
                {
                    if (behaviour._startCalled && behaviour._enableDispatched && !behaviour._destroyed)
                    {
                        MessageTable.Call(behaviour, MessageTable.For(behaviour.GetType()).FixedUpdate);
                    }
                }
                CoroutineRunner.RunFixedUpdate();
            }
            Time.deltaTime = frameDeltaTime;
            // After a capped frame the accumulator is zeroed, so a slow frame never brings extra
            // steps in later frames. For example, with a 0.02 s fixed step, a 0.2 s frame runs
            // five steps and discards the remaining 0.1 s.
            if (steps == MaxFixedStepsPerFrame)
            {
                _fixedTimeAccumulator = 0;
            }
        }

        private static void RunTimedDestroys()
        {
            for (int i = _timedDestroys.Count - 1; i >= 0; i--)
            {
                if (_timedDestroys[i].Value <= Time.timeAsDouble)
                {
                    _destroyQueue.Add(_timedDestroys[i].Key);
                    _timedDestroys.RemoveAt(i);
                }
            }
        }

        private static void RunDestroyQueue()
        {
            // OnDestroy may destroy more: those go too, in this frame.
            for (int round = 0; round < 10 && _destroyQueue.Count > 0; round++)
            {
                Object[] batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        #endregion

        #region Scene

        internal static void RegisterGameObject(GameObject go)
        {
            if (!go._isAsset)
            {
                _gameObjects.Add(go);
            }
        }

        internal static void RegisterScriptableObject(ScriptableObject so)
        {
            _scriptableObjects.Add(so);
        }

        internal static IEnumerable<GameObject> SceneGameObjects()
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go._destroyed)
                {
                    yield return go;
                }
            }
        }

        // Every live scene object of the type on an active object (components, GameObjects, created ScriptableObjects).
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in SceneGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component component in go._components.ToArray())
                {
                    if (!component._destroyed && type.IsInstanceOfType(component))
                    {
                        yield return component;
                    }
                }
            }
            if (type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in _scriptableObjects.ToArray())
                {
                    if (!so._destroyed && type.IsInstanceOfType(so))
                    {
                        yield return so;
                    }
                }
            }
        }

        internal static int RootIndex(Transform transform)
        {
            int index = 0;
            foreach (GameObject go in _gameObjects)
            {
                if (go._transform == transform)
                {
                    return index;
                }
                if (!go._destroyed && go._transform._parent == null)
                {
                    index++;
                }
            }
            return 0;
        }

        // Adds a component as Unity does: required components first, serialized fields filled, then Awake/OnEnable if the object is active.
        internal static Component AddComponent(GameObject go, Type type, bool fillFields)
        {
            // A destroyed GameObject makes this log an error and return null, while Unity throws
            // MissingReferenceException.
            if (go._destroyed)
            {
                Debug.LogError("AddComponent on a destroyed GameObject");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component class that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go._transform is RectTransform))
                {
                    UseRectTransform(go);
                }
                return type.IsInstanceOfType(go._transform) ? go._transform : null;
            }

            BeginSuspend();
            Component component;
            try
            {
                foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type requiredType in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                    {
                        if (requiredType != null && go.GetComponent(requiredType) == null)
                        {
                            AddComponent(go, requiredType, fillFields);
                        }
                    }
                }
                component = (Component)Activator.CreateInstance(type, true);
                AttachComponent(go, component);
                if (fillFields)
                {
                    SerializedFields.Fill(component);
                }
                _pendingActivation.Add(go);
            }
            finally
            {
                EndSuspend();
            }
            return component;
        }

        internal static void AttachComponent(GameObject go, Component component)
        {
            component._gameObject = go;
            go._components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && !go._isAsset)
            {
                _behaviours.Add(behaviour);
            }
        }

        // Swaps the object's Transform for a RectTransform in the same place of the hierarchy.
        internal static void UseRectTransform(GameObject go)
        {
            Transform old = go._transform;
            RectTransform rect = new RectTransform();
            rect._gameObject = go;
            rect.CopyFrom(old);
            rect._parent = old._parent;
            if (old._parent != null)
            {
                int index = old._parent._children.IndexOf(old);
                old._parent._children[index] = rect;
            }
            foreach (Transform child in old._children)
            {
                child._parent = rect;
                rect._children.Add(child);
            }
            old._children.Clear();
            go._components[go._components.IndexOf(old)] = rect;
            go._transform = rect;
            old.MarkDestroyed();
        }

        #endregion

        #region Activation

        // While suspended, newly made objects wait for their Awake/OnEnable until the outermost operation ends.
        internal static void BeginSuspend()
        {
            _suspendActivation++;
        }

        internal static void EndSuspend()
        {
            if (--_suspendActivation > 0)
            {
                return;
            }
            _suspendActivation = 0;
            while (_pendingActivation.Count > 0)
            {
                GameObject[] pending = _pendingActivation.ToArray();
                _pendingActivation.Clear();
                foreach (GameObject go in pending)
                {
                    RefreshActivation(go);
                }
            }
        }

        internal static void ParentChanged(Transform transform)
        {
            RefreshActivation(transform._gameObject);
        }

        // Sends Awake/OnEnable/OnDisable to the object and its children as their active state now asks.
        internal static void RefreshActivation(GameObject go)
        {
            if (_suspendActivation > 0)
            {
                _pendingActivation.Add(go);
                return;
            }
            RefreshTree(go);
        }

        internal static void RefreshComponent(Behaviour behaviour)
        {
            if (_suspendActivation > 0)
            {
                _pendingActivation.Add(behaviour._gameObject);
                return;
            }
            RefreshState(behaviour, !behaviour._gameObject._isAsset && behaviour._gameObject.activeInHierarchy);
        }

        private static void RefreshTree(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            bool active = !go._isAsset && go.activeInHierarchy;
            foreach (Component component in go._components.ToArray())
            {
                RefreshState(component, active);
                if (go._destroyed)
                {
                    return;
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                RefreshTree(child._gameObject);
            }
        }

        private static void RefreshState(Component component, bool objectActive)
        {
            Animator animator = component as Animator;
            if (animator != null && !animator._destroyed)
            {
                animator.RefreshEntry(objectActive && animator.enabled && animator._gameObject.activeInHierarchy);
            }
            // Unity drops the physics body of an object that goes inactive: it starts at rest when the object is active again.
            Rigidbody2D body = component as Rigidbody2D;
            if (body != null && !objectActive)
            {
                body.velocity = Vector2.zero;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null || behaviour._destroyed)
            {
                return;
            }
            MessageTable.Messages messages = MessageTable.For(behaviour.GetType());
            if (objectActive && !behaviour._awakeCalled)
            {
                behaviour._awakeCalled = true;
                MessageTable.Call(behaviour, messages.Awake);
                if (behaviour._destroyed)
                {
                    return;
                }
            }
            bool shouldBeEnabled = objectActive && behaviour.enabled && behaviour._gameObject.activeInHierarchy;
            if (shouldBeEnabled && !behaviour._enableDispatched)
            {
                behaviour._enableDispatched = true;
                MessageTable.Call(behaviour, messages.OnEnable);
            }
            else if (!shouldBeEnabled && behaviour._enableDispatched)
            {
                behaviour._enableDispatched = false;
                MessageTable.Call(behaviour, messages.OnDisable);
            }
            if (!behaviour._gameObject.activeInHierarchy)
            {
                CoroutineRunner.StopAll(behaviour);
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                _timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
            }
            else if (!_destroyQueue.Contains(obj))
            {
                _destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                SendDestroyMessages(component);
                if (component._gameObject != null)
                {
                    component._gameObject._components.Remove(component);
                }
                Forget(component);
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                so.SendDestroyed();
                _scriptableObjects.Remove(so);
            }
            obj.MarkDestroyed();
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject node in tree)
            {
                foreach (Component component in node._components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour._enableDispatched)
                    {
                        behaviour._enableDispatched = false;
                        MessageTable.Call(behaviour, MessageTable.For(behaviour.GetType()).OnDisable);
                    }
                }
            }
            foreach (GameObject node in tree)
            {
                foreach (Component component in node._components.ToArray())
                {
                    SendDestroyMessages(component);
                }
            }
            Transform parent = go._transform._parent;
            if (parent != null)
            {
                parent._children.Remove(go._transform);
                go._transform._parent = null;
            }
            foreach (GameObject node in tree)
            {
                foreach (Component component in node._components.ToArray())
                {
                    Forget(component);
                }
                node.MarkDestroyed();
                _gameObjects.Remove(node);
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go._transform._children.ToArray())
            {
                CollectTree(child._gameObject, tree);
            }
        }

        private static void SendDestroyMessages(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null || behaviour._destroyed)
            {
                return;
            }
            MessageTable.Messages messages = MessageTable.For(behaviour.GetType());
            if (behaviour._enableDispatched)
            {
                behaviour._enableDispatched = false;
                MessageTable.Call(behaviour, messages.OnDisable);
            }
            CoroutineRunner.StopAll(behaviour);
            if (behaviour._awakeCalled)
            {
                behaviour._awakeCalled = false;
                MessageTable.Call(behaviour, messages.OnDestroy);
            }
        }

        private static void Forget(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                CoroutineRunner.StopAll(behaviour);
                _behaviours.Remove(behaviour);
            }
            component.MarkDestroyed();
        }

        #endregion
    }
}
