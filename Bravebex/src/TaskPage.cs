/*
 * Lists pending daily and long-term tasks in two NGUI grids, one per tab. Entering the page fills
 * the active tab's grid at once and the other tab's grid on the next update, tracked by two flags
 * that OnEnterBegin resets. UpdateTaskItems adds items only for tasks not yet shown, within
 * m_MaxDisplayCount, and TaskOrderComp orders both grids. Items report back through
 * OnTaskItemRemoved.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskPage : TabbedPage
{
	public GameObject m_TaskItemPrefab;
	
	/// <summary>
	/// Caps how many tasks from the head of each pending list are scanned and can get an item.
	/// </summary>
	public int m_MaxDisplayCount = 20;
	
	public UIGrid m_DailyGrid;
	public UIGrid m_LongTermGrid;
	
	public UISprite m_DailyNewEvent;
	public UISprite m_LongTermNewEvent;
	
	public GameObject m_DailyTitle;
	public GameObject m_EnduringTitle;
	public GameObject m_OutOfDailyTaskTip;
	
	private List<TaskItemCtrl> m_LongTermItems = new List<TaskItemCtrl>();
	private List<TaskItemCtrl> m_DailyItems = new List<TaskItemCtrl>();

	private bool m_VisibleContentLoaded;
	private bool m_InVisibleContentLoaded;
	
	public static TaskPage Ins;

    public override void Awake()
	{
		base.Awake();
		
		Ins = this;
	}
	
	public override void Start()
	{
		base.Start();
		
		m_DailyGrid.onCustomSort = SortComp;
		m_LongTermGrid.onCustomSort = SortComp;
	}
	
	protected override void OnEnterEnd()
	{
		base.OnEnterEnd();
		Dirty = true;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		LoadInvisibleContent();
	}
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		
		IxvaZo.TaskHub.Ins.MarkDirty();
		UpdateEventNotation();
		
		// Clearing both flags makes LoadVisibleContent fill the active tab now and OnUpdate fill
		// the other tab on the next frame.
		m_InVisibleContentLoaded = false;
		m_VisibleContentLoaded = false;
		LoadVisibleContent();
	}
	
	protected override void OnTabSwitched(int fromIdx, int toIdx)
	{
		if(toIdx == 1)
		{
			m_DailyTitle.SetActive(false);
			m_EnduringTitle.SetActive(true);
		}
		else
		{
			m_DailyTitle.SetActive(true);
			m_EnduringTitle.SetActive(false);
		}
	}

	private int SortComp(Transform x, Transform y)
	{
		IxvaZo.TaskData tx = x.GetComponent<TaskItemCtrl>().m_TaskAttached;
		IxvaZo.TaskData ty = y.GetComponent<TaskItemCtrl>().m_TaskAttached;
		
		return TaskOrderComp(tx, ty);
	}
	
	private int TaskOrderComp(IxvaZo.TaskData tx, IxvaZo.TaskData ty)
	{
		// Achievable tasks come first: true.CompareTo(false) is 1, and negating it gives -1.
		if(tx.CanAchieve != ty.CanAchieve)
		{
			return -tx.CanAchieve.CompareTo(ty.CanAchieve);
		}
		else if(tx.DisplayPriority != ty.DisplayPriority)
		{
			// Then lower DisplayPriority comes first, then lower QsID.
			return tx.DisplayPriority.CompareTo(ty.DisplayPriority);
		}
		else
		{
			return tx.QsID.CompareTo(ty.QsID);
		}
	}
	
	private void LoadVisibleContent()
	{
		if(m_VisibleContentLoaded)
		{
			return;
		}
		m_VisibleContentLoaded = true;
		
		if(m_ActiveTabIndex == 0)
		{
			UpdateTaskItems(m_DailyGrid, IxvaZo.TaskHub.Ins.PendingDailyTasks, m_DailyItems);
			m_DailyGrid.Reposition();
		}
		else
		{
			UpdateTaskItems(m_LongTermGrid, IxvaZo.TaskHub.Ins.PendingLongTermTasks, m_LongTermItems);
			m_LongTermGrid.Reposition();
		}

		// Repositions both grids with animation off, so items snap into place instead of sliding.
		SortTasksHard();
	}
	
	private void LoadInvisibleContent()
	{
		if(m_InVisibleContentLoaded)
		{
			return;
		}
		m_InVisibleContentLoaded = true;
		
		if(m_ActiveTabIndex == 1)
		{
			UpdateTaskItems(m_DailyGrid, IxvaZo.TaskHub.Ins.PendingDailyTasks, m_DailyItems);
			m_DailyGrid.Reposition();
		}
		else
		{
			UpdateTaskItems(m_LongTermGrid, IxvaZo.TaskHub.Ins.PendingLongTermTasks, m_LongTermItems);
			m_LongTermGrid.Reposition();
		}
		
		SortTasksHard();
	}
	
	private void SortTasksHard()
	{
		bool oldAnimatedValue = m_DailyGrid.animateSmoothly;
		m_DailyGrid.animateSmoothly = false;
		m_DailyGrid.Reposition();
		m_DailyGrid.animateSmoothly = oldAnimatedValue;
		
		oldAnimatedValue = m_LongTermGrid.animateSmoothly;
		m_LongTermGrid.animateSmoothly = false;
		m_LongTermGrid.Reposition();
		m_LongTermGrid.animateSmoothly = oldAnimatedValue;
	}
	
	private void RemoveItems(UIGrid grid, List<GameObject> items)
	{
		grid.transform.DetachChildren();
		foreach(GameObject i in items)
		{
			NGUITools.Destroy(i);
		}
		items.Clear();
	}
	
	private void UpdateEventNotation()
	{
		bool dailyTaskHasEvent = false;
		foreach(IxvaZo.TaskData i in IxvaZo.TaskHub.Ins.PendingDailyTasks)
		{
			if(i.CanAchieve == true)
			{
				dailyTaskHasEvent = true;
			}
		}
		// The new-event sprite shows when any pending daily task can be achieved; the long-term
		// sprite below works the same way.
		m_DailyNewEvent.enabled = dailyTaskHasEvent;
		
		bool longTermTaskHasEvent = false;
		foreach(IxvaZo.TaskData i in IxvaZo.TaskHub.Ins.PendingLongTermTasks)
		{
			if(i.CanAchieve == true)
			{
				longTermTaskHasEvent = true;
			}
		}
		m_LongTermNewEvent.enabled = longTermTaskHasEvent;
	}
	
	/// <summary>
	/// Called when an item's task leaves the list. After removal the grid is topped up, so a task
	/// past the display cap can take the freed place.
	/// </summary>
	public void OnTaskItemRemoved(TaskItemCtrl taskCtrl)
	{
		if(m_DailyItems.Contains(taskCtrl))
		{
			RemoveTaskItem(m_DailyGrid, m_DailyItems, taskCtrl);
			UpdateTaskItems(m_DailyGrid, IxvaZo.TaskHub.Ins.PendingDailyTasks, m_DailyItems);
		}
		else if(m_LongTermItems.Contains(taskCtrl))
		{
			RemoveTaskItem(m_LongTermGrid, m_LongTermItems, taskCtrl);
			UpdateTaskItems(m_LongTermGrid, IxvaZo.TaskHub.Ins.PendingLongTermTasks, m_LongTermItems);
		}
		
		UpdateEventNotation();
	}
	
	private void UpdateTaskItems(UIGrid grid, List<IxvaZo.TaskData> Tasks, List<TaskItemCtrl> Items)
	{
		int cnt = 0;
		foreach(IxvaZo.TaskData t in Tasks)
		{
			//item insertion
			TaskItemCtrl itemAttached = Items.Find(x => x.m_TaskAttached == t);
			if(itemAttached == null)
			{
				GameObject itemGO = NGUITools.AddChild(grid.gameObject, m_TaskItemPrefab);

				// Start position is one cell below the lowest item that sorts before the new task.
				// Example with cell height 100: such items at y 0 and -100 give -200; with none,
				// height stays 100 and the item starts at 0.
				float height = grid.cellHeight;
				foreach(TaskItemCtrl i in Items)
				{
					if(TaskOrderComp(i.m_TaskAttached, t) < 0)
					{
						if(i.transform.localPosition.y < height)
						{
							height = i.transform.localPosition.y;
						}
					}
				}
				itemGO.transform.localPosition = new Vector3(0,
					height - grid.cellHeight,
					0);
				
				TaskItemCtrl thisItem = itemGO.GetComponent<TaskItemCtrl>();
				thisItem.m_TaskAttached = t;
				thisItem.m_TaskPage = this;
				Items.Add(thisItem);
				grid.AddChild(itemGO.transform);
			}
			
			// break at max number
			if(++cnt >= m_MaxDisplayCount)
			{
				break;
			}
		}
		
		foreach(TaskItemCtrl i in Items)
		{
			i.Refresh();
		}
		
		grid.Reposition();
		
		// This tip reflects the daily grid only, and is set whenever that grid is updated.
		if(grid == m_DailyGrid)
			m_OutOfDailyTaskTip.SetActive(grid.GetChildList().Count == 0);
	}



	private void RemoveTaskItem(UIGrid grid, List<TaskItemCtrl> items, TaskItemCtrl item)
	{
		grid.RemoveChild(item.transform);
		// The item is unparented before destruction, so it no longer counts as a grid child when
		// the grid repositions.
		item.transform.parent = null;
		items.Remove(item);
		NGUITools.Destroy(item.gameObject);
		grid.Reposition();
	}
	
	private int _inviteFriendCnt;
	
	public void DoUpdateInviteFriendCnt(int count)
	{
		IxvaZo.Statistics.UpdateInviteFriendCnt op = 
			new IxvaZo.Statistics.UpdateInviteFriendCnt(count);
		
		// The count is read from the operation before it runs and is added to today's invite total
		// only after success.
		_inviteFriendCnt = op._inviteCnt;
		op.Execute();
		WaitOperation(op, OnUpdateInviteFriend, true);
	}
	
	private void OnUpdateInviteFriend(IxvaZo.IOperation op)
	{
		if(!op.Result.IsAllRight)
		{
			HandleCommonException(op, OnUpdateInviteFriend);
		}
		else
		{
			IxvaZo.Statistics.Ins.NumInviteFriendTdy += _inviteFriendCnt;
			IxvaZo.TaskHub.Ins.MarkDirty();
			UpdateTaskItems(m_DailyGrid, IxvaZo.TaskHub.Ins.PendingDailyTasks, m_DailyItems);
		}
	}
}
