// Plain stand-in for Unity's engine (UnityEngine), not Unity's code: only the members that the
// game, the example and the tests call, written from those calls. PlayerLoop is the host's side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; }
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only a GameObject is destroyed, and at once, inside this call; any other Object, a
        /// component included, is ignored. Unity also destroys a lone component and puts the
        /// destruction off until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
                PlayerLoop.Destroy(gameObject);
        }

        /// <summary>
        /// Gives only the name, where Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.Objects.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T GetComponentInChildren<T>()
        {
            var component = GetComponent<T>();
            if (component != null)
                return component;
            return transform.children.Where(c => c.gameObject.activeInHierarchy)
                .Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<IEnumerator> routines = new();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add(routine);
            return new Coroutine();
        }

        public void StopAllCoroutines() => routines.Clear();

        /// <summary>
        /// The value each routine yields is ignored, so any yield, a wait instruction included,
        /// pauses for exactly one frame. RunFrame resumes routines before Awake, Start and Update,
        /// while Unity resumes them after Update and honours the wait.
        /// </summary>
        internal void ResumeCoroutines()
        {
            foreach (var routine in routines.ToList())
            {
                if (routines.Contains(routine) && !routine.MoveNext())
                    routines.Remove(routine);
            }
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform _parent;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Vector3 localPosition { get; set; }

        /// <summary>A child follows its parent's position; rotations are not inherited.</summary>
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void Translate(Vector3 translation) => position += rotation * translation;

        /// <summary>
        /// The relativeTo argument is ignored and the angles are added to the stored Euler angles,
        /// so Space.World and Space.Self turn alike; Unity turns about the world or the local axes
        /// accordingly.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) =>
            rotation = Quaternion.Euler(rotation.eulerAngles + new Vector3(xAngle, yAngle, zAngle));
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 0 ? new Vector2(x / magnitude, y / magnitude) : zero;
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##})");
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }

    /// <summary>Kept as Euler angles in degrees, applied z, then x, then y, as Unity does.</summary>
    public struct Quaternion
    {
        private Vector3 _euler;
        public static Quaternion identity => new();
        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
        public static Quaternion Euler(Vector3 euler) => new() { _euler = euler };
        public Vector3 eulerAngles => new(Wrap(_euler.x), Wrap(_euler.y), Wrap(_euler.z));

        private static float Wrap(float angle) => (angle % 360 + 360) % 360;

        public static Vector3 operator *(Quaternion rotation, Vector3 v)
        {
            float r = MathF.PI / 180, x = rotation._euler.x * r, y = rotation._euler.y * r, z = rotation._euler.z * r;
            v = new Vector3(v.x * MathF.Cos(z) - v.y * MathF.Sin(z), v.x * MathF.Sin(z) + v.y * MathF.Cos(z), v.z);
            v = new Vector3(v.x, v.y * MathF.Cos(x) - v.z * MathF.Sin(x), v.y * MathF.Sin(x) + v.z * MathF.Cos(x));
            return new Vector3(v.x * MathF.Cos(y) + v.z * MathF.Sin(y), v.y, -v.x * MathF.Sin(y) + v.z * MathF.Cos(y));
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1, 1, 1);
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Log10(float f) => MathF.Log10(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second, where Unity gives the measured length of each frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time { get; internal set; }
    }

    public static class Random
    {
        private static System.Random _random = new();
        public static void InitState(int seed) => _random = new System.Random(seed);
        public static float value => _random.Next(0, (1 << 24) + 1) / (float)(1 << 24);
        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum KeyCode { None, A, D, E, S, W, Escape }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new(), WentDown = new();

        /// <summary>The host's mouse motion for this frame.</summary>
        public static Vector2 mouseDelta { get; set; }

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => WentDown.Contains(key);

        /// <summary>The host puts a key down or lets it up.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Held.Add(key))
                WentDown.Add(key);
            else if (!down)
                Held.Remove(key);
        }

        internal static void EndFrame()
        {
            WentDown.Clear();
            mouseDelta = Vector2.zero;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class LayerMask
    {
        /// <summary>Unity's built-in layers, then the game's own.</summary>
        private static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Interactable" };

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(n => Array.IndexOf(Layers, n)).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);

        public static int NameToLayer(string layerName) => Array.IndexOf(Layers, layerName);
    }

    public static class Physics
    {
        /// <summary>Every active object on the mask's layers is taken as a sphere of radius 0.5.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var gameObject in PlayerLoop.Objects.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0))
            {
                var toCenter = gameObject.transform.position - ray.origin;
                var along = Vector3.Dot(toCenter, ray.direction);
                var gap = 0.25f - (toCenter.magnitude * toCenter.magnitude - along * along);
                var distance = along - MathF.Sqrt(MathF.Max(gap, 0));
                if (gap >= 0 && distance >= 0 && distance <= maxDistance && (hitInfo.transform == null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { transform = gameObject.transform, distance = distance };
            }
            return hitInfo.transform != null;
        }
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new();
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.GetValueOrDefault(name);
    }

    /// <summary>
    /// Makes no sound: it remembers what it was told to play. A blank clip has no length, so only
    /// a looping sound goes on playing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool _playing;
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying => _playing && loop;
        public readonly List<AudioClip> played = new();

        public void Play()
        {
            _playing = true;
            played.Add(clip);
        }

        public void Stop() => _playing = false;
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    /// <summary>Remembers the state it was told to play.</summary>
    public class Animator : Behaviour
    {
        public string state { get; private set; }
        public void Play(string stateName) => state = stateName;
        /// <summary>
        /// The layer and normalizedTime arguments are ignored and only the state name is kept,
        /// where Unity plays the state on that layer from that point.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
        public float time { get; }
        public float value { get; }
    }

    /// <summary>Linear between keys and clamped past the ends.</summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;
        public AnimationCurve(params Keyframe[] keys) { _keys = keys.OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float time)
        {
            if (time <= _keys[0].time)
                return _keys[0].value;
            for (var i = 1; i < _keys.Length; i++)
            {
                if (time <= _keys[i].time)
                    return _keys[i - 1].value + (_keys[i].value - _keys[i - 1].value) * (time - _keys[i - 1].time) / (_keys[i].time - _keys[i - 1].time);
            }
            return _keys[^1].value;
        }
    }

    public class CharacterController : Component
    {
        /// <summary>
        /// Moves by the whole motion with no collision check and returns nothing; Unity's Move
        /// stops at colliders and returns collision flags.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    /// <summary>
    /// The host's side of the engine: the scene's objects and one frame at a fixed step. A frame
    /// updates the input, resumes coroutines, then calls Awake, Start and Update, each phase in
    /// [DefaultExecutionOrder] order, and ends with a pending scene load.
    /// </summary>
    public static class PlayerLoop
    {
        public static readonly List<GameObject> Objects = new();
        internal static int activeScene = -1;
        internal static int? pendingScene;
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new();
        private static readonly Dictionary<Type, int> Orders = new();

        public static void RunFrame()
        {
            Time.time += Time.deltaTime;
            InputAction.UpdateEnabled();
            // One snapshot a frame, in execution order: no object is made during a frame, and what
            // is destroyed meanwhile is passed over.
            var behaviours = Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).OrderBy(b => Order(b.GetType())).ToList();
            IEnumerable<MonoBehaviour> Live(Func<MonoBehaviour, bool> phase) => behaviours.Where(b => !b.gameObject.destroyed && phase(b));
            foreach (var behaviour in Live(b => b.started && b.gameObject.activeInHierarchy))
                behaviour.ResumeCoroutines();
            // Awake waits for the next RunFrame after an object exists, whereas Unity calls it as
            // soon as the component is added to an active object.
            foreach (var behaviour in Live(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (var behaviour in Live(b => b.awoken && !b.started && Runs(b)))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Live(b => b.started && Runs(b)))
                Call(behaviour, "Update");
            Input.EndFrame();
            if (pendingScene is int buildIndex)
            {
                pendingScene = null;
                foreach (var gameObject in Objects.Where(o => o.transform.parent == null).ToList())
                    Destroy(gameObject);
                InputAction.DisableAll();
                activeScene = buildIndex;
                SceneManager.BuildSettings[buildIndex]();
            }
        }

        internal static void Destroy(GameObject gameObject)
        {
            foreach (var child in gameObject.transform.children.ToList())
                Destroy(child.gameObject);
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                Call(behaviour, "OnDestroy");
            gameObject.destroyed = true;
            gameObject.transform.parent = null;
            Objects.Remove(gameObject);
        }

        private static bool Runs(MonoBehaviour behaviour) => behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        private static int Order(Type type)
        {
            if (!Orders.TryGetValue(type, out var order))
                Orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            return order;
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; type != null && method == null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                Messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity's console: the error is logged and the frame goes on.
                Console.WriteLine($"{e.InnerException!.GetType().Name}: {e.InnerException.Message} ({key.Item1.Name}.{message})");
            }
        }
    }
}
