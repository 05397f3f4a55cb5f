/*
 * Stores one fixed recycle experience value for an exp book, which Parse sets from an integer
 * cell; any other key only logs an error.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace FendaTix
{
	public class ExpBookModel : MediumModel, IConstRecycleExpModel
	{
		public enum EExpBookProperty
		{
			RecycleExp = 0,
		}

		public int ConstRecycleExp
		{
			get;
			set;
		}

		public void Parse(EExpBookProperty p, string text)
		{
			switch (p)
			{
				case EExpBookProperty.RecycleExp:
					ConstRecycleExp = int.Parse(text);
					break;
				default:
					Debuger.LogError("Model property unparsed");
					break;
			}
		}
	}
}
