// Stand-in for the Unity engine: only the members that the scripts in src/ call, and a frame loop (Player)
// in Unity's order. There is no renderer: the console is the screen, a line for each text set and for each
// object shown or hidden.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class GameObject
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        readonly GameObject parent;
        public readonly string name;
        public readonly Transform transform = new Transform();
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy => activeSelf && (parent == null || parent.activeInHierarchy);

        public GameObject(string name, GameObject parent = null, bool active = true)
        {
            this.name = name;
            this.parent = parent;
            activeSelf = active;
            scene.Add(this);
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            // Unlike Unity, where AddComponent on an active object sends Awake and OnEnable at
            // once, this stub sends nothing here. Awake and OnEnable come only from Player.Run or
            // a later SetActive.
            T behaviour = new T { gameObject = this };
            behaviours.Add(behaviour);
            return behaviour;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Console.WriteLine(name + (value ? ": shown" : ": hidden"));
            if (Player.loaded) Activate(value);
        }

        /// <summary>
        /// Sends OnEnable or OnDisable only to this object's own scripts, whatever its parent's
        /// state. Unity also reaches active children and skips an object whose parent is inactive.
        /// </summary>
        internal void Activate(bool value)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (value && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Send("Awake");
                }
                behaviour.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Transform
    {
        // Nothing is drawn, so a rotation changes nothing that can be seen.
        public void Rotate(float x, float y, float z) { }
    }

    public class MonoBehaviour
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            Player.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine) => Player.coroutines.RemoveAll(c => c.routine == routine);

        /// <summary>
        /// Only takes the object out of the scene list, sending no OnDisable or OnDestroy, unlike
        /// Unity.
        /// </summary>
        public static void Destroy(GameObject gameObject) => GameObject.scene.Remove(gameObject);

        internal void Send(string message)
        {
            try
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class Coroutine
    {
        internal readonly IEnumerator routine;
        internal DateTime wake;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    Player.coroutines.Remove(this);
                    return;
                }
                // Every yield other than WaitForSeconds resumes on the next frame. Yielding
                // another Coroutine does not wait for it to finish, unlike Unity.
                wake = routine.Current is WaitForSeconds wait ? DateTime.Now.AddSeconds(wait.seconds) : DateTime.MinValue;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                Player.coroutines.Remove(this);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // The player's part, not a Unity API: loads the scene built in code and runs its frames until Quit.
    public static class Player
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loaded;

        /// <summary>
        /// Chooses objects by activeSelf alone, so a script under a hidden parent still gets Start
        /// and Update, unlike Unity, which runs only objects active in the hierarchy.
        /// </summary>
        static MonoBehaviour[] Active() => GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.behaviours).ToArray();

        // input runs at the start of every frame, for the taps of the frame.
        public static void Run(Action input)
        {
            loaded = true;
            foreach (GameObject gameObject in GameObject.scene.ToArray())
                if (gameObject.activeSelf) gameObject.Activate(true);
            DateTime last = DateTime.Now;
            while (!Application.quitting)
            {
                Thread.Sleep(16);
                DateTime now = DateTime.Now;
                Time.deltaTime = (float)(now - last).TotalSeconds;
                last = now;
                try
                {
                    input();
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
                foreach (MonoBehaviour behaviour in Active().Where(b => !b.started))
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                foreach (MonoBehaviour behaviour in Active()) behaviour.Send("Update");
                foreach (Coroutine coroutine in coroutines.ToArray())
                    if (now >= coroutine.wake && coroutines.Contains(coroutine)) coroutine.Step();
                Input.keysDown.Clear();
            }
            foreach (MonoBehaviour behaviour in GameObject.scene.SelectMany(g => g.behaviours).ToArray()) behaviour.Send("OnApplicationQuit");
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class Application
    {
        internal static bool quitting;
        public static bool runInBackground { get; set; }
        // Set by the start to a folder of this machine laid out as the device's.
        public static string persistentDataPath { get; set; }
        public static void Quit() => quitting = true;
    }

    public class TextAsset
    {
        public byte[] bytes { get; }
        public TextAsset(byte[] bytes) => this.bytes = bytes;
    }

    // Finds <path>.bytes under the output's Resources folder.
    public static class Resources
    {
        public static T Load<T>(string path) where T : class
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
            // Only TextAssets are made: any other T gives null, unlike Unity, which loads assets
            // of many types.
            return File.Exists(file) ? new TextAsset(File.ReadAllBytes(file)) as T : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode
    {
        Return = 13,
        KeypadEnter = 271
    }

    public static class Input
    {
        // The keys down in this frame; the start adds to it, the frame loop clears it.
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    // No Android here: each call is written to the console, and an object that a call returns is named after it.
    public class AndroidJavaObject
    {
        protected readonly string name;

        public AndroidJavaObject(string name) => this.name = name;

        public void Call(string method, params object[] args) => Call<AndroidJavaObject>(method, args);

        public T Call<T>(string method, params object[] args) where T : AndroidJavaObject
            => (T)new AndroidJavaObject(Write(name + "." + method + "(" + string.Join(", ", args) + ")"));

        protected static string Write(string call)
        {
            Console.WriteLine("Android: " + call);
            return call;
        }

        public override string ToString() => name;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string field) where T : AndroidJavaObject => (T)new AndroidJavaObject(Write(name + "." + field));
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        string value = "";
        public string text
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                Console.WriteLine(gameObject.name + ": " + value);
            }
        }
    }

    public class InputField : MonoBehaviour
    {
        string value = "";
        public Text textComponent;
        public readonly UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public readonly UnityEvent<string> onEndEdit = new UnityEvent<string>();

        public string text
        {
            get => value;
            set
            {
                if (this.value == value) return;
                SetTextWithoutNotify(value);
                onValueChanged.Invoke(value);
            }
        }

        public void SetTextWithoutNotify(string input)
        {
            value = input;
            textComponent.text = input;
        }

        // The start types every key into this one field, so there is no focus to move.
        public void Select() { }
    }
}
