/*
 * Loads gem definitions from one CSV text asset in Awake, parsing each data row into a GemModel
 * and registering it with ModelHub.Ins. A static flag makes later instances skip the load.
 */
using System.Xml.Serialization;
using UnityEngine;

using FendaTix;

public class GemModelConf : MonoBehaviour
{
	public DynamicTextAsset m_PropsText;
	
	private static bool s_Initialized = false;
	
	void Awake()
	{
		if(s_Initialized)
			return;
		string[,] grid_ = CSVReader.SplitCsvGrid(m_PropsText.text, false);
		// As in EquipModelConf, rows 0 and 1 and the last two rows are skipped.
		int lastIndex = grid_.GetLength(1) - 2;
		for(int i = 2; i < lastIndex; i++)
		{
			GemModel props = new GemModel();
			props.Parse(BaseModel.EBaseProperty.ProtoID, grid_[0, i]);
			props.Parse(BaseModel.EBaseProperty.DataType, grid_[1, i]);
			props.Parse(BaseModel.EBaseProperty.Name, grid_[2, i]);
			props.Parse(BaseModel.EBaseProperty.Desc, grid_[3, i]);
			props.Parse(BaseModel.EBaseProperty.UISpriteName, grid_[4, i]);
			props.Parse(BaseModel.EBaseProperty.UISpriteSmall, grid_[5, i]);
			props.Parse(BaseModel.EBaseProperty.UIFrameName, grid_[6, i]);
			props.Parse(BaseModel.EBaseProperty.ColorGrade, grid_[7, i]);
			props.Parse(BaseModel.EBaseProperty.SingleTon, grid_[8, i]);
			props.Parse(BaseModel.EBaseProperty.Tag, grid_[9, i]);
			props.Parse(MediumModel.EMediumProperty.NumberMax, grid_[11, i]);
			props.Parse(MediumModel.EMediumProperty.DropBattleIds, grid_[12, i]);
			// Gem columns are read out of order: slot 19, modifiers 20 and effect names 21, then
			// 13 and 14. The base properties come first, so ProtoID is already set when Modifiers
			// passes it to the modifier parser.
			props.Parse(GemModel.EGemProperty.GemSlotId, grid_[19, i]);
			props.Parse(GemModel.EGemProperty.Quality, grid_[10, i]);
			props.Parse(GemModel.EGemProperty.Modifiers, grid_[20, i]);
			props.Parse(GemModel.EGemProperty.EffectNames, grid_[21, i]);
			props.Parse(GemModel.EGemProperty.CompTargetId, grid_[13, i]);
			props.Parse(GemModel.EGemProperty.CompSources, grid_[14, i]);
			ModelHub.Ins.AddModel(props);
		}
		s_Initialized = true;
	}
}
