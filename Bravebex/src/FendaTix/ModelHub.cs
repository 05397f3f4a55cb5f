/*
 * Serves as the single registry of all game models, keyed by ProtoID. Typed lists are built on
 * demand and cached per type, and AddModel drops that cache. BattleLinkReference wires modes,
 * chapters and fields to each other after loading. The per-id getters return empty or default
 * values for unknown ids instead of throwing.
 */
#define AUTOLOG

using System.Collections.Generic;
using System;

namespace FendaTix
{
	public class ModelHub
	{
		private ModelHub() { }

		private static readonly ModelHub instance = new ModelHub();

		public static ModelHub Ins { get { return instance; } }

		private Dictionary<int, IBaseModel> _IdToModel = new Dictionary<int, IBaseModel>();
		private Dictionary<Type, object> _Cache = new Dictionary<Type, object>();

		public void Reset()
		{
			_IdToModel.Clear();
			_Cache.Clear();
		}

		public void AddModel(IBaseModel m)
		{
			// The first model registered for an id is kept, and later duplicates are ignored.
			if ( _IdToModel.ContainsKey(m.ProtoID) )
			{
				DataUtilities.LogWarning("Game Model(" + m.ProtoID + ") already exist, ignored");
				return;
			}
			_IdToModel.Add(m.ProtoID, m);
			// A new model may belong to any cached type list, so every cached list is discarded.
			_Cache.Clear();
		}

		/// <summary>
		/// Run this after all battle models are added. The order matters: every Pre hook runs
		/// before any linking, and every Post hook runs after all linking is done.
		/// </summary>
		public void BattleLinkReference()
		{
			IList<BattleField> fields = GetModels<BattleField>();
			IList<BattleChapter> chapters = GetModels<BattleChapter>();
			IList<BattleMode> modes = GetModels<BattleMode>();

			foreach ( BattleChapter chapter in chapters )
			{
				chapter.PreLinkReference();
			}
			foreach( BattleMode mode in modes )
			{
				mode.PreLinkReference();
			}
			foreach( BattleChapter chapter in chapters )
			{
				// ModeId and ChapterId must be registered ids, otherwise the dictionary indexer
				// throws KeyNotFoundException.
				chapter.Mode = _IdToModel[chapter.ModeId] as BattleMode;
				chapter.Mode.Chapters.Add(chapter);
			}
			foreach (BattleField field in fields)
			{
				// This relies on chapters already having their Mode set by the previous loop.
				field.Chapter = _IdToModel[field.ChapterId] as BattleChapter;
				field.Chapter.Fields.Add(field);
				field.Chapter.Mode.Fields.Add(field);
			}
			foreach( BattleChapter chapter in chapters )
			{
				chapter.PostLinkReference();
			}
			foreach( BattleMode mode in modes )
			{
				mode.PostLinkReference();
			}
		}

		public bool Exist(int protoId)
		{
			return _IdToModel.ContainsKey(protoId);
		}

		public ICollection<IBaseModel> GetAllModels()
		{
			return _IdToModel.Values;
		}

		public IList<T> GetModels<T>() where T : class, IBaseModel
		{
			object cm = null;
			_Cache.TryGetValue(typeof(T), out cm);
			// The cached list itself is returned, so callers share it with later calls.
			if (cm != null)
			{
				return cm as IList<T>;
			}
			List<T> names = new List<T>();
			foreach (IBaseModel s in _IdToModel.Values)
			{
				T m = s as T;
				if (m != null)
				{
					names.Add(m);
				}
			}
			_Cache.Add(typeof(T), names);
			return (names);
		}

		public T GetModel<T>(int id) where T : class
		{
			IBaseModel m = null;
			// This returns null both for an unknown id and for a model that is not a T.
			_IdToModel.TryGetValue(id, out m);
			if (m == null)
			{
				return (null);
			}
			T mm = m as T;
			return (mm);
		}

		// ## ICON
		// 获取模型类型
		public QsType GetDataType(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.DataType : QsType.UnTyped);
		}
		// 获取模型名称
		public string GetName(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.Name : string.Empty);
		}
		// 获取模型描述
		public string GetDesc(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.Desc : string.Empty);
		}
		// 获取模型UI图片
		public string GetUISpriteName(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.UISpriteName : string.Empty);
		}
		// 获取模型小UI图片
		public string GetUISpriteNameSmall(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.UISpriteSmall : string.Empty);
		}
		// 获得模型UI外框名称
		public string GetUIFrameName(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.UIFrameName : string.Empty);
		}
		// 获取模型颜色
		public int GetColorGrade(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.ColorGrade : 0);
		}
		// 获取模型自定义标注
		public string GetTag(int modelId)
		{
			IBaseModel m = GetModel<IBaseModel>(modelId);
			return (m != null ? m.Tag : string.Empty);
		}
		// 检索对应的模型是否级品
		public bool IsJiPin(int modelId)
		{
			IBaseModel bm = GetModel<IBaseModel>(modelId);
			if (bm == null)
			{
				return false;
			}

			// Gems count when Level is at least 2, knights and pets always count, equipment counts
			// when ColorGrade is at least 3, and every other type does not count.
			if (bm.DataType == QsType.Gem)
			{
				GemModel gm = bm as GemModel;
				return (gm.Level >= 2);
			}
			else if (bm.DataType == QsType.Knight || bm.DataType == QsType.Pet)
			{
				return true;
			}
			else if (bm.DataType == QsType.Equip)
			{
				EquipModel em = bm as EquipModel;
				return (em.ColorGrade >= 3);
			}
			return false;
		}
	}
}
