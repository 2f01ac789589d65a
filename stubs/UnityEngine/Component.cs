// Stand-in for part of the Unity engine: Component, Behaviour, MonoBehaviour and Transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

        public T GetComponentInParent<T>() where T : Component { return gameObject.GetComponentInParent<T>(); }

        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Here enabled is a plain field, so setting it triggers nothing, unlike Unity's property,
        /// which sends OnEnable and OnDisable.
        /// </summary>
        public bool enabled = true;
        internal bool started;
    }

    /// <summary>Its messages (Start, Update, LateUpdate, triggers, invokes) are sent by Engine.</summary>
    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) { Engine.Schedule(this, methodName, time, 0); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Schedule(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this)); }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == methodName);
        }
    }

    /// <summary>Keeps its pose relative to its parent, so children follow the parent.</summary>
    public class Transform : Component
    {
        /// <summary>
        /// These are internal fields here, whereas Unity exposes localPosition and localRotation as
        /// public properties.
        /// </summary>
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                if ((object)parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if ((object)value != null) value.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            // The parent's scale is ignored in this stub, unlike Unity, where a child's world
            // position also scales with its parent.
            get { return (object)parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return (object)parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
    }
}
