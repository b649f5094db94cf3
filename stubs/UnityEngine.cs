// Stand-in for the Unity engine, the host the game's scripts run in: plain objects and components,
// the frame loop, coroutines, 2D trigger physics, input, prefs and audio, with no rendering. It
// holds only what the scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Copies the object with its children and components; references inside the copy point at the copies.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(null, copies);
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object copied))
                        {
                            field.SetValue(component, copied);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Only a GameObject can be destroyed in this stub, and a component passed here fails the
        /// cast, unlike Unity, where Destroy removes just that component.
        /// </summary>
        public static void Destroy(Object obj) => Scene.pendingDestroy.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        internal bool prefab;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject", GameObject parent = null)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (parent != null)
            {
                transform.parent = parent.transform;
                parent.transform.children.Add(transform);
                prefab = parent.prefab;
            }
            if (!prefab)
            {
                Scene.objects.Add(this);
            }
        }

        // A prefab lives outside the scene: it is only copied.
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name) { prefab = true };
            Scene.objects.Remove(prefab);
            return prefab;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag that is not defined gives null or an empty array in this stub, unlike Unity, which
        /// throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        internal GameObject Copy(GameObject parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name, parent) { tag = tag, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy, copies);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        internal Component Clone()
        {
            var clone = (Component)MemberwiseClone();
            if (clone is MonoBehaviour behaviour)
            {
                behaviour.started = false;
            }
            return clone;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;
        public Transform parent { get; internal set; }
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Only the parent's position is added here; Unity also applies the parent's rotation
            // and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Always straight up in this stub, whatever the rotation, unlike Unity's transform.up.
        /// </summary>
        public Vector3 up => new Vector3(0, 1, 0);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Scene.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => coroutine.done = true;

        // The engine finds a script's messages by name, private ones included.
        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private double resumeAt;
        private int lastFrame = -1;

        internal void Step()
        {
            // Deactivating the object does not stop its coroutines here, unlike Unity, which stops
            // them when the GameObject is deactivated.
            done |= owner.destroyed;
            if (done || lastFrame == Scene.frame || Time.now < resumeAt)
            {
                return;
            }
            lastFrame = Scene.frame;
            done = !routine.MoveNext();
            resumeAt = routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // The host's loop: one call of Frame is one frame of the engine.
    public static class Scene
    {
        public const float frameTime = 0.02f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static float fixedTimeLeft;
        internal static int frame;

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            touching.Clear();
            fixedTimeLeft = 0;
            Time.now = 0;
            Time.timeScale = 1;
            Input.heldTouch = null;
            Debug.lines.Clear();
            AudioSource.played.Clear();
        }

        public static void Run(float seconds)
        {
            for (float elapsed = 0; elapsed < seconds - frameTime / 2; elapsed += frameTime)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            StartNewBehaviours();
            for (fixedTimeLeft += Time.deltaTime; fixedTimeLeft > Time.fixedDeltaTime / 2; fixedTimeLeft -= Time.fixedDeltaTime)
            {
                Send("FixedUpdate");
                PhysicsStep();
            }
            StartNewBehaviours();
            Send("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (GameObject dead in pendingDestroy.ToArray())
            {
                Remove(dead);
            }
            pendingDestroy.Clear();
        }

        private static IEnumerable<T> Live<T>() => objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>());
        private static IEnumerable<MonoBehaviour> Enabled() => Live<MonoBehaviour>().Where(b => b.enabled);

        /// <summary>
        /// This stub sends only Start, FixedUpdate, Update and the trigger messages; Unity also
        /// sends Awake, OnEnable, OnDisable and OnDestroy.
        /// </summary>
        private static void StartNewBehaviours()
        {
            foreach (MonoBehaviour behaviour in Enabled().Where(b => !b.started).ToArray())
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Enabled())
            {
                behaviour.Send(message);
            }
        }

        private static void PhysicsStep()
        {
            foreach (Rigidbody2D body in Live<Rigidbody2D>())
            {
                // Bodies move only by their velocity here; a Unity Rigidbody2D is dynamic by
                // default and also falls under gravity.
                body.position += body.velocity * Time.fixedDeltaTime;
            }
            BoxCollider2D[] colliders = Live<BoxCollider2D>().ToArray();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    // Any overlap with a Rigidbody2D on either side raises trigger messages here;
                    // Unity raises them only when one of the two colliders is a trigger and sends
                    // collision messages otherwise.
                    if (colliders[i].Overlaps(colliders[j])
                        && (colliders[i].GetComponent<Rigidbody2D>() != null || colliders[j].GetComponent<Rigidbody2D>() != null))
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in now.Except(touching))
            {
                Trigger(a, b, "OnTriggerEnter2D");
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in touching.Except(now))
            {
                Trigger(a, b, "OnTriggerExit2D");
            }
            touching = now;
        }

        private static void Trigger(BoxCollider2D a, BoxCollider2D b, string message)
        {
            if (a.destroyed || b.destroyed)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in a.GetComponents<MonoBehaviour>())
            {
                behaviour.Send(message, b);
            }
            foreach (MonoBehaviour behaviour in b.GetComponents<MonoBehaviour>())
            {
                behaviour.Send(message, a);
            }
        }

        private static void Remove(GameObject dead)
        {
            dead.destroyed = true;
            dead.components.ForEach(c => c.destroyed = true);
            objects.Remove(dead);
            dead.transform.children.ForEach(child => Remove(child.gameObject));
        }
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(BoxCollider2D other)
        {
            Vector3 distance = transform.position - other.transform.position;
            return Mathf.Abs(distance.x) * 2 < size.x * transform.localScale.x + other.size.x * other.transform.localScale.x
                && Mathf.Abs(distance.y) * 2 < size.y * transform.localScale.y + other.size.y * other.transform.localScale.y;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float height = 2 * orthographicSize;
            float width = height * Screen.width / Screen.height;
            return new Vector3(transform.position.x + (point.x / Screen.width - 0.5f) * width,
                transform.position.y + (point.y / Screen.height - 0.5f) * height, point.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed, settable 1080 by 1920 in this stub, unlike Unity, where these are the display's
        /// read-only size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        // The finger the host holds on the screen, if any.
        public static Touch? heldTouch;
        public static int touchCount => heldTouch == null ? 0 : 1;
        public static Touch GetTouch(int index) => heldTouch.Value;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + (max - min) * random.Next(1000001) / 1000000f;
    }

    // Kept in a file between launches when the host names one, as on a device.
    public static class PlayerPrefs
    {
        public static string file;
        private static Dictionary<string, string> prefs;

        private static Dictionary<string, string> Prefs => prefs ??= file != null && File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;
        public static string GetString(string key) => Prefs.TryGetValue(key, out string value) ? value : "";
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            if (file != null)
            {
                File.WriteAllLines(file, Prefs.Select(pair => pair.Key + "=" + pair.Value));
            }
        }

        public static void DeleteAll() => prefs = new Dictionary<string, string>();
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        public float volume = 1;
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true here until Pause, unlike Unity, where it turns false once a
            // non-looping clip ends.
            isPlaying = true;
            played.Add(clip?.name);
        }

        public void Pause() => isPlaying = false;
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Vibrate");
    }

    public static class Debug
    {
        public static readonly List<string> lines = new List<string>();
        /// <summary>
        /// A null message throws here, while Unity logs it as Null.
        /// </summary>
        public static void Log(object message) => lines.Add(message.ToString());
    }

    public static class Mathf
    {
        public static float Abs(float value) => Math.Abs(value);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }

        public override string ToString() => $"({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b + a * -1) * Math.Clamp(t, 0, 1);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
