/*
 * Builds a hexagon mesh whose six corners each sit at a 0-to-1 fraction of unit distance from the
 * center and, when Line is set, an outline band on that object. Update rebuilds both from the
 * inspector values v1 to v6 every frame, in edit mode too, until SetVertex(float[]) supplies
 * explicit values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DrawHexagon : MonoBehaviour
{

    public Transform SelfTF;
    private Mesh curMesh = new Mesh();
    private MeshFilter curMeshFilter;
    private MeshRenderer curMeshRenderer;
    private Vector3[] vertices = new Vector3[7];

    /// <summary>
    /// Fan of six triangles from center vertex 0 over each pair of neighbouring corners, closing
    /// from corner 6 back to corner 1.
    /// </summary>
    private static int[] triangles = new int[] {0,1,2,
       0,2,3,
       0,3,4,
       0,4,5,
       0,5,6,
       0,6,1};
    private static Vector2[] uvs = new Vector2[] {new Vector2(0.5f,0.5f),new Vector2(0,0),new Vector2(1,0),new Vector2(1,1),
            new Vector2(0,1),new Vector2(0,0),new Vector2(1,0)};

    [Range(0, 1)]
    public float v1 = 1;
    [Range(0, 1)]
    public float v2 = 1;
    [Range(0, 1)]
    public float v3 = 1;
    [Range(0, 1)]
    public float v4 = 1;
    [Range(0, 1)]
    public float v5 = 1;
    [Range(0, 1)]
    public float v6 = 1;
    void Awake()
    {
        SelfTF = transform;
        if (curMeshFilter == null)
        {
            // The MeshFilter is used without a check, so it must exist; a missing renderer is
            // tolerated by SetColor.
            curMeshFilter = GetComponent<MeshFilter>();
            curMeshRenderer = GetComponent<MeshRenderer>();

        }
        curMeshFilter.mesh = curMesh;

        LineInit();

    }

    void Update()
    {
        if (!isSetted)
            SetVertex(v1, v2, v3, v4, v5, v6);
    }

    /// <summary>
    /// Corner i lies at distance vi along 60, 0, -60, -120, 180 or 120 degrees from +x, with 1.732
    /// approximating the square root of 3: v1 = 1 puts corner 1 at (0.5, 0.866, 0), and v1 = 0 puts
    /// it on the center.
    /// </summary>
    private void SetVertex(float v1 = 1, float v2 = 1, float v3 = 1, float v4 = 1, float v5 = 1, float v6 = 1)
    {
        vertices[0] = new Vector3(0, 0, 0);
        vertices[1] = new Vector3(v1 * 0.5f, v1 * 0.5f * 1.732f, 0);
        vertices[2] = new Vector3(v2, 0, 0);
        vertices[3] = new Vector3(v3 * 0.5f, -v3 * 0.5f * 1.732f, 0);
        vertices[4] = new Vector3(-v4 * 0.5f, -v4 * 0.5f * 1.732f, 0);
        vertices[5] = new Vector3(-v5, 0, 0);
        vertices[6] = new Vector3(-v6 * 0.5f, v6 * 0.5f * 1.732f, 0);

        curMesh.vertices = vertices;
        curMesh.triangles = triangles;
        curMesh.uv = uvs;
        curMesh.RecalculateNormals();

        curMeshFilter.mesh = curMesh;

        SetLineVertex(v1, v2, v3, v4, v5, v6);
    }

    /// <summary>
    /// isSetted stops Update from overwriting explicit values; isAwaked limits the direct Awake
    /// call to once.
    /// </summary>
    public bool isSetted = false;
    public bool isAwaked = false;
    #region
    //use multy way draw lines
    float sLineWidth = 0.02f;
    public GameObject Line;
    private MeshFilter LineMeshFilter;
    private MeshRenderer LineMeshRenderer;
    private Mesh LinecurMesh = new Mesh();
    /// <summary>
    /// Entries 0 to 5 are the corners; entry i + 6 is corner i pushed outward by getVertices.
    /// </summary>
    private Vector3[] Linevertices = new Vector3[12];

    /// <summary>
    /// Two triangles per edge join corners i and i + 1 to their offsets, closing a band around the
    /// hexagon.
    /// </summary>
    private static int[] Linetriangles = new int[] {0,6,1,
        1,6,7,
        1,7,2,
        2,7,8,
        2,8,3,
        3,8,9,
        4,3,9,
        9,10,4,
        4,10,5,
        5,10,11,
        5,11,0,
        0,11,6 };
    /// <summary>
    /// All vertices sample the texture center, giving the band one flat color.
    /// </summary>
    private static Vector2[] Lineuvs = new Vector2[] {new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),
        new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f),
        new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f)};
    /// <summary>
    /// 初始化
    /// </summary>
    private void LineInit()
    {
        if (Line != null)
        {
            LineMeshFilter = Line.GetComponent<MeshFilter>();
            LineMeshRenderer = Line.GetComponent<MeshRenderer>();
            LineMeshFilter.mesh = LinecurMesh;
        }
    }
    /// <summary>
    /// 设置Mesh顶点 顺序是逆时针
    /// </summary>
    private void SetLineVertex(float v1 = 1, float v2 = 1, float v3 = 1, float v4 = 1, float v5 = 1, float v6 = 1)
    {
        if (Line == null)
            return;
        if (LineMeshFilter == null)
            LineInit();

        Linevertices[0] = new Vector3(v1 * 0.5f, v1 * 0.5f * 1.732f, 0);
        Linevertices[1] = new Vector3(v2, 0, 0);
        Linevertices[2] = new Vector3(v3 * 0.5f, -v3 * 0.5f * 1.732f, 0);
        Linevertices[3] = new Vector3(-v4 * 0.5f, -v4 * 0.5f * 1.732f, 0);
        Linevertices[4] = new Vector3(-v5, 0, 0);
        Linevertices[5] = new Vector3(-v6 * 0.5f, v6 * 0.5f * 1.732f, 0);

        Linevertices[6] = getVertices(Linevertices[5], Linevertices[0], Linevertices[1]);
        Linevertices[7] = getVertices(Linevertices[0], Linevertices[1], Linevertices[2]);
        Linevertices[8] = getVertices(Linevertices[1], Linevertices[2], Linevertices[3]);
        Linevertices[9] = getVertices(Linevertices[2], Linevertices[3], Linevertices[4]);
        Linevertices[10] = getVertices(Linevertices[3], Linevertices[4], Linevertices[5]);
        Linevertices[11] = getVertices(Linevertices[4], Linevertices[5], Linevertices[0]);

        LinecurMesh.vertices = Linevertices;
        LinecurMesh.triangles = Linetriangles;
        LinecurMesh.uv = Lineuvs;
        LinecurMesh.RecalculateNormals();

        LineMeshFilter.mesh = LinecurMesh;
    }

    /// <summary>
    /// Moves center outward along its corner bisector so the band is sLineWidth thick measured from
    /// both edges. The vectors are flipped when their sum points toward the origin. Dividing by
    /// sqrt(1 - cos²), the sine of the angle between bisector and edge, lengthens the step: in a
    /// regular hexagon that angle is 60 degrees, so the vertex moves 0.02 / 0.866 ≈ 0.0231.
    /// </summary>
    private Vector3 getVertices(Vector3 left, Vector3 center, Vector3 right)
    {
        left -= center;
        left.Normalize();
        right -= center;
        right.Normalize();
        Vector3 mid = left + right;
        mid.Normalize();

        if (Vector3.Dot((left + right), (center - Vector3.zero)) < 0)
        {
            mid *= -1;
            left *= -1;
            right *= -1;
        }

        float other = Vector3.Dot(mid, left);
        return center + mid * sLineWidth / Mathf.Sqrt(1 - other * other);
    }
    #endregion
    /// <summary>
    /// Ignores null or arrays shorter than six, reads the first six values and calls Awake itself
    /// once so the meshes are bound before being written.
    /// </summary>
    public void SetVertex(float[] vlaues)
    {
        if (vlaues == null || vlaues.Length < 6)
            return;
        if (!isAwaked)
        {
            Awake();
            isAwaked = true;
        }
        isSetted = true;
        SetVertex(vlaues[0], vlaues[1], vlaues[2], vlaues[3], vlaues[4], vlaues[5]);
    }

    public void SetColor(Color back, Color line)
    {
        if (curMeshRenderer != null)
            curMeshRenderer.material.SetColor("_Color", back);
        if (LineMeshRenderer != null)
            LineMeshRenderer.material.SetColor("_Color", line);
    }

}
