/*
 * Answers gameplay questions about battle progress by combining static models from ModelHub with
 * the player's records: whether a field can be entered, how many daily tickets remain, how long a
 * chapter cooldown lasts, and which field or chapter comes next. A BattleState above zero counts
 * as cleared, and -1 means unlimited or no limit. UpdateRecords writes a battle result back into
 * the field and chapter records that the other methods read.
 */
using UnityEngine;
using System;
using FendaTix;

namespace IxvaZo
{
  public sealed class BattleUtilities
  {
    public static EEnterable GetFieldEnterState(int fId)
    {
			BattleField f = ModelHub.Ins.GetModel<BattleField>(fId);
			FieldRecord fr = Player.Ins.Records.GetFieldRecord(fId);
			
			// Cleared fields report Completed before dependencies are checked; otherwise every
			// dependency other than -1 must be cleared for Pending.
			if (fr.BattleState>0) return EEnterable.Completed;

			bool dependency_met = true;
			foreach(int did in f.Dependencies)
			{
				if (did==-1) continue;
					if (Player.Ins.Records.GetFieldRecord(did).BattleState==0)
					{
							dependency_met = false;
							break;
					}
			}
		if (dependency_met) return EEnterable.Pending;
		return EEnterable.InEnterable;
    }

    public static int GetFieldTicket(int fieldId)
    {
			BattleField f = ModelHub.Ins.GetModel<BattleField>(fieldId);
			BattleChapter c = f.Chapter;
			FieldRecord fr = Player.Ins.Records.GetFieldRecord(fieldId);

			// When both field and chapter limits are -1 the result is -1 (unlimited); otherwise
			// the smaller of the applicable remaining counts wins. E.g. field limit 3 with 1 used
			// and chapter limit 5 with 4 used gives min(2, 1) = 1.
			if (f.TicketCntInit==-1)
			{
				if (c.TicketCntInit==-1) return -1;
				return GetChapterTicket(c.ProtoID);
			}
			else
			{
				if (c.TicketCntInit==-1)
					return f.TicketCntInit-fr.DailyEnterCnt;
				else
					return Mathf.Min(f.TicketCntInit-fr.DailyEnterCnt, GetChapterTicket(c.ProtoID));
			}
    }

    public static bool HasFieldTicket(int fieldId)
    {
      int cnt = GetFieldTicket(fieldId);
      // -1 means unlimited, so it counts as having a ticket.
      return cnt==-1 || cnt>0;
    }

    public static int GetChapterTicket(int chapterId)
    {
		BattleChapter c = ModelHub.Ins.GetModel<BattleChapter>(chapterId);
		ChapterRecord cr = Player.Ins.Records.GetChapterRecord(chapterId);

		if (c.TicketCntInit==-1)
			return -1;
		else
			return c.TicketCntInit - cr.DailyEnterCnt;
    }

    public static int GetChapterCoolDown(int chapterId)
    {
      BattleChapter c = ModelHub.Ins.GetModel<BattleChapter>(chapterId);
      if (c.CoolDownTime==-1)
      {
			  return -1;
      }
		  else
      {
			  ChapterRecord cr = Player.Ins.Records.GetChapterRecord(chapterId);
			  // Remaining seconds: last entry 1000, cooldown 600 and now 1300 give 300; zero or
			  // less means the cooldown has passed.
			  return cr.LastEnterTime+c.CoolDownTime - QsTimeUtil.ServerTimeStamp;
      }
    }

    public static bool HasChapterTicket(int chapterId)
    {
      int cnt = GetChapterTicket(chapterId);
      return cnt==-1 || cnt>0;
    }

    public static BattleField GetPendingField(int modeId)
    {
			BattleMode bm = ModelHub.Ins.GetModel<BattleMode>(modeId);
			int pending_index = -1;
			// Fields are in ModeLevel order after BattleMode.PostLinkReference, and the scan stops
			// at the first uncleared field; if its dependencies are not met the result is null
			// rather than a later field.
			for(int i=0; i<bm.Fields.Count; i++)
			{
				if (Player.Ins.Records.GetFieldRecord(bm.Fields[i].ProtoID).BattleState==0)
				{
					//check dependency
					bool enterable = true;
					foreach(int dependency in bm.Fields[i].Dependencies)
					{
						if (dependency==-1) continue;
						
						if (Player.Ins.Records.GetFieldRecord(dependency).BattleState==0)
						{
							enterable = false;
							break;
						}
					}
					if (enterable)
					{
						pending_index = i;
					}
					break;
				}
			}
			if (pending_index>=0 && pending_index<bm.Fields.Count)
			{
				return bm.Fields[pending_index];
			}
			else
				return null;
    }

    // query first chapter with uncompleted levels
    public static int GetPendingChapterIndex(int modeId)
    {

			 BattleField field = GetPendingField(modeId);
			if (field!=null)
			{
				// Chapter Level is treated as 1-based here: Level 1 maps to index 0.
				return field.Chapter.Level-1;
			}
			else
			{
				BattleMode battleMode = ModelHub.Ins.GetModel<BattleMode>(modeId);
				// With no pending field, a cleared first field yields the last chapter index,
				// otherwise 0.
				if (GetFieldEnterState(battleMode.Fields[0].ProtoID)==EEnterable.Completed)
					return battleMode.Chapters.Count-1;
				else
					return 0;
			}
    }

    public static void UpdateRecords(int fId, int star, int cnts, int score=0)
    {
			BattleField f = ModelHub.Ins.GetModel<BattleField>(fId);
			FieldRecord fr = Player.Ins.Records.GetFieldRecord(fId);
			
			if (f.InGameSceneMode==SceneMode.eBattleNormal || f.InGameSceneMode==SceneMode.eBattleHard)
			{
				// Tracking fires only on the first clear with stars in normal or hard battle
				// scenes; BattleState is still the old value here because it is updated below.
				if ((fr.BattleState==0) && (0<star))
				{
                    ChannelSDKManage.Tracker.TrackFirstClearLevel(fId, score, (int)Player.Ins.Asset.ActiveKnight.FinalAbility);

					if (fId==101006 || fId==101011)
					{
						string idx = (fId==101006) ? "Turorial_Completed_1" : "Turorial_Completed_2";
						ChannelSDKManage.Tracker.TrackTutorialCompleted(idx);
					}
				}
			}

			//update battle_state
			fr.BattleState = Math.Max(star, fr.BattleState);
			// BattleState keeps the best star count reached, as set just above; entry counts and
			// the chapter's last entry time change only when star is above 0, so a failed run uses
			// no ticket and starts no cooldown.
			if (star>0)
			{
				fr.DailyEnterCnt+=cnts;
				ChapterRecord cr = Player.Ins.Records.GetChapterRecord(f.ChapterId);
				cr.DailyEnterCnt+=cnts;
				cr.LastEnterTime = QsTimeUtil.ServerTimeStamp;
			}
    }
  }
} // end namespace
