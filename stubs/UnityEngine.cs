// Stand-in for the Unity engine: only the members that the mod, its example and its tests call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        public Transform parent { get; private set; }

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform newParent)
        {
            (parent?.Children ?? SceneManager.Roots).Remove(this);
            parent = newParent;
            (parent?.Children ?? SceneManager.Roots).Add(this);
        }
    }

    public class GameObject
    {
        readonly List<Component> Components = new List<Component>();
        public string name;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Unity's GameObject constructor takes component types, not a parent; this one also
        /// attaches the new object under parent or at the scene root.
        /// </summary>
        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            transform.SetParent(parent);
        }

        /// <summary>
        /// SetActive here only sets the flag; Unity also runs OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        // Walks the path by name from the scene's root objects.
        public static GameObject Find(string path)
        {
            Transform found = null;
            foreach (string name in path.Split('/'))
            {
                // Unlike Unity's GameObject.Find, inactive objects are found too.
                found = (found?.Children ?? SceneManager.Roots).FirstOrDefault(child => child.gameObject.name == name);
                if (found == null)
                {
                    return null;
                }
            }
            return found.gameObject;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public enum KeyCode
    {
        P = 112
    }

    public static class Input
    {
        // Marked by the host for the current frame.
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly List<Transform> Roots = new List<Transform>();

        // Drops the scene before; the host then builds the new scene's objects.
        public static void LoadScene(string sceneName) => Roots.Clear();
    }
}
