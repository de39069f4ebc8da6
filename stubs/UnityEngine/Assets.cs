// Stand-in for the engine: Resources (views read from <build output>/Resources/<path>.prefab),
// asset bundles (zip archives whose entry names are the asset names), scenes, async operations
// and the plain asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
            if (!File.Exists(file))
                return null;
            return View.Read(Path.GetFileName(path), File.ReadAllText(file));
        }

        public static ResourceRequest LoadAsync(string path)
        {
            ResourceRequest req = new ResourceRequest();
            req.asset = Load(path);
            return req;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    /// <summary>
    /// The view format: one line an object, its path from the root ("." is the root), then its
    /// components by type name; RectTransform:WxH sets the size. Lines with # are comments.
    /// </summary>
    internal static class View
    {
        static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static GameObject Read(string name, string text)
        {
            GameObject root = new GameObject(name, false);
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line == string.Empty || line.Contains("#"))
                    continue;
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Transform t = root.transform;
                if (parts[0] != ".")
                {
                    foreach (string n in parts[0].Split('/'))
                    {
                        Transform c = t.Find(n);
                        if (c == null)
                        {
                            c = new GameObject(n, false).transform;
                            c.parent_ = t;
                            t.children.Add(c);
                        }
                        t = c;
                    }
                }
                for (int i = 1; i < parts.Length; i++)
                {
                    if (parts[i].StartsWith("RectTransform:"))
                    {
                        string[] wh = parts[i].Substring(14).Split('x');
                        ((RectTransform)t).sizeDelta = new Vector2(float.Parse(wh[0]), float.Parse(wh[1]));
                    }
                    else if (parts[i] != "RectTransform")
                    {
                        t.gameObject.Add(FindType(parts[i]));
                    }
                }
            }
            return root;
        }

        static Type FindType(string name)
        {
            Type type;
            if (!s_types.TryGetValue(name, out type))
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type t in a.GetTypes())
                    {
                        if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                            type = t;
                    }
                    if (type != null)
                        break;
                }
                s_types[name] = type;
            }
            return type;
        }
    }

    public class AssetBundle : Object
    {
        Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>null when the file is missing; "dataPath!assets/..." reads dataPath/assets/...</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            path = path.Replace("!assets/", "/assets/");
            if (!File.Exists(path))
                return null;
            AssetBundle ab = new AssetBundle();
            ab.name = Path.GetFileName(path);
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    using (Stream s = e.Open())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        ab._entries[e.FullName] = ms.ToArray();
                    }
                }
            }
            return ab;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest req = new AssetBundleCreateRequest();
            req.assetBundle = LoadFromFile(path);
            return req;
        }

        public string[] GetAllAssetNames()
        {
            return new List<string>(_entries.Keys).ToArray();
        }

        public Object LoadAsset(string name)
        {
            byte[] data;
            if (!_entries.TryGetValue(name, out data))
                return null;
            Object o;
            if (name == "AssetBundleManifest")
                o = new AssetBundleManifest();
            else if (name.EndsWith(".png"))
                o = new Texture2D(data);
            else if (name.EndsWith(".shader"))
                o = new Shader();
            else if (name.EndsWith(".prefab"))
                o = View.Read(Path.GetFileNameWithoutExtension(name), Encoding.UTF8.GetString(data));
            else
                o = new Object();
            o.name = Path.GetFileNameWithoutExtension(name);
            return o;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            AssetBundleRequest req = new AssetBundleRequest();
            req.asset = LoadAsset(name);
            return req;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleManifest : Object
    {
    }

    public class Shader : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class RenderTexture : Object
    {
    }

    /// <summary>No renderer here: a render texture holds no pixels, so Blit has nothing to copy.</summary>
    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest)
        {
        }
    }

    public class Texture2D : Object
    {
        byte[] _png;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        internal Texture2D(byte[] png)
        {
            _png = png;
            width = png.Length >= 24 ? png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19] : 0;
            height = png.Length >= 24 ? png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23] : 0;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Reads the blank (black) screen.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            _png = null;
        }

        public void Apply()
        {
        }

        /// <summary>A real PNG (RGB, 8 bit) of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            if (_png != null)
                return _png;
            byte[] raw = new byte[(width * 3 + 1) * height];
            MemoryStream ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            MemoryStream ihdr = new MemoryStream();
            ihdr.Write(BigEndian(width));
            ihdr.Write(BigEndian(height));
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(ms, "IHDR", ihdr.ToArray());
            MemoryStream idat = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Fastest, true))
                z.Write(raw);
            Chunk(ms, "IDAT", idat.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static byte[] BigEndian(int v)
        {
            return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length));
            s.Write(body);
            s.Write(BigEndian((int)~crc));
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];

        /// <summary>Copied in and out.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = (Vector3[])value.Clone(); }
        }

        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Collider : Component
    {
    }

    public class Collider2D : Component
    {
    }

    public class Collision
    {
    }

    public class Collision2D
    {
    }

    public class ControllerColliderHit
    {
    }

    public class AnimationEvent
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>A load destroys the root objects not kept by DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        internal static string s_active = "Main";

        public static Scene GetActiveScene()
        {
            Scene s = new Scene();
            s.name = s_active;
            return s;
        }

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject root in Engine.s_roots.ToArray())
            {
                if (!root.keep)
                    Object.Destroy(root);
            }
            s_active = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
