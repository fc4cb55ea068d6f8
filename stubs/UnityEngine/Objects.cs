// A plain stand-in for Unity's objects, components, transforms and scene, not the engine:
// only the members that the scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null check here. Unity also treats a destroyed object as false; here a destroyed
        /// object stays true.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;

        public static GameObject Instantiate(GameObject original, Transform parent) => original.Clone(parent, original.name + "(Clone)");

        /// <summary>
        /// Takes effect at once and ignores anything but a GameObject, unlike Unity, which defers
        /// destruction to the end of the frame and also destroys components.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.Attach(null);
                foreach (var t in go.GetComponentsInChildren<Transform>(true)) SceneManager.objects.Remove(t.gameObject);
            }
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
            SceneManager.objects.Add(this);
        }

        /// <summary>
        /// Calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Runs no Awake or OnEnable on the new component, unlike Unity's AddComponent.
        /// </summary>
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // A deep copy with components and children, as Instantiate makes it.
        internal GameObject Clone(Transform parent, string cloneName)
        {
            var copy = (GameObject)MemberwiseClone();
            copy.name = cloneName;
            copy.components = new List<Component>();
            foreach (var component in components) copy.Attach(component.Copy());
            copy.transform = (Transform)copy.components[0];
            SceneManager.objects.Add(copy);
            copy.transform.Attach(parent);
            foreach (Transform child in transform) child.gameObject.Clone(copy.transform, child.gameObject.name);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // Calls the method, private too, on each component of the object, as the host calls Start and Update.
        public void SendMessage(string methodName)
        {
            // A component without the method is skipped silently, where Unity logs an error by
            // default; exceptions from the method reach the caller unwrapped.
            foreach (var component in gameObject.components.ToArray())
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                    ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object { }

    public enum Space { World, Self }

    // Scale is kept but not applied to children or bounds.
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        // Keeps the world pose.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        // Moves the transform under newParent keeping its local pose.
        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.World) rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            else localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        // Runs over a copy, so that a loop may destroy the children it meets.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal override Component Copy()
        {
            var copy = (Transform)base.Copy();
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Compares the point directly with position plus rect, using no canvas or camera, unlike
        /// Unity.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 point)
        {
            float x = point.x - rt.position.x - rt.rect.x, y = point.y - rt.position.y - rt.rect.y;
            return x >= 0 && x < rt.rect.width && y >= 0 && y < rt.rect.height;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() => SceneManager.objects.Where(o => o.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static IEnumerable<T> Components<T>() => objects.SelectMany(o => o.components.OfType<T>());

        public static Scene GetActiveScene() => new Scene();
    }
}
