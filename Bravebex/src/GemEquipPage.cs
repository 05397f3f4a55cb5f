/*
 * Lets the player pick a gem for one knight slot and then equip, swap or take off the gem in that
 * slot. OnEnterBegin fills the prop window with owned gems whose slot id matches s_SlotId. The
 * window reports picks through OnSelectionChange. Refresh shows the selected gem, or else the
 * equipped one, or else an empty frame. The statics s_SlotId and s_Equiped must be set before the
 * page opens, and the Dirty flag defers redraws to OnUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using FendaTix;
using IxvaZo;

public class GemEquipPage : BasePage
{
	public UILabel m_GemDesc;
	public PropWindowCtrl m_PropWindowCtrl;
	public UISprite m_PreviewSprite;
	public UISprite m_PreviewFrame;

	public FuncButton m_GemEquipButton;
	public UIPlaySound m_GemButtonSound;
	public string m_EquipText;
	public AudioClip m_EquipSound;
	public string m_Substitute;

	public string m_UnequipText;
	public AudioClip m_UnequipSound;

	public string m_EquipFail_NoGemSelected;

	/// <summary>
	/// Slot being edited and the gem in it; read on entry and updated by OnEquipButtonClick.
	/// </summary>
	static public int s_SlotId;
	static public GemData s_Equiped;

	static public string s_GemTypeTag = null;
	static public GemData s_Selected;

	public override void Awake()
	{
		base.Awake();

		// Registered once in Awake, so each pick in the window stores the gem and marks this page
		// for a redraw on the next update.
		m_PropWindowCtrl.m_SelectionChangeHandler	+=	OnSelectionChange;
		Dirty = true;
		m_PropWindowCtrl.Dirty = true;
	}

	void OnSelectionChange(PropItemCtrlData data)
	{
		GemData gd = data.Prop as GemData;
		s_Selected = gd;
		Dirty = true;
	}


	protected override void OnEnterEnd()
	{
		base.OnEnterEnd();
	}

	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();

		// Refresh runs before the list is rebuilt, so the first frame shows the equipped gem or
		// an empty frame.
		s_Selected = null;
		Refresh(null);

		m_PropWindowCtrl.ItemDataList.Clear();
		List<IGameProperty> gems = Player.Ins.Asset.GetObjects(QsType.Gem);

		/// default selection
		bool alreadyDefaultSelect = true;

		foreach (IGameProperty data in gems)
		{
			GemData gd = data as GemData;

			// if this gemdata match the slotId
			if (gd.Number > 0)
			{
				if (gd.GemSlotId.Equals(s_SlotId))
				{
					m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(data));
				}
			}

			// The list becomes non-empty only right after the first matching gem is added, so that
			// gem becomes s_Selected and the window's default item; clearing the flag stops later
			// gems from replacing it.
			if (alreadyDefaultSelect && m_PropWindowCtrl.ItemDataList.Count > 0)
			{
				s_Selected = data as GemData;
				m_PropWindowCtrl.m_DefaultSelectionItem = m_PropWindowCtrl.ItemDataList[0];
				alreadyDefaultSelect = false;
			}
		}

		m_PropWindowCtrl.Dirty = true;
	}

	public override void Refresh(PageEvent p)
	{
		base.Refresh(p);

		if (s_Selected != null)
		{
			m_PreviewSprite.spriteName = s_Selected.UISpriteName;
			m_PreviewFrame.spriteName = s_Selected.UIFrameName;

			m_GemDesc.text = s_Selected.Desc;

			// With a gem already equipped, the button offers a swap using the m_Substitute label.
			if (s_Equiped != null)
			{
				m_GemEquipButton.LabelText = m_Substitute;
			}
			else
			{
				m_GemEquipButton.LabelText = m_EquipText;
			}
		}
		else
		{
			if (s_Equiped != null)
			{
				m_PreviewSprite.spriteName = s_Equiped.UISpriteName;
				m_PreviewFrame.spriteName = s_Equiped.UIFrameName;
				m_GemDesc.text = s_Equiped.Desc;
				m_GemEquipButton.LabelText = m_UnequipText;
			}
			else
			{
				m_GemDesc.text = string.Empty;
				m_PreviewSprite.spriteName = string.Empty;
				m_PreviewFrame.spriteName = "Default";
				m_GemEquipButton.LabelText = m_EquipText;
			}
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (m_Dirty)
		{
			Refresh(null);
			m_Dirty = false;
		}
	}


	public void OnEquipButtonClick()
	{
		KnightData KD = Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
		// There are four cases. Equipped with nothing selected takes the gem off. Equipped and
		// selected takes it off and puts the selection on. Only selected puts it on and leaves the
		// page. Neither shows a tip.
		if (s_Equiped != null)
		{
			if (s_Selected == null)
			{
				// Take off the equiped gem
				KD.TakeOffGem(s_Equiped.GemSlotId);
				NGUITools.PlaySound(m_UnequipSound);
				s_Equiped = null;

				Dirty = true;
				m_PropWindowCtrl.Dirty = true;
			}
			else
			{
				// Take off the equiped gem
				KD.TakeOffGem(s_Equiped.GemSlotId);
				NGUITools.PlaySound(m_UnequipSound);
				s_Equiped = null;

				Dirty = true;
				m_PropWindowCtrl.Dirty = true;

				// Put on the selected gem
				QsError err = KD.PutOnGem(s_Selected.GemSlotId, s_Selected.ProtoID);
				// If putting on fails, the old gem stays off and s_Equiped stays null, so the slot
				// is left empty.
				if (err.IsAllRight)
				{
					s_Equiped = s_Selected;
					NGUITools.PlaySound(m_EquipSound);
				}
				else
				{
					ShowTips(err.Description, false);
				}
			}
		}
		else if (s_Selected != null)
		{
			QsError putGemErr = KD.PutOnGem(s_Selected.GemSlotId, s_Selected.ProtoID);
			if (putGemErr.IsAllRight)
			{
				s_Equiped = s_Selected;
				Dirty = true;
				m_PropWindowCtrl.Dirty = true;

				NGUITools.PlaySound(m_EquipSound);

				// Only a fresh equip into an empty slot returns to the previous page; a swap stays
				// on this page.
				m_PageManager.GoBack();
			}
			else
			{
				ShowTips(putGemErr.Description, false);
			}
		}
		else
		{
			ShowTips(m_EquipFail_NoGemSelected, false);
		}
	}
}
