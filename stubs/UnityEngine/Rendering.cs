// Stand-in for Unity's rendering-side types: Sprite, renderers, Material, MaterialPropertyBlock, Camera, Canvas,
// ParticleSystem and Font (the Animator is in Animator.cs). They keep the state the game sets and reads back; nothing
// is drawn and no particle is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                name = texture != null ? texture.name : ""
            };
        }
    }

    public class Material : Object
    {
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetFloat(string propertyName, float value) => _properties[propertyName] = value;

        public float GetFloat(string propertyName) => _properties.TryGetValue(propertyName, out var v) && v is float f ? f : 0f;

        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;

        public Color GetColor(string propertyName) => _properties.TryGetValue(propertyName, out var v) && v is Color c ? c : Color.white;

        internal override Object CloneAsset() => new Material(this);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => Values[name] = value;

        public void SetColor(string name, Color value) => Values[name] = value;

        public void SetVector(string name, Vector4 value) => Values[name] = value;

        public float GetFloat(string name) => Values.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public Color GetColor(string name) => Values.TryGetValue(name, out var v) && v is Color c ? c : default;
    }

    public class Renderer : Component
    {
        private Material _material;
        private bool _ownMaterial;
        private Dictionary<string, object> _block = new Dictionary<string, object>();

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        // Like Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    _material = _material == null ? new Material { name = "Default Material" } : new Material(_material);
                    _ownMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = false;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Values.Clear();
            foreach (var pair in _block)
            {
                properties.Values[pair.Key] = pair.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties.Values);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        private Rect? _pixelRect;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = Color.black;

        public RenderTexture targetTexture { get; set; }

        public float orthographicSize { get; set; } = 7.5f;

        public Rect pixelRect
        {
            get => _pixelRect ?? new Rect(0f, 0f, Screen.width, Screen.height);
            set => _pixelRect = value;
        }

        /// <summary>
        /// Assumes an orthographic camera and ignores rotation, unlike Unity: with a 1280x720
        /// screen and size 7.5 the scale is 720 / 15 = 48 pixels per unit, so a point one unit
        /// right of the camera lands at x = 640 + 48 = 688.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            var scale = r.height / (2f * orthographicSize);
            var offset = position - transform.position;
            return new Vector3(r.x + r.width / 2f + offset.x * scale, r.y + r.height / 2f + offset.y * scale, offset.z);
        }

        /// <summary>
        /// Only fills the target with the background colour (for a solid-colour clear) or black;
        /// Unity draws the scene into it.
        /// </summary>
        public void Render()
        {
            if (targetTexture != null)
            {
                targetTexture.Contents = clearFlags == CameraClearFlags.SolidColor ? backgroundColor : Color.black;
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
    }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Always 0 here, and GetParticles below copies nothing; Unity reports the live particles.
        /// </summary>
        public int particleCount => 0;

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;

        public int GetParticles(Particle[] particles) => 0;

        public void SetParticles(Particle[] particles, int size)
        {
        }
    }

    public sealed class Font : Object
    {
    }
}
