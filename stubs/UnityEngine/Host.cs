// Stand-in for the Unity engine's player loop: the scene's objects, the messages Unity sends them,
// coroutines, destroys, scene loads, Instantiate and the frame. The host program (example/) steps it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Host {
        public const float FrameStep = 1f / 30f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        private static int deferDepth;
        private static int prefabDepth;

        /// <summary>Exceptions thrown by the game's messages; logged and passed over, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static int FrameCount { get; private set; }

        internal static bool BuildingPrefab { get { return prefabDepth > 0; } }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        /// <summary>Objects made inside build get their Awake only once build has set every field.</summary>
        public static void Build(Action build) {
            deferDepth++;
            try { build(); } finally { EndDefer(); }
        }

        /// <summary>Makes an object that stays out of the scene, as a prefab asset does.</summary>
        public static GameObject Prefab(Func<GameObject> build) {
            prefabDepth++;
            try { return build(); } finally { prefabDepth--; }
        }

        /// <summary>Destroys the current scene's objects and builds the named one at once.</summary>
        public static void LoadScene(string name) {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            Debug.Log("Scene: " + name);
            Build(scenes[name]);
        }

        internal static void RequestScene(string name, LoadSceneMode mode) {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            // An additive load is built at once, and a single load waits for the end of the
            // current frame. Unity finishes both kinds of SceneManager.LoadScene in the next
            // frame.
            if (mode == LoadSceneMode.Additive) Build(scenes[name]); else pendingScene = name;
        }

        /// <summary>Clears everything, for a fresh start.</summary>
        public static void Reset() {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); Exceptions.Clear();
            pendingScene = null;
            Time.time = 0; Time.timeScale = 1; FrameCount = 0;
            Input.Set(false, false, false, Vector3.zero);
        }

        /// <summary>One frame: input, trigger stays, Start, Update, animators, coroutines, destroys, scene load, time.</summary>
        public static void Frame() {
            FrameCount++;
            // A fixed 1/30 s scaled by timeScale, so a timeScale of 0.5 gives 1/60 s whatever real
            // time passes; Unity measures each frame instead.
            Time.deltaTime = FrameStep * Time.timeScale;
            var colliders = FindObjectsOfTypeAlive<Collider2D>().Where(c => c.enabled).ToList();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Only OnTriggerStay2D is sent, once a frame for each touching pair on
                    // different objects with at least one trigger. Unity also sends
                    // OnTriggerEnter2D and OnTriggerExit2D, needs a Rigidbody2D on one of the
                    // pair, and runs this in its physics step.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.IsTouching(b)) {
                        SendMessage(a.gameObject, "OnTriggerStay2D", b);
                        SendMessage(b.gameObject, "OnTriggerStay2D", a);
                    }
                }
            }
            foreach (var mb in Live().Where(m => !m.started).ToList()) {
                if (!IsLive(mb)) continue;
                mb.started = true;
                Call(mb, "Start");
            }
            // Start and Update are the only per-frame messages; Unity's FixedUpdate and LateUpdate
            // are never sent here.
            foreach (var mb in Live().Where(m => m.started).ToList()) {
                if (IsLive(mb)) Call(mb, "Update");
            }
            foreach (var animator in FindObjectsOfTypeAlive<Animator>().Where(a => a.enabled)) animator.Tick();
            RunCoroutines();
            ProcessDestroys();
            if (pendingScene != null) {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            Time.time += Time.deltaTime;
            Input.EndFrame();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

        public static void RunSeconds(float seconds) { RunFrames(Mathf.Max(1, (int)Math.Ceiling(seconds / FrameStep - 0.001f))); }

        /// <summary>Sends a message such as OnApplicationPause or OnApplicationQuit to every live behaviour.</summary>
        public static void Broadcast(string message, params object[] args) {
            foreach (var mb in Live().ToList()) Call(mb, message, args);
        }

        /// <summary>Clicks the named button, as a finger on the screen would; false when it cannot be clicked.</summary>
        public static bool Click(string name) {
            var button = FindObjectsOfTypeAlive<UI.Button>().FirstOrDefault(b => b.name == name && b.enabled && Visible(b.gameObject));
            if (button == null) return false;
            try {
                button.onClick.Invoke();
            } catch (Exception e) {
                Report(e, "a click on " + name);
            }
            return true;
        }

        /// <summary>The renderer's stand-in: the active objects, one a line.</summary>
        public static string Screen() {
            var sb = new StringBuilder();
            foreach (var go in objects.Where(o => o.activeInHierarchy && Visible(o))) {
                var p = go.transform.position;
                sb.AppendFormat("{0} ({1:0.##}, {2:0.##})", go.name, p.x, p.y);
                var text = go.GetComponent<UI.Text>();
                if (text != null && text.enabled) sb.Append(" \"" + text.text + "\"");
                var sprite = go.GetComponent<SpriteRenderer>();
                if (sprite != null) sb.AppendFormat(" [{0}:{1}]", sprite.sortingLayerName, sprite.sortingOrder);
                var animator = go.GetComponent<Animator>();
                if (animator != null) sb.Append(" <" + animator.CurrentStateName + ">");
                var button = go.GetComponent<UI.Button>();
                if (button != null) sb.Append(button.enabled ? " (button)" : " (button, off)");
                sb.AppendLine();
            }
            return sb.ToString();
        }

        // A UI object under a disabled Canvas is neither drawn nor touched.
        private static bool Visible(GameObject go) {
            for (var t = go.transform; t != null; t = t.parent) {
                var canvas = t.gameObject.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
            }
            return go.activeInHierarchy;
        }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToList(); }

        internal static IEnumerable<T> FindObjectsOfTypeAlive<T>() where T : Component {
            return Object.FindObjectsOfType<T>().Where(c => !c.destroyed);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root) {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var go in Tree(child.gameObject)) yield return go;
        }

        internal static void Register(GameObject go) {
            objects.Add(go);
            if (deferDepth == 0) Refresh(go);
        }

        internal static void ComponentAdded(Component c) {
            if (!c.gameObject.isPrefab && deferDepth == 0) Refresh(c.gameObject);
        }

        private static void EndDefer() {
            if (--deferDepth > 0) return;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) Refresh(go);
        }

        internal static void ActivationChanged(GameObject go) {
            if (!go.isPrefab && deferDepth == 0) Refresh(go);
        }

        /// <summary>Sends Awake, OnEnable and OnDisable wherever a behaviour's state no longer matches what it was told.</summary>
        private static void Refresh(GameObject root) {
            foreach (var go in Tree(root).ToList()) {
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) {
                    if (mb.destroyed) continue;
                    if (!go.activeInHierarchy) {
                        StopCoroutines(mb);
                    } else if (!mb.awoken) {
                        mb.awoken = true;
                        Call(mb, "Awake");
                    }
                    bool live = IsLive(mb);
                    if (live && !mb.enableSent) {
                        mb.enableSent = true;
                        Call(mb, "OnEnable");
                    } else if (!live && mb.enableSent) {
                        mb.enableSent = false;
                        Call(mb, "OnDisable");
                    }
                }
            }
        }

        private static bool IsLive(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

        private static IEnumerable<MonoBehaviour> Live() {
            return SceneObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(IsLive);
        }

        internal static void SendMessage(GameObject go, string message, params object[] args) {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) {
                if (!mb.destroyed) Call(mb, message, args);
            }
        }

        private static void Call(MonoBehaviour mb, string message, params object[] args) {
            var key = (mb.GetType(), message);
            if (!messages.TryGetValue(key, out var method)) {
                for (var t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= args.Length);
                }
                messages[key] = method;
            }
            if (method == null) return;
            try {
                method.Invoke(mb, args.Take(method.GetParameters().Length).ToArray());
            } catch (TargetInvocationException e) {
                Report(e.InnerException, mb.GetType().Name + "." + message);
            }
        }

        // As Unity does, an exception in the game's code is logged and the frame goes on.
        private static void Report(Exception e, string where) {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + " in " + where + ": " + e.Message);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var c = new Coroutine(owner, routine) { frame = FrameCount };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c) {
            c.frame = FrameCount;
            bool more;
            try {
                more = c.routine.MoveNext();
            } catch (Exception e) {
                Report(e, "a coroutine of " + c.owner.GetType().Name);
                more = false;
            }
            if (!more) { c.done = true; return; }
            var current = c.routine.Current;
            c.waitingOn = current as Coroutine;
            // Only a Coroutine or WaitForSeconds is waited on, and any other yielded value resumes
            // next frame. Unity instead runs a yielded IEnumerator as a nested coroutine first.
            c.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        private static void RunCoroutines() {
            foreach (var c in coroutines.ToList()) {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (c.frame == FrameCount || (c.waitingOn != null && !c.waitingOn.done) || Time.time + 0.0001f < c.resumeAt) continue;
                Step(c);
                if (c.done) coroutines.Remove(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner) {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner)) c.done = true;
        }

        internal static void QueueDestroy(Object obj) {
            if (!Object.IsNull(obj) && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        private static void ProcessDestroys() {
            while (destroyQueue.Count > 0) {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj) {
            if (Object.IsNull(obj)) return;
            var go = obj as GameObject;
            if (go == null && obj is Component c) {
                if (c is MonoBehaviour mb) DestroyBehaviour(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            if (go == null) { obj.destroyed = true; return; }
            var tree = Tree(go).ToList();
            foreach (var mb in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) DestroyBehaviour(mb);
            foreach (var g in tree) {
                foreach (var comp in g.components) comp.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.parent?.children.Remove(go.transform);
        }

        private static void DestroyBehaviour(MonoBehaviour mb) {
            StopCoroutines(mb);
            if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
            if (mb.awoken) Call(mb, "OnDestroy");
        }

        internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root;
            // Inside Host.Build, the clone's Awake and OnEnable wait until Build ends; Unity sends
            // them before Instantiate returns.
            deferDepth++;
            try {
                root = Clone(source, map);
                foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
                root.name = source.name + "(Clone)";
                root.transform.position = position;
                root.transform.rotation = rotation;
            } finally { EndDefer(); }
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Dictionary<Object, Object> map) {
            var go = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var comp in source.components.Skip(1)) map[comp] = go.AddComponent(comp.GetType());
            foreach (Transform child in source.transform) {
                var copy = Clone(child.gameObject, map);
                copy.transform.parent = go.transform;
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type) {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType)) yield return f;
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map) {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array) {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list) {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false)) {
                var copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other reference is shared by the original and the clone. Unity does not
            // serialize such a field, so its clone keeps the field's own initial value.
            return value;
        }

        /// <summary>Unity never leaves a serialized string, list, array or serializable class null.</summary>
        internal static void FillSerializedDefaults(object target, int depth = 0) {
            // Past depth 4 nothing is filled here, while Unity's serializer goes down ten levels.
            if (depth > 4) return;
            foreach (var f in SerializedFields(target.GetType())) {
                if (f.GetValue(target) != null || f.FieldType.IsValueType) continue;
                var type = f.FieldType;
                object value = null;
                if (type == typeof(string)) value = string.Empty;
                else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) continue;
                else if (typeof(IList).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false)) {
                    value = Activator.CreateInstance(type, true);
                    if (!(value is IList)) FillSerializedDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }
    }
}
