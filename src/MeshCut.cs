/*
 * Splits a mesh object in two along a plane and caps the opening. Cut converts the plane into the
 * object's local space and sorts every triangle by side. Whole triangles go to one of two
 * BuildMesh collectors, and straddling ones go to CutFace, which splits them and records each
 * crossing segment in newVertices. Capping then chains those segments into loops, and Fill fans
 * each loop into cap triangles for both halves. The original object keeps the left half, and a new
 * object gets the right half with a copied Rigidbody mass and the hinge joints and children on
 * that side. The static leftMesh, rightMesh and newVertices are shared by these steps and reset at
 * the start of each Cut, so within one call the steps must run in this order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects triangles for one new mesh. Vertices are never shared: each triangle adds three.
/// </summary>
public class BuildMesh
{
    /// <summary>
    /// Parallel per-vertex lists: index k in each list describes the same vertex, and indices are
    /// assigned in the order triangles arrive.
    /// </summary>
    private List<Vector3> vertices = new List<Vector3>();
    private List<Vector3> normals = new List<Vector3>();
    private List<Vector2> uvs = new List<Vector2>();
    private List<Vector4> tangents = new List<Vector4>();
    /// <summary>
    /// Holds one index list per submesh; the list position is the submesh number, and a list may
    /// stay empty if no triangle lands in that submesh.
    /// </summary>
    private List<List<int>> subIndices = new List<List<int>>();

    /// <summary>
    /// Appends the three corners and their attributes at the end of the lists and records their
    /// indices in the given submesh. Only the first three entries of each array are read. The
    /// values are copied into the lists, so callers may change or reuse the arrays afterwards.
    /// </summary>
    public void AddTriangle(Vector3[] vertices, Vector3[] normals, Vector2[] uvs, Vector4[] tangents, int submesh)
    {
        int vertCount = this.vertices.Count;

        this.vertices.Add(vertices[0]);
        this.vertices.Add(vertices[1]);
        this.vertices.Add(vertices[2]);

        this.normals.Add(normals[0]);
        this.normals.Add(normals[1]);
        this.normals.Add(normals[2]);

        this.uvs.Add(uvs[0]);
        this.uvs.Add(uvs[1]);
        this.uvs.Add(uvs[2]);

        this.tangents.Add(tangents[0]);
        this.tangents.Add(tangents[1]);
        this.tangents.Add(tangents[2]);
        
        // Pads with empty lists so submesh is a valid index; for example, a first triangle in
        // submesh 2 creates lists 0, 1 and 2.
        if (subIndices.Count < submesh + 1) {
            for (int i = subIndices.Count; i < submesh + 1; i++) {
                subIndices.Add(new List<int>());
            }
        }

        // vertCount was read before the adds, so these indices point at the three vertices just
        // appended.
        subIndices[submesh].Add(vertCount);
        subIndices[submesh].Add(vertCount+1);
        subIndices[submesh].Add(vertCount+2);
    }

    /// <summary>
    /// Builds a fresh Mesh from everything collected so far, each time it is called.
    /// </summary>
    public Mesh GetMesh()
    {
        Mesh m = new Mesh();
        m.name = "Mesh";

        m.SetVertices(vertices);
        m.SetNormals(normals);
        m.SetUVs(0, uvs);
        // The same UVs fill both channel 0 and channel 1.
        m.SetUVs(1, uvs);
        m.SetTangents(tangents);

        // The submesh count follows the padded index lists, so submeshes line up by number with
        // the renderer's material slots.
        m.subMeshCount = subIndices.Count;
        for(int i = 0; i < subIndices.Count; i++) {
            m.SetTriangles(subIndices[i], i);
        }
        
        return m;
    }
}

public class MeshCut
{
    /// <summary>
    /// Stores cut-edge endpoints in pairs: entries 2k and 2k+1 are the two points where one
    /// straddling triangle meets the plane. The list is cleared at the start of each Cut and read
    /// by Capping.
    /// </summary>
    private static List<Vector3> newVertices = new List<Vector3>();

    /// <summary>
    /// Collectors for the positive-side and negative-side halves, replaced on every Cut and written
    /// by CutFace and Fill.
    /// </summary>
    private static BuildMesh leftMesh;
    private static BuildMesh rightMesh;

    /// <summary>
    /// Returns an empty array when nothing is split. Otherwise it returns the left piece and the
    /// right piece, either of which may be null if that piece's bounds are small. The victim needs
    /// a MeshFilter and a MeshRenderer, and its mesh must have normals, uv and tangents for every
    /// vertex index it uses.
    /// </summary>
    public static GameObject[] Cut(GameObject victim, Vector3 anchorPoint, Vector3 normalDirection, Material capMaterial)
    {
        // The normal and the anchor both go into the victim's local space so they can be tested
        // against raw mesh vertices; negating the normal decides which side counts as left.
        Plane cuttingPlane = new Plane(victim.transform.InverseTransformDirection(-normalDirection), victim.transform.InverseTransformPoint(anchorPoint));
        Mesh mesh = victim.GetComponent<MeshFilter>().mesh;
        newVertices.Clear();
        
        leftMesh = new BuildMesh();
        rightMesh = new BuildMesh();

        bool[] sides = new bool[3];

        int[] tris;
        int p1;
        int p2;
        int p3;
        // Both flags start true and are cleared by any triangle that reaches the other half or is
        // split, so both stay true only for a mesh with no triangles.
        bool allLeft = true;
        bool allRight = true;
        for (int s = 0; s < mesh.subMeshCount; s++) {
            tris = mesh.GetTriangles(s);
            for (int tri = 0; tri < tris.Length; tri += 3) {
                p1 = tris[tri];
                p2 = tris[tri + 1];
                p3 = tris[tri + 2];

                // GetSide is true on the side the plane normal points to, and those corners count
                // as left.
                sides[0] = cuttingPlane.GetSide(mesh.vertices[p1]);
                sides[1] = cuttingPlane.GetSide(mesh.vertices[p2]);
                sides[2] = cuttingPlane.GetSide(mesh.vertices[p3]);

                Vector3[] buildVerts = new Vector3[] {mesh.vertices[p1], mesh.vertices[p2], mesh.vertices[p3]};
                Vector3[] buildNorms = new Vector3[] {mesh.normals[p1], mesh.normals[p2], mesh.normals[p3]};
                Vector2[] buildUvs = new Vector2[] {mesh.uv[p1], mesh.uv[p2], mesh.uv[p3]};
                Vector4[] buildTangents = new Vector4[] { mesh.tangents[p1], mesh.tangents[p2], mesh.tangents[p3] };

                // When all three corners are on one side, the triangle is copied whole into that
                // half with its original submesh.
                if (sides[0] == sides[1] && sides[0] == sides[2])
                {
                    if (sides[0])
                    {
                        allRight = false;
                        leftMesh.AddTriangle(buildVerts, buildNorms, buildUvs, buildTangents, s);
                    }
                    else
                    {
                        allLeft = false;
                        rightMesh.AddTriangle(buildVerts, buildNorms, buildUvs, buildTangents, s);
                    }
                }
                else
                {
                    allLeft = false;
                    allRight = false;
                    // With mixed sides, CutFace splits the triangle and adds one crossing segment
                    // to newVertices.
                    CutFace(cuttingPlane, buildVerts, buildNorms, buildUvs, buildTangents, s);
                }
            }
        }

        // If every triangle fell on one side, nothing is changed.
        if (allLeft || allRight) { return new GameObject[0]; }
        
        // The cap material is appended as a new last slot unless the last slot already holds a
        // material of the same name, so a piece that is cut again reuses its cap slot. For
        // example, two original materials give three slots, and the cap submesh index is 2.
        Material[] mats = victim.GetComponent<MeshRenderer>().sharedMaterials;
        if (mats[mats.Length - 1].name != capMaterial.name) {
            Material[] newMats = new Material[mats.Length + 1];
            mats.CopyTo(newMats, 0);
            newMats[mats.Length] = capMaterial;
            mats = newMats;
        }
        // Capping must run after the triangle loop, since it reads every segment CutFace stored,
        // and before GetMesh, since it adds cap triangles to both collectors.
        Capping(cuttingPlane, mats.Length - 1);

        Mesh left = leftMesh.GetMesh();
        Mesh right = rightMesh.GetMesh();
        left.name = victim.name + " left mesh";
        right.name = victim.name + " right mesh";
        
        // The victim object is reused as the left piece and renamed; only the right piece is a new
        // object.
        string oldName = victim.name;
        victim.name = oldName + " left";
        victim.GetComponent<MeshFilter>().mesh = left;

        GameObject v1 = victim;
        // The new object copies position and rotation here; its parent and scale are set later,
        // before children move over.
        GameObject v2 = new GameObject(oldName + " right", new System.Type[] { typeof(MeshFilter), typeof(MeshRenderer) });
        v2.transform.position = victim.transform.position;
        v2.transform.rotation = victim.transform.rotation;
        v2.GetComponent<MeshFilter>().mesh = right;

        // Only the mass is copied to the right piece's new Rigidbody.
        if (victim.GetComponent<Rigidbody>())
        {
            v2.AddComponent<Rigidbody>().mass = victim.GetComponent<Rigidbody>().mass;
        }
        if (victim.GetComponent<MeshCollider>())
        {
            // Colliders change only when the right piece is large enough.
            if (right.bounds.size.sqrMagnitude > 5f)
            {
                // The squared size compares the squared diagonal of the bounds, so the threshold 5
                // means a diagonal above about 2.24 units; a size of (2, 1, 0) gives exactly 5 and
                // leaves both colliders unchanged.
                victim.GetComponent<MeshCollider>().sharedMesh = left;
                // The new collider is marked convex before its mesh is assigned.
                v2.AddComponent<MeshCollider>().convex = true;
                v2.GetComponent<MeshCollider>().sharedMesh = right;
            }
        }

        // These are hinges on other objects that connect to the victim. When such a joint's
        // connectedAnchor, which is in the victim's local space, lies on the right side, the joint
        // is pointed at the right piece's Rigidbody and the ParentHinge record moves to that
        // piece.
        foreach (ParentHinge hingeParent in victim.GetComponents<ParentHinge>())
        {
            foreach (HingeJoint thisjoint in hingeParent.hingeParent.GetComponents<HingeJoint>())
            {
                if (thisjoint.connectedBody == victim.GetComponent<Rigidbody>() && !cuttingPlane.GetSide(thisjoint.connectedAnchor))
                {
                    v2.AddComponent<ParentHinge>().hingeParent = hingeParent.hingeParent;
                    thisjoint.connectedBody = v2.GetComponent<Rigidbody>();
                    Object.Destroy(hingeParent);
                }
            }
        }
        v2.layer = victim.layer;
        
        // Joints on the victim whose anchor lies on the right side are recreated on the right
        // piece with the same settings, and any ParentHinge on the connected body is updated to
        // name the right piece. autoConfigureConnectedAnchor is turned off so the copied
        // connectedAnchor is kept.
        foreach (HingeJoint j in victim.GetComponents<HingeJoint>())
        {
            if (!cuttingPlane.GetSide(j.anchor))
            {
                HingeJoint newjoint = v2.AddComponent<HingeJoint>();
                newjoint.connectedBody = j.connectedBody;
                if (j.connectedBody && j.connectedBody.GetComponent<ParentHinge>())
                {
                    j.connectedBody.GetComponent<ParentHinge>().hingeParent = v2;
                }
                newjoint.anchor = j.anchor;
                newjoint.axis = j.axis;
                newjoint.useLimits = j.useLimits;
                newjoint.limits = j.limits;
                newjoint.connectedAnchor = j.connectedAnchor;
                newjoint.autoConfigureConnectedAnchor = false;
                Object.Destroy(j);
            }
        }

        // Children are collected first and moved after the loop, because reparenting inside the
        // loop would change childCount and the indices. Sides are tested on localPosition, which
        // is in the same space as the plane.
        List<Transform> v2Children = new List<Transform>();
        for (int i = 0; i < victim.transform.childCount; i++)
        {
            if (!cuttingPlane.GetSide(victim.transform.GetChild(i).localPosition))
            {
                v2Children.Add(victim.transform.GetChild(i));
            }
        }
        // The right piece joins the victim's parent, if there is one, so both halves sit in the
        // same hierarchy.
        if (victim.transform.parent != null)
        {
            v2.transform.parent = victim.transform.parent;
        }
        v2.transform.localScale = victim.transform.localScale;
        foreach (Transform child in v2Children)
        {
            // Children keep their world pose, now that the piece has its parent and scale.
            child.SetParent(v2.transform, true);
        }
        // Both pieces get the same material array, including the cap slot, so the submesh numbers
        // from the collectors match their materials.
        v1.GetComponent<MeshRenderer>().materials = mats;
        v2.GetComponent<MeshRenderer>().materials = mats;

        // A small left piece loses its MeshCollider and Cutable and is reported as null, so the
        // caller will not add a Cutable to it; the object and its mesh remain.
        if (left.bounds.size.sqrMagnitude < 5f)
        {
            Object.Destroy(v1.GetComponent<MeshCollider>());
            Object.Destroy(v1.GetComponent<Cutable>());
            v1 = null;
        }
        // A small right piece is only reported as null; the object itself stays in the scene.
        if (right.bounds.size.sqrMagnitude < 5f)
        {
            v2 = null;
        }

        return new GameObject[] { v1, v2 };
    }
    
    /// <summary>
    /// Chains the stored segments into loops by matching endpoints and fills each loop as a cap in
    /// the given submesh. A point already in done is never added to a loop again.
    /// </summary>
    private static void Capping(Plane cuttingPlane, int subId)
    {
        List<Vector3> done = new List<Vector3>();
        List<Vector3> loop = new List<Vector3>();

        // Steps over the segments two entries at a time; i + 1 stays in range because the list
        // holds whole pairs.
        for (int i = 0; i < newVertices.Count - 1; i += 2)
        {
            if (!done.Contains(newVertices[i]))
            {
                loop.Clear();
                loop.Add(newVertices[i]);
                loop.Add(newVertices[i + 1]);
                done.Add(newVertices[i]);
                done.Add(newVertices[i + 1]);

                bool stop = false;
                // Makes full passes over all segments, appending the far end of any segment that
                // touches the loop's last point, until a pass adds nothing. For example, segments
                // (A,B), (C,B), (C,D) give the loop A, B, C, D. Unity's Vector3 == allows a tiny
                // tolerance, so endpoints that differ only by rounding can still match.
                while (!stop)
                {
                    stop = true;
                    for (int j = 0; j < newVertices.Count; j += 2)
                    {
                        if (newVertices[j] == loop[loop.Count - 1] && !done.Contains(newVertices[j + 1]))
                        {
                            stop = false;
                            loop.Add(newVertices[j + 1]);
                            done.Add(newVertices[j + 1]);
                        }
                        else if (newVertices[j + 1] == loop[loop.Count - 1] && !done.Contains(newVertices[j]))
                        {
                            stop = false;
                            loop.Add(newVertices[j]);
                            done.Add(newVertices[j]);
                        }
                    }
                }

                // Fill gets the loop in chain order and closes it by joining the last point back
                // to the first.
                Fill(loop, cuttingPlane, subId);
            }
        }
    }
    
    /// <summary>
    /// Fans the loop around its centroid: each pair of neighbouring points plus the centroid
    /// becomes one triangle, added once to each half with opposite normals. The list must not be
    /// empty, since the centroid divides by the count; Capping always passes at least two points.
    /// </summary>
    private static void Fill(List<Vector3> vertices, Plane cuttingPlane, int subId)
    {
        Vector3 center = Vector3.zero;
        foreach (Vector3 v in vertices)
        {
            center += v;
        }
        center /= vertices.Count;

        // up is built from the plane normal by swapping x and y and negating the new y. left is
        // the cross product of the normal and up, so left is perpendicular to both, and these two
        // axes project cap points to UVs.
        Vector3 up = Vector3.zero;
        up.x = cuttingPlane.normal.y;
        up.y = -cuttingPlane.normal.x;
        up.z = cuttingPlane.normal.z;
        Vector3 left = Vector3.Cross(cuttingPlane.normal, up);

        Vector3 displacement = Vector3.zero;
        Vector2 uv1 = Vector2.zero;
        Vector2 uv2 = Vector2.zero;
        for (int i = 0; i < vertices.Count; i++)
        {
            // For example, if left is (1, 0, 0) and a point sits 0.25 along it from the centroid,
            // uv1.x is 0.75.
            displacement = vertices[i] - center;
            uv1 = Vector3.zero;
            // Offset by 0.5 so the centre maps to (0.5, 0.5).
            uv1.x = 0.5f + Vector3.Dot(displacement, left);
            uv1.y = 0.5f + Vector3.Dot(displacement, up);

            // The modulo wraps the last point back to the first; with four points, i = 3 pairs
            // point 3 with point 0.
            displacement = vertices[(i + 1) % vertices.Count] - center;
            uv2 = Vector3.zero;
            uv2.x = 0.5f + Vector3.Dot(displacement, left);
            uv2.y = 0.5f + Vector3.Dot(displacement, up);

            Vector3[] verts = new Vector3[] { vertices[i], vertices[(i + 1) % vertices.Count], center };
            Vector3[] norms = new Vector3[] { -cuttingPlane.normal, -cuttingPlane.normal, -cuttingPlane.normal };
            Vector2[] uvs = new Vector2[] { uv1, uv2, new Vector2(0.5f, 0.5f) };
            // Cap triangles get zero tangents.
            Vector4[] tangents = new Vector4[] { Vector4.zero, Vector4.zero, Vector4.zero };

            // If the face normal from this winding points against the wanted normal, Flip reverses
            // the order so the face shows from the outward side of this half.
            if (Vector3.Dot(Vector3.Cross(verts[1] - verts[0], verts[2] - verts[0]), norms[0]) < 0) {
                MeshCut.Flip(verts, norms, uvs, tangents);
            }
            leftMesh.AddTriangle(verts, norms, uvs, tangents, subId);

            // AddTriangle copied the values, so the same arrays are reused for the right half with
            // the opposite normal. The winding now disagrees with that normal and is flipped back
            // unless the triangle is degenerate.
            norms = new Vector3[] { cuttingPlane.normal, cuttingPlane.normal, cuttingPlane.normal };
            
            if (Vector3.Dot(Vector3.Cross(verts[1] - verts[0], verts[2] - verts[0]), norms[0]) < 0) {
                MeshCut.Flip(verts, norms, uvs, tangents);
            }
            rightMesh.AddTriangle(verts, norms, uvs, tangents, subId);
        }
    }

    /// <summary>
    /// Splits one triangle whose corners lie on both sides of the plane. The side holding one
    /// corner gets one triangle and the side holding two corners gets two. The two new points on
    /// the plane are stored as a pair in newVertices for capping.
    /// </summary>
    private static void CutFace(Plane cuttingPlane, Vector3[] vertices, Vector3[] normals, Vector2[] uvs, Vector4[] tangents, int submesh)
    {
        bool[] sides = new bool[3];
        sides[0] = cuttingPlane.GetSide(vertices[0]);
        sides[1] = cuttingPlane.GetSide(vertices[1]);
        sides[2] = cuttingPlane.GetSide(vertices[2]);

        Vector3[] leftVerts = new Vector3[2];
        Vector3[] leftNorms = new Vector3[2];
        Vector2[] leftUvs = new Vector2[2];
        Vector4[] leftTangents = new Vector4[2];
        Vector3[] rightVerts = new Vector3[2];
        Vector3[] rightNorms = new Vector3[2];
        Vector2[] rightUvs = new Vector2[2];
        Vector4[] rightTangents = new Vector4[2];

        // When a side has one corner, both of its slots hold that same corner; the duplicate makes
        // one of that side's candidate triangles degenerate, and the equality checks below skip
        // it.
        bool leftSet = false;
        bool rightSet = false;

        for (int i = 0; i < 3; i += 1)
        {
            if (sides[i])
            {
                if (!leftSet)
                {
                    leftSet = true;
                    leftVerts[0] = vertices[i];
                    leftVerts[1] = leftVerts[0];
                    leftUvs[0] = uvs[i];
                    leftUvs[1] = leftUvs[0];
                    leftNorms[0] = normals[i];
                    leftNorms[1] = leftNorms[0];
                    leftTangents[0] = tangents[i];
                    leftTangents[1] = leftTangents[0];
                }
                else
                {
                    leftVerts[1] = vertices[i];
                    leftUvs[1] = uvs[i];
                    leftNorms[1] = normals[i];
                    leftTangents[1] = tangents[i];
                }
            }
            else
            {
                if (!rightSet)
                {
                    rightSet = true;
                    rightVerts[0] = vertices[i];
                    rightVerts[1] = rightVerts[0];
                    rightUvs[0] = uvs[i];
                    rightUvs[1] = rightUvs[0];
                    rightNorms[0] = normals[i];
                    rightNorms[1] = rightNorms[0];
                    rightTangents[0] = tangents[i];
                    rightTangents[1] = rightTangents[0];
                }
                else
                {
                    rightVerts[1] = vertices[i];
                    rightUvs[1] = uvs[i];
                    rightNorms[1] = normals[i];
                    rightTangents[1] = tangents[i];
                }
            }
        }

        float d = 0f;
        float enter = 0f;

        // enter is the distance from the left vertex to the plane; dividing by the edge length
        // gives the lerp factor.
        cuttingPlane.Raycast(new Ray(leftVerts[0], (rightVerts[0] - leftVerts[0]).normalized), out enter);
        // For example, an edge of length 4 that meets the plane 1 unit from the left corner gives
        // d = 0.25, and position, UV, normal and tangent are all interpolated by that factor.
        d = enter / (rightVerts[0] - leftVerts[0]).magnitude;
        Vector3 newLeftVert = Vector3.Lerp(leftVerts[0], rightVerts[0], d);
        Vector2 newLeftUv = Vector2.Lerp(leftUvs[0], rightUvs[0], d);
        Vector3 newLeftNorm = Vector3.Lerp(leftNorms[0], rightNorms[0], d);
        Vector4 newLeftTangent = Vector3.Lerp(leftTangents[0], rightTangents[0], d);
        // The two new points are added back to back and form one cut segment for Capping.
        newVertices.Add(newLeftVert);

        // This uses the second slot of each side; because one side always holds two different
        // corners, the edge differs from the first one.
        cuttingPlane.Raycast(new Ray(leftVerts[1], (rightVerts[1] - leftVerts[1]).normalized), out enter);
        d = enter / (rightVerts[1] - leftVerts[1]).magnitude;
        Vector3 newRightVert = Vector3.Lerp(leftVerts[1], rightVerts[1], d);
        Vector2 newRightUv = Vector2.Lerp(leftUvs[1], rightUvs[1], d);
        Vector3 newRightNorm = Vector3.Lerp(leftNorms[1], rightNorms[1], d);
        Vector4 newRightTangent = Vector3.Lerp(leftTangents[1], rightTangents[1], d);
        newVertices.Add(newRightVert);

        // Worked case: corner A on the left and B, C on the right give leftVerts A, A and
        // rightVerts B, C, with P on edge A–B and Q on edge A–C. The left side gets (A, P, Q)
        // while (A, A, Q) is skipped, and the right side gets (B, P, Q) and (B, C, Q).
        Vector3[] verts = new Vector3[] { leftVerts[0], newLeftVert, newRightVert };
        Vector3[] norms = new Vector3[] { leftNorms[0], newLeftNorm, newRightNorm };
        Vector2[] newUvs = new Vector2[] { leftUvs[0], newLeftUv, newRightUv };
        Vector4[] newTangs = new Vector4[] { leftTangents[0], newLeftTangent, newRightTangent };

        // This skips a triangle whose first corner repeats another, which happens with the
        // duplicated slot when a side has a single corner.
        if (verts[0] != verts[1] && verts[0] != verts[2]) {
            // Corners are ordered so that the face normal agrees with the first corner's normal,
            // keeping the new triangle facing the same way as the one it came from.
            if (Vector3.Dot(Vector3.Cross(verts[1] - verts[0], verts[2] - verts[0]), norms[0]) < 0) {
                MeshCut.Flip(verts, norms, newUvs, newTangs);
            }
            leftMesh.AddTriangle(verts, norms, newUvs, newTangs, submesh);
        }

        verts = new Vector3[] { leftVerts[0], leftVerts[1], newRightVert };
        norms = new Vector3[] { leftNorms[0], leftNorms[1], newRightNorm };
        newUvs = new Vector2[] { leftUvs[0], leftUvs[1], newRightUv };
        newTangs = new Vector4[] { leftTangents[0], leftTangents[1], newRightTangent };
        
        if (verts[0] != verts[1] && verts[0] != verts[2]) {
            if (Vector3.Dot(Vector3.Cross(verts[1] - verts[0], verts[2] - verts[0]), norms[0]) < 0) {
                MeshCut.Flip(verts, norms, newUvs, newTangs);
            }
            leftMesh.AddTriangle(verts, norms, newUvs, newTangs, submesh);
        }

        verts = new Vector3[] { rightVerts[0], newLeftVert, newRightVert };
        norms = new Vector3[] { rightNorms[0], newLeftNorm, newRightNorm };
        newUvs = new Vector2[] { rightUvs[0], newLeftUv, newRightUv };
        newTangs = new Vector4[] { rightTangents[0], newLeftTangent, newRightTangent };

        if (verts[0] != verts[1] && verts[0] != verts[2]) {
            if (Vector3.Dot(Vector3.Cross(verts[1] - verts[0], verts[2] - verts[0]), norms[0]) < 0) {
                MeshCut.Flip(verts, norms, newUvs, newTangs);
            }
            rightMesh.AddTriangle(verts, norms, newUvs, newTangs, submesh);
        }

        verts = new Vector3[] { rightVerts[0], rightVerts[1], newRightVert };
        norms = new Vector3[] { rightNorms[0], rightNorms[1], newRightNorm };
        newUvs = new Vector2[] { rightUvs[0], rightUvs[1], newRightUv };
        newTangs = new Vector4[] { rightTangents[0], rightTangents[1], newRightTangent };

        if (verts[0] != verts[1] && verts[0] != verts[2]) {
            if (Vector3.Dot(Vector3.Cross(verts[1] - verts[0], verts[2] - verts[0]), norms[0]) < 0) {
                MeshCut.Flip(verts, norms, newUvs, newTangs);
            }
            rightMesh.AddTriangle(verts, norms, newUvs, newTangs, submesh);
        }
    }

    /// <summary>
    /// Reverses a triangle's winding in place by swapping the first and third entries of all four
    /// arrays, so each corner keeps its own attributes.
    /// </summary>
    private static void Flip(Vector3[] verts, Vector3[] norms, Vector2[] uvs, Vector4[] tangents)
    {
        Vector3 vHolder = verts[2];
        verts[2] = verts[0];
        verts[0] = vHolder;

        vHolder = norms[2];
        norms[2] = norms[0];
        norms[0] = vHolder;

        Vector2 holder = uvs[2];
        uvs[2] = uvs[0];
        uvs[0] = holder;

        Vector4 tHolder = tangents[2];
        tangents[2] = tangents[0];
        tangents[0] = tHolder;
    }
}
