/*
 * Loads the endless-mode prop table from a CSV asset into EndlessPropModel objects and registers
 * each one with ModelHub.Ins, once per run. Every data row becomes a model whatever its type. Each
 * model's in-game prefab id is resolved to an entry of the inspector-assigned m_PropInfo list.
 */
using UnityEngine;
using FendaTix;
using System.Collections.Generic;

public class EndlessPropModelConf : MonoBehaviour
{
    public DynamicTextAsset m_PropsText;
    /// <summary>
    /// Buff entries, looked up by the InGamePrefabId column of the table.
    /// </summary>
    public List<PropBuffItem> m_PropInfo;

    /// <summary>
    /// Static, so it is separate from the flag in ComPropModelConf and shared by all instances of
    /// this class.
    /// </summary>
    private static bool s_Initialized = false;

    private void Awake()
    {
        if (s_Initialized)
        {
            return;
        }

        const int ColIdx_ProtoId = 0, ColIdx_DataType = 1, ColIdx_Name = 2, ColIdx_Desc = 3;
        const int ColIdx_UISpriteName = 4, ColIdx_UISmallSpriteName = 5, ColIdx_FrameName = 6, ColIdx_ColorGrade = 7, ColIdx_SingleTon = 8;
        const int ColIdx_Tag = 9;

        // This table's layout differs from ComPropModelConf: the count cap sits in column 10, not
        // column 11.
        const int ColIdx_NumberMax = 10, ColIdx_InGameBuffing = 11, ColIdx_BagIndex = 12;
        string[,] data = CSVReader.SplitCsvGrid(m_PropsText.text, false);
        // As in ComPropModelConf, the first two and the last two grid rows are not parsed.
        for (int row = 2, maxRow = data.GetLength(1) - 2; row < maxRow; ++row)
        {
            EndlessPropModel newData = new EndlessPropModel();
            newData.Parse(BaseModel.EBaseProperty.ProtoID, data[ColIdx_ProtoId, row]);
            newData.Parse(BaseModel.EBaseProperty.DataType, data[ColIdx_DataType, row]);
            newData.Parse(BaseModel.EBaseProperty.Name, data[ColIdx_Name, row]);
            newData.Parse(BaseModel.EBaseProperty.Desc, data[ColIdx_Desc, row]);
            newData.Parse(BaseModel.EBaseProperty.UISpriteName, data[ColIdx_UISpriteName, row]);
            newData.Parse(BaseModel.EBaseProperty.UISpriteSmall, data[ColIdx_UISmallSpriteName, row]);
            newData.Parse(BaseModel.EBaseProperty.UIFrameName, data[ColIdx_FrameName, row]);
            newData.Parse(BaseModel.EBaseProperty.ColorGrade, data[ColIdx_ColorGrade, row]);
            newData.Parse(BaseModel.EBaseProperty.SingleTon, data[ColIdx_SingleTon, row]);
            newData.Parse(BaseModel.EBaseProperty.Tag, data[ColIdx_Tag, row]);
            newData.Parse(EndlessPropModel.EEndlessProperty.NumberMax, data[ColIdx_NumberMax, row]);
            newData.Parse(EndlessPropModel.EEndlessProperty.InGamePrefabId, data[ColIdx_InGameBuffing, row]);
            newData.Parse(EndlessPropModel.EEndlessProperty.BagIndex, data[ColIdx_BagIndex, row]);

            // Ids outside the list leave the buff null; with 3 entries, id 2 maps to
            // m_PropInfo[2], while id 3 or the default -1 gives null.
            if (newData.InGamePrefabId >= 0 && newData.InGamePrefabId < m_PropInfo.Count)
            {
                newData.InGameBuff = m_PropInfo[newData.InGamePrefabId];
            }
            else
            {
                newData.InGameBuff = null;
            }

            ModelHub.Ins.AddModel(newData);
        }

        // Not reached if a cell fails to parse, so a later Awake parses the whole table again.
        s_Initialized = true;
    }
}
