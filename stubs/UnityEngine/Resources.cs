// Stand-in for Unity's Resources and TextAsset: loads from the folders in StandIn.ResourceFolders, in order.
// Text assets come from .json/.txt/.xml/.csv/.bytes files, prefabs from .prefab JSON descriptions (see Prefab.cs),
// animator controllers from .controller JSON descriptions (see Animator.cs); textures, sprites, fonts, materials,
// audio clips and the like come back as blank placeholders: a texture is 16 pixels square, so that art the code measures
// to lay out text keeps the text on screen, and a sheet cut into sprites is 256 pixels square, as GameSprite cuts
// character sheets; either takes its size from a .png of that name when there is one. Leaves out asset bundles and
// asynchronous loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] bytes) => _bytes = bytes;

        public byte[] bytes => (byte[])_bytes.Clone();

        public string text
        {
            get
            {
                var text = Encoding.UTF8.GetString(_bytes);
                return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
            }
        }

        public override string ToString() => text;
    }

    public static class Resources
    {
        private const int DefaultTextureSize = 16;
        private const int SheetSize = 256;
        private const int SliceSize = 16;
        private static readonly string[] _textExtensions = { ".json", ".txt", ".xml", ".csv", ".bytes" };
        private static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            var key = (path, systemTypeInstance);
            if (_cache.TryGetValue(key, out var cached) && cached)
            {
                return cached;
            }
            var asset = Find(path, systemTypeInstance);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                _cache[key] = asset;
            }
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.Replace('\\', '/').Trim('/');
            var folder = ResolveAll(path).FirstOrDefault(Directory.Exists);
            if (folder != null)
            {
                return Directory.GetFiles(folder).Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(n => n, StringComparer.Ordinal)
                    .Select(n => Load<T>(path + "/" + n)).Where(a => a != null).ToArray();
            }
            if (typeof(T) != typeof(Sprite))
            {
                var single = Load<T>(path);
                return single == null ? new T[0] : new[] { single };
            }
            var texture = FindFile(path, ".png") != null ? Load<Texture2D>(path) : new Texture2D(SheetSize, SheetSize) { name = Path.GetFileName(path) };
            var sprites = new List<T>();
            // A fixed 16-pixel grid stands in for the slices Unity takes from the sprite import
            // settings. Columns run outside and rows inside, counted from the top. A 256-pixel
            // sheet gives 16 x 16 = 256 sprites: sprite_0 has rect y 240, sprite_1 has rect y 224,
            // and sprite_16 starts the second column at x 16.
            for (var x = 0; x + SliceSize <= texture.width; x += SliceSize)
            {
                for (var y = 0; y + SliceSize <= texture.height; y += SliceSize)
                {
                    var sprite = Sprite.Create(texture, new Rect(x, texture.height - y - SliceSize, SliceSize, SliceSize), new Vector2(0.5f, 0.5f), SliceSize);
                    sprite.name = texture.name + "_" + sprites.Count;
                    sprites.Add((T)(Object)sprite);
                }
            }
            return sprites.ToArray();
        }

        /// <summary>
        /// Frees nothing and keeps the cache, and the operation is done at once; Unity unloads
        /// unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }

        internal static void ClearCache() => _cache.Clear();

        private static Object Find(string path, Type type)
        {
            var untyped = type == typeof(Object);
            if (untyped || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = FindFile(path, ".prefab");
                if (prefab != null)
                {
                    var root = Prefab.Build(prefab);
                    return type == typeof(GameObject) || untyped ? root : root.GetComponent(type);
                }
                if (!untyped)
                {
                    return null;
                }
            }
            if (untyped || type == typeof(TextAsset))
            {
                foreach (var extension in _textExtensions)
                {
                    var file = FindFile(path, extension);
                    if (file != null)
                    {
                        return new TextAsset(File.ReadAllBytes(file));
                    }
                }
                if (!untyped || FindFile(path, ".png") == null)
                {
                    return null;
                }
                type = typeof(Texture2D);
            }
            if (type == typeof(RuntimeAnimatorController))
            {
                var controller = FindFile(path, ".controller");
                return controller == null ? null : RuntimeAnimatorController.Read(File.ReadAllText(controller));
            }
            if (type == typeof(Texture2D))
            {
                var png = FindFile(path, ".png");
                var size = png == null ? null : Texture2D.ReadPngSize(File.ReadAllBytes(png));
                return new Texture2D(size?.width ?? DefaultTextureSize, size?.height ?? DefaultTextureSize);
            }
            if (type == typeof(Sprite))
            {
                var texture = Load<Texture2D>(path);
                return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), SliceSize);
            }
            // Any other concrete Object type comes back as a fresh blank instance even when no
            // file exists; Unity returns null when no asset is found.
            return typeof(Object).IsAssignableFrom(type) && !type.IsAbstract ? (Object)Activator.CreateInstance(type, true) : null;
        }

        private static string FindFile(string path, string extension) => ResolveAll(path + extension).FirstOrDefault(File.Exists);

        // The path under each resource folder, matching names without regard to case as Unity's own lookup does.
        private static IEnumerable<string> ResolveAll(string path)
        {
            foreach (var folder in StandIn.ResourceFolders)
            {
                var current = folder;
                foreach (var part in path.Split('/'))
                {
                    if (current == null)
                    {
                        break;
                    }
                    var exact = Path.Combine(current, part);
                    current = File.Exists(exact) || Directory.Exists(exact) || !Directory.Exists(current)
                        ? exact
                        : Directory.EnumerateFileSystemEntries(current).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                }
                if (current != null)
                {
                    yield return current;
                }
            }
        }
    }
}
