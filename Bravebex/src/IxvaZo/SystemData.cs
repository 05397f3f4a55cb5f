/*
 * Holds the id, type, name, description and sprite name shared by system data entries. These are
 * filled either by a constructor or field by field through Parse, keyed by EParseKey.
 */
using System;


namespace IxvaZo
{
	public class SystemData : ISystemData
	{
		public SystemData()
		{
			QsID = -1;
			DataType = QsType.UnTyped;
			Name = "UnNamed";
			Desc = "No Description";
			UISpriteName = "Nil";
		}

		/// <summary>
		/// Unlike the default constructor, this one leaves Name, Desc and UISpriteName null.
		/// </summary>
		public SystemData(int id, QsType type)
		{
			QsID = id;
			DataType = type;
		}

		public enum EParseKey
		{
			QsID = 0,
			DataType,
			Name,
			Desc,
			UISpriteName,
		}

		// ISystemData 成员
		public int QsID { get; set; }
		public QsType DataType { get; set; }
		public string Name { get; set; }
		public string Desc { get; set; }
		public string UISpriteName { get; set; }

		public void Parse(EParseKey p, string text)
		{
			switch (p)
			{
				// int.Parse and Enum.Parse throw on text they cannot convert; Enum.Parse here
				// matches names case-sensitively.
				case EParseKey.QsID: QsID = int.Parse(text); break;
				case EParseKey.DataType: DataType = (QsType)Enum.Parse(typeof(QsType), text); break;
				case EParseKey.Name: Name = text; break;
				case EParseKey.Desc: Desc = text; break;
				case EParseKey.UISpriteName: UISpriteName = text; break;
				default: Debuger.LogError("System property unparsed"); break;
			}
		}
	}
}
