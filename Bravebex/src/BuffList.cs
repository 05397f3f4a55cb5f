/*
 * Shows a target's buffs as a row of icon slots. Awake collects the child slots and hides every
 * child. Each frame UpdateMergedBuff groups the bound pool's buffs, then Update fills the slots in
 * order with icon, cooldown fill and stack count, and hides the rest. SetBuffPool swaps the source
 * pool; null empties the row.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BuffList : MonoBehaviour
{
	struct Item
	{
		public UISprite sprite;
		public UISprite cdmask;
		public UILabel  num;
	}
	struct MergedBuff
	{
		public BaseBuff buff;
		public int count;
	}

	private UIGrid m_Grid;
	private List<Item> m_Items = new List<Item>();
	private List<MergedBuff> m_MergedBuff = new List<MergedBuff>();

	private int m_LastShowCount;
	private BuffPool m_BuffPool;

	void Awake()
	{
		m_Grid = GetComponent<UIGrid>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			UISprite sprite = child.GetComponent<UISprite>();
			if (sprite != null)
			{
				// Each slot child must have the cooldown mask as its first child and the count
				// label as its second.
				UISprite cdmask = child.GetChild(0).GetComponent<UISprite>();
				UILabel num = child.GetChild(1).GetComponent<UILabel>();

				Item item = new Item();
				item.sprite = sprite;
				item.cdmask = cdmask;
				item.num = num;
				m_Items.Add(item);
			}
			// Children without a UISprite are hidden too, but are never used as slots.
			child.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		UpdateMergedBuff();

		int idx = 0;
		int count = 0;
		for (int i = 0; i < m_Items.Count; ++i)
		{
			Item item = m_Items[i];

			if (idx < m_MergedBuff.Count)
			{
				MergedBuff mb = m_MergedBuff[idx];

				if (!item.sprite.gameObject.activeSelf)
				{
					item.sprite.gameObject.SetActive(true);
				}
				++count;

				item.sprite.spriteName = mb.buff.m_SpriteName;
				// The mask fills with elapsed time over duration: a 10 s buff with 4 s left shows
				// 0.6. A merged stack shows the timer of the first buff in the group.
				item.cdmask.fillAmount = (mb.buff.m_DurationTime - mb.buff.GetRemainedTime()) / mb.buff.m_DurationTime;

				// The count label appears only for stacked buffs, since a single buff needs no
				// number.
				if (mb.count > 1)
				{
					if (!item.num.gameObject.activeSelf)
					{
						item.num.gameObject.SetActive(true);
					}
					item.num.text = mb.count.ToString();
				}
				else
				{
					if( item.num.gameObject.activeSelf )
					{
						item.num.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				if (item.sprite.gameObject.activeSelf)
				{
					item.sprite.gameObject.SetActive(false);
				}
			}
			++idx;
		}

		// The grid is repositioned only when the number of visible slots changes, not on every
		// frame.
		if (count != m_LastShowCount)
		{
			m_Grid.Reposition();
			m_LastShowCount = count;
		}
	}

	void UpdateMergedBuff()
	{
		m_MergedBuff.Clear();
		if( m_BuffPool == null )
		{
			return;
		}
		
		List<BaseBuff> buffList = m_BuffPool.GetBuffList();
		for (int i = 0; i < buffList.Count; ++i)
		{
			BaseBuff buff = buffList[i];
			// Buffs without an icon are not shown and do not take a slot.
			if (string.IsNullOrEmpty(buff.m_SpriteName))
			{
				continue;
			}

			bool bIsExist = false;
			for (int j = 0; j < m_MergedBuff.Count; ++j)
			{
				MergedBuff mb = m_MergedBuff[j];
				// Buffs merge when both name and sprite name match; the first buff seen stays as
				// the group's representative.
				if (buff.name == mb.buff.name && buff.m_SpriteName == mb.buff.m_SpriteName)
				{
					mb.count += 1;
					m_MergedBuff[j] = mb;

					bIsExist = true;
				}
			}

			if (!bIsExist)
			{
				MergedBuff mb = new MergedBuff();
				mb.buff = buff;
				mb.count = 1;
				m_MergedBuff.Add(mb);
			}
		}
	}

	public void SetBuffPool( BuffPool buffPool)
	{
		m_BuffPool = buffPool;
	}
}
