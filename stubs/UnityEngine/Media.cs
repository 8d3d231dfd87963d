// Stand-in for the Unity engine: audio, animation, renderers, materials and lights, kept as plain values.
// Playing a sound or an animation, and setting an animator trigger, prints one line: what a player would hear or see.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        private bool _Playing;
        private double _StartedAt;

        public void Play()
        {
            _Playing = true;
            _StartedAt = Runtime.Time;
            Console.WriteLine("[sound] " + (clip == null ? "(no clip)" : clip.name) + (loop ? " (looping)" : string.Empty) + " from " + name);
        }

        public void Stop()
        {
            _Playing = false;
        }

        /// <summary>
        /// True until the clip's length has passed, unless it loops.
        /// </summary>
        public bool isPlaying
        {
            get { return _Playing && clip != null && (loop || Runtime.Time < _StartedAt + clip.length); }
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private readonly Dictionary<string, AnimationClip> _Clips = new Dictionary<string, AnimationClip>();
        private AnimationClip _Playing;
        private double _StartedAt;

        public void AddClip(AnimationClip inClip, string inName)
        {
            _Clips[inName] = inClip;
        }

        public bool Play()
        {
            return Start(clip, clip == null ? null : clip.name);
        }

        public bool Play(string inName)
        {
            _Clips.TryGetValue(inName, out AnimationClip named);
            if (named == null && clip != null && clip.name == inName)
            {
                named = clip;
            }
            return Start(named, inName);
        }

        private bool Start(AnimationClip inClip, string inName)
        {
            Console.WriteLine("[animation] " + (inName ?? "(no clip)") + " on " + name);
            _Playing = inClip;
            _StartedAt = Runtime.Time;
            return inClip != null;
        }

        public bool isPlaying
        {
            // A clip counts as playing only until its length has passed, because this stub keeps
            // no wrap mode. In Unity a clip set to loop keeps isPlaying true.
            get { return _Playing != null && Runtime.Time < _StartedAt + _Playing.length; }
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _Parameters = new Dictionary<string, object>();

        public void SetBool(string inName, bool inValue) { _Parameters[inName] = inValue; }
        public bool GetBool(string inName) { return _Parameters.TryGetValue(inName, out object v) && v is bool b && b; }
        public void SetInteger(string inName, int inValue) { _Parameters[inName] = inValue; }
        public int GetInteger(string inName) { return _Parameters.TryGetValue(inName, out object v) && v is int i ? i : 0; }
        public void SetFloat(string inName, float inValue) { _Parameters[inName] = inValue; }
        public float GetFloat(string inName) { return _Parameters.TryGetValue(inName, out object v) && v is float f ? f : 0f; }

        /// <summary>
        /// A trigger is a bool that stays set: GetBool reads it.
        /// </summary>
        public void SetTrigger(string inName)
        {
            // The value is never cleared here, while in Unity a trigger resets once a transition
            // uses it.
            _Parameters[inName] = true;
            Console.WriteLine("[animator] " + inName + " on " + name);
        }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector2> _Offsets = new Dictionary<string, Vector2>();

        public Texture mainTexture;

        internal Material()
        {
        }

        public Material(Material inSource)
        {
            name = inSource.name;
            mainTexture = inSource.mainTexture;
            _Floats = new Dictionary<string, float>(inSource._Floats);
            _Colors = new Dictionary<string, Color>(inSource._Colors);
            _Offsets = new Dictionary<string, Vector2>(inSource._Offsets);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string inName, float inValue) { _Floats[inName] = inValue; }
        public float GetFloat(string inName) { return _Floats.TryGetValue(inName, out float v) ? v : 0f; }
        public void SetColor(string inName, Color inValue) { _Colors[inName] = inValue; }
        public Color GetColor(string inName) { return _Colors.TryGetValue(inName, out Color v) ? v : Color.white; }
        public void SetTextureOffset(string inName, Vector2 inOffset) { _Offsets[inName] = inOffset; }
        public Vector2 GetTextureOffset(string inName) { return _Offsets.TryGetValue(inName, out Vector2 v) ? v : Vector2.zero; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] private Material _Instance;

        /// <summary>
        /// The first read makes this renderer's own copy of the shared material, as Unity does.
        /// </summary>
        public Material material
        {
            get
            {
                if (_Instance == null && sharedMaterial != null)
                {
                    _Instance = new Material(sharedMaterial);
                    sharedMaterial = _Instance;
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
                sharedMaterial = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>
    /// Editor drawing: does nothing outside the editor.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 inCenter, Vector3 inSize) { }
        public static void DrawSphere(Vector3 inCenter, float inRadius) { }
    }
}
