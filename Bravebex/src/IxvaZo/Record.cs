/*
 * Keeps the player's progress per field, chapter and mode in dictionaries keyed by model ProtoID.
 * Reset builds a blank record for every model ModelHub then holds, so the getters return null for
 * ids not loaded at that time. Field records hold the best star count and daily entries; chapter
 * records hold daily entries, the last entry time and a bitmask of opened chests, and sum their
 * fields' stars.
 */
using System.Collections.Generic;

using FendaTix;

namespace IxvaZo
{
// the record that player has to keep
// usually other session or transitional uses will defined in other class

  public class ModeRecord
  {
    public ModeRecord(int id)
    {
      ModeId = id;
    }
    public int ModeId { get; set; }
  }

  public class ChapterRecord
  {
    public ChapterRecord(int id, int chestMask, int dailyCnt)
    {
		ChapterId = id;
		ChestOpenMask = chestMask;
		DailyEnterCnt = dailyCnt;
    }

	public ChapterRecord(int id)
	{
		ChapterId = id;
		ChestOpenMask = 0;
		DailyEnterCnt = 0;
		LastEnterTime = 0;
	}

    public int ChapterId { get; set; }
    public int ChestOpenMask { get; set; }
    public int DailyEnterCnt { get; set; }
  	public int LastEnterTime { get; set; }


    /// <summary>
    /// Sums BattleState over the chapter's fields, so fields at 3, 2 and 0 stars total 5.
    /// </summary>
    public int TotalStarCnt
    {
      get
      {
			int cnt = 0;
			BattleChapter c = ModelHub.Ins.GetModel<BattleChapter>(ChapterId);
			foreach(BattleField f in c.Fields)
			{
				FieldRecord fr = IxvaZo.Player.Ins.Records.GetFieldRecord(f.ProtoID);
				cnt += fr.BattleState;
			}
			return cnt;
      }
    }

    public bool IsChestOpened(int index)
    {
      // Bit n stands for chest n; mask 5 (binary 101) reports chests 0 and 2 opened and chest 1
      // not.
      return ((1 << index) & ChestOpenMask)!=0;
    }

    public void MarkChestAsOpened(int index)
    {
      // Sets the chest's bit, with the index kept to 0..31 so the shift stays within an int;
      // marking chest 1 on mask 5 gives 7.
      ChestOpenMask |= (1 << (index & 0x1f));
    }
  }


  public class FieldRecord
  {
    public FieldRecord(int id, int battleState, int dailyCnt)
    {
		FieldId = id;
		BattleState = battleState;
		DailyEnterCnt = dailyCnt;
    }

    public FieldRecord(int id)
    {
		FieldId = id;
		BattleState = 0;
		DailyEnterCnt = 0;
    }

    public int FieldId { get; set; }
    public int BattleState { get; set; }
    public int DailyEnterCnt { get; set; }
  }


  public class RecordHub
  {
    Dictionary<int, FieldRecord> Fields = new Dictionary<int, FieldRecord>();
    Dictionary<int, ChapterRecord> Chapters = new Dictionary<int, ChapterRecord>();
    Dictionary<int, ModeRecord> Modes = new Dictionary<int, ModeRecord>();

    public RecordHub()
    {
    }

    public void Reset()
    {
			Fields.Clear();
			Chapters.Clear();
			Modes.Clear();
			
			// create empty record
			foreach(BattleField f in ModelHub.Ins.GetModels<BattleField>())
			{
      		// Clearing the dictionaries above lets Reset run again without Add throwing on ids
      		// already present.
      		Fields.Add( f.ProtoID, new FieldRecord(f.ProtoID) );
			}
			foreach(BattleChapter c in ModelHub.Ins.GetModels<BattleChapter>())
			{
      	Chapters.Add( c.ProtoID, new ChapterRecord(c.ProtoID) );
			}
			foreach(BattleMode m in ModelHub.Ins.GetModels<BattleMode>())
			{
      	Modes.Add( m.ProtoID, new ModeRecord(m.ProtoID) );
			}
    }

    /// <summary>
    /// Searches fields, then chapters, then modes; if an id exists in more than one, the first
    /// match wins.
    /// </summary>
    public object GetObject(int id)
    {
      FieldRecord fr = null; 
      Fields.TryGetValue(id, out fr);
      if (fr!=null) return fr;
      
      ChapterRecord cr = null;
      Chapters.TryGetValue(id, out cr);
      if (cr!=null) return cr;
      
      ModeRecord mr = null;
      Modes.TryGetValue(id, out mr); 
      if (mr!=null) return mr;

      return null;
    }

    public FieldRecord GetFieldRecord(int fId)
    {
      FieldRecord f = null;
      Fields.TryGetValue(fId, out f);
      return f;
    }

    public void UpdateFieldRecord(int fId, int state, int dailyCnt)
    {
			FieldRecord fr = GetFieldRecord(fId);
			// Unknown field ids are ignored.
			if (fr==null) return;

			fr.BattleState = state;
			fr.DailyEnterCnt = dailyCnt;
    }

    public ChapterRecord GetChapterRecord(int cId)
    {
      ChapterRecord c = null;
      Chapters.TryGetValue(cId, out c);
      return c;
    }

    public void UpdateChapterRecord(int cId, int chestMask, int dailyCnt, int lastPlay)
    {
			ChapterRecord cr = GetChapterRecord(cId);

			cr.ChestOpenMask = chestMask;
			cr.DailyEnterCnt = dailyCnt;
			cr.LastEnterTime = lastPlay;
    }

    public ModeRecord GetModeRecord(int mId)
    {
      ModeRecord m;
      Modes.TryGetValue(mId, out m);
      return m;
    }

  } // end class




} // end namespace
