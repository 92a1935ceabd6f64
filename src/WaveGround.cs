/*
 * Builds a strip mesh that hangs under a row of ground objects, framed by fixed columns at x = -14
 * and x = 14. Each column gives a top vertex and a bottom vertex at y = -8, and neighbouring
 * columns are joined by quads. InitGround must run first, because Update skips work while the mesh
 * is null. After that, each frame rewrites only the vertex positions, so the surface follows the
 * grounds as they move.
 */
using UnityEngine;

public class WaveGround : MonoBehaviour {

    private GameObject[] grounds;

    Mesh mesh;

    const float minYPos = -8f;
    const float stageWidth = 14f;

    #region Init
    public void InitGround(GameObject[] _grounds)
    {
        grounds = _grounds;

        mesh = new Mesh();

        // N grounds give N + 2 columns; each column stores its top at an even index and its bottom
        // at the next odd index.
        Vector3[] vertices = new Vector3[(grounds.Length+2)*2];
        int[] triangles = new int[(grounds.Length+2)*6];
        Vector2[] uv = new Vector2[(grounds.Length+2) * 2];

        vertices[0] = new Vector3(-stageWidth, 0, 0);
        vertices[1] = new Vector3(-stageWidth, minYPos, 0);

        for (int i = 1; i < grounds.Length+1; i++)
        {
            // Columns follow array order, so quads join grounds that sit next to each other in the
            // array.
            vertices[i * 2] = grounds[i-1].transform.position + new Vector3(0, 0.5f, 0);
            vertices[i * 2 + 1] = grounds[i-1].transform.position + new Vector3(0, minYPos, 0);
        }

        vertices[(grounds.Length+1) * 2] = new Vector3(stageWidth, 0, 0);
        vertices[(grounds.Length+1) * 2 + 1] = new Vector3(stageWidth, minYPos, 0);

        // Quad i spans columns i and i + 1 as two triangles; for i = 1 these are indices 2, 4, 5
        // and 2, 5, 3.
        for (int i = 0; i < grounds.Length+1; i++)
        {
            triangles[i * 6] = i * 2;
            triangles[i * 6 + 1] = (i + 1) * 2;
            triangles[i * 6 + 2] = (i + 1) * 2 + 1;

            triangles[i * 6 + 3] = i * 2;
            triangles[i * 6 + 4] = (i + 1) * 2 + 1;
            triangles[i * 6 + 5] = i * 2 + 1;
        }

        for (int i = 0; i < grounds.Length+2; i++)
        {
            // u maps x from -14..14 onto 0..1, so x = 0 gives 0.5; v is 1 on top and 0 at the
            // bottom.
            uv[i * 2    ] = new Vector2((vertices[i * 2].x + stageWidth) / (stageWidth * 2), 1);
            uv[i * 2 + 1] = new Vector2(uv[i * 2].x, 0);
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    #endregion

    private void Update()
    {
        if (mesh != null)
        {
            UpdateMesh();
        }
    }

    /// <summary>
    /// Triangles and UVs set in InitGround are kept, so the new array must keep the same vertex
    /// count and index layout.
    /// </summary>
    void UpdateMesh()
    {
        Vector3[] vertices = new Vector3[(grounds.Length + 2)*2];

        vertices[0] = new Vector3(-stageWidth,0.5f,0);
        vertices[1] = new Vector3(-stageWidth, minYPos, 0);

        for (int i = 1; i < grounds.Length+1; i++)
        {
            vertices[i * 2] = grounds[i-1].transform.position + new Vector3(0,0.5f,0);

            // The bottom vertex keeps the ground's x and z but is pinned to y = -8.
            vertices[i * 2 + 1] = grounds[i-1].transform.position;
            vertices[i * 2 + 1] = new Vector3(vertices[i * 2 + 1].x, minYPos, vertices[i * 2 + 1].z);
        }

        vertices[(grounds.Length + 1) * 2] = new Vector3(stageWidth, 0.5f, 0);
        vertices[(grounds.Length + 1) * 2 + 1] = new Vector3(stageWidth, minYPos, 0);

        GetComponent<MeshFilter>().mesh.vertices = vertices;
    }
}
