/*
 * Copies a sprite's texture onto this object's MeshRenderer material and, when changeMesh is set,
 * rebuilds the MeshFilter's mesh from the sprite's vertices, UVs and triangles. The sprite comes
 * from spriteR when one is assigned, otherwise from the sprite field, and Update reruns the copy
 * whenever that sprite differs from the last one used.
 */
using UnityEngine;

public class SpriteToMesh : MonoBehaviour {

    public SpriteRenderer spriteR;
    public Sprite sprite;
    public bool changeMesh = false;
    private Sprite last;
    private Mesh m;
    private Material mat;

   
    void Start()
    {
        ChangeMesh();
    }

    private void Init()
    {
        mat = GetComponent<MeshRenderer>().material;
        mat.name = name;
        if (changeMesh)
        {
            m = new Mesh();
            GetComponent<MeshFilter>().mesh = m;
        }
    }

    public Sprite getSprite()
    {
        if (spriteR)
            return spriteR.sprite;
        return sprite;
    }

    public void ChangeMesh()
    {
        // Initializing lazily here means that turning changeMesh on after Start still creates the
        // mesh on the next sprite change.
        if (!mat || (changeMesh && !m))
        {
            Init();
        }
        mat.mainTexture = getSprite().texture;
        last = getSprite();

        if (!changeMesh)
            return;

        m.Clear();

        m.vertices = System.Array.ConvertAll(getSprite().vertices, conv);
        m.uv = getSprite().uv;
        m.triangles = System.Array.ConvertAll(getSprite().triangles, convTri);

        m.RecalculateNormals();
        m.RecalculateTangents();
        m.RecalculateBounds();
    }

    int convTri(ushort input)
    {
        return input;
    }

    Vector3 conv(Vector2 input)
    {
        return input;
    }

    void Update () {

        if(getSprite() != last)
        {
            ChangeMesh();
        }

    }
}
