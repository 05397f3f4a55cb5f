/*
 * Collects per-frame mesh draw requests grouped by layer and material. In OnRenderObject it
 * combines each group's meshes into one mesh and draws it with every pass of the material.
 * AddRenderData fills the lists, and this component's Update empties them, so only data added
 * after that Update in the same frame reaches rendering. Only layers in the current camera's
 * culling mask are drawn, and Awake sets the static instance callers use.
 */
using UnityEngine;
using System.Collections.Generic;

public class BatchRenderData
{
    public Mesh mesh;
    public Matrix4x4 transform;
    public Material material;
    public int layer;
}

public class BatchManager : MonoBehaviour
{
    private Mesh emptyMesh;
    private static BatchManager instance;
    /// <summary>
    /// Indexed by layer 0-31. Each entry is created lazily on the first request for that layer,
    /// together with the matching flattenLists entry.
    /// </summary>
    private Dictionary<Material, RenderDataList>[] layerBatches = new Dictionary<Material, RenderDataList>[32];
    /// <summary>
    /// Holds the same groups as layerBatches in insertion order, so Update and DrawLayer can
    /// iterate by index.
    /// </summary>
    private List<KeyValuePair<Material, RenderDataList>>[] flattenLists = new List<KeyValuePair<Material, RenderDataList>>[32];
    private class RenderDataList : List<BatchRenderData>
    {
        /// <summary>
        /// Reused every frame as the combine target, so no mesh is allocated per draw.
        /// </summary>
        public Mesh combinedMesh = new Mesh();
    }

    /// <summary>
    /// Fixed combine buffers. The smallest one that fits the request count is chosen, and its
    /// unused slots are padded with emptyMesh.
    /// </summary>
    CombineInstance[] cacheCombineInstances1 = new CombineInstance[50];
    CombineInstance[] cacheCombineInstances2 = new CombineInstance[100];
    CombineInstance[] cacheCombineInstances3 = new CombineInstance[200];

    void Awake()
    {
        emptyMesh = new Mesh();

        instance = this;
    }

    public void AddRenderData(BatchRenderData data)
    {
        // data.layer must be within 0-31, or the array index throws.
        if (layerBatches[data.layer]==null)
        {
            layerBatches[data.layer] = new Dictionary<Material, RenderDataList>();
            flattenLists[data.layer] = new List<KeyValuePair<Material, RenderDataList>>();
        }

        RenderDataList dataList = null;
        if (layerBatches[data.layer].ContainsKey(data.material))
        {
            dataList = layerBatches[data.layer][data.material];
        }
        else
        {
            dataList = new RenderDataList();
            flattenLists[data.layer].Add(new KeyValuePair<Material,RenderDataList>(data.material, dataList));
            layerBatches[data.layer].Add(data.material, dataList);
        }

        // Inserted at the front, so the combine order is the reverse of submission order.
        dataList.Insert(0, data);
    }

    void Update()
    {
        for (int i = 0; i < 32; i++)
        {
            if (layerBatches[i]!=null)
            {
                int count = flattenLists[i].Count;
                for (int j = 0; j < count; j++)
                {
                    // Lists are emptied but kept, along with their material keys and combined
                    // meshes, for reuse in the next frame.
                    flattenLists[i][j].Value.Clear();
                }
            }
        }
    }

    void OnRenderObject()
    {
        for (int i = 0; i < 32; i++)
        {
            // Bit i of the camera's culling mask selects layer i; a mask of 0b100 draws only layer
            // 2.
            if (layerBatches[i] != null && (Camera.current.cullingMask & (1 << i)) != 0)
            {
                DrawLayer(i);
            }
        }
    }

    void DrawLayer(int i)
    {
        int length = flattenLists[i].Count;
        for (int j = 0; j < length; j++)
        {
            KeyValuePair<Material, RenderDataList> kv = flattenLists[i][j];

            Material material = kv.Key;
            RenderDataList dataList = kv.Value;
            int count = dataList.Count;
            if (count > 0)
            {
                CombineInstance[] combineInstances = SelectCacheCombineInstance(count);

                int clength = combineInstances.Length;
                for (int k = 0; k < clength; k++)
                {
                    if (k < count)
                    {
                        combineInstances[k].mesh = dataList[k].mesh;
                        combineInstances[k].transform = dataList[k].transform;
                    }
                    else
                    {
                        // Slots past count get the empty mesh, so stale entries from a larger
                        // earlier batch are not combined again.
                        combineInstances[k].mesh = emptyMesh;
                    }
                }

                // CombineMeshes bakes each instance transform into the vertices, which is why the
                // result is drawn with the identity matrix.
                dataList.combinedMesh.CombineMeshes(combineInstances);
                // The keyword is on only while this combined batch draws and is switched off right
                // after, so other draws with the same material do not see it.
                material.EnableKeyword("COMBINE_MESH_ON");
                // Each pass is set and then drawn immediately, because DrawMeshNow uses the pass
                // most recently set.
                for (int pass = 0; pass < material.passCount; pass ++)
                {
                    material.SetPass(pass);
                    Graphics.DrawMeshNow(dataList.combinedMesh, Matrix4x4.identity);
                }
                material.DisableKeyword("COMBINE_MESH_ON");
            }
        }
    }

    /// <summary>
    /// For example, 30 items use the 50-slot buffer and 120 use the 200-slot buffer; counts above
    /// 200 also get the 200-slot buffer.
    /// </summary>
    CombineInstance[] SelectCacheCombineInstance(int count)
    {
        if (count <= cacheCombineInstances1.Length)
        {
            return cacheCombineInstances1;
        }
        else if (count <= cacheCombineInstances2.Length)
        {
            return cacheCombineInstances2;
        }
        else
        {
            return cacheCombineInstances3;
        }
    }

    public static BatchManager Instance
    {
        get
        {
            return instance;
        }
    }
}
