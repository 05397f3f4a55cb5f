/*
 * Holds one gem definition. Parse fills its slot, level, combination links, modifiers and effect
 * names from CSV cells, where "$" in a list cell means an empty list. GetEffectValue formats
 * values from the first modifier for display. The slot id decides which modifier type that first
 * entry is treated as and which of its values are shown, so a gem's modifier text has to match its
 * slot.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace FendaTix
{
	public class GemModel : MediumModel, IPickableModel, ICompTargetModel, ICompSourceModel, IGemModel
	{
		public enum EGemProperty
		{
			GemSlotId = 0,
			Quality = 1,
			CompTargetId = 2,
			CompSources = 3,
			Modifiers = 4,
			EffectNames = 5,
		}

		public int GemSlotId
		{
			get;
			set;
		}
		public int Level
		{
			get;
			set;
		}

		/// <summary>
		/// QsModifier.ParseModifier builds one entry for each '|'-separated part of the Modifiers
		/// cell.
		/// </summary>
		public QsModifier[] Modifiers
		{
			get;
			set;
		}
		
		private string[] EffectNames;
		public int EffectCnt { get { return EffectNames.Length; } }

		public string GetEffectName(int index)
		{
			return EffectNames[index];
		}

		public string GetEffectValue(int index)
		{
			QsFloatMod fmod;
			QsRageMod rmod;
			QsCriAtkMod cmod;
			// Only Modifiers[0] is read. Slots 0 and 2 show MulGain as a percent, slot 1 shows the
			// rage growth and last-time ratios as percents, and slot 3 shows the crit probability
			// and damage gains. An unknown slot returns "Error" without logging, while a bad index
			// logs first and then returns "Error". If the first modifier is not of the expected
			// type, the as cast yields null.
			switch (GemSlotId)
			{
				case 0:
					fmod = Modifiers[0] as QsFloatMod;
					switch (index)
					{
						case 0:
							return UIUtilities.ValueToString(fmod.MulGain, UIUtilities.NumericFormat.Percent);
						default:
							Debuger.LogError("Gem Effect Out of index");
							break;
					}
					break;
				case 1:
					rmod = Modifiers[0] as QsRageMod;
					switch (index)
					{
						case 0:
							return UIUtilities.ValueToString(rmod.GrowRatio, UIUtilities.NumericFormat.Percent);
						case 1:
							return UIUtilities.ValueToString(rmod.LastTimeRatio, UIUtilities.NumericFormat.Percent);
						default:
							Debuger.LogError("Gem Effect Out of index");
							break;
					}
					break;
				case 2:
					fmod = Modifiers[0] as QsFloatMod;
					switch (index)
					{
						case 0:
							return UIUtilities.ValueToString(fmod.MulGain, UIUtilities.NumericFormat.Percent);
						default:
							Debuger.LogError("Gem Effect Out of index");
							break;
					}
					break;
				case 3:
					cmod = Modifiers[0] as QsCriAtkMod;
					switch (index)
					{
						case 0:
							return UIUtilities.ValueToString(cmod.ProbGain, UIUtilities.NumericFormat.FloatLevel);
						case 1:
							return UIUtilities.ValueToString(cmod.DamGain, UIUtilities.NumericFormat.FloatLevel);
						default:
							Debuger.LogError("Gem Effect Out of index");
							break;
					}
					break;
			}
			return "Error";
		}

		public int CompTargetId
		{
			get;
			set;
		}
		public CompSource[] CompSources
		{
			get;
			set;
		}

		public void Parse(EGemProperty p, string text)
		{
			switch (p)
			{
				case EGemProperty.GemSlotId:
					GemSlotId = int.Parse(text);
					break;
				case EGemProperty.Quality:
					// The Quality key is stored in Level.
					Level = int.Parse(text);
					break;
				case EGemProperty.CompTargetId:
					CompTargetId = int.Parse(text);
					break;
				case EGemProperty.CompSources:
					if (text.Equals("$"))
					{
						CompSources = new CompSource[0];
					}
					else
					{
						string[] sources = text.Split(':');
						CompSources = new CompSource[sources.Length];
						for (int i = 0; i < sources.Length; i++)
						{
							string[] source = sources[i].Split(',');
							if (source.Length != 2)
							{
								Debuger.LogWarning("Combination Source Format error");
								continue;
							}
							int sourceId = int.Parse(source[0]);
							int sourceNum = int.Parse(source[1]);
							CompSources[i] = new CompSource(sourceId, sourceNum);
						}
					}
					break;
				case EGemProperty.Modifiers:
					if (text.Equals("$"))
					{
						Modifiers = new QsModifier[0];
					}
					else
					{
						string[] mods = text.Split('|');
						Modifiers = new QsModifier[mods.Length];
						for (int i = 0; i < mods.Length; i++)
						{
							// Passes the current ProtoID, which GemModelConf parses before this
							// key.
							Modifiers[i] = QsModifier.ParseModifier(mods[i], ProtoID);
						}
					}
					break;
				case EGemProperty.EffectNames:
					if (text.Equals("$"))
					{
						EffectNames = new string[0];
					}
					else
					{
						EffectNames = text.Split('|');
					}
					break;
				default:
					Debuger.LogError("Model property unparsed");
					break;
			}
		}
	}
}
