// Stand-in for the Unity engine, written for this project: time, randomness, stored
// preferences, logging, input and ray casts. Engine.cs drives them frame by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        internal static double now;

        // The frame's time times timeScale.
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)now; } }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        // max is left out.
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        // max may come out.
        public static float Range(float min, float max) { return min + generator.Next(0, (1 << 24) + 1) / (float)(1 << 24) * (max - min); }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

        // Nothing is drawn here.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        // Ends the host's loop (Engine.quitRequested).
        public static void Quit() { Engine.quitRequested = true; }
    }

    // Buttons and keys share one set of names; the host holds and releases them (Engine.Hold).
    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal static readonly HashSet<string> down = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetKey(string name) { return held.Contains(name); }
        public static float GetAxisRaw(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
    }

    public static class Physics2D
    {
        // The nearest box on a layer in the mask that the ray meets within distance; a box holding
        // the origin is met at once.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            float best = float.MaxValue;
            Vector2 d = direction / direction.magnitude;
            foreach (BoxCollider2D box in Engine.Boxes())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) { continue; }
                Engine.Bounds(box, out Vector2 c, out Vector2 h);
                float near = 0f, far = distance;
                if (Slab(origin.x - c.x, d.x, h.x, ref near, ref far) && Slab(origin.y - c.y, d.y, h.y, ref near, ref far) && near < best)
                {
                    best = near;
                    hit.collider = box;
                }
            }
            return hit;
        }

        // Narrows [near, far] to the part of the ray inside -h..h on one axis.
        private static bool Slab(float o, float d, float h, ref float near, ref float far)
        {
            if (d == 0f) { return Math.Abs(o) <= h; }
            float a = (-h - o) / d, b = (h - o) / d;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }
    }
}
