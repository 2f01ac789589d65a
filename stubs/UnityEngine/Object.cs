// Stand-in for part of the Unity engine: Object and GameObject, the things a scene holds.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>An active copy of a GameObject, named "name(Clone)", at the given pose.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = ((GameObject)original).Copy(null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.SetActive(true);
            return copy;
        }

        /// <summary>The GameObject leaves the scene at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject) Engine.doomed.Add((GameObject)obj);
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object obj) { return obj != null; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return active; } }

        internal bool activeInHierarchy
        {
            get { return active && !destroyed && ((object)transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) { active = value; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        /// <summary>Adds first what the type's RequireComponent attributes name and the object lacks.</summary>
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            // As Unity's serializer leaves a component in a scene: an unset public array is empty, not
            // null, and an unset public field of a [System.Serializable] class holds a new instance.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type fieldType = field.FieldType;
                if (field.GetValue(component) != null) continue;
                if (fieldType.IsArray) field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
                else if (fieldType.IsClass && fieldType != typeof(string) && fieldType.IsDefined(typeof(SerializableAttribute), false))
                    field.SetValue(component, Activator.CreateInstance(fieldType));
            }
            components.Add(component);
            return component;
        }

        Component GetComponent(Type type)
        {
            foreach (Component component in components)
                if (type.IsInstanceOfType(component)) return component;
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = transform; (object)t != null; t = t.parentTransform)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            return Engine.scene.Find(go => go.activeInHierarchy && go.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.scene.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        /// <summary>A copy with copies of the components (fields as they are) and of the children.</summary>
        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.tag = tag;
            copy.active = active;
            copy.transform.parentTransform = parent;
            if ((object)parent != null) parent.children.Add(copy.transform);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component component in components)
            {
                if (component is Transform) continue;
                Component clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                for (Type t = component.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(clone, field.GetValue(component));
                if (component is Behaviour) ((Behaviour)clone).enabled = ((Behaviour)component).enabled;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform);
            return copy;
        }
    }
}
