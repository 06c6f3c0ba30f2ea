// Stand-in for the Unity engine (not Unity itself): the object model the scripts use, Object, GameObject,
// Component, Transform, MonoBehaviour and ScriptableObject, with Unity's lifecycle and Instantiate. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        // A destroyed object is false and == null, as in Unity.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => b is null ? !a : a is null ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj)
                Engine.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Sets the flag on any game object, child or root, with no warning; Unity keeps only root
        /// objects across loads and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).persistent = true;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Instantiate(original, parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        // Copies the hierarchy and its components; references inside the original point at the copies.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = CopyTree(original, parent, copies);
            copy.name = original.name + "(Clone)";
            foreach (var (from, to) in copies)
                if (from is not Transform and not GameObject)
                    CopyFields(from, to, copies);
            copy.AwakeTree();
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                var added = (Component)Activator.CreateInstance(component.GetType(), true);
                added.gameObject = copy;
                copy.components.Add(added);
                copies[component] = added;
            }
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, copy.transform, copies);
            return copy;
        }

        // Serialized fields only: public or [SerializeField]; events start empty, as a scene's runtime listeners do.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> copies)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked NonSerialized are still copied here, where Unity leaves
                    // them out. Plain serializable class values are shared by reference, where
                    // Unity copies them.
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null ||
                        typeof(Delegate).IsAssignableFrom(field.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType))
                        continue;
                    var value = field.GetValue(from);
                    if (value is IList list)
                    {
                        var copiedList = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list)
                            copiedList.Add(item is Object o && copies.TryGetValue(o, out var c) ? c : item);
                        value = copiedList;
                    }
                    else if (value is Object o && copies.TryGetValue(o, out var c))
                        value = c;
                    field.SetValue(to, value);
                }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool persistent, prefab;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
        internal bool inScene => !transform.root.gameObject.prefab;

        /// <summary>
        /// Matches the plain name only; Unity also accepts a path with "/" separators.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!Engine.loading)
                AwakeTree();
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.m_Type0.IsInstanceOfType))
                    AddComponent(required.m_Type0);
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (!Engine.loading)
                AwakeTree();
            return component;
        }

        // Awake runs once, when the object is first active in a scene.
        internal void AwakeTree()
        {
            if (!activeInHierarchy || !inScene)
                return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Engine.Call(behaviour, "Awake");
            }
            foreach (var child in transform.children.ToList())
                child.gameObject.AwakeTree();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform root => parent ? parent.root : this;
        Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;

        public Vector3 position
        {
            get => parent ? parent.rotation * Vector3.Scale(parent.lossyScale, localPosition) + parent.position : localPosition;
            set
            {
                if (!parent)
                {
                    localPosition = value;
                    return;
                }
                var scale = parent.lossyScale;
                localPosition = Vector3.Scale(new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z), Quaternion.Inverse(parent.rotation) * (value - parent.position));
            }
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var (oldPosition, oldRotation) = (position, rotation);
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            if (!worldPositionStays)
                return;
            // Only position and rotation are kept; Unity also changes localScale to keep the world
            // scale.
            position = oldPosition;
            rotation = oldRotation;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        // Runs the routine to its first yield at once, then resumes it on later frames.
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, steps = routine });
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Calls the constructor only; Unity also runs Awake and OnEnable on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// Only the single-type constructor exists, so a second or third required type cannot be
        /// given, unlike Unity.
        /// </summary>
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
