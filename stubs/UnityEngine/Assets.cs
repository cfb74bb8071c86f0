// A plain stand-in for Unity's assets, not Unity itself: Resources and asset bundles, text assets
// read from the Resources folders beside the program, blank art, and the prefabs that the host
// builds in place of the ones Unity's editor would hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text { get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd(); } }
    }

    // Art is not drawn here: a sprite, texture, material or font is a blank object of its type.
    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D { name = "UnityWhite" };
    }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; } = new Texture2D();
    }
    public class Material : Object { }
    public class Font : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// The host's part: puts a prefab at a Resources path, as Unity's editor would save it. The
        /// prefab is an asset from then on, not in the scene; build it after registering, so that
        /// nothing in it wakes.
        /// </summary>
        public static void Register(string path, GameObject prefab)
        {
            prefab.m_IsAsset = true;
            s_Prefabs[path] = prefab;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject)) return s_Prefabs.TryGetValue(path, out var prefab) ? prefab : null;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            var asset = type == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(file)) : (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class AssetBundle : Object
    {
        static readonly Dictionary<string, GameObject> s_Bundles = new Dictionary<string, GameObject>();
        GameObject m_Prefab;

        /// <summary>
        /// The host's part: the prefab that a bundle file of this name holds, as Unity's build
        /// would have packed it.
        /// </summary>
        public static void Register(string bundleName, GameObject prefab)
        {
            prefab.m_IsAsset = true;
            s_Bundles[bundleName] = prefab;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            s_Bundles.TryGetValue(Path.GetFileName(path), out var prefab);
            return new AssetBundle { m_Prefab = prefab, name = Path.GetFileName(path) };
        }

        public T LoadAsset<T>(string name) where T : Object { return m_Prefab as T; }
    }
}
