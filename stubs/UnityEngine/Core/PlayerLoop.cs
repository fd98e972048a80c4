// Stand-in for Unity's native player loop (UnityEngine internals): object registry, messages, coroutines, invokes, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string name;
    }

    internal sealed class MessageMethod
    {
        internal MethodInfo method;
        internal Type argType;
    }

    internal sealed class InvokeEntry
    {
        internal MonoBehaviour owner;
        internal string name;
        internal double due;
        internal float rate;
    }

    internal sealed class PendingOp
    {
        internal AsyncOperation op;
        internal int frame;
        internal Action complete;
    }

    internal static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<Object, double>> delayedDestroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<PendingOp> pending = new List<PendingOp>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        internal static readonly Stack<SceneData> building = new Stack<SceneData>();
        internal static SceneData activeScene;
        internal static readonly List<Exception> exceptions = new List<Exception>();

        private static readonly Dictionary<Type, Dictionary<string, MessageMethod>> methodCache = new Dictionary<Type, Dictionary<string, MessageMethod>>();
        private static readonly List<GameObject> dirty = new List<GameObject>();
        private static readonly HashSet<GameObject> dirtySet = new HashSet<GameObject>();
        private static int deferDepth;
        private static bool anyDestroyed;

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            pending.Clear();
            scenes.Clear();
            building.Clear();
            activeScene = null;
            exceptions.Clear();
            dirty.Clear();
            dirtySet.Clear();
            deferDepth = 0;
        }

        // ---- scenes of new objects ----
        internal static SceneData CurrentScene
        {
            get { return building.Count > 0 ? building.Peek() : activeScene; }
        }

        // ---- messages ----
        internal static MessageMethod FindMessage(Type type, string name)
        {
            Dictionary<string, MessageMethod> byName;
            if (!methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MessageMethod>();
                methodCache[type] = byName;
            }
            MessageMethod found;
            if (byName.TryGetValue(name, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length > 1)
                    {
                        continue;
                    }
                    MessageMethod mm = new MessageMethod { method = m, argType = ps.Length == 1 ? ps[0].ParameterType : null };
                    if (found == null || (found.argType != null && mm.argType == null))
                    {
                        found = mm;
                    }
                }
            }
            byName[name] = found;
            return found;
        }

        internal static object Call(object target, MessageMethod m, object arg)
        {
            if (m == null)
            {
                return null;
            }
            try
            {
                object[] args = null;
                if (m.argType != null)
                {
                    if (arg == null && m.argType.IsValueType)
                    {
                        arg = Activator.CreateInstance(m.argType);
                    }
                    args = new object[] { arg };
                }
                return m.method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return null;
        }

        internal static object Send(object target, string name, object arg)
        {
            return Call(target, FindMessage(target.GetType(), name), arg);
        }

        internal static void LogException(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- activation state: Awake, OnEnable, OnDisable ----
        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            deferDepth--;
            if (deferDepth > 0 || dirty.Count == 0)
            {
                return;
            }
            GameObject[] list = dirty.ToArray();
            dirty.Clear();
            dirtySet.Clear();
            foreach (GameObject go in list)
            {
                SyncObject(go);
            }
        }

        internal static void SyncTree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(root.transform, list);
            if (deferDepth > 0)
            {
                foreach (GameObject go in list)
                {
                    if (dirtySet.Add(go))
                    {
                        dirty.Add(go);
                    }
                }
                return;
            }
            foreach (GameObject go in list)
            {
                SyncObject(go);
            }
        }

        internal static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            for (int i = 0; i < t.children.Count; i++)
            {
                Collect(t.children[i], list);
            }
        }

        internal static void SyncObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (deferDepth > 0)
            {
                if (dirtySet.Add(go))
                {
                    dirty.Add(go);
                }
                return;
            }
            Component[] list = go.components.ToArray();
            foreach (Component c in list)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Behaviour b = c as Behaviour;
                if (go.IsLive)
                {
                    if (!c.awoken)
                    {
                        c.awoken = true;
                        Send(c, "Awake", null);
                    }
                    if (b != null && b.enabledField && !b.enableNotified && go.IsLive && !c.destroyed)
                    {
                        b.enableNotified = true;
                        Send(c, "OnEnable", null);
                    }
                    else if (b != null && !b.enabledField && b.enableNotified)
                    {
                        b.enableNotified = false;
                        Send(c, "OnDisable", null);
                    }
                }
                else
                {
                    if (b != null && b.enableNotified)
                    {
                        b.enableNotified = false;
                        Send(c, "OnDisable", null);
                    }
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void SyncBehaviour(Behaviour b)
        {
            if (b.gameObject != null)
            {
                SyncObject(b.gameObject);
            }
        }

        // ---- destruction ----
        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            anyDestroyed = true;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> list = new List<GameObject>();
                Collect(go.transform, list);
                foreach (GameObject o in list)
                {
                    foreach (Component c in o.components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.enableNotified)
                        {
                            b.enableNotified = false;
                            Send(c, "OnDisable", null);
                        }
                    }
                }
                foreach (GameObject o in list)
                {
                    foreach (Component c in o.components.ToArray())
                    {
                        if (c.awoken && !c.destroyed)
                        {
                            Send(c, "OnDestroy", null);
                        }
                    }
                }
                foreach (GameObject o in list)
                {
                    foreach (Component c in o.components)
                    {
                        MarkComponentDestroyed(c);
                    }
                    o.destroyed = true;
                }
                Transform t = go.transform;
                if (t.parentField != null)
                {
                    t.parentField.children.Remove(t);
                    t.parentField = null;
                }
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                Behaviour b = comp as Behaviour;
                if (b != null && b.enableNotified)
                {
                    b.enableNotified = false;
                    Send(comp, "OnDisable", null);
                }
                if (comp.awoken)
                {
                    Send(comp, "OnDestroy", null);
                }
                MarkComponentDestroyed(comp);
                if (comp.gameObject != null)
                {
                    comp.gameObject.components.Remove(comp);
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void MarkComponentDestroyed(Component c)
        {
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb);
                invokes.RemoveAll(e => e.owner == mb);
            }
        }

        // ---- scenes ----
        internal static void UnloadScene(SceneData s)
        {
            if (s == null || !scenes.Remove(s))
            {
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentField == null && go.sceneField == s)
                {
                    DestroyNow(go);
                }
            }
            if (activeScene == s)
            {
                activeScene = scenes.Count > 0 ? scenes[0] : null;
            }
        }

        internal static SceneData LoadSceneNow(string name, bool single, Action builder)
        {
            if (single)
            {
                foreach (SceneData old in scenes.ToArray())
                {
                    UnloadScene(old);
                }
            }
            SceneData s = new SceneData { name = name };
            scenes.Add(s);
            if (single || activeScene == null)
            {
                activeScene = s;
            }
            if (builder != null)
            {
                BeginDefer();
                building.Push(s);
                try
                {
                    builder();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
                finally
                {
                    building.Pop();
                    EndDefer();
                }
            }
            return s;
        }

        internal static void AddPending(AsyncOperation op, Action complete)
        {
            pending.Add(new PendingOp { op = op, frame = Time.frameCount, complete = complete });
        }

        private static void CompletePending()
        {
            while (pending.Count > 0 && pending[0].frame < Time.frameCount)
            {
                PendingOp p = pending[0];
                if (!p.op.allowSceneActivation)
                {
                    break;
                }
                pending.RemoveAt(0);
                if (p.complete != null)
                {
                    p.complete();
                }
                p.op.isDone = true;
            }
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            CompletePending();
            RunStarts();
            float step = Time.fixedDeltaTime;
            while (step > 0f && Time.fixedTimeD + step <= Time.timeD)
            {
                Time.fixedTimeD += step;
                Time.inFixedStep = true;
                try
                {
                    RunStarts();
                    RunPhase("FixedUpdate");
                    Rigidbody2D.StepAll(step);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
                step = Time.fixedDeltaTime;
            }
            RunStarts();
            RunPhase("Update");
            RunInvokes();
            RunCoroutines(false);
            RunPhase("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
        }

        private static bool ActiveAndEnabled(Component c)
        {
            if (c.destroyed || c.gameObject == null || !c.gameObject.IsLive)
            {
                return false;
            }
            Behaviour b = c as Behaviour;
            return b == null || b.enabledField;
        }

        private static void RunStarts()
        {
            Component[] list = components.ToArray();
            foreach (Component c in list)
            {
                if (c.started || !c.awoken || !ActiveAndEnabled(c))
                {
                    continue;
                }
                c.started = true;
                IEnumerator routine = Send(c, "Start", null) as IEnumerator;
                MonoBehaviour mb = c as MonoBehaviour;
                if (routine != null && mb != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        private static void RunPhase(string message)
        {
            Component[] list = components.ToArray();
            foreach (Component c in list)
            {
                if (!c.started)
                {
                    continue;
                }
                MessageMethod m = FindMessage(c.GetType(), message);
                if (m != null && ActiveAndEnabled(c))
                {
                    Call(c, m, null);
                }
            }
        }

        private static void RunInvokes()
        {
            InvokeEntry[] list = invokes.ToArray();
            foreach (InvokeEntry e in list)
            {
                if (e.owner.destroyed || !invokes.Contains(e) || Time.timeD < e.due)
                {
                    continue;
                }
                if (e.rate > 0f)
                {
                    e.due += e.rate;
                }
                else
                {
                    invokes.Remove(e);
                }
                MessageMethod m = FindMessage(e.owner.GetType(), e.name);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                    continue;
                }
                Call(e.owner, m, null);
            }
        }

        // ---- coroutines ----
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner)
                {
                    co.done = true;
                }
            }
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    foreach (Coroutine waiter in coroutines.ToArray())
                    {
                        if (waiter.wait == co && !waiter.done)
                        {
                            Advance(waiter);
                        }
                    }
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.waitFrame = Time.frameCount + 1;
                WaitForSeconds ws = y as WaitForSeconds;
                co.waitUntil = ws != null ? Time.timeD + ws.seconds : 0.0;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.timeD >= co.waitUntil && Time.frameCount >= co.waitFrame;
            }
            Coroutine other = w as Coroutine;
            if (other != null)
            {
                return other.done;
            }
            AsyncOperation op = w as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            // Any other yielded value, null included, resumes after the next frame's Update, so a
            // WaitForFixedUpdate is not resumed after a fixed step as Unity does.
            return Time.frameCount >= co.waitFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            Coroutine[] list = coroutines.ToArray();
            foreach (Coroutine co in list)
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || co.owner.gameObject == null || !co.owner.gameObject.IsLive)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- end of frame ----
        private static void RunDestroys()
        {
            for (int i = 0; i < delayedDestroys.Count; i++)
            {
                if (delayedDestroys[i].Value <= Time.timeD)
                {
                    destroyQueue.Add(delayedDestroys[i].Key);
                    delayedDestroys.RemoveAt(i);
                    i--;
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
            if (anyDestroyed)
            {
                anyDestroyed = false;
                objects.RemoveAll(o => o.destroyed);
                components.RemoveAll(c => c.destroyed);
                delayedDestroys.RemoveAll(p => p.Key.destroyed);
            }
        }
    }
}
