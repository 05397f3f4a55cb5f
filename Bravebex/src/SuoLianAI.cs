/*
 * Draws into a MeshFilter's mesh, created in Awake, in one of two shapes. ResetPath rebuilds a
 * single quad, 2*padding wide, running from a start point to an end point and raised by offset.
 * setChanRao replaces the arrays with a sixteen-vertex band that loops around p0 and turns on
 * input counting in Update. After destroyTouchTimes ended touches or Space presses, the control
 * UI's CD button is re-enabled and the object destroyed.
 */
using UnityEngine;

/// <summary>
/// 锁链AI Laser
/// </summary>
public class SuoLianAI : MonoBehaviour {

    /// <summary>
    /// A new Mesh per instance, so edits here never alter a shared mesh asset.
    /// </summary>
    private Mesh m_Mesh;
    public Vector2 offset = new Vector2(0,0.2f);
    public float padding = 0.1f;

    /// <summary>
    /// These initial arrays are replaced in Awake by initMeshArrs, and again by larger arrays in
    /// setChanRao.
    /// </summary>
    Vector3[] vertices = new Vector3[4];
    int[] triangles = new int[6];
    Vector2[] uv = new Vector2[4];

    private bool isChanRao = false;
    private int touchCount = 0;

    private int destroyTouchTimes = 0;

    private void Awake()
    {
        isChanRao = false;
        touchCount = destroyTouchTimes = 0;
        var mf = gameObject.GetComponent<MeshFilter>();
        m_Mesh = new Mesh();
        mf.mesh = m_Mesh;
        initMeshArrs();
    }

    void initMeshArrs()
    {
        vertices = new Vector3[4];
        triangles = new int[6];
        uv = new Vector2[4];

        // All four corners start at the origin until ResetPath fills them.
        vertices[0] = new Vector3(0,0,0);
        vertices[1] = new Vector3(0,0,0);
        vertices[2] = new Vector3(0,0,0);
        vertices[3] = new Vector3(0,0,0);

        // Two triangles, 0-1-2 and 2-3-0, cover the quad.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 2;
        triangles[4] = 3;
        triangles[5] = 0;

        // Vertices 0 and 1 take the top edge of the texture, and 2 and 3 the bottom.
        uv[0] = new Vector2(0,1);
        uv[1] = new Vector2(1,1);
        uv[2] = new Vector2(1,0);
        uv[3] = new Vector2(0,0);
    }

    public void ResetPath(Vector3 startPos,Vector3 endPos)
    {
        Bounds b = new Bounds();
        // Vertices 0 and 1 straddle startPos by plus or minus padding in x, and 2 and 3 straddle
        // endPos, all at startPos.z. For example, start (0,0), end (0,5), offset (0,0.2) and
        // padding 0.1 give a 0.2-wide strip from y 0.2 to 5.2.
        vertices[0].Set(startPos.x + offset.x - padding,startPos.y + offset.y,startPos.z);
        vertices[1].Set(startPos.x + offset.x + padding,startPos.y + offset.y,startPos.z);
        vertices[2].Set(endPos.x + offset.x + padding,endPos.y + offset.y,startPos.z);
        vertices[3].Set(endPos.x + offset.x - padding,endPos.y + offset.y,startPos.z);

        // The bounds start at the origin with zero size, so encapsulating the vertices always
        // includes the origin as well.
        b.Encapsulate(vertices[0]);
        b.Encapsulate(vertices[1]);
        b.Encapsulate(vertices[2]);
        b.Encapsulate(vertices[3]);

        m_Mesh.vertices = vertices;
        m_Mesh.triangles = triangles;
        m_Mesh.uv = uv;
        // Set after the triangles, because assigning triangles makes Unity recalculate the bounds.
        m_Mesh.bounds = b;
    }
    void Update()
    {
        if (!isChanRao)
            return;
        // && binds tighter than ||, so a Space press counts whether or not there are touches, and
        // a touch counts only when the first finger's touch has just ended.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetKeyDown(KeyCode.Space))
        {
            touchCount++;
            // Counting restarts at zero on each setChanRao, and the object is destroyed on the
            // press that reaches the target; the default of 5 needs five presses.
            if (touchCount == destroyTouchTimes)
            {
                //通知UI 
                ((ControlUIManager)UIInterface.Instance).setCDBtnControlEnable(true);
                Destroy(gameObject);
            }
        }

    }
   
