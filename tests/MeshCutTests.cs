/*
 * Tests MeshCut.Cut through the effects it leaves on the scene: the pieces it returns, their
 * meshes, materials and physics parts, and what is moved between them. The victim object comes
 * back first, renamed "left", and a new object second, renamed "right". A second submesh and
 * material hold the cap. A plane that misses gives an empty array. A piece too small comes back as
 * null. Children, hinges and ParentHinge links on the right side are carried over to the right
 * piece.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, as Unity's is: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// MeshCut.Cut on the scene's 2 x 2 x 2 crate at (0, 1, 0).
public class MeshCutTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts from a scene of its own.
    /// </summary>
    readonly Scene scene = new Scene();

    GameObject[] Slice(GameObject victim, Vector3 anchor, Vector3 normal) => MeshCut.Cut(victim, anchor, normal, scene.cut.testMat);

    static Mesh MeshOf(GameObject o) => o.GetComponent<MeshFilter>().mesh;

    [Fact]
    public void SplitsIntoCappedPiecesOnEachSideOfThePlane()
    {
        // A mass other than the default, so the check on the right piece shows it was copied from
        // the victim.
        scene.crate.GetComponent<Rigidbody>().mass = 3;
        GameObject[] pieces = Slice(scene.crate, new Vector3(0, 1, 0), Vector3.right);

        Assert.Same(scene.crate, pieces[0]);
        Assert.Equal(new[] { "Crate left", "Crate right" }, pieces.Select(p => p.name));
        // The tolerance lets vertices on the plane x = 0 belong to both pieces.
        Assert.All(MeshOf(pieces[0]).vertices, v => Assert.True(v.x <= 1e-5f));
        Assert.All(MeshOf(pieces[1]).vertices, v => Assert.True(v.x >= -1e-5f));
        foreach (GameObject piece in pieces)
        {
            Assert.Equal(2, MeshOf(piece).subMeshCount);
            // Submesh 1 is the cap: 24 indices are eight triangles.
            Assert.Equal(24, MeshOf(piece).GetTriangles(1).Length);
            Assert.Equal(new[] { "Crate", "Cap" }, piece.GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.name));
        }
        Assert.Equal(3, pieces[1].GetComponent<Rigidbody>().mass);
        Assert.True(pieces[1].GetComponent<MeshCollider>().convex);
        Assert.Same(MeshOf(pieces[1]), pieces[1].GetComponent<MeshCollider>().sharedMesh);

        // Cutting a piece that is already capped reuses its cap material and submesh rather than
        // adding a third.
        GameObject[] again = Slice(pieces[0], new Vector3(0, 1, 0), Vector3.up);
        Assert.Equal(2, again[0].GetComponent<MeshRenderer>().sharedMaterials.Length);
        Assert.Equal(2, MeshOf(again[0]).subMeshCount);
    }

    [Fact]
    public void RecuttingACappedPieceCapsItsNewOutlineOnce()
    {
        // A slanted normal, so the first cap lies across the crate's faces.
        GameObject piece = Slice(scene.crate, new Vector3(0, 1, 0), new Vector3(1, 2, 3))[0];
        Mesh corner = MeshOf(Slice(piece, new Vector3(0.1f, 1.2f, 0.3f), new Vector3(0, 1, 1))[0]);

        // The new outline has four points, so its cap is one fan of four triangles.
        int[] caps = corner.GetTriangles(1);
        // Only the new cap faces along the second plane's normal, so counting those triangles
        // separates it from the first cap.
        Assert.Equal(4, Enumerable.Range(0, caps.Length / 3).Count(t => corner.normals[caps[3 * t]] == new Vector3(0, 1, 1).normalized));
    }

    [Fact]
    public void APlaneThatMissesLeavesTheMeshAsItWas()
    {
        Mesh before = MeshOf(scene.crate);

        // The crate spans x from -1 to 1, so the plane x = 5 touches nothing.
        Assert.Empty(Slice(scene.crate, new Vector3(5, 1, 0), Vector3.right));
        Assert.Same(before, MeshOf(scene.crate));
        Assert.Equal("Crate", scene.crate.name);
    }

    [Fact]
    public void PiecesTooSmallComeBackNull()
    {
        // One frame first fills the cut list, so the check below shows the null piece was taken
        // off it.
        scene.Play("");
        Vector3 corner = new Vector3(0.8f, 1.8f, 0.8f);

        // With normal -(1, 1, 1), the left side is the tip beyond (0.8, 1.8, 0.8) toward the
        // corner (1, 2, 1), too small to keep.
        GameObject[] smallLeft = Slice(scene.crate, corner, -Vector3.one);
        Assert.Null(smallLeft[0]);
        Assert.NotNull(smallLeft[1]);
        // The victim object still stands for that null piece and loses its collider and Cutable.
        Assert.Null(scene.crate.GetComponent<MeshCollider>());
        Assert.Null(scene.crate.GetComponent<Cutable>());
        Assert.DoesNotContain("Crate left", Cut.cutList.Select(c => c.name));

        // Flipping the normal puts the tip on the right, so the null moves to the second slot.
        GameObject[] smallRight = Slice(smallLeft[1], corner, Vector3.one);
        Assert.NotNull(smallRight[0]);
        Assert.Null(smallRight[1]);
    }

    [Fact]
    public void ChildrenAndHingesOnTheRightSideMoveToTheRightPiece()
    {
        // With x scale 2, the hinge's local anchor (0.5, 0, 0) lies at world x = 1, right of the
        // cut.
        scene.crate.transform.localScale = new Vector3(2, 1, 1);
        GameObject child = new GameObject("Child");
        child.transform.SetParent(scene.crate.transform, true);
        child.transform.position = new Vector3(0.5f, 1, 0);
        scene.crate.AddComponent<HingeJoint>().anchor = new Vector3(0.5f, 0, 0);
        HingeJoint door = new GameObject("Door").AddComponent<HingeJoint>();
        door.connectedBody = scene.crate.GetComponent<Rigidbody>();
        door.connectedAnchor = new Vector3(0.5f, 0, 0);
        scene.crate.AddComponent<ParentHinge>().hingeParent = door.gameObject;

        GameObject right = Slice(scene.crate, new Vector3(0, 1, 0), Vector3.right)[1];

        Assert.Same(right.transform, child.transform.parent);
        // Moving to the new parent leaves the child's world position as it was.
        Assert.Equal(new Vector3(0.5f, 1, 0), child.transform.position);
        Assert.Empty(scene.crate.GetComponents<HingeJoint>());
        Assert.Equal(new Vector3(0.5f, 0, 0), right.GetComponent<HingeJoint>().anchor);
        Assert.Same(right.GetComponent<Rigidbody>(), door.connectedBody);
        Assert.Same(door.gameObject, right.GetComponent<ParentHinge>().hingeParent);
        Assert.Null(scene.crate.GetComponent<ParentHinge>());
    }
}
