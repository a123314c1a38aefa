// Stand-in for the engine's rendering, animation, audio, camera and canvas components and assets, kept as plain records (Unity is not on this machine)
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// This is a plain shared field, while reading Unity's Renderer.material gives the renderer
        /// its own copy of the material.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>
    /// Keeps the parameters it is given; a trigger reads as a bool that stays set.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();

        /// <summary>
        /// Any name is accepted and stored here, while Unity's Animator only has the parameters its
        /// controller declares and warns for other names.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => bools[name] = true;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInteger(string name, int value) => ints[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// Keys joined by cubic Hermite segments with the keys' tangents; held flat outside the keys.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] keyList;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => (Keyframe[])keyList.Clone();
            set
            {
                keyList = (Keyframe[])value.Clone();
                Array.Sort(keyList, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            if (keyList.Length == 0)
            {
                return 0f;
            }
            if (time <= keyList[0].time)
            {
                return keyList[0].value;
            }
            for (int i = 1; i < keyList.Length; i++)
            {
                Keyframe a = keyList[i - 1];
                Keyframe b = keyList[i];
                if (time <= b.time)
                {
                    float dt = b.time - a.time;
                    float s = (time - a.time) / dt;
                    float s2 = s * s;
                    float s3 = s2 * s;
                    return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
                        + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * b.inTangent * dt;
                }
            }
            return keyList[keyList.Length - 1].value;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The first enabled camera on an active scene object.
        public static Camera main
        {
            get
            {
                // Tags are ignored here, while Unity's Camera.main returns only an enabled camera
                // tagged MainCamera.
                foreach (GameObject go in Engine.objects)
                {
                    if (go.activated)
                    {
                        foreach (Camera cam in go.GetComponents<Camera>())
                        {
                            if (cam.enabled)
                            {
                                return cam;
                            }
                        }
                    }
                }
                return null;
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool freezeRotation;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>
    /// Plays nothing: there is no sound device here.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip oneShot)
        {
        }
    }
}