    /// <summary>
    /// Resets the counter and the target, so calling this again restarts the count.
    /// </summary>
    public void setChanRao(Vector3 p0,int destroyTouchTimes = 5)
    {
        isChanRao = true;

        touchCount = 0;

        this.destroyTouchTimes = destroyTouchTimes;
        Bounds b = new Bounds();
        float innerWidth = 1 ;//内宽
        float innerHeight = 0.3f; //内高

        // Eight centre points trace the band: 0 and 1 run along the top, 2 is the right bend, 3
        // and 4 run back along the middle, 5 is the left bend, and 6 and 7 run along the bottom.
        // With p0 at (0,0) they are (0,0), (1,0), (1.5,-0.15), (1,-0.3), (0,-0.3), (-0.5,-0.45),
        // (0,-0.6) and (1,-0.6).
        Vector3[] tmpVectors = new Vector3[8];//创建一个盒子（不含中线）
        tmpVectors[0] = p0;
        tmpVectors[1] = new Vector3(p0.x + innerWidth,p0.y,p0.z);
        tmpVectors[2] = new Vector3(p0.x + innerWidth * 1.5f,p0.y - innerHeight / 2 ,p0.z);
        tmpVectors[3] = new Vector3(p0.x + innerWidth ,p0.y - innerHeight,p0.z);
        tmpVectors[4] = new Vector3(p0.x , p0.y - innerHeight ,p0.z);
        tmpVectors[5] = new Vector3(p0.x - innerWidth * 0.5f,p0.y - innerHeight * 1.5f,p0.z);
        tmpVectors[6] = new Vector3(p0.x ,p0.y - innerHeight * 2,p0.z);
        tmpVectors[7] = new Vector3(p0.x + innerWidth,p0.y - innerHeight * 2,p0.z);

        //创建盒子
        vertices = new Vector3[16];
        triangles = new int[48];
        uv = new Vector2[16];

        for(int i=0;i<tmpVectors.Length;i++)
        {
            Vector3 innerdot = tmpVectors[i];
            // Centre point i gives vertices 2i and 2i+1. The bend points 2 and 5 are widened by
            // padding in x, and the rest by padding in y.
            if(i == 2 || i == 5)
            {
                vertices[i*2] = new Vector3(innerdot.x - padding,innerdot.y,innerdot.z);
                vertices[i*2+1] = new Vector3(innerdot.x + padding,innerdot.y,innerdot.z);
            }
            else{
                vertices[i*2] = new Vector3(innerdot.x,innerdot.y + padding,innerdot.z);
                vertices[i*2+1] = new Vector3(innerdot.x,innerdot.y - padding,innerdot.z);    
            }  
        }

        for(int i=0;i<vertices.Length;i++)
            b.Encapsulate(vertices[i]);

        //计算UV
        float height = innerHeight * 2 + padding*2;//比绳子竖直宽度宽2倍padding的宽度
        float width = innerWidth * 2 + padding *2;
        uv[0] = new Vector2(0.25f,1);
        // With the defaults this is 1 - 0.2/0.8 = 0.75.
        uv[1] = new Vector2(0.25f,1 - padding*2 / height);
        uv[2] = new Vector2(0.75f,1);
        uv[3] = new Vector2(0.75f,uv[1].y);


        // With the defaults, uv[4] = (2.1/2.2, 1 - 0.25/0.8), about (0.955, 0.6875).
        uv[4] = new Vector2((2 * innerWidth + padding ) / width,(1 - (0.5f * innerHeight + padding) / (height)));
        uv[5] = new Vector2((2 * innerWidth + padding * 3)/ width,uv[4].y );
        uv[6] = new Vector2(0.75f, 1 - innerHeight * 1 / height);
        uv[7] = new Vector2(0.75f, 1 - (innerHeight + 2 * padding) * 1 / height);

        uv[8] = new Vector2(0.25f, uv[6].y);
        uv[9] = new Vector2(0.25f, uv[7].y);

        // With the defaults, v = 1 - 0.55/0.8 = 0.3125, and uv[11].x = 0.2/2.2, about 0.091.
        uv[10] = new Vector2(0,1 - (1.5f * innerHeight + padding) * 1 / height);
        uv[11] = new Vector2(padding * 2/ width, uv[10].y);

        uv[12] = new Vector2( 0.25f,1 - innerHeight * 2 / height);
        uv[13] = new Vector2 (0.25f,0);

        uv[14] = new Vector2(0.75f,uv[12].y);
        uv[15] = new Vector2(0.75f,0);

        // Each group of six indices joins two neighbouring vertex pairs into a quad along the
        // band; the last group joins pair 14/15 back to pair 0/1, closing the loop.
        triangles[0] =  0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 2;
        triangles[4] = 3;
        triangles[5] = 1;

        triangles[6] = 2;
        triangles[7] = 3;
        triangles[8] = 4;
        triangles[9] = 4;
        triangles[10] = 2;
        triangles[11] = 5;

        triangles[12] = 5;
        triangles[13] = 7;
        triangles[14] = 4;
        triangles[15] = 4;
        triangles[16] = 6;
        triangles[17] = 7;

        triangles[18] = 6;
        triangles[19] = 7;
        triangles[20] = 8;
        triangles[21] = 7;
        triangles[22] = 8;
        triangles[23] = 9;

        triangles[24] = 8;
        triangles[25] = 9;
        triangles[26] = 11;
        triangles[27] = 8;
        triangles[28] = 10;
        triangles[29] = 11;

        triangles[30] = 10;
        triangles[31] = 11;
        triangles[32] = 13;
        triangles[33] = 11;
        triangles[34] = 12;
        triangles[35] = 13;

        triangles[36] = 12;
        triangles[37] = 13;
        triangles[38] = 14;
        triangles[39] = 13;
        triangles[40] = 14;
        triangles[41] = 15;

        triangles[42] = 14;
        triangles[43] = 15;
        triangles[44] = 1;
        triangles[45] = 1;
        triangles[46] = 0;
        triangles[47] = 14;

        // Same upload order as ResetPath, with the bounds set last so they are not recalculated.
        m_Mesh.vertices = vertices;
        m_Mesh.triangles = triangles;
        m_Mesh.uv = uv;
        m_Mesh.bounds = b;
    }
}
