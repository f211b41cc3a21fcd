// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// Assets that keep the plain state the scripts set and read (nothing is drawn or heard): Shader,
// Material, Texture/Texture2D (size read from PNG headers), Sprite, TextAsset, AudioClip; and the
// loaders AssetBundle (a bundle where the file exists) and WWW (HttpClient in the background).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        Shader() { }
        // The same object for the same name.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }
    }

    public class Texture : Object
    {
        internal int m_Width;
        public virtual int width { get => m_Width; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; }

        // True for PNG or JPEG bytes; the size given to the constructor is kept.
        public bool LoadImage(byte[] data) => IsPng(data) || IsJpeg(data);

        static bool IsPng(byte[] d) => d != null && d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G';
        static bool IsJpeg(byte[] d) => d != null && d.Length >= 3 && d[0] == 0xFF && d[1] == 0xD8 && d[2] == 0xFF;
        static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        // A texture sized from a PNG header (8x8, Unity's "missing image" size, otherwise).
        internal static Texture2D FromBytes(byte[] data) =>
            IsPng(data) ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(8, 8);
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text => DecodeUtf8(m_Bytes);

        internal static string DecodeUtf8(byte[] b) =>
            b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public sealed class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    // Fetches in the background; a coroutine can `yield return www` (it waits while !isDone).
    // file:// URLs are read from disk.
    public class WWW : CustomYieldInstruction
    {
        static HttpClient s_Client;
        Task<byte[]> m_Task;

        public WWW(string url)
        {
            m_Task = Task.Run(() => Fetch(url));
        }

        static async Task<byte[]> Fetch(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return File.ReadAllBytes(new Uri(url).LocalPath);
            s_Client ??= new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            using var response = await s_Client.GetAsync(url);
            if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
            return await response.Content.ReadAsByteArrayAsync();
        }

        public bool isDone => m_Task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => !isDone || !m_Task.IsFaulted ? null
            : m_Task.Exception.InnerException?.Message ?? "error";
        public byte[] bytes => isDone && !m_Task.IsFaulted ? m_Task.Result : new byte[0];
    }
}
