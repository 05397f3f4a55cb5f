/*
 * Blocking overlay that tracks pending network operations and hides itself once none remain.
 * AddOperation queues an operation with a callback; each Update runs the callbacks of finished
 * operations, removes them, and records any error in m_HasError until the queue empties. With an
 * empty queue the object deactivates unless ForceShow is on, and OnAllOperationSuc fires once only
 * if no error was seen since the queue was last empty. The dimmer can appear after
 * m_DimmerStartDelay unscaled seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaitingBlock : MonoBehaviour 
{
	public delegate void OnNetOpDone(IxvaZo.IOperation op);
	public EventDelegate OnAllOperationSuc;
	
	public GameObject m_Dimmer;
	public float m_DimmerStartDelay;

	private float m_EnterTime;
	private bool m_ShowDimmer;
	private bool m_ForceShow;
	private bool m_HasError;

	private struct OpData
	{
		public IxvaZo.IOperation 	NetOp;
		public OnNetOpDone 			NetOpCallback;

		public OpData(IxvaZo.IOperation op, OnNetOpDone ondone)
		{
			NetOp = op;
			NetOpCallback = ondone;
		}
	}

	private List<OpData> m_WaitingList = new List<OpData>();

	private void OnEnable()
	{
		// Each activation restarts the dimmer delay and hides the dimmer.
		m_EnterTime = Time.unscaledTime;
		m_Dimmer.SetActive(false);
	}

	public void AddOperation(IxvaZo.IOperation op, OnNetOpDone callback)
	{
		m_WaitingList.Add(new OpData(op, callback));
	}

	private void Update()
	{
		// 处理运行完毕的操作项
		bool result = !m_HasError;
		// i advances only when the item stays, since RemoveAt shifts the next item into slot i.
		for(int i = 0; i < m_WaitingList.Count; )
		{
			if(m_WaitingList[i].NetOp.IsDone())
			{
				if(m_WaitingList[i].NetOpCallback != null)
				{
					// The callback runs before the error check, so it sees failed operations too.
					m_WaitingList[i].NetOpCallback(m_WaitingList[i].NetOp);
				}

				if(m_WaitingList[i].NetOp != null)
				{
					if(m_WaitingList[i].NetOp.Result.HasError)
					{
						result = false;
						m_HasError = true;
					}
				}
				
				m_WaitingList.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}

		if(m_ForceShow)
		{
			m_Dimmer.SetActive(true);
		}
		else
		{
			// 如果没有需要运行的项，则取消遮罩，关闭页面
			if(gameObject.activeSelf && m_WaitingList.Count == 0)
			{
				m_Dimmer.SetActive(false);
				m_ShowDimmer = false;
				gameObject.SetActive(false);
			}
		}


		// 如果当前已经不再需要等待，且一切操作都成功，则执行OnAllOperationSuc回调
		if(m_WaitingList.Count == 0 && result)
		{
			if(OnAllOperationSuc != null)
			{
				OnAllOperationSuc.Execute();
				// Cleared after running, so the success callback fires once.
				OnAllOperationSuc = null;
			}
		}
		if(m_WaitingList.Count == 0)
		{
			m_HasError = false;
		}

		// 根据设置，一段时间后显示遮罩,用于引导期间避免意外点击
		if(m_ShowDimmer && Time.unscaledTime - m_EnterTime > m_DimmerStartDelay)
		{
			m_Dimmer.SetActive(true);
		}
	}

	public void ShowDimmer(bool show)
	{
		// Because of the OR, passing false cannot turn the dimmer off; it is cleared only when the
		// block closes.
		m_ShowDimmer |= show;
	}

	public void ForceShow(bool show)
	{
		if(show)
		{
			m_ForceShow = true;
			m_Dimmer.SetActive(true);
			gameObject.SetActive(true);
		}
		else
		{
			m_ForceShow = false;
			// Runs the update at once so an empty queue closes the block right away.
			Update();
		}
	}
}
