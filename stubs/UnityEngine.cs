// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the members
// the game's scripts call, plus Engine, the frame loop that the console start drives. Time is simulated, and
// the renderer is text: Text and Image changes, sounds, logs and scene loads are printed as they happen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return original.Copy(parent);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            // Only a GameObject can be passed here: a component throws InvalidCastException in
            // this stub, where Unity removes just that component.
            Engine.destroys.Add(((GameObject)obj, Time.time + t));
        }

        public static T FindObjectOfType<T>()
        {
            return Engine.Active().SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // This only sets the flag: OnEnable waits for the next Frame and OnDisable is never
            // called, while Unity calls both at once.
            active = value;
        }

        public static GameObject Find(string name)
        {
            return Engine.Active().FirstOrDefault(o => o.name == name);
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { active = active };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.SetParent(parent);
            foreach (Component component in components.Where(c => c != transform))
            {
                copy.Attach((Component)component.Clone());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();
        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Local position and scale are kept unchanged here; Unity's SetParent(parent) keeps the
        /// world position instead, changing the local values.
        /// </summary>
        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool wasActive;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(this, routine);
        }

        /// <summary>
        /// Only OnEnable, Start and Update are ever called through this; Unity also calls Awake,
        /// OnDisable, LateUpdate and OnDestroy.
        /// </summary>
        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any camera in the scene counts here; Unity returns only an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// Every frame advances time by exactly 0.02 seconds; Unity's deltaTime varies with the
        /// frame rate.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        public static int Range(int min, int max)
        {
            return source.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        // Set by the start when the user types a key; GetKeyDown sees it in the next frame.
        public static KeyCode? typed;
        internal static KeyCode? down;

        public static bool GetKeyDown(KeyCode key)
        {
            return down == key;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string identifier = "com.example.blackjack";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.quit = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("open: " + url);
        }
    }

    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            return Values.GetValueOrDefault(key);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }
    }

    public static class Resources
    {
        // Assets are blank: a name and no pixels or sound.
        public static T Load<T>(string path) where T : Object, new()
        {
            // Every path gives a new blank asset in this stub; Unity returns null for a path with
            // no asset.
            return new T { name = Path.GetFileName(path) };
        }

        // One T from each JSON file in Resources/path, its public fields filled by name; a field of an
        // asset type gets a blank asset of the name given.
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            List<T> assets = new List<T>();
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path), "*.json").Order())
            {
                T asset = new T { name = Path.GetFileNameWithoutExtension(file) };
                foreach (JsonProperty property in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                {
                    FieldInfo field = typeof(T).GetField(property.Name);
                    bool isAsset = typeof(Object).IsAssignableFrom(field.FieldType);
                    object value = isAsset ? Activator.CreateInstance(field.FieldType) : property.Value.Deserialize(field.FieldType);
                    if (isAsset)
                    {
                        ((Object)value).name = property.Value.GetString();
                    }
                    field.SetValue(asset, value);
                }
                assets.Add(asset);
            }
            return assets.ToArray();
        }
    }

    /// <summary>
    /// The frame loop: Update, then coroutines, then delayed destroys and a scene load at the end of the
    /// frame. The start registers a builder for each scene and runs frames.
    /// </summary>
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static bool quit;
        internal static string sceneToLoad;
        internal static List<(GameObject obj, float time)> destroys = new List<(GameObject, float)>();
        static List<(MonoBehaviour owner, IEnumerator body, float wake)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

        internal static List<GameObject> Active()
        {
            return objects.Where(o => o.activeInHierarchy).ToList();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        public static bool Waiting => sceneToLoad != null || routines.Count > 0 || destroys.Count > 0
            || Behaviours().Any(b => !b.started && b.gameObject.activeInHierarchy);

        // Runs a coroutine to its next yield; it waits the seconds of a WaitForSeconds, else one frame.
        internal static void Step(MonoBehaviour owner, IEnumerator body)
        {
            if (body.MoveNext())
            {
                // A yielded IEnumerator waits one frame here; Unity runs such a nested coroutine
                // to its end first.
                routines.Add((owner, body, Time.time + (body.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        // Takes the object and its children out of the scene.
        public static void Remove(GameObject obj)
        {
            obj.transform.SetParent(null);
            Forget(obj);
        }

        static void Forget(GameObject obj)
        {
            objects.Remove(obj);
            foreach (Transform child in obj.transform.children)
            {
                Forget(child.gameObject);
            }
        }

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            Input.down = Input.typed;
            Input.typed = null;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                bool active = objects.Contains(behaviour.gameObject) && behaviour.gameObject.activeInHierarchy;
                if (active && !behaviour.wasActive)
                {
                    behaviour.Call("OnEnable");
                }
                behaviour.wasActive = active;
                if (!active)
                {
                    continue;
                }
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call("Update");
            }
            foreach (var routine in routines.ToList())
            {
                // Coroutines stop here only when their owner leaves the scene; Unity also stops
                // them when the object is deactivated.
                if (!objects.Contains(routine.owner.gameObject))
                {
                    routines.Remove(routine);
                }
                else if (Time.time >= routine.wake)
                {
                    routines.Remove(routine);
                    Step(routine.owner, routine.body);
                }
            }
            foreach (var destroy in destroys.Where(d => Time.time >= d.time).ToList())
            {
                destroys.Remove(destroy);
                Remove(destroy.obj);
            }
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                objects.Clear();
                routines.Clear();
                destroys.Clear();
                Console.WriteLine("scene: " + scene);
                scenes[scene]();
            }
        }

        // Runs frames until nothing waits: a coroutine, a delayed destroy, a scene load or a Start.
        public static void Run()
        {
            do
            {
                Frame();
            }
            while (!quit && Waiting);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        Sprite shown;
        public Color color = new Color(1, 1, 1, 1);

        public Sprite sprite
        {
            get => shown;
            set
            {
                if (value != shown)
                {
                    Console.WriteLine(name + ": " + value?.name);
                }
                shown = value;
            }
        }
    }

    public class Text : Behaviour
    {
        string shown = "";

        public string text
        {
            get => shown;
            set
            {
                if (value != shown)
                {
                    Console.WriteLine(name + ": " + value);
                }
                shown = value;
            }
        }
    }

    public class InputField : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }
    }
}
