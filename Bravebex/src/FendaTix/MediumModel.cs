/*
 * Describes a countable, pickable resource and the battle fields it can drop from. The drop list
 * is either given as text or, when left null, computed on first read. That computation walks the
 * model's composition sources through ModelHub and collects every pickable model reached. It then
 * keeps each BattleField whose DropList contains any of them, so ModelHub must be fully loaded
 * before the first read.
 */
#define AUTOLOG

using FendaTix;
using System.Collections.Generic;
using System.Linq;

namespace FendaTix
{
	// 游戏资源模型
	public class MediumModel : BaseModel, ICountableModel, IPickableModel
	{
		public enum EMediumProperty
		{
			NumberMax,
			DropBattleIds,
		}

		public int NumberMax { get; set; }

		// 预计算需求设备的展开
		private int[] _DropBattleIds = null;
		public int[] DropBattleIds
		{
			get
			{
				// The computed result is cached. Later models added to ModelHub do not change it
				// unless the setter assigns null again.
				if (_DropBattleIds == null)
				{
					List<IBaseModel> srcs = new List<IBaseModel>();
					// This model is pickable itself, so it is always collected first.
					FindCompSourceRecursive(this, srcs);

					List<int> result = new List<int>();
					foreach (BattleField field in ModelHub.Ins.GetModels<BattleField>())
					{
						foreach (int id in field.DropList)
						{
							int id_copy = id;
							if (srcs.Any(c => c.ProtoID == id_copy))
							{
								result.Add(field.ProtoID);
								break;
							}
						}
					}

					_DropBattleIds = result.ToArray();
				}
				return (_DropBattleIds);
			}
			set
			{
				_DropBattleIds = value;
			}
		}

		private void FindCompSourceRecursive(IBaseModel m, List<IBaseModel> models)
		{
			if ( m == null )
			{
				return;
			}
			// Non-pickable models are not collected, but their own sources are still followed.
			if ( m as IPickableModel != null )
			{
				models.Add(m);
			}

			ICompTargetModel ctm = m as ICompTargetModel;
			if ( ctm != null )
			{
				foreach( var cs in ctm.CompSources )
				{
					IBaseModel targt = ModelHub.Ins.GetModel<IBaseModel>(cs.SrcProtoID);
					if ( targt == null )
					{
						DataUtilities.LogWarning("Comp Source recursive fail");
						continue;
					}
					else if ( targt.DataType.Equals(QsType.Currency))
					{
						// ignore
						continue;
					}
					FindCompSourceRecursive(targt, models);
				}
			}
		}

		public void Parse(EMediumProperty p, string text)
		{
			switch (p)
			{
			case EMediumProperty.NumberMax:
				NumberMax = int.Parse(text);
				break;
			case EMediumProperty.DropBattleIds:
				// "$" means a fixed empty list. "#" leaves the list null so the getter computes
				// it. Anything else is a colon-separated list of ids, such as "3:7" giving {3, 7}.
				if (text.Equals("$"))
				{
					DropBattleIds = new int[0];
				}
				else if (text.Equals("#"))
				{
					DropBattleIds = null;
				}
				else
				{
					string[] ts = text.Split(':');
					DropBattleIds = new int[ts.Length];
					for (int i = 0; i < ts.Length; ++i)
					{
						DropBattleIds[i] = int.Parse(ts[i]);
					}
				}
				break;
			default:
				DataUtilities.LogError("Model(" + ProtoID + ") property(" + p.ToString() + ") unparsed");
				break;
			}
		}
	}
}
