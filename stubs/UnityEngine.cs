// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, TMPro): objects and components with their
// lifecycle, frames run by the host (Engine.Frame), coroutines, input pressed by the host, RectTransform
// geometry without rotation or scale, and JsonUtility handed on to Newtonsoft.Json. No renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2
    }

    public class Object
    {
        internal static readonly List<Object> live = new();
        internal bool destroyed;
        private string objectName = "";
        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public Object() => live.Add(this);

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroys at once, as DestroyImmediate would, and removes even a Transform. Unity's
        /// Destroy waits until the end of the frame and refuses to destroy a Transform.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component component) component.gameObject.Remove(component);
            else if (obj) { obj.destroyed = true; live.Remove(obj); }
        }

        /// <summary>
        /// sortMode is ignored, whereas Unity sorts by instance ID when asked.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object =>
            live.OfType<T>().Where(obj => obj is Component c && !c.gameObject.IsAsset &&
                (findObjectsInactive == FindObjectsInactive.Include || c.gameObject.activeInHierarchy)).ToArray();

        // Copies the original's hierarchy with its components; references inside it point at the copies.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Every field keeps the original's value, private or not, and lists and other
            // framework objects are shared with the original. Unity copies only serialized fields,
            // deeply, and leaves the rest at their initial values. The rotation argument is
            // ignored.
            var map = new Dictionary<Object, Object>();
            var copy = (original as GameObject ?? ((Component)(Object)original).gameObject).Copy(null, map);
            foreach (var script in map.Values.OfType<MonoBehaviour>())
                for (var type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(script);
                        if (value is Object obj && map.TryGetValue(obj, out var mapped)) field.SetValue(script, mapped);
                        else if (value is Array array) field.SetValue(script, array.Clone());
                        else if (value != null && !(value is Object) && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.Assembly != typeof(object).Assembly)
                            field.SetValue(script, Clone(value));
                    }
            copy.transform.position = position;
            copy.Wake();
            return (T)map[original];
        }

        private static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object Clone(object value) => memberwise.Invoke(value, null);
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool asset;
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.parent ? transform.parent.gameObject.IsAsset : asset;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            foreach (var type in components) AddComponent(type);
        }

        private GameObject() { }

        public static GameObject Find(string name) =>
            live.OfType<GameObject>().FirstOrDefault(go => go.name == name && go.activeInHierarchy && !go.IsAsset);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform t)
            {
                var old = transform;
                transform = t;
                if (old != null)
                {
                    var parent = old.parent;
                    old.SetParent(null, false);
                    Remove(old);
                    t.localPosition = old.localPosition;
                    t.SetParent(parent, false);
                    foreach (var child in old.children.ToList()) child.SetParent(t, false);
                }
                components.Insert(0, t);
                return t;
            }
            components.Add(component);
            if (component is EventSystems.UIBehaviour && !(transform is RectTransform)) AddComponent(typeof(RectTransform));
            if (activeInHierarchy && !IsAsset) component.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var tree = Tree().Where(go => go.activeInHierarchy).ToList();
            activeSelf = value;
            if (value) Wake();
            else foreach (var go in tree) foreach (var component in go.components.ToList()) component.Sleep();
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToList().SelectMany(child => child.gameObject.Tree()));

        internal void Wake()
        {
            if (IsAsset) return;
            foreach (var go in Tree().Where(go => go.activeInHierarchy).ToList())
                foreach (var component in go.components.ToList()) component.Wake();
        }

        internal void Remove(Component component)
        {
            if (activeInHierarchy) component.Sleep();
            if (component.awoken) component.Send("OnDestroy");
            components.Remove(component);
            component.destroyed = true;
            live.Remove(component);
        }

        internal void DestroyTree()
        {
            if (!this) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            transform.SetParent(null, false);
            foreach (var component in components.ToList()) Remove(component);
            destroyed = true;
            live.Remove(this);
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject { name = parent ? name : name + "(Clone)", layer = layer, activeSelf = activeSelf };
            map[this] = copy;
            foreach (var component in components)
            {
                var clone = (Component)Clone(component);
                clone.gameObject = copy;
                clone.awoken = clone.started = false;
                live.Add(clone);
                copy.components.Add(clone);
                map[component] = clone;
                if (clone is Transform t) { copy.transform = t; t.parent = null; t.children = new List<Transform>(); }
            }
            copy.transform.SetParent(parent, false);
            foreach (var child in transform.children) child.gameObject.Copy(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => GetComponent<T>() is T own ? own : transform.parent ? transform.parent.GetComponentInParent<T>() : default;
        public T GetComponentInChildren<T>() => gameObject.Tree().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(found => found != null);

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            try { method?.Invoke(this, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal void Wake()
        {
            if (!(this is Behaviour behaviour)) return;
            if (!awoken) { awoken = true; Send("Awake"); }
            if (behaviour.enabled && this) Send("OnEnable");
        }

        internal void Sleep()
        {
            if (this is Behaviour behaviour && behaviour.enabled && awoken) Send("OnDisable");
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step()) Engine.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        // Runs to the next yield; a yielded IEnumerator runs to its end before its caller goes on.
        internal bool Step()
        {
            try
            {
                // Any yielded value other than an IEnumerator, including a Coroutine, pauses the
                // routine for exactly one frame, whereas Unity waits until a yielded Coroutine has
                // finished.
                while (stack.Count > 0)
                {
                    var top = stack.Peek();
                    if (!top.MoveNext()) stack.Pop();
                    else if (top.Current is IEnumerator inner) stack.Push(inner);
                    else return true;
                }
            }
            catch (Exception e) { Console.Error.WriteLine(e); }
            return false;
        }
    }

    // The host's part: one call runs one frame.
    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new();

        public static void Frame(float deltaTime = 1f / 60f)
        {
            // There is no timeScale, so time and deltaTime always equal their unscaled values,
            // whereas Unity scales them.
            Time.time += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            foreach (var behaviour in Object.live.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour || !behaviour.isActiveAndEnabled || behaviour.gameObject.IsAsset) continue;
                if (!behaviour.started) { behaviour.started = true; behaviour.Send("Start"); }
                // Only Start and Update are sent, whereas Unity also calls FixedUpdate and
                // LateUpdate.
                if (behaviour) behaviour.Send("Update");
            }
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy || !coroutine.Step()) coroutines.Remove(coroutine);
            Input.EndFrame();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new(), down = new(), up = new();
        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);

        // The host's part: keys and buttons go down and up, the wheel turns; each lasts until the frame ends.
        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void Scroll(float y) => mouseScrollDelta = new Vector2(0f, y);

        internal static void EndFrame() { down.Clear(); up.Clear(); mouseScrollDelta = Vector2.zero; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new();

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var asset) ? asset as T : null;
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.live.OfType<T>().ToArray();

        // The host's part: an asset of the game's Resources folders; a GameObject added here is a prefab, never run.
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go) go.asset = true;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties and dictionaries, whereas Unity's JsonUtility
        /// writes only serializable fields.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

        public static T FromJson<T>(string json)
        {
            try { return JsonConvert.DeserializeObject<T>(json); }
            catch (JsonException e) { throw new ArgumentException(e.Message, e); }
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; internal set; }
        internal virtual Vector3 Local => localPosition;
        internal virtual void Move(Vector3 by) => localPosition += by;

        public Vector3 position
        {
            get => parent ? parent.position + Local : Local;
            set => Move(value - position);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void SetAsLastSibling()
        {
            if (!parent) return;
            parent.children.Remove(this);
            parent.children.Add(this);
        }

        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
        public bool IsChildOf(Transform p) => this == p || (parent && parent.IsChildOf(p));
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new(0.5f, 0.5f), anchorMax = new(0.5f, 0.5f), pivot = new(0.5f, 0.5f);
        public Vector2 sizeDelta = new(100f, 100f), anchoredPosition;

        private Rect ParentRect => parent is RectTransform p ? p.rect : default;
        public Rect rect
        {
            get
            {
                var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ParentRect.size);
                return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y);
            }
        }

        // The pivot sits at anchoredPosition from the point between the anchors that the pivot names.
        internal override Vector3 Local => ParentRect.min + Vector2.Scale(ParentRect.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot)) + anchoredPosition;
        internal override void Move(Vector3 by) => anchoredPosition += (Vector2)by;

        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set => Span(value, offsetMax); }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set => Span(offsetMin, value); }

        private void Span(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying never turns false, since there is no Stop and no duration. In Unity it does
        /// once the system stops or finishes.
        /// </summary>
        public void Play(bool withChildren = true) => isPlaying = true;
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;
        public Vector2 min => new(x, y);
        public Vector2 size => new(width, height);
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0f, 0f);
        public static Vector2 one => new(1f, 1f);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
        public static Vector2 Scale(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new(0f, 0f, 0f);
        public static Vector3 one => new(1f, 1f, 1f);
        public static Vector3 positiveInfinity => new(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new() { w = 1f };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1f, 1f, 1f);
        public static Color black => new(0f, 0f, 0f);
        public static Color gray => new(0.5f, 0.5f, 0.5f);
        public static Color red => new(1f, 0f, 0f);
        public static Color green => new(0f, 1f, 0f);
        public static Color yellow => new(1f, 0.92f, 0.016f);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf
    {
        /// <summary>
        /// Throws when given no values, whereas Unity's Mathf.Min returns 0 for an empty array.
        /// </summary>
        public static int Min(params int[] values) => values.Min();
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Exp(float power) => MathF.Exp(power);
        public static float Round(float f) => MathF.Round(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 point;
                do point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (point.magnitude > 1f);
                return point;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    // What the UI components share: each one needs a RectTransform.
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic { }

    public class RectMask2D : EventSystems.UIBehaviour { }

    public class Selectable : EventSystems.UIBehaviour
    {
        public enum Transition { None, ColorTint }
        public Transition transition = Transition.ColorTint;
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        private float handleSize = 0.2f, position;
        public RectTransform handleRect;
        public Direction direction;
        public float size { get => handleSize; set => handleSize = Mathf.Clamp01(value); }
        /// <summary>
        /// There is no onValueChanged event, so setting value notifies nothing and
        /// SetValueWithoutNotify is the same as a plain set. Unity's setter invokes onValueChanged.
        /// </summary>
        public float value { get => position; set => position = Mathf.Clamp01(value); }
        public void SetValueWithoutNotify(float input) => value = input;
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public RectTransform content, viewport;
        /// <summary>
        /// These flags and movementType are never read. Content moves only when
        /// verticalNormalizedPosition is set, with none of the dragging, inertia or elastic bounce
        /// that Unity's ScrollRect has.
        /// </summary>
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;

        private float Hidden => content.rect.height - viewport.rect.height;
        private float ContentBottom => viewport.InverseTransformPoint(content.position).y + content.rect.yMin;

        // 1 shows the top of the content, 0 its bottom.
        public float verticalNormalizedPosition
        {
            get => Hidden > 0f ? (viewport.rect.yMin - ContentBottom) / Hidden : 0f;
            set => content.anchoredPosition += new Vector2(0f, viewport.rect.yMin - value * Hidden - ContentBottom);
        }
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center, Right }
    public enum TextWrappingModes { NoWrap, Normal }

    public class TMP_FontAsset : UnityEngine.ScriptableObject { }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
        public float fontSize = 36f, fontSizeMin, fontSizeMax;
        public bool enableAutoSizing;
        public TextAlignmentOptions alignment;
        /// <summary>
        /// These fields only hold values: no text is measured or laid out, so autosizing has no
        /// effect, unlike in TextMesh Pro.
        /// </summary>
        public TextWrappingModes textWrappingMode = TextWrappingModes.Normal;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
