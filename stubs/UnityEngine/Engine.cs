// Stand-in for the Unity engine's player loop: the host builds the scene and runs frames here.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // The host's entry: Engine.LoadScene(builder) builds the start scene (and builds it again on
    // Application.LoadLevel), then Engine.Frame()/RunFrames(n)/RunUntil(done, max) run frames.
    // The scene belongs to the flow of execution that builds it (the host's main thread, or one
    // test) and to the threads and tasks started from it, so tests running side by side each have
    // their own.
    public static class Engine
    {
        static readonly System.Threading.AsyncLocal<World> world = new System.Threading.AsyncLocal<World>();

        internal static World World
        {
            get
            {
                World current = world.Value;
                if (current == null)
                {
                    current = new World();
                    world.Value = current;
                }
                return current;
            }
        }

        // Seconds of unscaled time one frame advances; 0 takes 1/Application.targetFrameRate,
        // or 1/30 while no rate is set.
        public static float FrameStep
        {
            get { return World.frameStep; }
            set { World.frameStep = value; }
        }

        // When true, each frame waits until the wall clock has caught up with the engine's clock,
        // so frames take real time as on a device (background downloads keep pace with timeouts).
        public static bool Paced
        {
            get { return World.paced; }
            set { World.paced = value; }
        }

        // Registers the scene builder and loads level 0: every object that is not kept with
        // DontDestroyOnLoad is destroyed, the builder runs, then the new objects are awoken
        // (fields set by the builder are in place before Awake, as for a scene Unity loads).
        public static void LoadScene(Action builder)
        {
            World.sceneBuilder = builder;
            World.LoadLevel(0);
        }

        public static void Frame()
        {
            World.Frame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++)
                World.Frame();
        }

        // Runs frames until done() holds (checked before each frame) or maxFrames have run.
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++)
            {
                if (done())
                    return true;
                World.Frame();
            }
            return done();
        }

        // True once Application.Quit has taken effect (or the host called Quit).
        public static bool HasQuit
        {
            get { return World.quit; }
        }

        public static void SendApplicationPause(bool paused)
        {
            World.Broadcast("OnApplicationPause", paused);
        }

        public static void SendApplicationFocus(bool focus)
        {
            World.Broadcast("OnApplicationFocus", focus);
        }

        // Sends OnApplicationQuit, then destroys every object.
        public static void Quit()
        {
            World.DoQuit();
        }

        // Starts a fresh scene, clock and timers (for tests): the objects of the old scene are gone
        // (they compare equal to null) without any messages.
        public static void Reset()
        {
            World old = world.Value;
            if (old != null)
                old.Abandon();
            world.Value = new World();
        }

        internal static Component CreateComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent asking for invalid type " + type.FullName);
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking argCount parameters, public or not.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            return methods.GetOrAdd((type, name, argCount), k =>
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters)
                            return m;
                    }
                }
                return null;
            });
        }

        // Calls the named method with the value (if it takes one); returns what it returned.
        internal static object InvokeByName(MonoBehaviour target, string methodName, object value)
        {
            MethodInfo method = null;
            object[] args = new object[0];
            if (value != null)
            {
                method = FindMethod(target.GetType(), methodName, 1);
                args = new object[] { value };
            }
            if (method == null)
            {
                method = FindMethod(target.GetType(), methodName, 0);
                args = new object[0];
            }
            if (method == null)
            {
                method = FindMethod(target.GetType(), methodName, 1);
                args = new object[] { value };
            }
            if (method == null)
                throw new MissingMethodException(target.GetType().FullName, methodName);
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfoThrow(e.InnerException);
                return null;
            }
        }

        static void ExceptionDispatchInfoThrow(Exception e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
        }
    }

    // The scene and the clock of one thread.
    internal sealed class World
    {
        readonly List<GameObject> objects = new List<GameObject>();
        readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        readonly List<Coroutine> coroutines = new List<Coroutine>();
        readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        int deferDepth;

        internal int frameCount;
        internal double time, unscaledTime, fixedTime;
        internal float deltaTime;
        internal float timeScale = 1f;
        internal float fixedDeltaTime = 0.02f;
        internal float frameStep;
        internal bool paced;
        readonly System.Diagnostics.Stopwatch wallClock = new System.Diagnostics.Stopwatch();
        double wallClockOffset;
        internal bool inFixedUpdate;
        int fixedStep;

        internal int loadedLevel;
        int pendingLevel = -1;
        internal Action sceneBuilder;
        internal bool quitRequested;
        internal bool quit;

        enum Phase { Fixed, Update, EndOfFrame }

        sealed class InvokeTimer
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public int frame;
            public bool cancelled;
        }

        struct PendingDestroy
        {
            public Object target;
            public double due;
        }

        internal void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal List<GameObject> SceneObjects()
        {
            return objects;
        }

        // --- lifecycle -------------------------------------------------------------------

        internal void BeginDefer()
        {
            deferDepth++;
        }

        // Awakes the behaviours added while deferred, once the outermost deferral ends.
        internal void EndDefer()
        {
            if (--deferDepth > 0)
                return;
            MonoBehaviour[] pending = deferred.ToArray();
            deferred.Clear();
            foreach (MonoBehaviour mb in pending)
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                    Awake(mb);
            }
        }

        internal void ComponentAdded(Component component)
        {
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb == null || mb.gameObject.isAsset)
                return;
            behaviours.Add(mb);
            if (deferDepth > 0)
                deferred.Add(mb);
            else if (mb.gameObject.activeInHierarchy)
                Awake(mb);
        }

        void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed)
                return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (!mb.destroyed && mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        internal void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || mb.gameObject == null || mb.gameObject.isAsset || !mb.awoken || mb.destroyed)
                return;
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        // Applies a change to activeSelf or the parent of root, then sends Awake/OnEnable to what
        // became active and OnDisable to what became inactive.
        internal void ChangeHierarchy(GameObject root, Action change)
        {
            if (root.isAsset || root.destroyed)
            {
                change();
                return;
            }
            List<GameObject> subtree = new List<GameObject>();
            foreach (Transform t in root.transform.Descendants(true))
                subtree.Add(t.gameObject);
            bool[] before = new bool[subtree.Count];
            for (int i = 0; i < subtree.Count; i++)
                before[i] = subtree[i].activeInHierarchy;
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject go = subtree[i];
                bool now = go.activeInHierarchy;
                if (now && !before[i])
                    Activated(go);
                else if (!now && before[i])
                    Deactivated(go);
            }
        }

        void Activated(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || !go.activeInHierarchy)
                    continue;
                if (!mb.awoken)
                {
                    if (deferDepth == 0 || !deferred.Contains(mb))
                        Awake(mb);
                }
                else if (mb.enabled && !mb.onEnableCalled)
                {
                    mb.onEnableCalled = true;
                    Send(mb, "OnEnable");
                }
            }
        }

        void Deactivated(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                    continue;
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb, co => true);
            }
        }

        // Calls a message method if the behaviour has one; an exception is logged, as Unity does.
        internal bool Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = Engine.FindMethod(mb.GetType(), message, args.Length);
            if (method == null)
                return false;
            object result;
            try
            {
                result = method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.destroyed && mb.gameObject.activeInHierarchy)
                StartCoroutine(mb, routine, message);
            return true;
        }

        internal bool SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                    continue;
                MethodInfo method = null;
                if (value != null)
                    method = Engine.FindMethod(mb.GetType(), methodName, 1);
                if (method == null)
                    method = Engine.FindMethod(mb.GetType(), methodName, 0);
                if (method == null)
                    method = Engine.FindMethod(mb.GetType(), methodName, 1);
                if (method == null)
                    continue;
                received = true;
                object[] args = method.GetParameters().Length == 0 ? new object[0] : new object[] { value };
                try
                {
                    method.Invoke(mb, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            return received;
        }

        internal void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy)
                    continue;
                if (value == null)
                    Send(mb, message);
                else
                    Send(mb, message, value);
            }
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        // --- the frame ---------------------------------------------------------------------

        internal float Step
        {
            get
            {
                if (frameStep > 0f)
                    return frameStep;
                int rate = Application.targetFrameRate;
                return rate > 0 ? 1f / rate : 1f / 30f;
            }
        }

        // Sleeps until the wall clock (counted from the first paced frame) reaches the engine's
        // unscaled time.
        void Pace()
        {
            if (!wallClock.IsRunning)
            {
                wallClockOffset = unscaledTime;
                wallClock.Start();
            }
            double ahead = unscaledTime - wallClockOffset - wallClock.Elapsed.TotalSeconds;
            if (ahead > 0)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }

        internal void Frame()
        {
            if (quit)
                return;
            frameCount++;
            // Every frame advances the clocks by the same Step, whatever wall time really passed
            // (pacing only sleeps to catch up), so deltaTime is always Step times timeScale, while
            // Unity measures the real length of each frame; for example, a Step of 1/30 at
            // timeScale 0.5 gives a deltaTime of about 0.0167.
            float step = Step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            if (paced)
                Pace();

            // Every fixed step that fits in the elapsed scaled time runs here, with no cap like
            // Unity's Time.maximumDeltaTime; for example, a Step of 1/30 with fixedDeltaTime 0.02
            // gives one FixedUpdate in frame 1 (0.02 fits in 0.0333, 0.04 does not) and two in
            // frame 2 (0.04 and 0.06 fit in 0.0667).
            while (timeScale > 0f && fixedTime + fixedDeltaTime <= time + 1e-6)
            {
                fixedTime += fixedDeltaTime;
                fixedStep++;
                inFixedUpdate = true;
                try
                {
                    foreach (MonoBehaviour mb in behaviours.ToArray())
                    {
                        if (Runnable(mb) && mb.started)
                            Send(mb, "FixedUpdate");
                    }
                }
                finally
                {
                    inFixedUpdate = false;
                }
                RunCoroutines(Phase.Fixed);
            }

            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach (MonoBehaviour mb in snapshot)
            {
                if (Runnable(mb) && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in snapshot)
            {
                if (Runnable(mb) && mb.started)
                    Send(mb, "Update");
            }
            RunInvokes();
            RunCoroutines(Phase.Update);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (Runnable(mb) && mb.started)
                    Send(mb, "LateUpdate");
            }
            RunCoroutines(Phase.EndOfFrame);
            RunDestroys();

            if (quitRequested)
                DoQuit();
            else if (pendingLevel >= 0)
                LoadLevel(pendingLevel);
        }

        // --- coroutines --------------------------------------------------------------------

        internal Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (mb.destroyed || mb.gameObject == null || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(mb, routine, methodName);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, mb) && match(c))
                    Finish(c);
            }
        }

        void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested in it.
        void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = current;
                c.yieldFrame = frameCount;
                c.yieldFixedStep = fixedStep;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                    c.resumeTime = (float)(time + seconds.seconds);
                return;
            }
        }

        bool Ready(Coroutine c, Phase phase)
        {
            object wait = c.waitFor;
            if (wait is WaitForEndOfFrame)
                return phase == Phase.EndOfFrame;
            if (wait is WaitForFixedUpdate)
                return phase == Phase.Fixed && fixedStep > c.yieldFixedStep;
            if (phase != Phase.Update || frameCount <= c.yieldFrame)
                return false;
            WaitForSeconds seconds = wait as WaitForSeconds;
            if (seconds != null)
                return time + 1e-6 >= c.resumeTime;
            Coroutine other = wait as Coroutine;
            if (other != null)
                return other.done;
            AsyncOperation operation = wait as AsyncOperation;
            if (operation != null)
                return operation.isDone;
            WWW www = wait as WWW;
            if (www != null)
                return www.isDone;
            return true;
        }

        void RunCoroutines(Phase phase)
        {
            if (coroutines.Count == 0)
                return;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed)
                    Finish(c);
                else if (Ready(c, phase))
                    Advance(c);
            }
        }

        // --- Invoke ------------------------------------------------------------------------

        internal void AddInvoke(MonoBehaviour mb, string methodName, float delay)
        {
            invokes.Add(new InvokeTimer { owner = mb, methodName = methodName, due = time + delay, frame = frameCount });
        }

        void CancelInvokes(MonoBehaviour mb)
        {
            foreach (InvokeTimer timer in invokes.ToArray())
            {
                if (ReferenceEquals(timer.owner, mb))
                {
                    timer.cancelled = true;
                    invokes.Remove(timer);
                }
            }
        }

        void RunInvokes()
        {
            if (invokes.Count == 0)
                return;
            foreach (InvokeTimer timer in invokes.ToArray())
            {
                if (timer.cancelled)
                    continue;
                if (timer.owner.destroyed)
                {
                    invokes.Remove(timer);
                    continue;
                }
                if (frameCount <= timer.frame || time + 1e-6 < timer.due)
                    continue;
                invokes.Remove(timer);
                try
                {
                    Engine.InvokeByName(timer.owner, timer.methodName, null);
                }
                catch (MissingMethodException)
                {
                    Debug.LogError("Trying to Invoke method: " + timer.owner.GetType().Name + "." + timer.methodName + " couldn't be called.");
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // --- Destroy -----------------------------------------------------------------------

        internal void ScheduleDestroy(Object target, float delay)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null && go.isAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            destroys.Add(new PendingDestroy { target = target, due = time + delay });
        }

        void RunDestroys()
        {
            if (destroys.Count == 0)
                return;
            PendingDestroy[] pending = destroys.ToArray();
            destroys.Clear();
            foreach (PendingDestroy d in pending)
            {
                if (d.due <= time + 1e-6)
                    DestroyNow(d.target);
                else if (d.target != null)
                    destroys.Add(d);
            }
        }

        // Sends OnDisable then OnDestroy and removes the object (a GameObject with its children).
        internal void DestroyNow(Object target)
        {
            if (target == null)
                return;
            GameObject go = target as GameObject;
            if (go != null)
            {
                List<GameObject> subtree = new List<GameObject>();
                foreach (Transform t in go.transform.Descendants(true))
                    subtree.Add(t.gameObject);
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                        Disable(c as MonoBehaviour);
                }
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                        Kill(c);
                }
                go.transform.Unlink();
                foreach (GameObject g in subtree)
                {
                    g.OnEngineDestroy();
                    objects.Remove(g);
                }
                return;
            }
            Component component = target as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + component.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    return;
                }
                Disable(component as MonoBehaviour);
                Kill(component);
                if (component.gameObject != null)
                    component.gameObject.components.Remove(component);
                return;
            }
            target.OnEngineDestroy();
        }

        void Disable(MonoBehaviour mb)
        {
            if (mb != null && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        void Kill(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb);
                if (mb.awoken)
                    Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.OnEngineDestroy();
        }

        // --- levels and quitting -----------------------------------------------------------

        internal void RequestLoadLevel(int index)
        {
            pendingLevel = index;
        }

        internal void LoadLevel(int index)
        {
            pendingLevel = -1;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad)
                    DestroyNow(go);
            }
            loadedLevel = index;
            BeginDefer();
            try
            {
                if (sceneBuilder != null)
                    sceneBuilder();
            }
            finally
            {
                EndDefer();
            }
        }

        internal void Abandon()
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                    c.destroyed = true;
                go.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
        }

        internal void DoQuit()
        {
            if (quit)
                return;
            Broadcast("OnApplicationQuit", null);
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                    DestroyNow(go);
            }
            quit = true;
        }
    }
}
