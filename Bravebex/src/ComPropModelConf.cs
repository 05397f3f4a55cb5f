/*
 * Reads a comma-separated item table into model objects and registers them once per run with
 * ModelHub.Ins. LoadFromCsv splits the text into a grid indexed [column, row] and reads the type
 * name in column 1 of each data row. By that name it picks MediumModel, FragmentModel or
 * ExpBookModel; every kind gets the ten common columns through Parse, and the two subclasses each
 * read one extra column. Awake passes the component's text asset to LoadFromCsv, and a static flag
 * makes every later Awake, on any instance, return at once.
 */
using UnityEngine;
using System.Collections.Generic;
using FendaTix;

// -- Common table header info --
// ID 	        |Type*  |Name 	|Desc 	|UISpName 	|UISmSp 	|FrameName 	|ColorGrade 	|TT_Singleton	|TT_Tag
// 基础属性       |       |       |描述    |图集对象名 |图标名 	|UI外框类型 	|物品基础品质 	|唯一性	        |TT_Tag
// ICON中代表数量|备注   |       |       |           |           |UIFrameConf|COLOR_PLATE 	|UNIQUE_FLAG	|TT_Tag
// 0	        |1      |2      |3      |4          |5          |6          |7              |8              |9
//
// -- CompositeModel type header info --
// TT_Composite


/// <summary>
/// When read csv file, only transform undefined properties. The typed properties 
/// should be handled in overrided method.
/// </summary>
public class ComPropModelConf : MonoBehaviour
{
    /// <summary>
    /// CSV text for the table; only the instance whose Awake runs first has its text loaded,
    /// because the static flag stops all the others.
    /// </summary>
    public DynamicTextAsset m_PropsText;

    // Developmental data:
    private static bool s_Initialized = false;
    /// <summary>
    /// Returns one model per recognised row, in row order, and logs and leaves out rows of other
    /// types. A cell that int.Parse or Enum.Parse cannot read throws, so no partial list is
    /// returned.
    /// </summary>
    public static List<IBaseModel> LoadFromCsv(string content)
    {
        // Indices of the shared columns, in the same order as the header table at the top of the
        // file.
        const int ColIdx_ProtoId = 0, ColIdx_DataType = 1, ColIdx_Name = 2, ColIdx_Desc = 3;
        const int ColIdx_UISpriteName = 4, ColIdx_UISmallSpriteName = 5, ColIdx_FrameName = 6, ColIdx_ColorGrade = 7, ColIdx_SingleTon = 8;
        const int ColIdx_Tag = 9;

        // Type-specific columns; this loader never reads columns 10 and 14.
        const int ColIdx_NumberMax = 11, ColIdx_Dropable = 12;
        const int ColIdx_CompTargetId = 13, ColIdx_RecycleExp = 15;
        
        List<IBaseModel> rstModels = new List<IBaseModel>();
        string[,] data = CSVReader.SplitCsvGrid(content, false);
        // The first two and the last two rows of the grid are skipped; with a grid of 10 rows,
        // rows 2 through 7 are parsed.
        for (int row = 2, maxRow = data.GetLength(1) - 2; row < maxRow; ++row)
        {
            // The type is parsed here only to choose the model class; Parse(DataType) later stores
            // the same cell on the model. A name that is not a QsType member throws
            // ArgumentException.
            QsType eType = (QsType)System.Enum.Parse(typeof(QsType), data[1, row]);
            // All seven of these types share the same layout: the common columns plus the count
            // cap and the drop list.
            if (eType == QsType.Currency ||
                eType == QsType.RMB ||
                eType == QsType.Key ||
                eType == QsType.SoulStone ||
                eType == QsType.PromoteCer ||
                eType == QsType.WipeOutCard ||
                eType == QsType.EquipSource)
            {
                MediumModel newData = new MediumModel();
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
                newData.Parse(MediumModel.EMediumProperty.NumberMax, data[ColIdx_NumberMax, row]);
                newData.Parse(MediumModel.EMediumProperty.DropBattleIds, data[ColIdx_Dropable, row]);

                rstModels.Add(newData);
            }
            else if (eType == QsType.Fragment)
            {
                // Same columns as the medium branch plus the composite target in column 13.
                FragmentModel newData = new FragmentModel();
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
                newData.Parse(MediumModel.EMediumProperty.NumberMax, data[ColIdx_NumberMax, row]);
                newData.Parse(MediumModel.EMediumProperty.DropBattleIds, data[ColIdx_Dropable, row]);
                newData.Parse(FragmentModel.EFragmentProperty.CompTargetId, data[ColIdx_CompTargetId, row]);

                rstModels.Add(newData);
            }
            else if (eType == QsType.EquipExpBook)
            {
                // Same columns as the medium branch plus the recycle experience in column 15.
                ExpBookModel newData = new ExpBookModel();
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
                newData.Parse(MediumModel.EMediumProperty.NumberMax, data[ColIdx_NumberMax, row]);
                newData.Parse(MediumModel.EMediumProperty.DropBattleIds, data[ColIdx_Dropable, row]);
                newData.Parse(ExpBookModel.EExpBookProperty.RecycleExp, data[ColIdx_RecycleExp, row]);

                rstModels.Add(newData);
            }
            else
            {
                // The row is skipped rather than added, so the returned list can be shorter than
                // the number of data rows.
                DataUtilities.Log(string.Format("QsType({0}) does not handled well in ComPropConfig file", eType));
            }

        }
        return rstModels;
    }

    private void Awake()
    {
        // The flag is static, so every ComPropModelConf shares it and it keeps its value across
        // scene loads within one run.
        if (s_Initialized)
        {
            return;
        }

        List<IBaseModel> rstModels = LoadFromCsv(m_PropsText.text);
        foreach (IBaseModel m in rstModels)
        {
            ModelHub.Ins.AddModel(m);
        }

        // Set only after all models are added; if loading throws, the flag stays false and the
        // next Awake tries again.
        s_Initialized = true;
    }
}
