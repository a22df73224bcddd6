// Stand-in for Unity's Resources: reads <Player.ResourcesPath>/<path>.* (.json/.txt as TextAsset, .png as a blank Texture2D/Sprite of the header's size).
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text { get { return content; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        Object loaded;

        internal ResourceRequest(Object asset)
        {
            loaded = asset;
            Player.AfterFrame += Done;
        }

        void Done()
        {
            isDone = true;
            Player.AfterFrame -= Done;
        }

        public Object asset { get { return loaded; } }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Player.ResourcesPath, Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                Object asset = null;
                if (ext == ".json" || ext == ".txt")
                {
                    asset = new TextAsset(File.ReadAllText(file));
                }
                else if (ext == ".png")
                {
                    byte[] b = File.ReadAllBytes(file);
                    Texture2D tex = new Texture2D(Int(b, 16), Int(b, 20));
                    asset = typeof(T) == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                }
                if (asset is T)
                {
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    return (T)asset;
                }
            }
            return null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // Loading happens at once here and only isDone is held back until the next Frame ends,
            // unlike Unity's background load.
            return new ResourceRequest(Load<T>(path));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // No asset is freed and the operation is done at once, whereas Unity unloads
            // unreferenced assets asynchronously.
            AsyncOperation op = new AsyncOperation();
            op.isDone = true;
            return op;
        }

        static int Int(byte[] b, int at)
        {
            return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
        }
    }
}
