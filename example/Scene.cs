// The host's part, which Unity plays in the real game: builds the scene with the game's scripts, plays one
// frame of typed input at a time, and reports the values that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps all state that spans input lines: the frame counter, the trigger overlaps and the last
/// printed text of each value. One instance must therefore serve every Play call, or the change
/// reports and the trigger Enter/Exit pairs lose track.
/// </summary>
public class Scene
{
    public readonly GameObject mainCamera, title, crate, player, sprite, townsperson, dialogCamera, bubble, cursor;
    public readonly Cut cut;
    public readonly Animator cameraAnimator, playerAnimator;
    public readonly DepthOfField depth;
    public readonly AudioMixerSnapshot snapGame = new AudioMixerSnapshot();
    /// <summary>
    /// Incremented first in Step, so the first frame is 1. Only frame 1 sends Start, and every
    /// reported line begins with this number.
    /// </summary>
    public int frame;

    /// <summary>
    /// idle is one quad column (4 vertices, 2 triangles) and walk is two columns (6 vertices, 4
    /// triangles). Step puts one of them on the player's sprite each frame.
    /// </summary>
    readonly Sprite idle = MakeSprite("idle", 1), walk = MakeSprite("walk", 2);
    readonly List<(GameObject owner, Bounds box)> triggers = new List<(GameObject, Bounds)>();
    /// <summary>
    /// Holds the pairs of owner and collider that overlapped at the last check, so Enter and Exit
    /// fire once per crossing rather than every frame.
    /// </summary>
    readonly HashSet<(GameObject, Collider)> overlaps = new HashSet<(GameObject, Collider)>();
    /// <summary>
    /// Stores the last printed text for each value name. A name not yet here counts as changed, so
    /// frame 1 prints every value.
    /// </summary>
    readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    public Scene()
    {
        GameObject.NewScene();
        // The two AudioSources differ only by order: index 0 becomes the cutting sound and index 1
        // the final cut sound below.
        mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource), typeof(AudioSource), typeof(Animator));
        mainCamera.transform.position = new Vector3(0, 1, -10);
        cameraAnimator = mainCamera.GetComponent<Animator>();
        // The box spans x -5 to 5, y -5 to 5 and z -9 to 2. At their starting places the crate's,
        // the player's and the ground's colliders all meet it.
        triggers.Add((mainCamera, new Bounds(new Vector3(0, 0, -3.5f), new Vector3(10, 10, 11))));

        title = MeshObject("Title", new Vector3(0, 2, -5), new Vector3(4, 1, 0.2f), typeof(TextMesh), typeof(Title), typeof(Cutable));
        title.GetComponent<Title>().mesh = title.GetComponent<TextMesh>();
        title.GetComponent<TextMesh>().color = new Color(1, 1, 1, 0.9f);
        // Centred at y 1 with size 2, the crate has its bottom at y 0, where Step's floor clamp
        // holds it.
        crate = MeshObject("Crate", new Vector3(0, 1, 0), new Vector3(2, 2, 2), typeof(MeshCollider), typeof(Rigidbody), typeof(Cutable));
        crate.GetComponent<MeshCollider>().sharedMesh = crate.GetComponent<MeshFilter>().mesh;
        // The ground's top is at y 0. It has no Rigidbody, so Step never moves it, yet its
        // collider still counts for the triggers and for Physics.Raycast.
        new GameObject("Ground", typeof(MeshCollider)).GetComponent<MeshCollider>().sharedMesh = Box(new Vector3(40, 0.2f, 40), new Vector3(0, -0.1f, 0));

        player = new GameObject("Player", typeof(Rigidbody), typeof(MeshCollider), typeof(Animator), typeof(Controller));
        player.transform.position = new Vector3(-3, 0, 0);
        // The box is centred one unit up, so its bottom is at the player's own y, and a player at
        // y 0 stands on the floor.
        player.GetComponent<MeshCollider>().sharedMesh = Box(new Vector3(1, 2, 1), new Vector3(0, 1, 0));
        playerAnimator = player.GetComponent<Animator>();
        player.GetComponent<Controller>().anim = playerAnimator;
        player.GetComponent<Controller>().cam = mainCamera.GetComponent<Camera>();
        sprite = new GameObject("Sprite", typeof(SpriteRenderer), typeof(MeshFilter), typeof(MeshRenderer), typeof(SpriteToMesh));
        sprite.transform.SetParent(player.transform, true);
        sprite.transform.position = player.transform.position;
        sprite.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "Sprites-Default" } };
        sprite.GetComponent<SpriteRenderer>().sprite = idle;
        sprite.GetComponent<SpriteToMesh>().spriteR = sprite.GetComponent<SpriteRenderer>();
        sprite.GetComponent<SpriteToMesh>().changeMesh = true;

        bubble = new GameObject("Bubble");
        townsperson = new GameObject("Townsperson", typeof(PNJInterract));
        townsperson.transform.position = new Vector3(6, 0, 0);
        // This box spans x 5 to 7, y -1 to 1 and z -1 to 1, and the ground's collider meets it
        // too. The player's one-unit-wide collider reaches it once the player's x is 4.5 or more.
        triggers.Add((townsperson, new Bounds(townsperson.transform.position, new Vector3(2, 2, 2))));
        PNJInterract pnj = townsperson.GetComponent<PNJInterract>();
        pnj.posPlayer = new Vector3(5, 0, -2);
        pnj.bubble = bubble;
        pnj.animCam = cameraAnimator;
        dialogCamera = new GameObject("Dialogue Camera", typeof(CinemachineVirtualCameraBase), typeof(CameraDialog));
        dialogCamera.GetComponent<CameraDialog>().bubble = bubble;
        cursor = new GameObject("Cursor", typeof(RectTransform), typeof(Image), typeof(FollowMouse));

        GameObject cutLine = new GameObject("Cut Line", typeof(RectTransform), typeof(Image));
        cutLine.transform.position = new Vector3(-100, -100);
        PostProcessProfile profile = new PostProcessProfile();
        depth = profile.AddSettings<DepthOfField>();
        cut = mainCamera.AddComponent<Cut>();
        cut.snapGame = snapGame;
        cut.cutting = mainCamera.GetComponents<AudioSource>()[0];
        cut.finalCut = mainCamera.GetComponents<AudioSource>()[1];
        cut.animCam = cameraAnimator;
        cut.profile = profile;
        cut.lookAt = player.transform;
        cut.testMat = new Material { name = "Cap" };
        cut.cutImg = cutLine.GetComponent<Image>();
    }

    /// <summary>Plays one line of input: tokens "mouse X Y", "down", "h N", "v N", "jump" and "frames N".</summary>
    public List<string> Play(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless and an empty line plays one
        // frame with no input.
        string[] tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Axes and buttons last for every frame of this line and no longer. The mouse position is
        // not cleared, so it keeps its last value.
        Input.axes.Clear();
        Input.buttonsDown.Clear();
        Input.mouseButtons.Clear();
        // A later "frames" overrides an earlier one. The count is truncated ("frames 2.7" plays
        // 2), and zero or less plays no frame.
        int frames = 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            switch (tokens[i])
            {
                case "mouse": Input.mousePosition = new Vector3(Number(tokens, ++i), Number(tokens, ++i)); break;
                case "down": Input.mouseButtons.Add(0); break;
                case "h": Input.axes["Horizontal"] = Number(tokens, ++i); break;
                case "v": Input.axes["Vertical"] = Number(tokens, ++i); break;
                case "jump": Input.buttonsDown.Add("Jump"); break;
                case "frames": frames = (int)Number(tokens, ++i); break;
                // An unknown token aborts the line before any frame plays, but inputs set before
                // it stay until the next line clears them.
                default: throw new FormatException("unknown input: " + tokens[i]);
            }
        }
        List<string> changes = new List<string>();
        // Changes are gathered after each frame, so "frames 3" can print one value up to three
        // times, each with its own frame number.
        for (int i = 0; i < frames; i++)
        {
            Step();
            changes.AddRange(Changes());
        }
        return changes;
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same on any locale. A missing or
    /// non-numeric token throws FormatException naming the token before it; for example, "h x"
    /// gives "a number is missing after h".
    /// </summary>
    static float Number(string[] tokens, int i)
    {
        if (i < tokens.Length && float.TryParse(tokens[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            return value;
        }
        throw new FormatException("a number is missing after " + tokens[i - 1]);
    }

    void Step()
    {
        frame++;
        Time.deltaTime = 0.1f;
        Screen.width = 800;
        Screen.height = 600;
        // Gravity is added before the scripts run, so Update already sees it: a body at rest has
        // vertical velocity -0.981 after one frame.
        foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
        {
            body.velocity += new Vector3(0, -9.81f * Time.deltaTime, 0);
        }
        foreach (string message in frame == 1 ? new[] { "Start", "Update" } : new[] { "Update" })
        {
            // On frame 1 every active object gets Start before any gets Update. Each pass copies
            // the active objects first, so an object deactivated during the pass still gets the
            // message, and one created during it waits for the next pass.
            foreach (GameObject o in GameObject.all.Where(o => o.activeInHierarchy).ToArray())
            {
                o.SendMessage(message);
            }
        }
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            behaviour.StepCoroutines();
        }
        // The player's animation shows the walk clip while it walks.
        sprite.GetComponent<SpriteRenderer>().sprite = playerAnimator.GetBool("isWalking") ? walk : idle;
        // Moves each body by velocity times deltaTime, then lifts any body whose collider dips
        // below y 0 and zeroes its vertical speed. For the resting crate at y 1, velocity -0.981
        // moves it to 0.9019 and its bottom to -0.0981, so it is lifted back to 1.
        foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
        {
            body.transform.position += body.velocity * Time.deltaTime;
            Collider collider = body.GetComponent<Collider>();
            // Without an enabled collider the bottom counts as 0, so the body is never lifted and
            // falls with no floor.
            float bottom = collider && collider.enabled ? collider.bounds.min.y : 0;
            if (bottom < 0)
            {
                body.transform.position -= new Vector3(0, bottom, 0);
                body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
            }
        }
        // Colliders that were destroyed or turned off leave the triggers without a message.
        overlaps.RemoveWhere(pair => !pair.Item2 || !pair.Item2.enabled || !pair.Item2.gameObject.activeInHierarchy);
        // Add is true only for a new pair and Remove only for a present one, so each crossing
        // sends exactly one Enter or one Exit.
        foreach ((GameObject owner, Bounds box) in triggers)
        {
            foreach (Collider collider in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
            {
                bool inside = collider.bounds.Intersects(box);
                if (inside && overlaps.Add((owner, collider)))
                {
                    owner.SendMessage("OnTriggerEnter", collider);
                }
                else if (!inside && overlaps.Remove((owner, collider)))
                {
                    owner.SendMessage("OnTriggerExit", collider);
                }
            }
        }
        // The camera animator's dialog state makes the dialogue camera live.
        CinemachineVirtualCameraBase vcam = dialogCamera.GetComponent<CinemachineVirtualCameraBase>();
        // The dialogue camera is live exactly while the camera animator's trigger list holds
        // "dialog".
        CinemachineCore.Instance.liveCamera = cameraAnimator.triggers.Contains("dialog") ? vcam : null;
        CameraState state = new CameraState();
        dialogCamera.GetComponent<CameraDialog>().InvokePostPipelineStageCallback(vcam, CinemachineCore.Stage.Finalize, ref state, Time.deltaTime);
    }

    /// <summary>
    /// This is an iterator: the table is built when Play's AddRange enumerates it, right after
    /// Step, so every value is read for the frame just played.
    /// </summary>
    IEnumerable<string> Changes()
    {
        RectTransform line = cut.cutImg.rectTransform;
        // Reading the renderer's material for "sprite mesh" below makes, on the first call, the
        // renderer's own copy of its first material, and later reads return that copy.
        Mesh spriteMesh = sprite.GetComponent<MeshFilter>().mesh;
        (string, object)[] values =
        {
            ("cut line position", line.position),
            ("cut line size", line.sizeDelta),
            ("cut line angle", line.eulerAngles.z),
            ("cutting sound playing", cut.cutting.isPlaying),
            ("final cut sound playing", cut.finalCut.isPlaying),
            ("cut list", string.Join(", ", Cut.cutList.Select(c => c.name))),
            ("meshes", string.Join(", ", Object.FindObjectsOfType<MeshFilter>().Select(m => m.name + " " + m.mesh.triangles.Length / 3 + " triangles"))),
            ("camera triggers", string.Join(", ", cameraAnimator.triggers)),
            ("focus distance", depth.focusDistance.value),
            ("title alpha", title.GetComponent<TextMesh>().color.a),
            ("player position", player.transform.position),
            ("player yaw", player.transform.eulerAngles.y),
            ("player scale x", player.transform.localScale.x),
            ("player isWalking", playerAnimator.GetBool("isWalking")),
            ("player isGrounded", playerAnimator.GetBool("isGrounded")),
            ("player triggers", string.Join(", ", playerAnimator.triggers)),
            ("player inCine", player.GetComponent<Controller>().inCine),
            ("bubble shown", bubble.activeSelf),
            ("cursor position", cursor.transform.position),
            ("cursor visible", Cursor.visible),
            ("sprite mesh", spriteMesh.vertices.Length + " vertices, texture " + sprite.GetComponent<MeshRenderer>().material.mainTexture.name),
        };
        foreach ((string name, object value) in values)
        {
            // Floats get two decimals and other values their own ToString, so alpha 0.9 prints
            // "0.90". A change too small to alter the text is not reported.
            string text = value is float f ? f.ToString("F2", CultureInfo.InvariantCulture) : value.ToString();
            if (!shown.TryGetValue(name, out string old) || old != text)
            {
                shown[name] = text;
                yield return frame + " " + name + ": " + text;
            }
        }
    }

    /// <summary>A mesh object with its own material, as the scene's boxes are.</summary>
    static GameObject MeshObject(string name, Vector3 position, Vector3 size, params Type[] components)
    {
        // The box is centred on the object's origin, so position is its centre. Each object gets a
        // new material named after it, shared with no other object.
        GameObject o = new GameObject(name, new[] { typeof(MeshFilter), typeof(MeshRenderer) }.Concat(components).ToArray());
        o.transform.position = position;
        o.GetComponent<MeshFilter>().mesh = Box(size, Vector3.zero);
        o.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = name } };
        return o;
    }

    /// <summary>Four vertices a face, each face wound to face outward, with normals, uvs and tangents.</summary>
    public static Mesh Box(Vector3 size, Vector3 center)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();
        Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
        // Faces 0 to 2 face +x, +y and +z, and faces 3 to 5 face the opposite ways; u is the next
        // axis and w = normal × u. For face 0 the normal is (1,0,0), u is (0,1,0) and w is
        // (0,0,1), so corner (-1,-1) lands at (size.x/2, -size.y/2, -size.z/2) from the centre.
        for (int face = 0; face < 6; face++)
        {
            Vector3 normal = axes[face % 3] * (face < 3 ? 1 : -1);
            Vector3 u = axes[(face + 1) % 3];
            Vector3 w = Vector3.Cross(normal, u);
            foreach (Vector2 corner in new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) })
            {
                vertices.Add(center + Vector3.Scale(size * 0.5f, normal + u * corner.x + w * corner.y));
                uvs.Add(new Vector2((corner.x + 1) / 2, (corner.y + 1) / 2));
            }
            // The corners run counterclockwise in the (u, w) plane, so each triangle's first two
            // edges cross to the outward normal. Each face uses only its own four vertices, giving
            // 24 vertices and 12 triangles, and RecalculateNormals gives every vertex exactly its
            // face's normal.
            triangles.AddRange(new[] { 0, 2, 3, 0, 1, 2 }.Select(i => face * 4 + i));
        }
        Mesh mesh = new Mesh();
        mesh.SetVertices(vertices);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(triangles, 0);
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        return mesh;
    }

    /// <summary>A strip of quads standing on the pivot and facing the camera.</summary>
    static Sprite MakeSprite(string name, int columns)
    {
        // Vertex 2i is the bottom and 2i+1 the top of the edge at x = i/columns - 0.5, so the
        // strip spans x -0.5 to 0.5 and y 0 to 1.
        List<Vector2> vertices = new List<Vector2>();
        List<ushort> triangles = new List<ushort>();
        for (int i = 0; i <= columns; i++)
        {
            vertices.Add(new Vector2((float)i / columns - 0.5f, 0));
            vertices.Add(new Vector2((float)i / columns - 0.5f, 1));
            if (i < columns)
            {
                // Column i takes triangles (2i, 2i+1, 2i+3) and (2i, 2i+3, 2i+2); with two
                // columns, column 1 uses 2, 3, 5 and 2, 5, 4.
                triangles.AddRange(new[] { 0, 1, 3, 0, 3, 2 }.Select(t => (ushort)(2 * i + t)));
            }
        }
        return new Sprite
        {
            texture = new Texture2D(32, 32) { name = name },
            vertices = vertices.ToArray(),
            uv = vertices.Select(v => new Vector2(v.x + 0.5f, v.y)).ToArray(),
            triangles = triangles.ToArray(),
        };
    }
}
