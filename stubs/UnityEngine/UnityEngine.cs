// Stand-in for the Unity engine, which is not rebuilt here: only the types and members the scripts
// call, with the engine rules they rest on (Awake, OnEnable, Start, OnDisable; coroutines and waits
// on a clock that frames move) and Engine.Frame, the frame that the host drives. It prints what a
// person would see: objects shown and hidden, texts, logs, and each call into Android.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts even on an inactive object, unlike Unity, which logs an error and does not start
        /// it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(routine);
        public void StopCoroutine(Coroutine routine) => routine.done = true;
        public void StopCoroutine(IEnumerator routine) => Engine.routines.FindAll(c => c.routine == routine).ForEach(c => c.done = true);

        /// <summary>
        /// An exception from the message reaches the caller here, unlike Unity, which logs it and
        /// goes on with the next object.
        /// </summary>
        internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T GetComponent<T>() where T : Component => m_components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            m_components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                if (activeSelf)
                {
                    behaviour.Send("Awake");
                    behaviour.Send("OnEnable");
                }
                Engine.starts.Add(behaviour);
            }
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            Console.WriteLine($"[{name}] {(value ? "shown" : "hidden")}");
            // Coroutines of these behaviours keep running after hiding, unlike Unity, which stops
            // them when the object is deactivated.
            m_components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send(value ? "OnEnable" : "OnDisable"));
        }
    }

    public class Transform : Component
    {
        public Vector3 eulerAngles { get; private set; }
        /// <summary>
        /// Angles just add up and are never wrapped, unlike Unity, whose eulerAngles read back in
        /// the 0 to 360 range.
        /// </summary>
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal bool done;
        internal Func<bool> resume;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// Counts on the frame clock like WaitForSeconds, unlike Unity, where it waits unscaled real
    /// time and is not a WaitForSeconds.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds) { }
    }

    public static class Engine
    {
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static double clock;
        internal static bool quit;

        /// <summary>A new run of the player: no objects started, no coroutines, the clock at 0.</summary>
        public static void Reset()
        {
            routines.Clear();
            starts.Clear();
            clock = 0;
            quit = false;
        }

        /// <summary>One frame: pending Starts, then each coroutine whose wait is over. False once the application quit.</summary>
        public static bool Frame()
        {
            List<MonoBehaviour> starting = starts.ToList();
            starts.Clear();
            starting.ForEach(b => b.Send("Start"));
            clock += Time.deltaTime;
            routines.ToList().ForEach(c => { if (!c.done && c.resume()) Step(c); });
            routines.RemoveAll(c => c.done);
            return !quit;
        }

        internal static Coroutine Start(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            try
            {
                coroutine.done = !coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                coroutine.done = true;
            }
            object current = coroutine.done ? null : coroutine.routine.Current;
            double until = clock + ((current as WaitForSeconds)?.seconds ?? 0);
            coroutine.resume = current is Coroutine other ? () => other.done : () => clock >= until;
        }
    }

    public static class Time
    {
        // A power of two, so that the clock adds up without rounding.
        public static float deltaTime => 1f / 64;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// Only prints, unlike Unity, which changes the screen's resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) => Console.WriteLine($"Screen {width}x{height}");
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Settable here, unlike Unity, where it is read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "data");

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class SerializeField : Attribute { }

    /// <summary>The Android OS: prints each Java call; an object result is a new object, any other the default.</summary>
    public class AndroidJavaObject
    {
        private protected string javaClass;

        private protected AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            javaClass = className;
            Java<object>("<init>", args);
        }

        public void Call(string method, params object[] args) => Java<object>(method, args);
        public T Call<T>(string method, params object[] args) => Java<T>(method, args);
        public T CallStatic<T>(string method, params object[] args) => Java<T>(method, args);
        public T GetStatic<T>(string field) => Java<T>(field);

        private T Java<T>(string member, params object[] args)
        {
            Console.WriteLine($"[Java] {javaClass}.{member}({string.Join(", ", args)})");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject { javaClass = javaClass + "." + member } : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => javaClass = className;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        private string m_text = "";

        public string text
        {
            get => m_text;
            set
            {
                m_text = value;
                Console.WriteLine($"[{gameObject.name}] {value}");
            }
        }
    }
}
