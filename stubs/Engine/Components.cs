// Stands in for the Unity engine's built-in components. They hold what is set and give it back; only the
// particle clock, closing and opening clips, UI events and the 2D bodies and triggers (moved by Host) do work of their own.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        internal string state;
        internal List<string> triggers = new List<string>();
        internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();

        public float speed = 1f;

        // The states and triggers whose clip ends with the object hidden, as the game's clips do.
        public List<string> closingClips = new List<string>();

        // The states and triggers whose clip ends with the object shown.
        public List<string> openingClips = new List<string>();

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            Ended(stateName);
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Ended(name);
        }

        // There are no clips here: a closing or opening one ends at once.
        void Ended(string clip)
        {
            if (closingClips.Contains(clip))
                gameObject.SetActive(false);
            else if (openingClips.Contains(clip))
                gameObject.SetActive(true);
        }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }

        // There are no clips here: every state lasts one second.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = 1f };
        }

        internal override void OnCloned()
        {
            triggers = new List<string>(triggers);
            bools = new Dictionary<string, bool>(bools);
            floats = new Dictionary<string, float>(floats);
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Unity clears isPlaying when a clip that does not loop reaches its end; here it stays
        /// true until Stop is called, and no clip is needed for it to be set.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum CameraClearFlags
    {
        Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public float depth;
        public Color backgroundColor;
        public bool useOcclusionCulling = true, allowHDR = true, allowMSAA = true;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Color[] colors;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader in this stub, while Unity's Shader.Find gives null for a
            // shader it cannot find.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    // Plays from the start; its clock runs while it plays and stops at the main module's duration.
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }
        }

        internal float duration = 5f;

        public float time;
        public bool isPlaying { get; private set; } = true;
        public bool isPaused { get; private set; }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            isPaused = true;
        }
    }
}

namespace UnityEngine.UI
{
    public enum FontStyle
    {
        Normal, Bold, Italic, BoldAndItalic
    }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform; }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>
        /// The body is empty, so the size stays as it was; Unity's SetNativeSize resizes the
        /// rectangle to the pixel size of the sprite.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) { listeners.Add(call); }
            public void Invoke() { listeners.ForEach(call => call()); }
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void OnCloned()
        {
            onClick = new ButtonClickedEvent();
        }
    }

    // Its value stays within 0..1, as the scripts rely on; a change fires onValueChanged.
    public class Slider : Behaviour
    {
        public class SliderEvent
        {
            readonly List<Action<float>> listeners = new List<Action<float>>();

            public void AddListener(Action<float> call) { listeners.Add(call); }
            public void Invoke(float value) { listeners.ForEach(call => call(value)); }
        }

        float current;

        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return current; }
            set
            {
                float next = Mathf.Clamp01(value);
                if (next == current)
                    return;
                current = next;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class ContentSizeFitter : Behaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
