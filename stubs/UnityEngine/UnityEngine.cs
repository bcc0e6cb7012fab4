// Stand-in for the Unity engine, which can't run here: a plain scene of GameObjects, coroutines on a
// clock of its own, WWW over HttpClient, PlayerPrefs in a file, and a stand-in Android device.
// It holds only the members that src/ and example/ call; StandIn is its own, not Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Not Unity's API: runs the stand-in's frames and keeps what the device was asked to do.
    /// </summary>
    public static class StandIn
    {
        class Routine
        {
            public IEnumerator body;
            public long wake;
        }

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const long FrameMilliseconds = 20;
        static long now;
        static List<Routine> routines = new List<Routine>();
        static List<MonoBehaviour> starting = new List<MonoBehaviour>();
        public static List<string> OpenedURLs = new List<string>();
        public static List<string> InstalledPackages = new List<string>();
        public static List<string> StartedActivities = new List<string>();

        /// <summary>
        /// Runs frames for this many seconds of the clock: pending Starts first, then each coroutine
        /// whose wait is over.
        /// </summary>
        public static void Run(float seconds)
        {
            long end = now + (long)Math.Round(seconds * 1000);
            while (now < end)
            {
                now += FrameMilliseconds;
                foreach (MonoBehaviour behaviour in starting.ToArray())
                {
                    starting.Remove(behaviour);
                    Send(behaviour, "Start");
                }
                foreach (Routine routine in routines.ToArray())
                {
                    if (routines.Contains(routine) && routine.wake <= now)
                        Step(routine);
                }
            }
        }

        /// <summary>
        /// Forgets every coroutine, pending Start and record, for a new scene.
        /// </summary>
        public static void Reset()
        {
            routines.Clear();
            starting.Clear();
            OpenedURLs.Clear();
            InstalledPackages.Clear();
            StartedActivities.Clear();
        }

        internal static void Awaken(MonoBehaviour behaviour)
        {
            Send(behaviour, "Awake");
            starting.Add(behaviour);
        }

        internal static IEnumerator Invoke(MonoBehaviour behaviour, string methodName, object value)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, AnyInstance);
            return (IEnumerator)method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
        }

        internal static void Start(IEnumerator body)
        {
            Routine routine = new Routine { body = body };
            routines.Add(routine);
            Step(routine);
        }

        internal static void Stop(IEnumerator body)
        {
            routines.RemoveAll(routine => routine.body == body);
        }

        static void Send(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, AnyInstance);
            try
            {
                if (method != null)
                    method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // Runs a coroutine to its next yield: null or a WWW resumes on the next frame, WaitForSeconds
        // after its seconds. An exception is logged and ends that coroutine only.
        static void Step(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                {
                    routines.Remove(routine);
                    return;
                }
                WaitForSeconds wait = routine.body.Current as WaitForSeconds;
                routine.wake = now + (wait == null ? 1 : (long)Math.Round(wait.seconds * 1000));
            }
            catch (Exception e)
            {
                routines.Remove(routine);
                Debug.LogException(e);
            }
        }
    }

    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied in this stub; any other Object ends in a
            // NullReferenceException, while Unity also copies components and assets.
            return (T)(Object)(original as GameObject).Clone();
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        bool active = true;
        List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>
        /// Only the flag changes here: coroutines keep running and no component is told, unlike
        /// Unity, which stops the object's coroutines when it is deactivated.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour)
                StandIn.Awaken((MonoBehaviour)component);
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
                copy.Attach(component.Copy());
            foreach (Transform child in transform.children)
                child.gameObject.Clone().transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
        Transform parent;
        internal List<Transform> children = new List<Transform>();

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// A null parent throws a NullReferenceException in this stub, where Unity detaches the
        /// transform to the scene root.
        /// </summary>
        public void SetParent(Transform parent)
        {
            if (this.parent != null)
                this.parent.children.Remove(this);
            this.parent = parent;
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(string methodName)
        {
            StartCoroutine(methodName, null);
        }

        public void StartCoroutine(string methodName, object value)
        {
            StartCoroutine(StandIn.Invoke(this, methodName, value));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            StandIn.Start(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            StandIn.Stop(routine);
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

    public struct Vector2
    {
        /// <summary>
        /// Both arguments are dropped: this Vector2 keeps no x or y, unlike Unity's.
        /// </summary>
        public Vector2(float x, float y)
        {
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 one = new Vector3 { x = 1, y = 1, z = 1 };
    }

    public struct Rect
    {
        /// <summary>
        /// All four arguments are dropped: this Rect holds no position or size, unlike Unity's.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    /// <summary>
    /// Downloads its url at once. With UNITY_WWW_BASE set, the url's scheme, host and port are
    /// replaced by it.
    /// </summary>
    public class WWW : IDisposable
    {
        static HttpClient client = new HttpClient();
        byte[] bytes = new byte[0];
        public string error;

        /// <summary>
        /// The download runs inside the constructor and blocks until it ends, so isDone is always
        /// true, unlike Unity's WWW, which downloads in the background.
        /// </summary>
        public WWW(string url)
        {
            string root = Environment.GetEnvironmentVariable("UNITY_WWW_BASE");
            if (!string.IsNullOrEmpty(root))
                url = root.TrimEnd('/') + new Uri(url).PathAndQuery;
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result;
                if ((int)response.StatusCode >= 400)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                else
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public bool isDone
        {
            get { return true; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get
            {
                try
                {
                    return new Texture2D(ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public void Dispose()
        {
        }
    }

    public class Texture2D : Object
    {
        ImageResult image;

        internal Texture2D(ImageResult image)
        {
            this.image = image;
        }

        public int width
        {
            get { return image.Width; }
        }

        public int height
        {
            get { return image.Height; }
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(image.Data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored, and the sprite keeps only the texture.
            return new Sprite { texture = texture };
        }
    }

    public static class PlayerPrefs
    {
        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }

        static void Save(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return Load().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Save(key, value.ToString());
        }

        public static string GetString(string key)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Save(key, value);
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "Program");
        /// <summary>
        /// These are fixed empty strings in this stub, where Unity reports the build's settings.
        /// </summary>
        public static string version = "";
        public static string bundleIdentifier = "";

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            StandIn.OpenedURLs.Add(url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            // Only the type name and message are printed, without the stack trace that Unity logs.
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
        }
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// Plays nothing in this stub.
        /// </summary>
        public void Play()
        {
        }
    }

    /// <summary>
    /// The device's Java side: UnityPlayer's currentActivity, its package manager and intents.
    /// An unknown call with a result throws, as on a device.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        protected string className;
        string intent;

        protected AndroidJavaObject()
        {
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            // Only the first argument is kept, as the intent's action, and a call with no
            // arguments throws.
            intent = "action " + args[0];
        }

        public T GetStatic<T>(string fieldName)
        {
            // The field name is ignored: every call gives a new Activity object, as if
            // currentActivity had been asked for.
            return (T)(object)new AndroidJavaObject { className = "android.app.Activity" };
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (className + "." + methodName)
            {
                case "android.app.Activity.getPackageManager":
                    return (T)(object)new AndroidJavaObject { className = "android.content.pm.PackageManager" };
                case "android.content.pm.PackageManager.getLaunchIntentForPackage":
                    if (!StandIn.InstalledPackages.Contains((string)args[0]))
                        return default(T);
                    return (T)(object)new AndroidJavaObject { className = "android.content.Intent", intent = "package " + args[0] };
                case "android.content.Intent.setType":
                case "android.content.Intent.putExtra":
                    intent += " " + string.Join(" ", args);
                    return (T)(object)this;
            }
            throw Unknown(methodName);
        }

        public void Call(string methodName, params object[] args)
        {
            // The method name is ignored: every call without a result is taken as startActivity,
            // with an intent as its first argument.
            string started = ((AndroidJavaObject)args[0]).intent;
            Console.WriteLine("startActivity: " + started);
            StandIn.StartedActivities.Add(started);
        }

        public void Dispose()
        {
        }

        Exception Unknown(string name)
        {
            return new Exception("java.lang.NoSuchMethodError: " + className + " " + name);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            this.className = className;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
