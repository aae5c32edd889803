// Stand-in for the Unity engine (assembly UnityEngine): rendering, cameras, animation, particles and UI. Nothing is
// drawn; each keeps the values set on it.
using System.Collections.Generic;

namespace UnityEngine {
    public class Material : Object {
        public Material() {
        }

        public Material(Material source) {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object {
    }

    public class Texture2D : Texture {
    }

    public class Sprite : Object {
    }

    public class Renderer : Component {
        private Material[] materialsField = new Material[0];

        public bool enabled { get; set; } = true;
        public Material[] materials { get { return (Material[])materialsField.Clone(); } set { materialsField = (Material[])value.Clone(); } }

        /// <summary>A unit mesh: the box of the transform's position and scale.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, Collider.TurnedExtents(transform.rotation, transform.lossyScale * 0.5f) * 2f); } }
    }

    public class MeshRenderer : Renderer {
    }

    public class SkinnedMeshRenderer : Renderer {
    }

    public class SpriteRenderer : Renderer {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class Camera : Behaviour {
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public enum RenderMode { ScreenSpaceCamera = 1 }

    public class Canvas : Behaviour {
        public float planeDistance { get; set; } = 100f;
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
    }

    public class Projector : Behaviour {
    }

    public class Animator : Behaviour {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// This stub does nothing here, while Unity's Animator jumps to the given state.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) {
        }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        /// <summary>
        /// In this stub a trigger stays true until SetBool clears it. Unity resets a trigger once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { bools[name] = true; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool b) && b; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
    }

    public enum ParticleSystemStopBehavior { StopEmitting = 1 }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public MainModule main { get { return new MainModule(this); } }
        private float startSizeMultiplier = 1f;

        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { isPlaying = false; }

        public struct MainModule {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) {
                this.system = system;
            }

            public float startSizeMultiplier { get { return system.startSizeMultiplier; } set { system.startSizeMultiplier = value; } }
        }
    }
}

namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public Color color { get; set; } = Color.white;
        public virtual void SetVerticesDirty() {
        }
    }

    public class Image : Graphic {
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : Graphic {
        public Texture texture { get; set; }
    }

    public class Text : Graphic {
        public virtual string text { get; set; }
    }
}
