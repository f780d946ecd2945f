// Stand-in for the Unity player's core: the object registry, the lifecycle calls (found by reflection on
// any visibility), coroutines, Destroy at the end of the frame, Instantiate, Unity's serialization
// defaults, scenes built by the host's builders, prefabs, and the frame loop. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine.Hosting
{
    public static class Engine
    {
        public const int PrefabHandle = -1, DontDestroyHandle = -2;

        internal sealed class SceneData { public int Handle; public string Name; public int BuildIndex; }

        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        /// <summary>Scene builders by name; the build index is the order of registration.</summary>
        public static readonly List<KeyValuePair<string, Action>> SceneBuilders = new List<KeyValuePair<string, Action>>();
        internal static int ActiveSceneHandle;
        static int s_NextSceneHandle = 1;
        static int? s_BuildHandle;
        static int s_Suspend;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<(float at, Object obj)> s_TimedDestroy = new List<(float, Object)>();
        static readonly List<(string name, LoadSceneMode mode, Scene unload, AsyncOperation op)> s_SceneOps = new List<(string, LoadSceneMode, Scene, AsyncOperation)>();
        static bool s_QuitRequested;

        /// <summary>True once Application.Quit has run its OnApplicationQuit calls: the host ends.</summary>
        public static bool HasQuit { get; private set; }

        internal static int SceneForNewObjects => s_BuildHandle ?? ActiveSceneHandle;

        // ---------------------------------------------------------------- host API

        /// <summary>Back to a program start: every object, scene, builder and coroutine gone, clocks and input reset.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
            s_Objects.Clear();
            Scenes.Clear();
            SceneBuilders.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_TimedDestroy.Clear();
            s_SceneOps.Clear();
            ActiveSceneHandle = 0;
            s_BuildHandle = null;
            s_Suspend = 0;
            s_QuitRequested = HasQuit = false;
            SceneManager.ClearEvents();
            Time.ResetClock();
            Input.ResetAll();
            Screen.ResetAll();
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(string name, Action build) => SceneBuilders.Add(new KeyValuePair<string, Action>(name, build));

        /// <summary>Builds a registered scene now, as the player does with the first scene at start-up.</summary>
        public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var index = SceneBuilders.FindIndex(b => b.Key == name);
            if (index < 0) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings"); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in Scenes.ToArray()) UnloadNow(new Scene(scene.Handle));
                Time.ResetLevelTime();
            }
            var data = new SceneData { Handle = s_NextSceneHandle++, Name = name, BuildIndex = index };
            Scenes.Add(data);
            if (mode == LoadSceneMode.Single || ActiveSceneHandle == 0) ActiveSceneHandle = data.Handle;
            var saved = s_BuildHandle;
            s_BuildHandle = data.Handle;
            s_Suspend++;
            try { SceneBuilders[index].Value(); }
            finally { s_Suspend--; s_BuildHandle = saved; }
            foreach (var root in new Scene(data.Handle).GetRootGameObjects()) Activate(root);
            SceneManager.RaiseLoaded(new Scene(data.Handle), mode);
        }

        /// <summary>Builds a prefab asset: never in a scene, no lifecycle calls; Instantiate copies it into the scene.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            var saved = s_BuildHandle;
            s_BuildHandle = PrefabHandle;
            s_Suspend++;
            try { var root = new GameObject(name); build?.Invoke(root); return root; }
            finally { s_Suspend--; s_BuildHandle = saved; }
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, OnGUI, then destroys and scene loads.</summary>
        public static void Frame()
        {
            Time.Step();
            RunStarts();
            // Behaviours added during the frame have not started yet, so one list serves the whole frame.
            var behaviours = LiveBehaviours();
            // A frame here has no FixedUpdate pass (nor physics callbacks), unlike Unity, which
            // calls FixedUpdate on its fixed-time steps.
            foreach (var b in behaviours) if (b.m_Started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (Ready(c)) Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            foreach (var b in behaviours) if (b.m_Started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            ImGui.Begin();
            // OnGUI runs once per frame here. Unity calls it at least twice a frame, once per GUI
            // event such as layout and repaint.
            foreach (var b in behaviours) if (b.m_Started && b.isActiveAndEnabled) { ImGui.Drawing(b); Call(b, "OnGUI"); }
            foreach (var t in s_TimedDestroy.ToArray())
                if (Time.time >= t.at) { s_TimedDestroy.Remove(t); s_PendingDestroy.Add(t.obj); }
            ProcessDestroys();
            while (s_SceneOps.Count > 0)
            {
                var op = s_SceneOps[0];
                s_SceneOps.RemoveAt(0);
                if (op.name != null) LoadSceneNow(op.name, op.mode); else UnloadNow(op.unload);
                op.op.Finish();
                ProcessDestroys();
            }
            Input.EndFrame();
            if (s_QuitRequested && !HasQuit) Shutdown();
        }

        public static void RequestQuit() => s_QuitRequested = true;

        /// <summary>Ends the program as Unity does: OnApplicationQuit on every behaviour, then the prefs are saved.</summary>
        public static void Shutdown()
        {
            if (HasQuit) return;
            HasQuit = true;
            // Only OnApplicationQuit runs here. Unity, on quitting, goes on to call OnDisable and
            // OnDestroy on the remaining objects.
            foreach (var b in LiveBehaviours()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---------------------------------------------------------------- registry and lifecycle

        internal static void Register(GameObject go) => s_Objects.Add(go);
        public static IEnumerable<GameObject> SceneObjects() => s_Objects.Where(g => g.m_SceneHandle != PrefabHandle && !g.m_Destroyed).ToArray();
        static bool IsLive(GameObject go) => go.m_SceneHandle != PrefabHandle && !go.m_Destroyed && s_Suspend == 0;
        static List<Behaviour> LiveBehaviours() => SceneObjects().SelectMany(g => g.m_Components.OfType<Behaviour>()).ToList();

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Method(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Methods[(type, name)] = found;
        }

        /// <summary>Calls a lifecycle method if the object's type has one; an exception is logged, as Unity does.</summary>
        public static object Call(object target, string name)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        static void Activate(GameObject go)
        {
            if (!IsLive(go) || !go.activeInHierarchy) return;
            foreach (var b in go.m_Components.OfType<Behaviour>().ToArray())
            {
                if (b.m_Destroyed) continue;
                if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
                if (b.m_Enabled && !b.m_OnEnableCalled && !b.m_Destroyed && go.activeInHierarchy) { b.m_OnEnableCalled = true; Call(b, "OnEnable"); }
            }
            foreach (var child in go.transform.m_Children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var b in go.m_Components.OfType<Behaviour>().ToArray())
            {
                StopCoroutine(b as MonoBehaviour, null, null);
                if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Call(b, "OnDisable"); }
            }
            foreach (var child in go.transform.m_Children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            var now = go.activeInHierarchy;
            if (now == wasActive || !IsLive(go)) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || !IsLive(b.m_GameObject) || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled && !b.m_OnEnableCalled) { b.m_OnEnableCalled = true; Call(b, "OnEnable"); }
            else if (!b.m_Enabled && b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Call(b, "OnDisable"); }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = LiveBehaviours().Where(b => !b.m_Started && b.m_Awoken && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (b.m_Started || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    if (Call(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) ReplaceTransform(go);
                return go.m_Transform;
            }
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true).SelectMany(r => r.Types))
                if (go.GetComponent(required) == null) AddComponent(go, required);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            ApplySerializationDefaults(c, 0);
            if (c is Behaviour b && IsLive(go) && go.activeInHierarchy)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
                if (b.m_Enabled && !b.m_OnEnableCalled && go.activeInHierarchy) { b.m_OnEnableCalled = true; Call(b, "OnEnable"); }
            }
            return c;
        }

        static void ReplaceTransform(GameObject go)
        {
            var old = go.m_Transform;
            var rect = new RectTransform { m_GameObject = go, m_Parent = old.m_Parent, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rect.m_Children.AddRange(old.m_Children);
            foreach (var child in rect.m_Children) child.m_Parent = rect;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            old.m_Destroyed = true;
        }

        internal static IEnumerable<object> InChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in go.transform.m_Children.ToArray())
                foreach (var c in InChildren(child.gameObject, type, includeInactive)) yield return c;
        }

        internal static void MoveToScene(GameObject go, int handle)
        {
            go.m_SceneHandle = handle;
            foreach (var child in go.transform.m_Children) MoveToScene(child.gameObject, handle);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object is accepted: its whole root hierarchy moves to the DontDestroy scene.
            // Unity only honours root objects (or their components); for a child it logs a warning
            // and does not keep it.
            if (go != null) MoveToScene(go.transform.root.gameObject, DontDestroyHandle);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine, IEnumerator routine)
        {
            if (owner == null) return;
            foreach (var c in s_Coroutines)
                if (c.m_Owner == owner && (coroutine == null && routine == null || c == coroutine || c.m_Routine == routine)) c.m_Done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.m_YieldFrame) return false;
            switch (c.m_Waiting)
            {
                case WaitForSeconds _: return Time.time >= c.m_ResumeAt;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.m_Done;
                default: return true;
            }
        }

        /// <summary>Runs a coroutine to its next yield; a yielded IEnumerator runs nested at once, and one that ends
        /// without yielding resumes its caller on a later frame.</summary>
        static void Advance(Coroutine c)
        {
            IEnumerator fresh = null;
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    else if (top == fresh) { c.m_Waiting = null; c.m_YieldFrame = Time.frameCount; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(fresh = nested); continue; }
                c.m_Waiting = y;
                c.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0) s_TimedDestroy.Add((Time.time + t, obj));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                var batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go:
                    if (IsLive(go) && go.activeInHierarchy) Deactivate(go);
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    DestroyTree(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is Behaviour b)
                    {
                        StopCoroutine(b as MonoBehaviour, null, null);
                        if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Call(b, "OnDisable"); }
                        if (b.m_Awoken) Call(b, "OnDestroy");
                    }
                    c.m_GameObject.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                default:
                    Call(obj, "OnDestroy");
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.m_Components)
            {
                if (c is Behaviour b)
                {
                    StopCoroutine(b as MonoBehaviour, null, null);
                    if (b.m_Awoken && go.m_SceneHandle != PrefabHandle) Call(b, "OnDestroy");
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_SceneOps.Add((name, mode, default, op));
            return op;
        }

        internal static AsyncOperation QueueUnload(Scene scene)
        {
            var op = new AsyncOperation();
            s_SceneOps.Add((null, LoadSceneMode.Additive, scene, op));
            return op;
        }

        static void UnloadNow(Scene scene)
        {
            var data = Scenes.FirstOrDefault(s => s.Handle == scene.handle);
            if (data == null) return;
            foreach (var root in scene.GetRootGameObjects()) DestroyNow(root);
            Scenes.Remove(data);
            // When the removed scene was the last one, the active handle becomes 0 here. Unity
            // refuses to unload the last loaded scene.
            if (ActiveSceneHandle == data.Handle) ActiveSceneHandle = Scenes.FirstOrDefault()?.Handle ?? 0;
            SceneManager.RaiseUnloaded(scene);
        }

        // ---------------------------------------------------------------- instantiate and serialization

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone;
            s_Suspend++;
            try
            {
                var saved = s_BuildHandle;
                s_BuildHandle = parent != null ? parent.gameObject.m_SceneHandle : sourceGo.m_SceneHandle == PrefabHandle ? (s_BuildHandle ?? ActiveSceneHandle) : sourceGo.m_SceneHandle;
                try { clone = CloneTree(sourceGo, map); }
                finally { s_BuildHandle = saved; }
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                clone.name = sourceGo.name + "(Clone)";
                var t = clone.transform;
                if (parent != null) t.SetParent(parent, position.HasValue || worldPositionStays);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent == null) { t.position = sourceGo.transform.position; t.rotation = sourceGo.transform.rotation; }
            }
            finally { s_Suspend--; }
            Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var rect = source.transform as RectTransform;
            var go = rect != null ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (rect != null) CopyFields(rect, t, map);
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.m_Children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.m_Parent = t;
                t.m_Children.Add(childClone.transform);
            }
            return go;
        }

        static readonly Assembly s_StubAssembly = typeof(Engine).Assembly;
        static readonly Type[] s_EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The fields a copy carries: Unity's serialized fields (public or [SerializeField], not static, readonly
        /// or [NonSerialized], of a serializable type) for the game's types; every field for the stand-ins' own types.
        /// </summary>
        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !s_EngineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == s_StubAssembly || IsSerialized(f)) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static bool IsSerialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            // Recursing into element types counts a jagged array (int[][]) or a List<List<int>> as
            // serialized here, so copies carry them. Unity does not serialize nested arrays or
            // lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // Any struct passes here, even a custom one without [Serializable]. So does any class
            // marked [Serializable], such as Dictionary<,>. Unity needs the attribute on custom
            // structs and never serializes dictionaries.
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(source.GetType())) f.SetValue(target, CloneValue(f.GetValue(source), map, 0));
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: case Type _: return value;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x =>
                        x.Target is Object target && map.TryGetValue(target, out var t) ? Delegate.CreateDelegate(x.GetType(), t, x.Method) : x).ToArray());
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 10) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CloneValue(item, map, depth + 1));
                return copy;
            }
            if (!type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != s_StubAssembly) return value;
            if (map.TryGetValue(value, out var done)) return done;
            var result = RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType) map[value] = result;
            foreach (var f in AllFields(type)) f.SetValue(result, CloneValue(f.GetValue(value), map, depth + 1));
            return result;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        /// <summary>
        /// Unity's serialization defaults for a new object: a null serialized string becomes "", an array or
        /// list empty, a [Serializable] class a new instance; object references stay null.
        /// </summary>
        public static void ApplySerializationDefaults(object obj, int depth)
        {
            if (depth > 7) return;
            var type = obj.GetType();
            if (type.Assembly == s_StubAssembly) return;
            foreach (var f in Fields(type))
            {
                var ft = f.FieldType;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (typeof(Object).IsAssignableFrom(ft) || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
                    else { value = Activator.CreateInstance(ft, true); ApplySerializationDefaults(value, depth + 1); }
                    f.SetValue(obj, value);
                }
                else if (!ft.IsPrimitive && !ft.IsEnum && ft != typeof(string) && !(value is Object) && !(value is IList))
                {
                    ApplySerializationDefaults(value, depth + 1);
                    if (ft.IsValueType) f.SetValue(obj, value);
                }
            }
        }
    }
}
