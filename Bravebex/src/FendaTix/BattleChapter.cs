/*
 * Holds one battle chapter's table data: a mode id, its level within the mode, a daily ticket
 * count, a cooldown and up to three star-reward chests. Parse is called once per column key with
 * the raw cell text, and "$" marks an empty cell for the cooldown and chest columns.
 * PreLinkReference empties the Fields list and PostLinkReference sorts whatever it then holds by
 * ChapterLevel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace FendaTix
{
  public class ChapterChest
  {
    public int StarReq;
    /// <summary>
    /// RewardIds and RewardParams are parallel arrays of equal length; index i of each comes from
    /// one "id:param" pair.
    /// </summary>
    public int[] RewardIds;
    public int[] RewardParams;
  }

  public class BattleChapter : BaseModel
  {
    public int ModeId { get; set; }
    public int Level { get; set; }
    /// <summary>
    /// Filled from the ChancePerDay column; -1 means no daily limit, which BattleUtilities reports
    /// as unlimited tickets.
    /// </summary>
    public int TicketCntInit { get; set; }
    /// <summary>
    /// In seconds; -1 when the cell is "$", which GetChapterCoolDown reports as no cooldown.
    /// </summary>
    public int CoolDownTime { get; set; }

    public List<ChapterChest> Chests = new List<ChapterChest>();
    public List<BattleField> Fields = new List<BattleField>();

    public BattleMode Mode { get; set; }


    public BattleChapter()
    {
      DataType = QsType.BattleChapter;
    }

    public enum EParseKey
    {
      ModeId,
      Level,
      ChancePerDay,
      CoolDownTime,
      Chest0, Chest1, Chest2,

    }

    public void Parse(EParseKey p, string text)
    {
			switch(p)
			{
			  case EParseKey.ModeId         : ModeId = int.Parse(text); break;
			  case EParseKey.Level          : Level = int.Parse(text); break;
			  case EParseKey.ChancePerDay   : TicketCntInit = int.Parse(text); break;
			  case EParseKey.CoolDownTime   : CoolDownTime = ParseTime(text); break;
			  // A "$" cell still adds an entry (a null), so each chest keeps the position of its
			  // column as long as the columns are parsed in order.
			  case EParseKey.Chest0         : Chests.Add( ParseChapterChest(text) ); break;
			  case EParseKey.Chest1         : Chests.Add( ParseChapterChest(text) ); break;
			  case EParseKey.Chest2         : Chests.Add( ParseChapterChest(text) ); break;
			}
    }

    private int ParseTime(string text)
    {
		text = text.Trim();
		if (text.Equals("$")) return -1;
		
		// TimeSpan text such as "01:30:00" becomes 5400 seconds; any fraction of a second is
		// dropped by the cast.
		return (int)TimeSpan.Parse( text ).TotalSeconds;
    }

    private ChapterChest ParseChapterChest(string text)
    {
		text = text.Trim();
		if (text.Equals("$")) return null;
		
		// Format is "stars|id:param,id:param"; e.g. "3|1:100,2:5" gives StarReq 3, RewardIds [1,2]
		// and RewardParams [100,5].
		string[] tokens = text.Split( new char[] { '|' } );
		ChapterChest chest = new ChapterChest();
		chest.StarReq = int.Parse( tokens[0] );
		
		string[] rewards = tokens[1].Split(new char[] { ',' });
		chest.RewardIds = new int[ rewards.Length ];
		chest.RewardParams = new int[ rewards.Length ];
		
		for(int i=0; i<rewards.Length; i++)
		{
		    string[] p = rewards[i].Split( new char[] { ':' } );
		    chest.RewardIds[i] = int.Parse( p[0] );
		    chest.RewardParams[i] = int.Parse( p[1] );
		}
		
		return chest;
    }


    public void PreLinkReference()
    {
      Fields.Clear();
    }

    public void PostLinkReference()
    {
      // sort the fields by level
      Fields.Sort( (x, y) =>
      {
        return x.ChapterLevel.CompareTo(y.ChapterLevel);
      });
    }

  } // end class
} // end namespace
