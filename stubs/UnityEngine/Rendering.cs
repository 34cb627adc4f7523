/*
 * Stand-in for the Unity engine: plain rendering. Nothing is drawn. Cameras project points to their
 * viewport, renderers keep their state and one material instance each, textures know their size
 * and read and write blank PNG images, and particle systems are alive for their duration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Camera registry is kept in a static list, so it outlives any scene; the main and allCameras
    /// queries filter out dead, disabled or inactive cameras each time they are read.
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public Color backgroundColor;
        public float fieldOfView = 60f;
        public int cullingMask = -1;

        internal override void OnLiveChanged(bool live)
        {
            cameras.Remove(this);
            if (live)
                cameras.Add(this);
        }

        public static Camera[] allCameras => cameras.FindAll(c => c && c.enabled && c.gameObject.activeInHierarchy).ToArray();

        public static Camera main => cameras.Find(c => c && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

        float Aspect => (float)Screen.width / Screen.height;
        float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // x and y in 0..1 inside the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // For points at or behind the camera, this stub gives a fixed -1, -1 for x and y,
            // whereas Unity still projects such points and returns flipped x and y.
            if (local.z <= 0f)
                return new Vector3(-1f, -1f, local.z);
            float h = local.z * TanHalf;
            return new Vector3(0.5f + local.x / (h * Aspect) * 0.5f, 0.5f + local.y / h * 0.5f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * TanHalf * Aspect;
            float y = (position.y / Screen.height * 2f - 1f) * TanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [NonSerialized] bool m_OwnMaterial;

        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public Rendering.LightProbeUsage lightProbeUsage = Rendering.LightProbeUsage.BlendProbes;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage = Rendering.ReflectionProbeUsage.BlendProbes;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Here this only checks that the renderer is enabled, not destroyed and active; Unity's
        /// isVisible is true only while some camera actually renders the renderer.
        /// </summary>
        public bool isVisible => m_Enabled && !destroyed && gameObject.activeInHierarchy;
        /// <summary>
        /// The box is centred on the transform and sized by its lossy scale, whereas Unity derives
        /// the bounds from the mesh's world-space extents.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_OwnMaterial = false; } }

        // As in the engine, reading the material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source) { color = source.color; shader = source.shader; name = source.name; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, created on first use and cached, whereas Unity returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
                shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Reads the image size from the PNG header.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted here; Unity's LoadImage also decodes JPG and fills in the
            // pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        // A blank (black) RGB image of this size.
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                    z.Write(row);
            }
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteInt(len, 0, data.Length);
            s.Write(len);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
                body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = new byte[4];
            WriteInt(c, 0, (int)~crc);
            s.Write(c);
        }
    }

    public static class ScreenCapture
    {
        // The stand-in's screen is blank: the file is a blank image of the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            // The file is written at once here; Unity writes the capture at the end of the frame.
            File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 1f;
        [SerializeField] bool m_Loop;
        [NonSerialized] float startTime;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.m_Duration; } set { system.m_Duration = value; } }
            public bool loop { get { return system.m_Loop; } set { system.m_Loop = value; } }
        }

        public MainModule main => new MainModule(this);

        internal override void OnLiveChanged(bool live)
        {
            if (live && float.IsNaN(startTime))
                startTime = Time.time;
            else if (!live)
                startTime = float.NaN;
        }

        public ParticleSystem() { startTime = float.NaN; }

        public bool IsAlive(bool withChildren)
        {
            // Life depends only on the active state, looping and the elapsed duration; Unity
            // counts live particles.
            bool alive = gameObject.activeInHierarchy && (m_Loop || float.IsNaN(startTime) || Time.time < startTime + m_Duration);
            if (alive || !withChildren)
                return alive;
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(false))
            {
                if (child != this && child.IsAlive(false))
                    return true;
            }
            return false;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Characters", "Environment", "", "", "Ground" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum LightProbeUsage { Off, BlendProbes }
    public enum ReflectionProbeUsage { Off, BlendProbes }
}
