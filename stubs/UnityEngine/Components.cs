// Stand-in for the Unity engine, written for this project: physics, sprite, animation and audio
// components, and the attributes the scripts carry. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyConstraints2D constraints;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;
    }

    public class Collision2D
    {
        // The other object: the one holding its body, or its box when it has none.
        public GameObject gameObject { get; internal set; }
    }

    public class HingeJoint2D : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    // Keeps the parameters the scripts set; a trigger reads as a set bool.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
    }

    public class AudioClip : Object
    {
        // Seconds.
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        private double startedAt = double.NaN;

        // Plays for the clip's length at its pitch, or on while it loops.
        public bool isPlaying { get { return clip != null && (loop ? !double.IsNaN(startedAt) : Time.now - startedAt < clip.length / pitch); } }

        public void Play() { startedAt = Time.now; }
    }

    // A straight line between two keys, flat beyond them.
    public class AnimationCurve
    {
        private float t0, v0, t1, v1;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
        }

        public float Evaluate(float time)
        {
            float k = t1 == t0 ? 1f : Math.Clamp((time - t0) / (t1 - t0), 0f, 1f);
            return v0 + (v1 - v0) * k;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspectorAttribute : Attribute
    {
    }
}
