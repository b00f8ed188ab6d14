// Stands in for Unity's API (UnityEngine): meshes, renderers, materials, resources and the camera.
// Nothing is drawn: only the data that the scripts read and write is kept.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        Vector2[] mUv = new Vector2[0];
        List<int[]> triangles = new List<int[]> { new int[0] };

        public Bounds bounds { get; private set; }

        /// <summary>Get returns a copy, as Unity does.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])mVertices.Clone(); }
            set { mVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])mUv.Clone(); }
            set { mUv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int subMeshCount
        {
            get { return triangles.Count; }
            set
            {
                while (triangles.Count < value) triangles.Add(new int[0]);
                if (triangles.Count > value) triangles.RemoveRange(value, triangles.Count - value);
            }
        }

        /// <summary>Recalculates the bounds, as Unity's triangles do.</summary>
        public void SetTriangles(int[] newTriangles, int submesh)
        {
            triangles[submesh] = (int[])newTriangles.Clone();
            RecalculateBounds();
        }

        /// <summary>Empties vertices and triangles; the bounds stay, as in Unity.</summary>
        public void Clear()
        {
            mVertices = new Vector3[0];
            mUv = new Vector2[0];
            for (int i = 0; i < triangles.Count; i++) triangles[i] = new int[0];
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { bounds = new Bounds(); return; }
            var box = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 vertex in mVertices) box.Encapsulate(vertex);
            bounds = box;
        }

        /// <summary>Nothing is rendered here, so there are no normals to keep.</summary>
        public void RecalculateNormals() { }

        internal Mesh Copy()
        {
            var copy = (Mesh)MemberwiseClone();
            copy.triangles = new List<int[]>(triangles);
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        bool instanced;

        public Mesh sharedMesh { get; set; }

        /// <summary>The filter's own copy of sharedMesh, made on first read.</summary>
        public Mesh mesh
        {
            get
            {
                if (!instanced) sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
                instanced = true;
                return sharedMesh;
            }
        }
    }

    public class Renderer : Component
    {
        Material[] mMaterials = new Material[0];
        bool instanced;

        /// <summary>
        /// Both getters hand out the renderer's own array, so writing an element changes the
        /// renderer, while Unity's getters return a copy that must be assigned back.
        /// </summary>
        public Material[] sharedMaterials { get { return mMaterials; } set { mMaterials = value; instanced = false; } }

        /// <summary>The renderer's own instances of sharedMaterials, made on first read.</summary>
        public Material[] materials
        {
            get
            {
                // The instances keep their sources' names, while Unity adds " (Instance)".
                if (!instanced) mMaterials = Array.ConvertAll(mMaterials, m => new Material(m));
                instanced = true;
                return mMaterials;
            }
        }

        /// <summary>The world box of the MeshFilter's mesh, or a point at the position without one.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? transform.WorldBox(filter.sharedMesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Shader shader { get; set; }
        public Texture2D mainTexture { get; set; }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color color; colors.TryGetValue(propertyName, out color); return color; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            // An unknown name gives a new shader here, while Unity's Shader.Find returns null.
            if (!shaders.TryGetValue(name, out shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Texture2D : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The file Resources/&lt;path&gt;.* beside the program, else null.</summary>
        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset)) return asset;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder) || Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length == 0) return null;
            // Any matching file loads as an empty Texture2D, whatever it holds, unlike Unity,
            // which loads the asset the file contains.
            return loaded[path] = new Texture2D { name = Path.GetFileName(path) };
        }
    }

    /// <summary>An orthographic camera looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                // No tag is checked here, while Unity's Camera.main returns only an enabled camera
                // tagged MainCamera.
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.enabled) return camera;
                return null;
            }
        }

        float UnitsPerPixel { get { return orthographicSize * 2 / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var offset = new Vector3((position.x - Screen.width / 2f) * UnitsPerPixel, (position.y - Screen.height / 2f) * UnitsPerPixel, 0);
            return new Ray(transform.position + transform.rotation * offset, transform.rotation * Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, while Unity reports the actual window.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }
}
