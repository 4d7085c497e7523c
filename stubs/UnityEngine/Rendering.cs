// Stand-in for the Unity engine: Camera, renderers, sprites, textures, Light, ParticleSystem, Canvas, Physics2D.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    // Orthographic 2D camera looking along +z; its rotation is ignored.
    // orthographicSize = half the view height in world units; aspect defaults to the target's width/height.
    public sealed class Camera : Behaviour
    {
        [SerializeField] internal float m_OrthographicSize = 5f;
        [SerializeField] internal float m_Aspect = -1f;
        [SerializeField] internal RenderTexture m_TargetTexture;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)PixelWidth / PixelHeight; set => m_Aspect = value; }

        public void ResetAspect() => m_Aspect = -1f;

        int PixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        int PixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = m_OrthographicSize;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * h * aspect, c.y + (position.y - 0.5f) * 2f * h, c.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = m_OrthographicSize;
            float vx = (position.x - c.x) / (2f * h * aspect) + 0.5f;
            float vy = (position.y - c.y) / (2f * h) + 0.5f;
            return new Vector3(vx * PixelWidth, vy * PixelHeight, position.z - c.z);
        }

        // Starts on the near plane (0.3 in front of the camera) and points along +z.
        public Ray ViewportPointToRay(Vector3 pos)
        {
            return new Ray(ViewportToWorldPoint(new Vector3(pos.x, pos.y, 0.3f)), Vector3.forward);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        Sprite()
        {
        }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        /// <summary>
        /// Returns the pivot exactly as passed to Create, so it is normalized to the rect. Unity's
        /// Sprite.pivot gives the pivot in pixels from the rect's corner instead.
        /// </summary>
        public Vector2 pivot => m_Pivot;

        // A blank placeholder sprite can be made from new Texture2D(1, 1).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
        }
    }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    // RGBA32 pixels; GetPixel/SetPixel count y from the bottom and wrap around (repeat) like Unity.
    public class Texture2D : Texture
    {
        readonly int m_Width;
        readonly int m_Height;
        readonly byte[] m_Pixels; // rows from the bottom

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new byte[width * height * 4];
        }

        public override int width => m_Width;
        public override int height => m_Height;

        int Index(int x, int y)
        {
            x = ((x % m_Width) + m_Width) % m_Width;
            y = ((y % m_Height) + m_Height) % m_Height;
            return (y * m_Width + x) * 4;
        }

        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            return new Color(m_Pixels[i] / 255f, m_Pixels[i + 1] / 255f, m_Pixels[i + 2] / 255f, m_Pixels[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = Index(x, y);
            m_Pixels[i] = ToByte(color.r);
            m_Pixels[i + 1] = ToByte(color.g);
            m_Pixels[i + 2] = ToByte(color.b);
            m_Pixels[i + 3] = ToByte(color.a);
        }

        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        /// <summary>
        /// Does nothing in this stub, since pixels live only in the byte array that GetPixel reads.
        /// Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        internal static Texture2D FromPng(byte[] bytes)
        {
            ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            Texture2D texture = new Texture2D(image.Width, image.Height);
            int row = image.Width * 4;
            for (int y = 0; y < image.Height; y++)
            {
                Array.Copy(image.Data, (image.Height - 1 - y) * row, texture.m_Pixels, y * row, row);
            }
            return texture;
        }
    }

    public class RenderTexture : Texture
    {
        readonly int m_Width;
        readonly int m_Height;

        /// <summary>
        /// The depth argument is ignored here. In Unity it sets the bits of the texture's depth
        /// buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public override int width => m_Width;
        public override int height => m_Height;
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] internal float m_Intensity = 1f;
        [SerializeField] internal float m_Range = 10f;

        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
    }

    // No particles are simulated. time runs from the object's creation in loops of 5 seconds until Stop().
    public sealed class ParticleSystem : Component
    {
        [SerializeField] internal bool m_EmissionEnabled = true;
        [SerializeField] internal bool m_SubEmittersEnabled = true;
        internal bool m_Stopped;
        readonly double m_StartTime = Engine.Now;

        public float time => m_Stopped ? 0f : (float)((Engine.Now - m_StartTime) % 5.0);
        public EmissionModule emission => new EmissionModule(this);
        public SubEmittersModule subEmitters => new SubEmittersModule(this);

        public void Stop() => m_Stopped = true;

        public void Clear()
        {
        }

        // Module structs write through to the owning system, as in Unity.
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
        }

        public struct SubEmittersModule
        {
            readonly ParticleSystem m_System;

            internal SubEmittersModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled { get => m_System.m_SubEmittersEnabled; set => m_System.m_SubEmittersEnabled = value; }
        }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] internal bool m_OverrideSorting;

        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }

        /// <summary>
        /// Does nothing in this stub. Unity rebuilds the layout and geometry of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public struct RaycastHit2D
    {
        internal Transform m_Transform;

        public Transform transform => m_Transform;
    }

    // Stand-in for 2D colliders: every enabled SpriteRenderer on an object active in the hierarchy is a square of
    // 1 x 1 world units times the product of the local scales up its chain, centred on its world position
    // (rotation ignored). The direction is ignored. Hits come highest sortingOrder first, then in scene order.
    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            List<SpriteRenderer> hits = new List<SpriteRenderer>();
            foreach (SpriteRenderer sr in Engine.ActiveComponents<SpriteRenderer>())
            {
                Transform t = sr.transform;
                Vector3 p = t.position;
                Vector3 s = t.ScaleProduct;
                if (sr.m_Enabled && Math.Abs(origin.x - p.x) <= Math.Abs(s.x) / 2f && Math.Abs(origin.y - p.y) <= Math.Abs(s.y) / 2f)
                {
                    hits.Add(sr);
                }
            }
            List<RaycastHit2D> result = new List<RaycastHit2D>();
            foreach (SpriteRenderer sr in System.Linq.Enumerable.OrderByDescending(hits, h => h.m_SortingOrder))
            {
                result.Add(new RaycastHit2D { m_Transform = sr.transform });
            }
            return result.ToArray();
        }
    }
}
