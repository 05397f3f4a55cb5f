/*
 * Places a fixed set of batched coins when the object starts and hands them back when it is
 * despawned. Start acquires one SimpleCoinInstance for each usable entry of m_Coins from
 * SimpleCoinManager, parented to this transform, and keeps them in m_Insts. OnDeSpawn releases the
 * ones that are still attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BatchCoins : MonoBehaviour
{
    [Serializable]
    public class CoinParam
    {
        public GameObject obj;
        public int graphType;
        public string name = "名称1";
        public Vector3 pos = Vector3.zero;
        public Color iconColor = Color.yellow;
        public Vector2 iconSize = Vector2.one;
    }

    [Serializable]
    public class ArrayParam
    {
        public CoinParam iconTag;
        public Vector3 offset = new Vector3();
        public Vector2 array = new Vector2(1.0f, 1.0f);
        public Vector2 space = new Vector2(1.0f, 1.0f);
    }

    [Serializable]
    public class CurveParam
    {
        public CoinParam iconTag;
        public Vector3 offset = new Vector3();
        public Vector2 size;
        public int column;
        public AnimationCurve curvePos;
    }

    [Serializable]
    public class RingParam
    {
        public CoinParam iconTag;
        public Vector3 offset;
        public float radius = 1;
        public int num = 10;
    }

    [Serializable]
    public class ShapeParam
    {
        public CoinParam iconTag;
        public Vector3 offset = new Vector3();
        public Texture2D shape;
        public Vector2 size = new Vector2(1.0f, 1.0f);
        public Vector2 array = new Vector2(1.0f, 1.0f);
    }

    private enum GraphType
    {
        CubeGraph,
        SphereGraph
    }

    public int m_ToolbarOption = 0;
    public ArrayParam m_Array;
    public List<CurveParam> m_Curves;
    public RingParam m_Ring;
    public ShapeParam m_Shape;

    /// <summary>
    /// Start reads obj and pos of each entry; entries whose obj is null or has no SimpleCoin are
    /// skipped.
    /// </summary>
    public List<CoinParam> m_Coins;

    private List<SimpleCoinInstance> m_Insts = new List<SimpleCoinInstance>();

	// Use this for initialization
	void Start ()
    {
        float height = 0.0f;
        // Height is this object's y relative to its parent SceneBlock, or 0 when there is no
        // SceneBlock.
        SceneBlock parentBlock = Utilities.GetComponentInParent<SceneBlock>(gameObject);
        if (null != parentBlock)
        {
            Vector3 dp = transform.position - parentBlock.gameObject.transform.position;
            height = dp.y;
        }
    	
        m_Insts.Clear();
        for(int i = 0; i < m_Coins.Count; i++)
        {
            GameObject obj = m_Coins[i].obj;
            if(obj != null)
            {
                SimpleCoin coin = obj.GetComponent<SimpleCoin>();
                if(coin != null)
                {
                    // x and z are added from the world position, and y from the block-relative
                    // height plus the road height: pos.y 1, height 2 and road height 0.5 give 3.5.
                    Vector3 pos = m_Coins[i].pos;
                    pos.x += transform.position.x;
                    pos.z += transform.position.z;
                    pos.y += height;
                    pos.y += SceneManager.Instance.m_SceneLevel.RoadHeight;

                    // Acquire returns null when no reserve matches the coin's name; the null check
                    // in OnDeSpawn covers that case.
                    SimpleCoinInstance instance = SimpleCoinManager.Instance.Acquire(coin, transform, pos, Quaternion.identity);
                    m_Insts.Add(instance);
                }
            }
        }
	}

    void OnDeSpawn()
    {
        for(int i = 0; i < m_Insts.Count; i++)
        {
            // An instance clears its parent on its first unpaused frame, so only coins that never
            // detached are released here. Detached coins release themselves when devoured or when
            // they leave the world.
            if(m_Insts[i] != null && m_Insts[i].Parent() == transform)
            {
                SimpleCoinManager.Instance.Release(m_Insts[i]);
            }
        }
        m_Insts.Clear();
    }

    void OnDrawGizmos()
    {
    }
}
