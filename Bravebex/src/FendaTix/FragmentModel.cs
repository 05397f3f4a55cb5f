/*
 * Stores which item a fragment combines into: Parse reads CompTargetId from an integer cell, and
 * any other key only logs an error.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace FendaTix
{
	public class FragmentModel : MediumModel, ICompSourceModel
	{
		public enum EFragmentProperty
		{
			CompTargetId = 0,
		}

		public int CompTargetId
		{
			get;
			set;
		}

		public void Parse(EFragmentProperty p, string text)
		{
			switch (p)
			{
				case EFragmentProperty.CompTargetId:
					CompTargetId = int.Parse(text);
					break;
				default:
					Debuger.LogError("Model property unparsed");
					break;
			}
		}
	}
}
