/*
 * Spawns main-menu tutorial stories from a configured list and tracks them until each one is
 * recorded as completed. Start keeps only the events whose guide is not yet completed. Each frame,
 * Update runs the completion check, then the re-entry check, then the trigger check. An event is
 * spawned once all its conditions hold and its UI page is in front. If its page is not in front, a
 * re-entry story for that page is spawned while the re-entry page is showing. An unread
 * announcement mail, the visible waiting block, or any running story prevents new spawns.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;

public class MainUIStoryEventTrigger : MonoBehaviour
{
	/// <summary>
	/// Configured events; Start copies only those whose m_StoryFieldID guide is not yet completed
	/// into m_PendingStoryList.
	/// </summary>
	public List<MainUIStoryEvent> m_StoryList;
	/// <summary>
	/// Searched by page name in FindReEntryItem, where the first entry whose UIPage name matches is
	/// used.
	/// </summary>
	public List<MainUIStoryReEntry> m_ReEntryList;
	public PageManager m_PageManager;
	/// <summary>
	/// Compared against FrontPage.TypeName, so re-entry stories only spawn while this page is in
	/// front.
	/// </summary>
	public string m_ReEntryUIPage = "HomePage";

	List<MainUIStoryEvent> m_PendingStoryList;
	/// <summary>
	/// Set by DoTriggerReEntry and cleared by OnStoryDeSpawn; while it is non-null, no event or
	/// other re-entry is started.
	/// </summary>
	Story m_ActiveReEntry;
	/// <summary>
	/// Key is the live Story, which OnStoryDeSpawn replaces with null; the pair stays here until
	/// DoCheckComplete sees its completion level reach Completed.
	/// </summary>
	List<KeyValuePair<Story, MainUIStoryEvent>> m_ActiveStoryList;

	void Start()
	{
		m_PendingStoryList = new List<MainUIStoryEvent>();
		m_ActiveStoryList = new List<KeyValuePair<Story, MainUIStoryEvent>>();

		for (int i = 0; i < m_StoryList.Count; i++)
		{
			MainUIStoryEvent item = m_StoryList[i];
			if (IsStoryAlreadyCompleted(item) == false)
			{
				m_PendingStoryList.Add(item);
			}
		}
	}
	void Update()
	{
		// Completion runs first so finished pairs are gone before the other checks. Re-entry runs
		// before trigger so a re-entry spawned this frame sets m_ActiveReEntry and blocks
		// triggering in the same frame.
		DoCheckComplete();
		DoCheckReEntry();
		DoCheckTrigger();
	}

	void DoCheckTrigger()
	{
		// Any pair in the active list blocks triggering, even one whose Story already despawned,
		// so only one event is in progress until its completion is recorded.
		if (IsAnyAnnouncement() == true ||
			IsAnyOnGoingStroy() == true ||
			m_ActiveReEntry != null ||
			m_PageManager.m_WaitingBlock.gameObject.activeSelf == true)
		{
			return;
		}
		
		for (int i = 0; i < m_PendingStoryList.Count; i++)
		{
			MainUIStoryEvent item = m_PendingStoryList[i];
			MainUIStoryEvent.TriggerConditons conditions = item.triggerConditions;
			if (CheckTriggersButUIPage(conditions) == false)
			{
				continue;
			}

			if (CheckUIPage(conditions.UIPage.name) == true)
			{
				DoTriggerEvent(item);
				// Removing and breaking at once leaves at most one trigger per frame, and the
				// index shift after RemoveAt is never read.
				m_PendingStoryList.RemoveAt(i);
				break;
			}
		}
	}
	void DoCheckReEntry()
	{
		if (IsAnyAnnouncement() == true)
		{
			return;
		}

		// Re-entry requires the re-entry page in front and no live Story. Pairs whose Story
		// despawned are allowed, so they can be resumed below.
		if (CheckUIPage(m_ReEntryUIPage) == false ||
			IsAnyActiveStroy() == true ||
			m_ActiveReEntry != null ||
			m_PageManager.m_WaitingBlock.gameObject.activeSelf == true)
		{
			return;
		}

		//if active pending stroy can be trigger
		for (int i = 0; i < m_PendingStoryList.Count; i++)
		{
			MainUIStoryEvent item = m_PendingStoryList[i];
			MainUIStoryEvent.TriggerConditons conditions = item.triggerConditions;
			if (CheckTriggersButUIPage(conditions) == false)
			{
				continue;
			}

			// For example, if an event's page is a shop page while the home page is in front, the
			// re-entry configured for the shop page is spawned. If none is configured, the next
			// pending event is tried.
			if (CheckUIPage(conditions.UIPage.name) == false)
			{
				int idx = FindReEntryItem(conditions.UIPage.name);
				if (idx != -1)
				{
					DoTriggerReEntry(m_ReEntryList[idx]);
					return;
				}
			}
		}

		//if on going stroy need to be continued
		for (int i = 0; i < m_ActiveStoryList.Count; i++)
		{
			// Pairs reaching here all have a null key (live ones were rejected above), meaning an
			// event that was left before its completion condition held.
			int idx = FindReEntryItem(m_ActiveStoryList[i].Value.triggerConditions.UIPage.name);
			if (idx != -1)
			{
				DoTriggerReEntry(m_ReEntryList[idx]);
				break;
			}
		}
	}
	void DoCheckComplete()
	{
		int i = 0;
		// The index only advances when nothing is removed, so RemoveAt does not skip the element
		// that shifts into slot i.
		while (i < m_ActiveStoryList.Count)
		{
			KeyValuePair<Story, MainUIStoryEvent> item = m_ActiveStoryList[i];
			// Completion needs the event's Story already despawned, its completion level in the
			// Completed state, and no waiting block.
			if (item.Key == null && 
				CheckLevelFieldID(item.Value.completeConditions.CompleteLevelFieldID, EEnterable.Completed) == true &&
				m_PageManager.m_WaitingBlock.gameObject.activeSelf == false)
			{
				CompleteEvent(item.Value);
				m_ActiveStoryList.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}

	int FindReEntryItem(string name)
	{
		for (int i = 0; i < m_ReEntryList.Count; i++)
		{
			MainUIStoryReEntry item = m_ReEntryList[i];
			if (item.UIPage.name.Equals(name) == true)
			{
				return i;
			}
		}

		// -1 tells both callers in DoCheckReEntry that no re-entry exists for the page.
		return -1;
	}
	bool CheckTriggersButUIPage(MainUIStoryEvent.TriggerConditons trigger)
	{
		// Every checker treats 0 or null as no requirement. Weapon and gem checks look only at
		// slot 0 of the active knight.
		return CheckLevelFieldID(trigger.PendingLevelFieldID, EEnterable.Pending) &&
				CheckTaskFieldID(trigger.CanAchieveTaskFieldID) &&
				CheckBattleStateFieldID(trigger.BattleStateFieldID) &&
				CheckPetID(trigger.PetID, trigger.InvertPetID) &&
				CheckEquip(0, trigger.WeaponEquip) &&
				CheckGemEquip(0, trigger.Gem1Equip) &&
				CheckStoryFieldID(trigger.CompleteStorylFieldID) &&
				CheckControlActive (trigger.ControlActive) &&
                CheckKnightLevel(trigger.KnightLevel) &&
                CheckMinCoin(trigger.MinCoin) &&
                CheckKnightID(trigger.KnightID);
	}

	bool IsAnyAnnouncement()
	{
		// Any unread mail of type Announcement counts; other mail types and read mail are ignored.
		for (int i = 0; i < MailHub.Ins.MailList.Count; i++)
		{
			MailData item = MailHub.Ins.MailList[i];
			if (item.State == MailState.UnRead &&
				item.Type == MailType.Announcement)
			{
				return true;
			}
		}
		return false;
	}
	bool IsAnyActiveStroy()
	{
		// Unlike IsAnyOnGoingStroy, this counts only pairs whose Story is still live, not ones
		// waiting for completion.
		if (m_ActiveStoryList == null)
		{
			return false;
		}
		for (int i = 0; i < m_ActiveStoryList.Count; i++)
		{
			if (m_ActiveStoryList[i].Key != null)
			{
				return true;
			}
		}

		return false;
	}
	bool CheckEquip(int i, MainUIStoryEvent.EquipRequirement er)
	{
		// Requirement values other than the two cases impose nothing and fall through to true.
		switch (er)
		{
			case MainUIStoryEvent.EquipRequirement.eEquiped:
				{
                    return Player.Ins.Asset.ActiveKnight.EquipSlotLocal[i].ProtoId != Player.Ins.Asset.ActiveKnight.SlotEmptyId;
				}
			case MainUIStoryEvent.EquipRequirement.eNotEquiped:
				{
                    return Player.Ins.Asset.ActiveKnight.EquipSlotLocal[i].ProtoId == Player.Ins.Asset.ActiveKnight.SlotEmptyId;
				}

		}

		return true;
	}

	bool CheckGemEquip(int i, MainUIStoryEvent.EquipRequirement er)
	{
		switch (er)
		{
			case MainUIStoryEvent.EquipRequirement.eEquiped:
				{
					// Same as CheckEquip, but compares the gem slot value itself with SlotEmptyId.
					return Player.Ins.Asset.ActiveKnight.GemSlotLocal[i] != Player.Ins.Asset.ActiveKnight.SlotEmptyId;
				}
			case MainUIStoryEvent.EquipRequirement.eNotEquiped:
				{
					return Player.Ins.Asset.ActiveKnight.GemSlotLocal[i] == Player.Ins.Asset.ActiveKnight.SlotEmptyId;
				}

		}
		
		return true;
	}
	bool IsAnyOnGoingStroy()
	{
		if (m_ActiveStoryList == null)
		{
			return false;
		}
		
		return m_ActiveStoryList.Count > 0;
	}

	bool IsStoryAlreadyCompleted(MainUIStoryEvent item)
	{
		return Statistics.Ins.GuideCompleted(item.m_StoryFieldID);
	}
	bool CheckStoryFieldID(int fieldID)
	{
		if (fieldID == 0)
			return true;

		return Statistics.Ins.GuideCompleted(fieldID);
	}
	bool CheckTaskFieldID(int fieldID)
	{
		if (fieldID == 0)
			return true;

		return TaskHub.Ins.GetTaskById(fieldID).CanAchieve;
	}
	bool CheckBattleStateFieldID(int fieldID)
	{
		if (fieldID == 0)
			return true;

		var fieldRecords = Player.Ins.Records.GetFieldRecord(fieldID);
		// Passes only when the field record's BattleState is 0.
		return fieldRecords.BattleState == 0;
	}

	bool CheckLevelFieldID(int fieldID, EEnterable flag)
	{
		if (fieldID == 0)
			return true;

		var enterState = BattleUtilities.GetFieldEnterState(fieldID);
		// Triggers pass Pending and DoCheckComplete passes Completed, so the same field ID can
		// gate both stages.
		return enterState == flag;
	}
	bool CheckPetID(int petID, bool invert)
	{
		if (petID == 0)
			return true;

		// With invert set, the event needs the pet to be not enabled.
		if (invert)
		{
			return !Player.Ins.Asset.GetObject<PetData>(petID).Enabled;
		}
		else
		{
			return Player.Ins.Asset.GetObject<PetData>(petID).Enabled;
		}
	}
	bool CheckUIPage(string name)
	{
		// An empty page name matches any page. Otherwise the name must equal the front page's
		// TypeName, and having no front page fails.
		if (string.IsNullOrEmpty(name))
			return true;

		if (m_PageManager.FrontPage != null)
		{
			string uiName = m_PageManager.FrontPage.TypeName;

			if (name.Equals(uiName))
				return true;
		}


		return false;
	}
	bool CheckControlActive(StoryControlItem item)
	{
		if (item == null)
			return true;

		var _item = StoryManager.Instance.FindControl(item);
		// A control that cannot be found does not block the event; only a found but inactive
		// control does.
		if (_item == null)
			return true;

		return _item.activeInHierarchy;
	}
	bool CheckKnightLevel(int level)
	{
		if (level == 0)
			return true;
		
		// Positive means exact level and negative means minimum level. For example, 5 passes only
		// at level 5, while -5 passes at level 5 or above.
		if(level > 0)
		{
            return Player.Ins.Asset.ActiveKnight.LevelNumber == level;
		}
		else
		{
            return Player.Ins.Asset.ActiveKnight.LevelNumber >= -level;
		}
	}
	bool CheckKnightID(int knightID)
	{
		if (knightID == 0)
			return true;
        return Player.Ins.Asset.ActiveKnight.ProtoID == knightID;
	}
	bool CheckMinCoin(int coin)
	{
		if (coin == 0)
			return true;
		return Player.Ins.Asset.Coin.Number >= coin;
	}

	void DoTriggerEvent(MainUIStoryEvent item)
	{
		Story story = StoryManager.Instance.Spawn(item);
		// The despawn hook lets OnStoryDeSpawn null this pair's key so DoCheckComplete can later
		// finish it.
		story.OnStoryDeSpawnEvent = OnStoryDeSpawn;
		m_ActiveStoryList.Add(new KeyValuePair<Story, MainUIStoryEvent>(story, item));
	}
	void DoTriggerReEntry(MainUIStoryReEntry item)
	{
		Story story = StoryManager.Instance.Spawn(item);
		story.OnStoryDeSpawnEvent = OnStoryDeSpawn;
		m_ActiveReEntry = story;
	}
	void CompleteEvent(MainUIStoryEvent item)
	{
		var op = new Statistics.CompleteGuide(item.m_StoryFieldID);
		// The operation is executed, then handed to the page manager with EventDidCompleted as the
		// callback for its result.
		op.Execute();
		m_PageManager.WaitOperation(op, EventDidCompleted, true);
	}

	void EventDidCompleted (IOperation op)
	{
		// On failure the operation goes to HandlePageException with this method again as the
		// callback. On success nothing more is done.
		if (op.Result.IsAllRight == false)
		{
			m_PageManager.HandlePageException(op, EventDidCompleted);
		}
	}
	void OnStoryDeSpawn(Story story)
	{
		if (m_ActiveReEntry == story)
		{
			m_ActiveReEntry = null;
		}
		else
		{
			// Only the key is cleared; the event stays in the list so completion can still be
			// recorded or the event resumed through re-entry.
			for (int i = 0; i < m_ActiveStoryList.Count; i++)
			{
				var pair = m_ActiveStoryList[i];
				if (pair.Key == story)
				{
					var newPair = new KeyValuePair<Story, MainUIStoryEvent>(null, pair.Value);
					m_ActiveStoryList[i] = newPair;
				}
			}
		}
	}

	public bool CanTriggerAnyStoryOrReEntry()
	{
		// Uses the same gates as DoCheckTrigger. The IsAnyActiveStroy check is already covered
		// whenever IsAnyOnGoingStroy is true.
		if (IsAnyAnnouncement() == true ||
			IsAnyActiveStroy() == true ||
			IsAnyOnGoingStroy() == true ||
			m_ActiveReEntry != null ||
			m_PageManager.m_WaitingBlock.gameObject.activeSelf == true)
		{
			return false;
		}

		return true;
	}
}
