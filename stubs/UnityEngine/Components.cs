// Plain stand-ins for the engine's camera, canvas, sound, animation and particle components:
// they keep their state and draw or play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var mb in Engine.allCameras)
                {
                    if (!mb.destroyed && mb.isActiveAndEnabled && mb.gameObject.tag == "MainCamera")
                    {
                        return mb;
                    }
                }
                return null;
            }
        }

        public Camera() { Engine.allCameras.Add(this); }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        public AudioClip clip { get; set; }

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop; in Unity it turns false once the clip finishes.
        /// </summary>
        public void Play() { isPlaying = clip != null; }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip) { }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> _Integers = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        public bool isInitialized { get { return gameObject.activeInHierarchy; } }

        public void SetInteger(string name, int value) { _Integers[name] = value; }

        public int GetInteger(string name) { int v; return _Integers.TryGetValue(name, out v) ? v : 0; }

        /// <summary>The state is named by the parameters that select it.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Unity hashes the current state's path; this hash comes only from the integer
            // parameters, ignoring layerIndex, and is 17 when none are set.
            int hash = 17;
            foreach (var pair in _Integers)
            {
                hash = hash * 31 + (pair.Key + "=" + pair.Value).GetHashCode();
            }
            return new AnimatorStateInfo { fullPathHash = hash };
        }

        private float _NormalizedTime;

        /// <summary>Restarts the state at the given time; nothing is animated.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { _NormalizedTime = normalizedTime; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class Renderer : Component
    {
        private MaterialPropertyBlock _Block;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        public int sortingLayerID { get; set; }

        public int sortingOrder { get; set; }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { _Block = properties; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }
}
