// Stand-in for Unity's assets and Resources: Resources.Load gives what the host registered under a
// path (prefabs); missing art (AudioClip, Material, Texture2D, Sprite, Mesh, Shader) is a blank
// placeholder, one per path. Materials keep their properties; Graphics.Blit draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Type[] placeholderTypes = { typeof(AudioClip), typeof(Material), typeof(Texture2D), typeof(Sprite), typeof(Mesh), typeof(Shader) };

        /// <summary>For the host: registers an asset; a GameObject becomes a prefab, out of the scene.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                EngineLoop.TakeOutOfScene(go);
                go.activeSelfFlag = true;
            }
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            assets[path] = asset;
        }

        internal static void Clear() { assets.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out Object found))
                return systemTypeInstance.IsInstanceOfType(found) ? found : null;
            // Unity returns null for a path that holds no asset. Here only types outside the
            // placeholder list give null. Any other type gets a new blank asset, registered under
            // the path, so a later Load of the same path and type returns that same object.
            if (Array.IndexOf(placeholderTypes, systemTypeInstance) < 0) return null;
            var blank = (Object)Activator.CreateInstance(systemTypeInstance);
            Register(path, blank);
            return blank;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    }

    public class Shader : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        internal static readonly RenderTexture screen = new RenderTexture();
    }

    public class Sprite : Object { }

    /// <summary>A blank clip lasts one second.</summary>
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public Bounds bounds { get; private set; }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (Vector3 v in vertexArray)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            name = source.name;
        }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float v) ? v : 0f; }
        public void SetVector(string propertyName, Vector4 value) { vectors[propertyName] = value; }
        public Vector4 GetVector(string propertyName) { return vectors.TryGetValue(propertyName, out Vector4 v) ? v : new Vector4(); }
    }

    public static class Graphics
    {
        /// <summary>Nothing is rendered here: the image is neither copied nor processed.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
