// A plain stand-in for the Unity engine: only the members that the scripts in src/ call, and the few
// that the example needs to play the engine's part (setting a frame's input and time, stepping bodies).
// No rendering and no physics beyond pushing a body by its force.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    }

    /// <summary>
    /// Carried as it is; nothing here rotates
    /// </summary>
    public record struct Quaternion(float x, float y, float z, float w);

    public record struct Color(float r, float g, float b);

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 up => new Vector3(0, 1, 0);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    public class GameObject
    {
        private readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform = new Transform();
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component { }

    public class Material
    {
        public string name;
        public Color color = new Color(1, 1, 1);

        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        private Material assigned;
        private bool ownCopy;

        /// <summary>
        /// Reading it gives this renderer its own copy of the material assigned to it, as the engine does,
        /// so a change to it leaves the shared material alone
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownCopy) { assigned = new Material(assigned); ownCopy = true; }
                return assigned;
            }
            set { assigned = value; ownCopy = false; }
        }

        public Material sharedMaterial => assigned;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public void AddForce(Vector3 force) => velocity += force * (Time.deltaTime / mass);
        public void AddTorque(Vector3 torque) => angularVelocity += torque * (Time.deltaTime / mass);

        /// <summary>
        /// The host's physics step: moves the body by its velocity over one frame
        /// </summary>
        public void Step() => transform.position += velocity * Time.deltaTime;
    }

    /// <summary>
    /// No art ships with the scripts, so each resource loads as a blank placeholder material of that name
    /// </summary>
    public static class Resources
    {
        public static object Load(string path) => new Material(path);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Input
    {
        private static HashSet<string> held = new HashSet<string>();
        private static HashSet<string> last = new HashSet<string>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// Set by the host once a frame: the buttons held and where each axis stands
        /// </summary>
        public static void SetFrame(IEnumerable<string> buttons, Dictionary<string, float> axisValues)
        {
            last = held;
            held = new HashSet<string>(buttons);
            axes = axisValues;
        }

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !last.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !held.Contains(buttonName) && last.Contains(buttonName);
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }
}
