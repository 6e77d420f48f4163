// Stand-in for the Unity engine, with its UI, TextMeshPro, analytics and scene loading: not the engine, only the
// members that MenuManager and the example host call, so that the menu runs without Unity. Objects, the frame loop
// (Start, Update, coroutines), touches and raycasts are plain working code; nothing is drawn or heard, so graphics
// and sound are plain data, and a collider is hit by a touch at the screen point where the host shows its object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1, 1);
        public static Color Lerp(Color x, Color y, float t) => new Color(Mathf.Lerp(x.r, y.r, t), Mathf.Lerp(x.g, y.g, t), Mathf.Lerp(x.b, y.b, t), Mathf.Lerp(x.a, y.a, t));
    }

    public static class Mathf {
        /// <summary>Exactly a at t = 0 and exactly b at t = 1.</summary>
        public static float Lerp(float a, float b, float t) => a * (1 - t) + b * t;
    }

    public class HideInInspectorAttribute : Attribute { }

    public class Object {
        public virtual string name { get; set; }

        public static void DontDestroyOnLoad(Object target) { ((GameObject)target)._keptOnLoad = true; }

        public override string ToString() => name;

        /// <summary>The components of type T on active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component =>
            GameObject._all.Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject._components.OfType<T>()).ToArray();
    }

    // Assets are blank placeholders that only have a name.
    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }
    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class Mesh : Object { public Mesh(string name) { this.name = name; } }
    public class Material : Object { public Material(string name) { this.name = name; } }

    public class GameObject : Object {
        internal static readonly List<GameObject> _all = new List<GameObject>();
        internal bool _keptOnLoad;
        internal readonly List<Component> _components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components) {
            this.name = name;
            _all.Add(this);
            transform = (Transform)AddComponent(typeof(Transform));
            foreach (Type type in components) AddComponent(type);
        }

        public Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => _components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>The first active object with that name, or whose parents end the "A/B" path.</summary>
        public static GameObject Find(string name) {
            string[] names = name.Split('/');
            foreach (GameObject gameObject in _all.Where(gameObject => gameObject.activeInHierarchy)) {
                int i = names.Length - 1;
                for (Transform t = gameObject.transform; i >= 0 && t != null && t.name == names[i]; t = t.parent) i--;
                if (i < 0) return gameObject;
            }
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    /// <summary>Positions are world positions: moving a parent does not carry its children.</summary>
    public class Transform : Component {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 position;
        public Vector3 eulerAngles;

        public Transform parent {
            get => _parent;
            set { _parent?._children.Remove(this); _parent = value; value?._children.Add(this); }
        }

        public Transform GetChild(int index) => _children[index];

        /// <summary>The child with that name, or at the end of the "A/B" path of children, active or not.</summary>
        public Transform Find(string path) {
            Transform found = this;
            foreach (string part in path.Split('/')) {
                found = found._children.Find(child => child.name == part);
                if (found == null) return null;
            }
            return found;
        }
    }

    public class MonoBehaviour : Component {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
    }

    public class Coroutine { }

    public class WaitForSeconds {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public static class Time {
        public static float time { get; internal set; }
    }

    /// <summary>
    /// What the engine does each frame, for the host to call in its place: not a Unity type. Game time moves only here.
    /// </summary>
    public static class EngineLoop {
        private class Routine { public MonoBehaviour owner; public IEnumerator steps; public double resumeAt; }

        private static readonly List<Routine> _routines = new List<Routine>();
        private static double _time;

        /// <summary>Runs one frame: Start before a behaviour's first Update, Update, the coroutines due, the tweens.</summary>
        public static void RunFrame(float deltaTime) {
            _time += deltaTime;
            Time.time = (float)_time;
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(behaviour => !behaviour._started)) {
                behaviour._started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>()) Call(behaviour, "Update");
            foreach (Routine routine in _routines.ToArray())
                if (routine.owner.gameObject.activeInHierarchy && _time + 1e-6 >= routine.resumeAt) Resume(routine);
            DG.Tweening.DOTween.ManualUpdate(deltaTime);
            Input.touches = new Touch[0];
        }

        /// <summary>Ends the scene as a scene load does: its objects, their coroutines and the tweens go. With
        /// alsoKept, the objects kept by DontDestroyOnLoad go too, as when the program ends.</summary>
        public static void UnloadScene(bool alsoKept = false) {
            GameObject._all.RemoveAll(gameObject => alsoKept || !gameObject._keptOnLoad);
            _routines.RemoveAll(routine => !GameObject._all.Contains(routine.owner.gameObject));
            DG.Tweening.DOTween.KillAll();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps) {
            var routine = new Routine { owner = owner, steps = steps };
            _routines.Add(routine);
            Resume(routine);
            return new Coroutine();
        }

        private static void Resume(Routine routine) {
            if (routine.steps.MoveNext()) routine.resumeAt = _time + ((WaitForSeconds)routine.steps.Current)._seconds;
            else _routines.Remove(routine);
        }

        private static void Call(MonoBehaviour behaviour, string method) {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public enum TouchPhase { Began }

    public struct Touch {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input {
        /// <summary>The touches of the next frame, set by the host; the frame clears them when it ends.</summary>
        public static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public class Camera : Component {
        /// <summary>The camera that the host marks as main.</summary>
        public static Camera main;

        public Ray ScreenPointToRay(Vector2 position) => new Ray { origin = transform.position, screenPoint = position };
    }

    public struct Ray {
        public Vector3 origin;
        public Vector2 screenPoint;
    }

    /// <summary>Hit by a touch within Radius of its screen point.</summary>
    public class Collider : Component {
        public const float Radius = 10;
        public Vector2 screenPoint;
    }

    public struct RaycastHit {
        public Collider collider;
    }

    public static class Physics {
        /// <summary>The nearest active collider under the ray's screen point, within maxDistance of the camera.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
            hit = new RaycastHit();
            float nearest = maxDistance;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>()) {
                float dx = collider.screenPoint.x - ray.screenPoint.x, dy = collider.screenPoint.y - ray.screenPoint.y;
                float distance = Vector3.Distance(ray.origin, collider.transform.position);
                if (dx * dx + dy * dy <= Collider.Radius * Collider.Radius && distance <= nearest) {
                    nearest = distance;
                    hit.collider = collider;
                }
            }
            return hit.collider != null;
        }
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>One material: setting material sets sharedMaterial.</summary>
    public class SkinnedMeshRenderer : Component {
        public Mesh sharedMesh;
        public Material sharedMaterial;
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }

    public class ParticleSystem : Component {
        public void Play(bool withChildren) { }
    }

    public class AudioSource : Component {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        private float _startedAt;

        public bool isPlaying { get; private set; }
        /// <summary>How long the clip has played since Play.</summary>
        public float time => isPlaying ? Time.time - _startedAt : 0;

        public void Play() {
            isPlaying = true;
            _startedAt = Time.time;
        }

        public void PlayOneShot(AudioClip clip) { }
    }

    public static class AudioListener {
        public static float volume = 1;
    }

    public static class Application {
        public static int targetFrameRate = -1;
    }

    public enum ShadowProjection { CloseFit, StableFit }

    public static class QualitySettings {
        private static int _level = 2;

        public static ShadowProjection shadowProjection;
        public static readonly string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) { _level = index; }
    }

    /// <summary>Saved values, kept in memory for as long as the program runs.</summary>
    public static class PlayerPrefs {
        private static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public static int GetInt(string key) => _ints.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) { _ints[key] = value; }
        public static void DeleteAll() { _ints.Clear(); }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Component {
        public Color color = Color.white;
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class Image : Graphic { }
}

namespace TMPro {
    public class TextMeshPro : UnityEngine.UI.Graphic {
        public string text = "";
    }
}

namespace UnityEngine.Analytics {
    /// <summary>Prints each event and keeps the last one; nothing is sent.</summary>
    public static class Analytics {
        public static string lastEventName;
        public static IDictionary<string, object> lastEventData;

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            lastEventName = customEventName;
            lastEventData = eventData;
            Console.WriteLine("analytics event: " + customEventName + " {" + string.Join(", ", eventData.Select(pair => pair.Key + ": " + pair.Value)) + "}");
        }
    }
}

namespace UnityEngine.SceneManagement {
    /// <summary>Prints and keeps the name of the scene asked for; the level scenes are not written.</summary>
    public static class SceneManager {
        public static string loadedScene;

        public static void LoadScene(string sceneName) {
            loadedScene = sceneName;
            Console.WriteLine("scene loaded: " + sceneName);
        }
    }
}

namespace UnityEngine.SocialPlatforms { }
