// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform), written for FlipChart's scripts: GameObjects in a hierarchy
// with components, woken and updated by UnityEngine.LowLevel.PlayerLoop. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.LowLevel;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        // Clones the hierarchy with its serialized fields; references inside it point at the clone's own objects.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Behaviour from)
                    ((Behaviour)pair.Value).CopySerializedFields(from, map);
            copy.transform.SetParent(parent, worldPositionStays);
            return (T)map[original];
        }

        // Takes the object out of the hierarchy at once.
        public static void Destroy(Object obj)
        {
            // Unity defers destruction to the end of the frame and sends OnDisable and OnDestroy
            // to the destroyed behaviours. This stub sends neither message, so a destroyed
            // behaviour never sees OnDisable.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.Detach();
                gameObject.MarkDestroyed();
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
        }

        /// <summary>
        /// Does nothing here, while Unity moves the root object into a scene that survives scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.roots.SelectMany(r => r.gameObject.GetComponentsInChildren<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name) : this(name, true)
        {
        }

        GameObject(string name, bool isRoot)
        {
            this.name = name;
            // Unity gives a new GameObject a plain Transform. Here it is always a RectTransform,
            // kept at index 0 of components, where transform reads it.
            components.Add(new RectTransform { owner = this });
            if (isRoot)
                transform.SetParent(null);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : transform.isRoot);

        public static GameObject Find(string name)
        {
            foreach (var root in PlayerLoop.roots.ToList())
            {
                var found = root.gameObject.activeInHierarchy ? root.gameObject.FindActive(name) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        // Below an active object, an object is active in the hierarchy when it is active itself.
        GameObject FindActive(string name)
        {
            if (this.name == name)
                return this;
            return transform.children.Where(c => c.gameObject.active).Select(c => c.gameObject.FindActive(name)).FirstOrDefault(g => g != null);
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            ActivationChanged(wasActive);
        }

        internal void ActivationChanged(bool wasActive)
        {
            if (wasActive && !activeInHierarchy)
                Sleep();
            else if (!wasActive && activeInHierarchy)
                Wake();
        }

        // Awake and OnEnable, as when an object is activated.
        void Wake()
        {
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
            {
                if (!activeInHierarchy)
                    return;
                behaviour.Wake();
            }
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf && activeInHierarchy)
                    child.gameObject.Wake();
        }

        void Sleep()
        {
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
                if (behaviour.enabled && behaviour.awoken)
                    PlayerLoop.Send(behaviour, "OnDisable");
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf)
                    child.gameObject.Sleep();
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (var component in components)
                component.destroyed = true;
            foreach (var child in transform.children)
                child.gameObject.MarkDestroyed();
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, false) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            transform.CopyLayoutTo(copy.transform);
            foreach (var component in components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.owner = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in transform.children)
                child.gameObject.CloneTree(map).transform.Attach(copy.transform);
            return copy;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.owner = this;
            components.Add(component);
            if (activeInHierarchy && component is Behaviour behaviour)
                behaviour.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // Over active objects only, in hierarchy order, as Unity does.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy)
                Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children)
                if (child.gameObject.active)
                    child.gameObject.Collect(found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found)
                    return found;
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (gameObject.activeInHierarchy)
                    PlayerLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                PlayerLoop.Send(this, "Awake");
            }
            if (isEnabled && gameObject.activeInHierarchy)
                PlayerLoop.Send(this, "OnEnable");
        }

        // Serialized fields are the public ones and those marked [SerializeField]; list fields get lists of their own.
        internal void CopySerializedFields(Behaviour from, Dictionary<Object, Object> map)
        {
            isEnabled = from.isEnabled;
            for (var type = GetType(); type != typeof(Behaviour); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        field.SetValue(this, Remap(field.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out var copy))
                return copy;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    newList.Add(Remap(item, map));
                return newList;
            }
            return value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal bool isRoot;

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; }

        // Positions are translations: a child's position is its parent's plus its own.
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        List<Transform> Siblings => parentTransform != null ? parentTransform.children : PlayerLoop.roots;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            Detach();
            if (newParent != null)
                Attach(newParent);
            else
            {
                isRoot = true;
                PlayerLoop.roots.Add(this);
            }
            if (worldPositionStays)
                position = world;
            gameObject.ActivationChanged(wasActive);
        }

        internal void Attach(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        internal void Detach()
        {
            if (parentTransform != null || isRoot)
                Siblings.Remove(this);
            parentTransform = null;
            isRoot = false;
        }

        // By name or path, inactive children included.
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (var part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null)
                    return null;
            }
            return found;
        }

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            var siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        /// <summary>
        /// Only translates here, while Unity's TransformPoint and InverseTransformPoint also apply
        /// rotation and scale. For a transform at (10, 5, 0), the point (1, 2, 0) maps to (11, 7,
        /// 0) and back.
        /// </summary>
        public Vector3 TransformPoint(float x, float y, float z) => position + new Vector3(x, y, z);

        public Vector3 InverseTransformPoint(Vector3 point) => point - position;

        internal virtual void CopyLayoutTo(Transform copy)
        {
            copy.localPosition = localPosition;
            copy.rotation = rotation;
        }
    }

    // Every GameObject here is a UI object, so its transform is a RectTransform.
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 size;

        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }

        public Vector2 anchoredPosition
        {
            // Here it is just localPosition, and setting it resets z to 0. In Unity it is measured
            // from the anchors' reference point, and the setter keeps z.
            get { return localPosition; }
            set { localPosition = value; }
        }

        /// <summary>
        /// Unlike Unity, the pivot is always the centre and the anchors are ignored. A size of
        /// (100, 40) gives x -50, y -20, width 100 and height 40.
        /// </summary>
        public Rect rect => new Rect(-size.x / 2, -size.y / 2, size.x, size.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            if (axis == Axis.Horizontal)
                size.x = value;
            else
                size.y = value;
        }

        internal override void CopyLayoutTo(Transform copy)
        {
            base.CopyLayoutTo(copy);
            var rectCopy = (RectTransform)copy;
            rectCopy.size = size;
            rectCopy.anchorMin = anchorMin;
            rectCopy.anchorMax = anchorMax;
        }
    }
}
