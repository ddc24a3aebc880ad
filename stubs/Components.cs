// Stand-in for Unity's engine components and services (UnityEngine): meshes, rendering, physics, camera,
// animation, sound and input. Values that the host sets each frame are plain static members.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        List<int[]> submeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];

        /// <summary>All submeshes' triangles; setting them leaves one submesh.</summary>
        public int[] triangles
        {
            get => submeshes.SelectMany(s => s).ToArray();
            set => submeshes = new List<int[]> { value };
        }

        public int subMeshCount
        {
            get => submeshes.Count;
            set => submeshes = Enumerable.Range(0, value).Select(i => i < submeshes.Count ? submeshes[i] : new int[0]).ToList();
        }

        /// <summary>Always computed from the vertices.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
                foreach (Vector3 v in vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetTangents(List<Vector4> inTangents) => tangents = inTangents.ToArray();
        public void SetTriangles(List<int> inTriangles, int submesh) => submeshes[submesh] = inTriangles.ToArray();
        public int[] GetTriangles(int submesh) => submeshes[submesh];

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0)
            {
                uv = uvs.ToArray();
            }
            else
            {
                uv2 = uvs.ToArray();
            }
        }

        public void Clear()
        {
            vertices = normals = new Vector3[0];
            uv = uv2 = new Vector2[0];
            tangents = new Vector4[0];
            triangles = new int[0];
        }

        /// <summary>Each vertex takes the normalised sum of the face normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[vertices.Length];
            int[] t = triangles;
            for (int i = 0; i < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]).normalized;
                sums[t[i]] += face;
                sums[t[i + 1]] += face;
                sums[t[i + 2]] += face;
            }
            normals = Array.ConvertAll(sums, n => n.normalized);
        }

        /// <summary>Plain: one tangent along x a vertex.</summary>
        public void RecalculateTangents() => tangents = Array.ConvertAll(vertices, v => new Vector4(1, 0, 0, 1));

        /// <summary>Plain: the bounds are always read from the vertices.</summary>
        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
        }

        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped in this stub, unlike Unity, whose texture keeps them as its
        /// size.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Vector2[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public ushort[] triangles { get; set; }
    }

    public class Renderer : Component
    {
        bool ownMaterial;

        public Material[] sharedMaterials { get; set; } = new Material[0];

        public Material[] materials
        {
            // This stub returns the shared array itself, where Unity returns a new array of
            // per-renderer material copies.
            get => sharedMaterials;
            set => sharedMaterials = (Material[])value.Clone();
        }

        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    // The copy keeps the source's name here, whereas Unity appends " (Instance)"
                    // to an instanced material's name.
                    sharedMaterials[0] = new Material(sharedMaterials[0]);
                    ownMaterial = true;
                }
                return sharedMaterials[0];
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class TextMesh : Component
    {
        public Color color { get; set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>World bounds.</summary>
        public abstract Bounds bounds { get; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        public override Bounds bounds
        {
            get
            {
                Bounds local = sharedMesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z)));
                }
                return world;
            }
        }
    }

    /// <summary>Impulse is the only mode that the game uses.</summary>
    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1;
        public Vector3 velocity { get; set; }

        public void AddForce(float x, float y, float z, ForceMode mode) => velocity += new Vector3(x, y, z) / mass;
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    /// <summary>
    /// This stub only stores its settings and constrains no bodies, unlike Unity's joint.
    /// </summary>
    public class HingeJoint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; }
        public bool useLimits { get; set; }
        public JointLimits limits { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public static class Physics
    {
        /// <summary>True when the ray meets the world bounds of an enabled collider within maxDistance;
        /// a collider that holds the origin is skipped.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 d = direction.normalized;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                Bounds b = collider.bounds;
                if (!collider.enabled || b.Contains(origin))
                {
                    continue;
                }
                float near = 0;
                float far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    if (d[i] == 0)
                    {
                        far = origin[i] < b.min[i] || origin[i] > b.max[i] ? -1 : far;
                        continue;
                    }
                    float toMin = (b.min[i] - origin[i]) / d[i];
                    float toMax = (b.max[i] - origin[i]) / d[i];
                    near = MathF.Max(near, MathF.Min(toMin, toMax));
                    far = MathF.Min(far, MathF.Max(toMin, toMax));
                }
                if (near <= far)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        /// <summary>Perspective, from the camera's position along its rotation.</summary>
        public Ray ViewportPointToRay(Vector3 pos)
        {
            float halfHeight = MathF.Tan(fieldOfView * MathF.PI / 360);
            Vector3 local = new Vector3((pos.x * 2 - 1) * halfHeight * Screen.width / Screen.height, (pos.y * 2 - 1) * halfHeight, 1);
            // The ray starts at the camera's position here, whereas Unity's starts on the near
            // clipping plane.
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    /// <summary>Keeps the bools and the triggers set on it, in the order they were fired.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        /// <summary>
        /// Triggers pile up and are never consumed in this stub; in Unity a trigger resets once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play sets isPlaying until Stop, with no clip involved; Unity's source stops playing when
        /// its clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Set by the host each frame.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> buttonsDown = new HashSet<string>();
        public static readonly HashSet<int> mouseButtons = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// An axis never set gives 0 here, while Unity throws for an axis not defined in its input
        /// settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetMouseButton(int button) => mouseButtons.Contains(button);
    }

    public static class Time
    {
        public static float deltaTime { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 600;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
