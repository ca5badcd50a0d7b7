// Stand-in for the Unity engine, written for this project: objects, components, scripts and
// transforms. Engine.cs holds the scene and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool goneA = a is null || a.destroyed, goneB = b is null || b.destroyed;
            return goneA || goneB ? goneA && goneB : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        // Copies the object with its children and components; the copy starts unstarted.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Copy(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        // Takes place at the end of the frame.
        public static void Destroy(Object o)
        {
            if (!(o is null)) { Engine.doomed.Add(o); }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject g in Engine.objects.ToArray())
            {
                T t = g.activeInHierarchy ? g.GetComponent<T>() : null;
                if (t != null) { return t; }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        // The object joins the scene at once.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            foreach (Type t in components) { AddComponent(t); }
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // A Transform kind (RectTransform) takes the place of the Transform.
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            // Like the engine's serializer, a script's strings and arrays start empty, not null.
            foreach (FieldInfo f in c is MonoBehaviour ? type.GetFields(BindingFlags.Public | BindingFlags.Instance) : new FieldInfo[0])
            {
                if (f.GetValue(c) != null) { continue; }
                if (f.FieldType == typeof(string)) { f.SetValue(c, ""); }
                if (f.FieldType.IsArray) { f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0)); }
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) { return t; }
            }
            return default(T);
        }

        // This object and its active children.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) { found.Add(t); }
            }
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf) { found.AddRange(child.gameObject.GetComponentsInChildren<T>()); }
            }
            return found.ToArray();
        }

        /// <summary>
        /// A tag no active object carries, even one never defined, gives null here. Unity throws
        /// for a tag missing from its tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Routine> routines = new List<Routine>();

        // Runs to the first yield at once; Engine.Step resumes it.
        public void StartCoroutine(IEnumerator routine)
        {
            // Nothing is returned, unlike Unity's StartCoroutine, which returns a Coroutine that
            // another routine can yield on.
            Routine r = new Routine { steps = routine };
            if (r.Advance()) { routines.Add(r); }
        }

        public void StopAllCoroutines() { routines.Clear(); }
    }

    internal class Routine
    {
        public IEnumerator steps;
        public int frame;
        public double until;

        // A yield waits for the next frame, and a WaitForSeconds also for that much scaled time.
        public bool Advance()
        {
            if (!steps.MoveNext()) { return false; }
            frame = Engine.frame;
            // Any other yielded value, including a nested IEnumerator, waits one frame only. Unity
            // runs a yielded IEnumerator to its end before resuming.
            until = Time.now + (steps.Current is WaitForSeconds w ? w.seconds : 0f);
            return true;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        // The world position is the parent's, plus its rotation applied to its scale times
        // localPosition, so a parent with a negative x scale mirrors its children.
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        // Setting it keeps the world position and rotation.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (ReferenceEquals(value, parentTransform)) { return; }
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null) { parentTransform.children.Remove(this); }
                parentTransform = value;
                if (value != null) { value.children.Add(this); }
                position = p;
                rotation = r;
            }
        }

        internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), new Vector3(1f / s.x, 1f / s.y, 1f / s.z));
        }

        // A direct child by name.
        public Transform Find(string name) { return children.Find(c => c.gameObject.name == name); }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Starts at zero here; Unity's default pivot is the centre, (0.5, 0.5).
        /// </summary>
        public Vector2 pivot;
    }
}
