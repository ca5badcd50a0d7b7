// Stand-in for the Unity engine, written for this project: the host's part, which is not engine
// API. It holds the scene and the prefabs, builds scenes by name and runs one frame at a time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // The code that builds each scene, by name.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static bool quitRequested;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static string activeScene = "";
        internal static string nextScene;
        internal static int frame;
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Empties the scene, the scene table, input, time and the stored preferences.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) { Remove(g); }
            doomed.Clear();
            touching.Clear();
            scenes.Clear();
            Input.held.Clear();
            Input.down.Clear();
            Input.axes.Clear();
            PlayerPrefs.DeleteAll();
            Time.now = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            activeScene = "";
            nextScene = null;
            quitRequested = false;
        }

        // Takes the object and its children out of the scene: it is never updated or touched,
        // only copied.
        public static void Prefab(GameObject g)
        {
            objects.Remove(g);
            foreach (Transform child in g.transform.children) { Prefab(child.gameObject); }
        }

        // A name held is down in the first frame only.
        public static void Hold(string name)
        {
            if (Input.held.Add(name)) { Input.down.Add(name); }
        }

        public static void Release(string name) { Input.held.Remove(name); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }

        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.now += Time.deltaTime;
            StartAll();
            Move();
            Touch();
            StartAll();
            // Only Start, Update and the contact messages are ever sent here. Awake, OnEnable,
            // FixedUpdate and LateUpdate never run, unlike Unity, which calls them.
            foreach (MonoBehaviour s in Scripts())
            {
                if (s.started && Live(s)) { Send(s, "Update", null); }
            }
            foreach (MonoBehaviour s in Scripts())
            {
                foreach (Routine r in s.routines.ToArray())
                {
                    if (!s.destroyed && s.routines.Contains(r) && r.frame < frame && Time.now >= r.until && !r.Advance()) { s.routines.Remove(r); }
                }
            }
            Input.down.Clear();
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                if (o is GameObject g) { Remove(g); }
                else if (o is Component c && !c.destroyed)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            if (nextScene != null)
            {
                foreach (GameObject g in objects.ToArray()) { Remove(g); }
                touching.Clear();
                activeScene = nextScene;
                nextScene = null;
                scenes[activeScene]();
            }
        }

        // Start runs before the first Update and before the first contact.
        private static void StartAll()
        {
            foreach (MonoBehaviour s in Scripts())
            {
                if (!s.started && Live(s))
                {
                    s.started = true;
                    Send(s, "Start", null);
                }
            }
        }

        private static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
            {
                if (g.activeInHierarchy) { scripts.AddRange(g.components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c)); }
            }
            return scripts;
        }

        private static bool Live(MonoBehaviour s) { return !s.destroyed && s.enabled && s.gameObject.activeInHierarchy; }

        private static void Remove(GameObject g)
        {
            // Removed scripts get no OnDisable or OnDestroy message, unlike Unity.
            if (g.destroyed) { return; }
            g.destroyed = true;
            objects.Remove(g);
            foreach (Component c in g.components) { c.destroyed = true; }
            foreach (Transform child in g.transform.children.ToArray()) { Remove(child.gameObject); }
            g.transform.parent = null;
        }

        // Gravity and velocity move each body; a solid box on a body is pushed out of solid boxes
        // with no body along the shallower axis, and its velocity into them is dropped.
        private static void Move()
        {
            // Only boxes with no body anywhere up their parent chain act as walls, so two bodies
            // pass through each other. Unity's physics also pushes bodies apart.
            List<BoxCollider2D> walls = Boxes().FindAll(b => !b.isTrigger && Body(b) == null);
            foreach (GameObject g in objects.ToArray())
            {
                Rigidbody2D rb = g.activeInHierarchy ? g.GetComponent<Rigidbody2D>() : null;
                if (rb == null) { continue; }
                Vector2 v = rb.velocity;
                v.y -= 9.81f * rb.gravityScale * Time.deltaTime;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) { v.x = 0f; }
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) { v.y = 0f; }
                g.transform.position += (Vector3)(v * Time.deltaTime);
                foreach (Component c in g.components)
                {
                    if (!(c is BoxCollider2D box) || box.isTrigger) { continue; }
                    foreach (BoxCollider2D wall in walls)
                    {
                        Bounds(box, out Vector2 a, out Vector2 ha);
                        Bounds(wall, out Vector2 b, out Vector2 hb);
                        float dx = a.x - b.x, dy = a.y - b.y;
                        float ox = ha.x + hb.x - Math.Abs(dx), oy = ha.y + hb.y - Math.Abs(dy);
                        if (ox <= 0f || oy <= 0f) { continue; }
                        if (ox < oy)
                        {
                            g.transform.position += new Vector3(dx < 0f ? -ox : ox, 0f);
                            if (v.x * dx < 0f) { v.x = 0f; }
                        }
                        else
                        {
                            g.transform.position += new Vector3(0f, dy < 0f ? -oy : oy);
                            if (v.y * dy < 0f) { v.y = 0f; }
                        }
                    }
                }
                rb.velocity = v;
            }
        }

        // Boxes that overlap or touch get the Enter (new), Stay (every frame) and Exit (gone)
        // messages: the trigger ones if either box is a trigger, else the collision ones.
        private static void Touch()
        {
            List<BoxCollider2D> boxes = Boxes();
            List<GameObject> owners = boxes.ConvertAll(Owner);
            Vector2[] centers = new Vector2[boxes.Count], halves = new Vector2[boxes.Count];
            for (int i = 0; i < boxes.Count; i++) { Bounds(boxes[i], out centers[i], out halves[i]); }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    // Any two boxes with different owners get messages here, even when neither has
                    // a Rigidbody2D. Unity sends contact messages only when at least one of the
                    // two has a body.
                    if (owners[i] == owners[j]) { continue; }
                    Vector2 d = centers[i] - centers[j], h = halves[i] + halves[j];
                    if (Math.Abs(d.x) <= h.x + 0.001f && Math.Abs(d.y) <= h.y + 0.001f) { now.Add((boxes[i], boxes[j])); }
                }
            }
            foreach ((Collider2D, Collider2D) pair in now)
            {
                if (!touching.Contains(pair)) { Meet(pair, "Enter"); }
                Meet(pair, "Stay");
            }
            foreach ((Collider2D, Collider2D) pair in touching)
            {
                if (!now.Contains(pair)) { Meet(pair, "Exit"); }
            }
            touching = now;
        }

        private static void Meet((Collider2D a, Collider2D b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Tell(pair.a, message, trigger ? pair.b : new Collision2D { gameObject = Owner(pair.b) });
            Tell(pair.b, message, trigger ? pair.a : new Collision2D { gameObject = Owner(pair.a) });
        }

        // To the box's object, and to the object holding its body when that is another.
        private static void Tell(Collider2D box, string message, object other)
        {
            if (box.destroyed) { return; }
            GameObject owner = Owner(box);
            foreach (GameObject g in new[] { box.gameObject, owner == box.gameObject ? null : owner })
            {
                if (g == null || !g.activeInHierarchy) { continue; }
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour s && s.enabled) { Send(s, message, other); }
                }
            }
        }

        private static void Send(MonoBehaviour s, string message, object arg)
        {
            Type t = s.GetType();
            if (!messages.TryGetValue((t, message), out MethodInfo m))
            {
                messages[(t, message)] = m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (m != null) { m.Invoke(s, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length > 0 ? new[] { arg } : null, null); }
        }

        internal static List<BoxCollider2D> Boxes()
        {
            List<BoxCollider2D> boxes = new List<BoxCollider2D>();
            foreach (GameObject g in objects)
            {
                if (!g.activeInHierarchy) { continue; }
                foreach (Component c in g.components)
                {
                    if (c is BoxCollider2D b) { boxes.Add(b); }
                }
            }
            return boxes;
        }

        // The box's centre and half size in the world.
        internal static void Bounds(BoxCollider2D box, out Vector2 center, out Vector2 half)
        {
            Vector3 s = box.transform.lossyScale;
            center = box.transform.TransformPoint(box.offset);
            half = new Vector2(Math.Abs(box.size.x * s.x) / 2f, Math.Abs(box.size.y * s.y) / 2f);
        }

        private static Rigidbody2D Body(Collider2D box)
        {
            for (Transform t = box.transform; t != null; t = t.parent)
            {
                Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                if (rb != null) { return rb; }
            }
            return null;
        }

        private static GameObject Owner(Collider2D box)
        {
            Rigidbody2D rb = Body(box);
            return rb != null ? rb.gameObject : box.gameObject;
        }

        // Copies the object with its children and every component, field by field: arrays are
        // copied, and references inside the copied tree point at the copies.
        internal static GameObject Copy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from)) { continue; }
                // Only public fields are copied, so private state such as a script's flags starts
                // at its defaults. Unity's Instantiate also copies private fields marked
                // SerializeField and leaves out public fields marked NonSerialized.
                foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    f.SetValue(pair.Value, Remap(f.GetValue(from), map));
                }
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(g.name) { tag = g.tag, layer = g.layer };
            copy.SetActive(g.activeSelf);
            map[g] = copy;
            foreach (Component c in g.components)
            {
                map[c] = c.GetType() == typeof(Transform) ? copy.transform : copy.AddComponent(c.GetType());
            }
            foreach (Transform child in g.transform.children)
            {
                CopyTree(child.gameObject, map).transform.parent = copy.transform;
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object copy)) { return copy; }
            if (!(value is Array a)) { return value; }
            Array b = (Array)a.Clone();
            for (int i = 0; i < b.Length; i++) { b.SetValue(Remap(a.GetValue(i), map), i); }
            return b;
        }
    }
}
