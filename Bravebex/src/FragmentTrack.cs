/*
 * Moves a pooled group of mesh fragments by hand, without physics. Awake builds one PartsTrack per
 * FragmentPart, GetParts picks up to m_ShowPartNum of them at random and resets them to this
 * object's transform, and Update fades and advances only those picks. Reset zeroes both
 * velocities, so motion comes from later AddLinearVelocity and AddAngularVelocity calls. Tracks
 * sample this parent's curves at m_LifeTime, and the object despawns once m_LifeTime passes
 * m_FadeTime.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Poolable))]
public class FragmentTrack : MonoBehaviour
{
    /// <summary>
    /// Read only once in Awake; editing the list afterwards does not change the tracks already
    /// built.
    /// </summary>
    [HideInInspector]
    public List<FragmentPart> m_Parts;

    public int m_ShowPartNum = 5;
    public float m_FadeTime = 1f;

    public Gradient m_FadeCurve;
    public AnimationCurve m_SizeCurve;

    public float m_AngularDamping;
    public float m_ScaleFactor = 1f;

    public AnimationCurve m_XSpeedCurve;
    public AnimationCurve m_YSpeedCurve;

    public bool m_Is3D;
    public float m_GloadSpeedXFactor = 1f;

    /// <summary>
    /// Seconds since Initialize, and also the time at which each track samples the speed and size
    /// curves.
    /// </summary>
    internal float m_LifeTime;

    private List<PartsTrack> m_AllParts;
    private List<PartsTrack> m_RandomParts;
    /// <summary>
    /// Scratch copy used by GetParts to draw parts without repeats.
    /// </summary>
    private List<PartsTrack> m_Temp;

    [System.Serializable]
    public class FragmentPart
    {
        public Mesh mesh;
        public Material material;
        public float scale = 1f;

        public Vector3 scaleInit = Vector3.one;
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
    }
    void Awake()
    {
        if (null == m_Parts)
        {
            m_Parts = new List<FragmentPart>();
        }

        if (null == m_RandomParts)
        {
            m_RandomParts = new List<PartsTrack>();
        }

        if (null == m_AllParts)
        {
            m_AllParts = new List<PartsTrack>();
            m_Temp = new List<PartsTrack>();

            foreach (var fpart in m_Parts)
            {
                var part = new PartsTrack(this, fpart);
                m_AllParts.Add(part);
            }
        }
    }

    void Update()
    {
        // Checked before drawing, so once the lifetime passes m_FadeTime the object despawns
        // without rendering that frame.
        if (m_LifeTime > m_FadeTime)
        {
            PoolSpawner.DeSpawn(gameObject);
            return;
        }

        var t = Mathf.Clamp01(m_LifeTime / m_FadeTime);

        var color = m_FadeCurve.Evaluate(t);

        for (int i = 0; i < m_RandomParts.Count; i++)
        {
            m_RandomParts[i].Update(color);
        }

        // Advanced after drawing, so the first frame is drawn at gradient position 0.
        m_LifeTime += Time.deltaTime;
    }

    public void Initialize()
    {
        m_LifeTime = 0f;
        // Draws the current selection at once, and already advances the lifetime by one frame.
        Update();
    }

    public List<PartsTrack> GetParts()
    {
        m_RandomParts.Clear();

        if (m_ShowPartNum >= m_AllParts.Count)
        {
            m_RandomParts.AddRange(m_AllParts);
        }
        else
        {
            m_Temp.Clear();
            m_Temp.AddRange(m_AllParts);

            // Each pick is removed from m_Temp, so with 8 parts and m_ShowPartNum 5 the result
            // holds 5 distinct parts.
            while (m_RandomParts.Count < m_ShowPartNum)
            {
                var i = Random.Range(0, m_Temp.Count);
                m_RandomParts.Add(m_Temp[i]);
                m_Temp.RemoveAt(i);
            }
        }

        for (int i = 0, j = m_RandomParts.Count; i < j; i++)
        {
            m_RandomParts[i].Reset();
        }

        // Returns the internal list, which the next call clears.
        return m_RandomParts;
    }
}

public class PartsTrack
{
    FragmentTrack m_Parent;

    Vector3 m_LinearVel;//drag

    Vector3 m_Pos;

    Vector3 m_InitLocalPos;

    float m_AngularVel;//angularDrag
    Quaternion m_Rot;
    Quaternion m_InitLocalRot;

    float m_Scale;
    float m_InitScale;
    Vector3 m_InitLocalScale;

    BatchRenderData m_RenderData;

    Color[] m_Colors;
    Color m_Color;

    Vector3 m_RotAxis;

    public PartsTrack(FragmentTrack parent, FragmentTrack.FragmentPart p)
    {
        m_RenderData = new BatchRenderData();
        // Each track gets its own mesh copy, so writing vertex colours leaves the source mesh
        // untouched.
        m_RenderData.mesh = new Mesh
        {
            vertices = p.mesh.vertices,
            uv = p.mesh.uv,
            triangles = p.mesh.triangles,
        };
        m_RenderData.material = p.material;
        m_RenderData.layer = parent.gameObject.layer;

        m_Color = p.material.color;
        var tmp_vertexCount = p.mesh.vertexCount;
        m_Colors = new Color[tmp_vertexCount];
        for (var i = 0; i < tmp_vertexCount; i++)
        {
            m_Colors[i] = m_Color;
        }

        m_RenderData.mesh.colors = m_Colors;

        m_Parent = parent;

        m_InitLocalPos = p.position + new Vector3(0f, 0f, UnityEngine.Random.Range(-0.1f, .1f));
        m_InitLocalRot = p.rotation;

        m_InitLocalScale = p.scaleInit;
        m_InitScale = p.scale;

        m_RotAxis = parent.m_Is3D ? Random.rotation.Mul(Vector3.forward) : Vector3.forward;
    }

    public void Reset()
    {
        m_Pos = m_Parent.transform.position + m_InitLocalPos;

        m_Rot = m_Parent.transform.rotation * m_InitLocalRot;

        m_LinearVel = Vector3.zero;

        m_AngularVel = 0;

        m_Scale = 1f;
    }

    public void Update(Color color)
    {
        // Only fragments with x between -1 and 11 are drawn, but every fragment keeps moving.
        if (-1 < m_Pos.x && m_Pos.x < 11)
        {
            UpdateColor(color);
            UpdateTransfom();
            BatchManager.Instance.AddRenderData(m_RenderData);
        }

        var vel = new Vector2(m_LinearVel.x * m_Parent.m_XSpeedCurve.Evaluate(m_Parent.m_LifeTime),
     m_LinearVel.y * m_Parent.m_YSpeedCurve.Evaluate(m_Parent.m_LifeTime));

        m_AngularVel *= (1f - m_Parent.m_AngularDamping * Time.deltaTime);

        // At global speed 1 nothing is added; at speed 2 with factor 1, the fragment drifts 3
        // units per second further left.
        var speedBonus = m_Parent.m_GloadSpeedXFactor * (SceneManager.Instance.m_GlobalSpeed - 1) * 3f;
        vel.x -= speedBonus;

        Vector3 d = vel * Time.deltaTime;

        m_Pos += d;
        m_Rot = Quaternion.AngleAxis(m_AngularVel * Time.deltaTime, m_RotAxis) * m_Rot;
        m_Rot = m_Rot.Normalize();

        // Position and scale are drawn at the start of the next Update, so rendering lags the
        // simulation by one step.
        m_Scale = m_Parent.m_SizeCurve.Evaluate(m_Parent.m_LifeTime);
    }

    void UpdateColor(Color color)
    {
        for (var i = 0; i < m_Colors.Length; i++)
        {
            m_Colors[i] = m_Color * color;
        }

        // Assigning the array back is what pushes the new colours into the mesh.
        m_RenderData.mesh.colors = m_Colors;
    }

    void UpdateTransfom()
    {
        var scale = m_InitLocalScale * m_InitScale * m_Scale * m_Parent.m_ScaleFactor;

        m_RenderData.transform.SetTRS(m_Pos, m_Rot, scale);
    }

    public void AddLinearVelocity(Vector2 speed)
    {
        // Speeds are scaled down and accumulated, so adding (80, 120) raises the velocity by (2,
        // 2).
        speed.y /= 60f;
        speed.x /= 40f;

        m_LinearVel.x += speed.x;
        m_LinearVel.y += speed.y;
    }

    public void AddAngularVelocity(float angle)
    {
        m_AngularVel += angle;
    }
}
