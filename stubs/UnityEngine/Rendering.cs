// A plain stand-in for Unity's rendering, resources, application and input, not the engine: it draws
// nothing (a texture keeps its blank pixels) and reads no device (the host sets Input).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public Material material;
        public Bounds localBounds;

        // The local box turned and moved by the transform, as an axis-aligned world box.
        public Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 ex = r * new Vector3(localBounds.extents.x, 0, 0), ey = r * new Vector3(0, localBounds.extents.y, 0), ez = r * new Vector3(0, 0, localBounds.extents.z);
                var extents = new Vector3(Math.Abs(ex.x) + Math.Abs(ey.x) + Math.Abs(ez.x), Math.Abs(ex.y) + Math.Abs(ey.y) + Math.Abs(ez.y), Math.Abs(ex.z) + Math.Abs(ey.z) + Math.Abs(ez.z));
                return new Bounds(transform.position + r * localBounds.center, extents * 2f);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public static Camera main => SceneManager.Components<Camera>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
        public float aspect => targetTexture != null ? (float)targetTexture.width / targetTexture.height : 16f / 9f;

        // There is no renderer: the target keeps what it had.
        public void Render() { }
    }

    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        private readonly byte[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }

        // Nothing was drawn, so the pixels stay blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class Sprite : Object { }

    public static class Resources
    {
        // Loads Assets/Resources/PATH.png as a Sprite or a Texture2D of the PNG's size; null where there is no such file.
        public static T Load<T>(string path) where T : Object
        {
            string file = Application.dataPath + "/Resources/" + path + ".png";
            if (!File.Exists(file)) return null;
            byte[] png = File.ReadAllBytes(file);
            int BigEndian(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            if (typeof(T) == typeof(Sprite)) return new Sprite { name = Path.GetFileName(path) } as T;
            return new Texture2D(BigEndian(16), BigEndian(20), TextureFormat.RGBA32, false) { name = Path.GetFileName(path) } as T;
        }
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Always the current directory plus "/Assets", not the project folder as in Unity.
        /// </summary>
        public static string dataPath => Directory.GetCurrentDirectory() + "/Assets";
        /// <summary>
        /// Only raises quitting; it never ends the process.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public enum TouchPhase { Began, Moved }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // The device's part: the host sets these fields before each frame.
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static bool[] mouseButtons = new bool[3];
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector2 mousePosition;

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => mouseButtons[button];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    }
}
