/*
 * Groups the chapters and fields of one battle mode and orders them after linking, chapters by
 * Level and fields by ModeLevel. The daily coin and chest limits are not parsed from the table;
 * they are read from the VIP table for the player's current VIP level.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using IxvaZo;

namespace FendaTix
{
  public class BattleMode : BaseModel
  {
    public List<BattleChapter> Chapters = new List<BattleChapter>();
    public List<BattleField> Fields = new List<BattleField>();

    public int DailyCoinLimit
    {
      // Looked up on every read, so the value follows the player's current VIP level.
      get { return VipLevelInfo.Ins.vipLevelMap[IxvaZo.Player.Ins.VipLevel].DailyCoinLimit; }
    }
    public int DailyChestLimit
    {
      get { return VipLevelInfo.Ins.vipLevelMap[IxvaZo.Player.Ins.VipLevel].DailyChestLimit; }
    }

    public BattleMode()
    {
      DataType = QsType.BattleMode;
    }

    public void PreLinkReference()
    {
      Chapters.Clear();
      Fields.Clear();
    }

    public void PostLinkReference()
    {
      Chapters.Sort( (x, y) =>
      {
        return x.Level.CompareTo(y.Level);
      });
      
      Fields.Sort( (x, y) =>
      {
        return x.ModeLevel.CompareTo(y.ModeLevel);
      });
    }

    // protocol requirement

    public enum EParseKey
    {
      DailyCoinLimit=0,
      DailyChestLimit
    }

    public void Parse(EParseKey p, string text)
    {
		// Both keys are accepted but set nothing; the limits come from the VIP table instead.
		switch(p)
    {
      case EParseKey.DailyCoinLimit     : break;
      case EParseKey.DailyChestLimit    : break;
    }
    }

    public int ParseIntOrEmpty(string text)
    {
		text = text.Trim();
		// "$" marks an empty cell and maps to -1.
		if (text.Equals("$")) return -1;
		
		return int.Parse(text);
    }

  } // end class
} // end namespace
