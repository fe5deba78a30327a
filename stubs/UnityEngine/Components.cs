// Stand-in for the Unity engine: physics, animation, camera, rendering placeholders and audio.
// Art and sound are blank: materials keep what is set on them, Blit copies nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { public bool isTrigger; }

    /// <summary>Its velocity moves the transform every frame.</summary>
    public class Rigidbody : Component { public Vector3 velocity; }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Moves by the full motion with no collision checks and returns nothing in this stub,
        /// unlike Unity, whose Move stops at colliders and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion) { transform.position += motion; }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) { return state == name; }
    }

    /// <summary>
    /// States are one-second clips: the current state's normalizedTime advances each frame by
    /// deltaTime times the float "Speed" when one is set, else by deltaTime.
    /// </summary>
    public class Animator : Behaviour
    {
        string state = "";
        float normalizedTime;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// The layer arguments of Play and GetCurrentAnimatorStateInfo are ignored here, and one
        /// state is kept, unlike Unity, which tracks each layer separately.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; this.normalizedTime = normalizedTime; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state, normalizedTime); }

        internal void Advance(float dt)
        {
            if (state != "") normalizedTime += dt * (floats.TryGetValue("Speed", out var speed) ? speed : 1);
        }
    }

    /// <summary>Legacy animation: Play starts its clip; nothing is drawn.</summary>
    public class Animation : Behaviour
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Play starts the default clip and returns
        /// a bool.
        /// </summary>
        public void Play() { }
    }

    public class Camera : Behaviour
    {
        internal static readonly RenderTexture frameSource = new RenderTexture(), frameTarget = new RenderTexture();
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.objects)
                    if (!go.destroyed && go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        float Focal { get { return (float)(Screen.height / 2 / Math.Tan(fieldOfView * Math.PI / 360)); } }

        /// <summary>A pinhole projection onto a 1920 x 1080 screen; z is the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Math.Abs(local.z) < 1e-5f) local.z = 1e-5f;
            return new Vector3(Screen.width / 2f + local.x / local.z * Focal, Screen.height / 2f + local.y / local.z * Focal, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, Focal);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Texture : Object { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out var v) ? (float)v : 0; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
    }

    public class MeshRenderer : Component { public Material material; }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { mat.SetTexture("_MainTex", source); }
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying becomes true even with no clip and never turns false here, unlike Unity, where
        /// it is false once a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class CanvasGroup : Component
    {
        float a = 1;
        public float alpha { get { return a; } set { a = Math.Clamp(value, 0, 1); } }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between keys, held flat outside them.</summary>
    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        /// <summary>
        /// Interpolates in straight lines between keys, unlike Unity, which follows each key's
        /// tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
