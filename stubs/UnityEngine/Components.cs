// Stand-in for Unity's rendering and sound components, kept plain: nothing is drawn or heard, but
// each keeps the state the scripts read back. Camera projects through its transform
// (orthographic); a ParticleSystem is alive for its duration plus its particles' lifetime; an
// AudioSource plays for its clip's length (or until stopped when looping).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static List<Camera> all = new List<Camera>();

        public float orthographicSize = 5f;
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;

        /// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => !c);
                return all.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float aspect = pixelWidth / (float)pixelHeight;
            return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public float startLifetime = 1f;
        float emitEnd = float.NegativeInfinity;

        public bool isPlaying { get { return Time.time < emitEnd; } }

        public void Play() { emitEnd = Time.time + duration; }
        public void Stop() { emitEnd = Mathf.Min(emitEnd, Time.time); }
        /// <summary>Still emitting, or particles emitted last are still alive.</summary>
        public bool IsAlive(bool withChildren = true) { return Time.time < emitEnd + startLifetime; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        float playEnd = float.NegativeInfinity;

        public bool isPlaying { get { return Time.unscaledTime < playEnd; } }

        public void Play()
        {
            float length = clip == null ? 0f : clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            playEnd = loop ? float.PositiveInfinity : Time.unscaledTime + length;
        }
        public void Stop() { playEnd = float.NegativeInfinity; }
    }

    /// <summary>Nothing is animated: playing a state has no effect to read back.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
    }
}
