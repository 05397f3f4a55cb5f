/*
 * Describes one battle stage loaded from table text: its place in a chapter and mode, enemy
 * settings, entry costs, reward drop tables and the scene it launches. Parse fills one property
 * per column key, and dependencies and drops have their own small text formats parsed below.
 * Chapter must be set before Mode or ModeId is read, since both walk through it. DropList gathers
 * the reward ids from Drops and SpDrops once and keeps the result.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace FendaTix
{
  /// <summary>
  /// One possible reward; ProbGainOnFail stays 0 when the drop text has no fourth field.
  /// </summary>
  public class DropCandidate
  {
    public int Id;
    public int Cnt;
    public int Prob;
    public int ProbGainOnFail;

    public DropCandidate() {}
    public DropCandidate(int id, int cnt, int prob, int probgain)
    {
      this.Id = id;
      this.Cnt = cnt;
      this.Prob = prob;
      this.ProbGainOnFail = probgain;
    }
  }

  /// <summary>
  /// A group of candidates parsed from one comma-separated drop entry; the list capacity is preset
  /// to the number of "|" parts.
  /// </summary>
  public class BattleDrop
  {
    public List<DropCandidate> Candidates;
    public BattleDrop(int numCand)
    {
      Candidates = new List<DropCandidate>(numCand);
    }
  }


  public class BattleField : BaseModel
  {
    int[] _DropList;

    public int ChapterId { get; set; }
    public int ChapterLevel { get; set; }
    public int ModeLevel { get; set; }
    public bool Opened { get; set; }
    /// <summary>
    /// Field ids that must be cleared first; -1 entries are skipped by the entry checks in
    /// BattleUtilities.
    /// </summary>
    public int[] Dependencies { get; set; }

    public int EnemyStrength { get; set; }
    public int Difficulty { get; set; }
    public int Attrib { get; set; }

    // SpecialMode 
    public int KeyRequired { get; set; }
    /// <summary>
    /// -1 leaves the daily limit to the chapter alone in BattleUtilities.GetFieldTicket.
    /// </summary>
    public int TicketCntInit { get; set; }
    public bool CanWipeOut { get; set; }
    public List<BattleDrop> Drops { get; set; }
    public List<BattleDrop> SpDrops { get; set; }

    // ingame data
    public SceneMode InGameSceneMode { get; set; } 
    public int InGameLevelID { get; set; }

    // look up reference
    public BattleChapter Chapter { get; set; }
    /// <summary>
    /// Both lookups throw a NullReferenceException if Chapter, or its Mode, has not been set.
    /// </summary>
    public BattleMode Mode { get { return Chapter.Mode; } }
    public int ModeId { get { return Mode.ProtoID; } }


    public int[] DropList
    {
      get
      {
				// Distinct candidate ids in first-seen order, Drops before SpDrops; e.g. Drops
				// with ids 5 and 7 and SpDrops with 7 and 9 give [5,7,9]. The array is built on
				// the first call and returned unchanged afterwards, so later edits to the drop
				// lists are not reflected.
				List<int> l = new List<int>();
				if (_DropList==null)
				{
					foreach(BattleDrop drop in Drops)
					{
						foreach(DropCandidate candiate in drop.Candidates)
						{
							if (!l.Contains(candiate.Id))
							l.Add(candiate.Id);
						}
					}
					foreach(BattleDrop drop in SpDrops)
					{
						foreach(DropCandidate candiate in drop.Candidates)
						{
							if (!l.Contains(candiate.Id))
							l.Add(candiate.Id);
						}
					}
					_DropList = l.ToArray();
				}
				return _DropList;
				
      }
    }

    public BattleField()
    {
      DataType = QsType.BattleField;
    }

    public enum EParseKey
    {
      ChapterId = 0,
      ChapterLevel,
      ModeLevel,
      Opened,
      Dependencies,

      EnemyStrength,
      Difficulty,
      Attrib,

      KeyRequired,
      TicketCntInit,
      CanWipeOut,
      Drops,
      SpDrops,

      InGameSceneMode,
      InGameLevelID,
    }

    public void Parse(EParseKey p, string text)
    {
			switch(p)
			{
	      case EParseKey.ChapterId:         ChapterId = int.Parse(text); break;
	      case EParseKey.ChapterLevel:      ChapterLevel = int.Parse(text); break;
	      case EParseKey.ModeLevel:         ModeLevel = int.Parse(text); break;
	      // Only the text "1" sets true; any other integer gives false.
	      case EParseKey.Opened:            Opened = (int.Parse(text)==1); break;
	      case EParseKey.Dependencies:      Dependencies = ParseDependencies(text); break;

	      case EParseKey.EnemyStrength:     EnemyStrength = int.Parse(text); break;
	      case EParseKey.Difficulty:        Difficulty = int.Parse(text); break;
	      case EParseKey.Attrib:            Attrib = int.Parse(text); break;

	      case EParseKey.KeyRequired:       KeyRequired = int.Parse(text); break;
	      case EParseKey.TicketCntInit:     TicketCntInit = int.Parse(text); break;
	      case EParseKey.CanWipeOut:        CanWipeOut = (int.Parse(text)==1); break;
	      case EParseKey.Drops:             Drops = ParseDrops(text); break;
	      case EParseKey.SpDrops:           SpDrops = ParseDrops(text); break;

	      // The text must match a SceneMode member name exactly, or Enum.Parse throws.
	      case EParseKey.InGameSceneMode:   InGameSceneMode = (SceneMode)Enum.Parse(typeof(SceneMode), text); break;
	      case EParseKey.InGameLevelID:     InGameLevelID = int.Parse(text); break;
	      default:
	      	break;
			}
			
    }

    private int[] ParseDependencies(string text)
    {
		// Colon-separated ids, e.g. "12:15" gives [12,15]; a single "-1" stands for no
		// prerequisite.
		string[] tokens = text.Trim().Split(new char[] { ':' });
		int[] np = new int[ tokens.Length ];
		for(int i=0; i<tokens.Length; i++)
			np[i] = int.Parse( tokens[i] );
			
		  return np;
    }

    private List<BattleDrop> ParseDrops(string text)
    {
		List<BattleDrop> levelDrops = new List<BattleDrop>();
		
		string s = text.Trim();
		
		if (!s.Equals("$"))
		{
			// Commas separate drop groups, "|" separates candidates within a group and ":"
			// separates id:count:prob[:gain]; e.g. "1:2:50|3:1:30:10,4:1:100" gives two groups,
			// the first with two candidates. "$" yields an empty list, not null.
			string[] token = s.Split(new char[] { ',' });
			for(int i=0; i<token.Length; i++)
			{
				string[] chances = token[i].Split(new char[] { '|' });
				BattleDrop bd = new BattleDrop( chances.Length );
				
				for(int j=0; j<chances.Length; j++)
				{
					string[] elem = chances[j].Split( new char[] { ':' } );
					
					DropCandidate d = new DropCandidate();
					d.Id = int.Parse(elem[0]);
					d.Cnt = int.Parse(elem[1]);
					d.Prob = int.Parse(elem[2]);
					
					if (elem.Length>3)
						d.ProbGainOnFail = int.Parse(elem[3]);
					
					bd.Candidates.Add( d );
				}
				levelDrops.Add( bd );
			}
		}
		return levelDrops;
    }

  } // end class
} // end namespace
