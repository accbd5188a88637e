// Stands in for the Unity engine: objects, components, messages, the frame, input and time. Not Unity's
// code; a plain host written from what src/, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host's part: the scene's objects and the frame that Unity's player loop runs.
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();

        // One frame of Time.deltaTime; inactive objects get nothing.
        public static void Frame()
        {
            Run("FixedUpdate");
            Physics2D.Simulate();
            Run("Update");
            foreach (ParticleSystem particles in Active<ParticleSystem>()) {
                particles.Age();
            }
            Run("LateUpdate");
        }

        internal static IEnumerable<T> Active<T>() => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>());

        // Start comes once before a script's first frame, also for an object shown later.
        static void Run(string message)
        {
            foreach (MonoBehaviour script in Active<MonoBehaviour>()) {
                if (!script.started) {
                    script.started = true;
                    Call(script, "Start");
                }
                Call(script, message);
            }
        }

        // Messages reach a script's methods by name, private ones too, as in Unity.
        internal static void Call(MonoBehaviour script, string message, params object[] args)
        {
            script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);
        }
    }

    public class GameObject
    {
        public int layer;
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;

        internal void SendMessage(string message, object argument)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>()) {
                Engine.Call(script, message, argument);
            }
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;

        public void Translate(Vector3 translation) => position += translation;

        public void Rotate(float xAngle, float yAngle, float zAngle) => eulerAngles += new Vector3(xAngle, yAngle, zAngle);
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => flags[name] = value;

        public bool GetBool(string name) => flags.TryGetValue(name, out bool value) && value;
    }

    // The keyboard's stand-in: the host sets each axis, and an axis not set reads 0.
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public static class Time
    {
        public const float deltaTime = 0.02f, fixedDeltaTime = deltaTime;
    }

    public struct LayerMask
    {
        // The stand-in of Unity's layer settings: the host names a layer at its number.
        public static readonly string[] layerNames = new string[32];
        int value;

        public static int GetMask(params string[] names) =>
            names.Select(name => Array.IndexOf(layerNames, name)).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;

        public static float Cos(float f) => MathF.Cos(f);

        public static float Abs(float f) => MathF.Abs(f);

        public static float Sign(float f) => f >= 0 ? 1 : -1;
    }

    public struct Color
    {
        public float a;
    }
}
