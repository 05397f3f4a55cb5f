/*
 * Resolves a named text asset from a runtime asset bundle when one is installed, otherwise falls
 * back to the asset assigned in m_Initial.
 */
using UnityEngine;
using System;

[Serializable()]
public class DynamicTextAsset
{
	public string m_Name;
	public TextAsset m_Initial;
	public string text { get { return ((TextAsset)this).text; } }
	
	private static AssetBundle RuntimeBundle;
	
	public static bool IsNull(DynamicTextAsset v)
	{
		if (v == null) return true;
		
		TextAsset value = v;
		// The conversion goes through the bundle lookup, so a name missing from an installed
		// bundle also counts as null.
		if (value == null) return true;
		
		return false;
	}
	
	public static void Initialize(AssetBundle bundle)
	{
		if (RuntimeBundle != null)
		{
			// Installing a new bundle unloads the previous one with false, which leaves assets
			// already loaded from it in memory.
			RuntimeBundle.Unload(false);
			RuntimeBundle = null;
		}
		
		RuntimeBundle = bundle;
	}
	
	public static implicit operator TextAsset(DynamicTextAsset ir)
	{
		if (RuntimeBundle != null)
		{
			return RuntimeBundle.Load(ir.m_Name, typeof(TextAsset)) as TextAsset;
		}
		return ir.m_Initial;
	}
}
