/*
 * Holds per-session UI and battle state: the active field, resurgence values, the selected mode
 * tab and two per-mode chapter indices. Each chapter index is computed from
 * BattleUtilities.GetPendingChapterIndex on first request and then cached, so it does not follow
 * later progress until Reset or the matching setter replaces it.
 */
using FendaTix;
using System.Collections.Generic;

namespace IxvaZo
{
  public class SessionHub
  {
    /// <summary>
    /// Mode id to chapter index; both caches start from the same pending chapter index but can be
    /// set independently.
    /// </summary>
    Dictionary<int, int> _MovedNewChapterIndexs = new Dictionary<int, int>();
    Dictionary<int, int> _ViewChapterIndex = new Dictionary<int, int>();


    public SessionHub()
    {
    }

    // reset with section completed
	    public void Reset()
	    {
			_MovedNewChapterIndexs.Clear();
			_ViewChapterIndex.Clear();
	    	// StoreReady is not touched by Reset.
	    	ActiveField = null;
			ResurgenceChance = 0;
			ResurgenceCost = 0;
			ViewModeTab = 0;
	    }

      public bool StoreReady { get; set; }

			public BattleField ActiveField { get; set; }
			public int ResurgenceChance { get; set; }
			public int ResurgenceCost { get; set; }
      public int ViewModeTab { get; set; }
      

		    public void SetMovedNewChapterIndex(int battleModeId, int index)
		    {
		      _MovedNewChapterIndexs[battleModeId] = index;
		    }

		    public int GetMovedNewChapterIndex(int battleModeId)
		    {
				if (_MovedNewChapterIndexs.ContainsKey(battleModeId))
				{
					return _MovedNewChapterIndexs[battleModeId];
				}
				else
				{
					int index = BattleUtilities.GetPendingChapterIndex(battleModeId);
					SetMovedNewChapterIndex(battleModeId, index);
					return index;
				}
		    }

		    public void SetViewChapterIndex(int modeId, int index)
		    {
		      _ViewChapterIndex[modeId] = index;
		    }

		    public int GetViewChapterIndex(int modeId)
		    {
				if (_ViewChapterIndex.ContainsKey(modeId))
				{
					return _ViewChapterIndex[modeId];
				}
				else
				{
					int index = BattleUtilities.GetPendingChapterIndex(modeId);
					SetViewChapterIndex(modeId, index);
					return index;
				}
		    }

  } // end class
} // end namespace
