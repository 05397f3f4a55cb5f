/*
 * Shows one battle field button in one of three looks: disabled, under way, or passed with stars.
 * Update picks the look each frame. With no animation, or a finished one, it follows the field's
 * enter state. Otherwise it holds the disabled look until PlayAniamation fires the set animation,
 * which applies its look once and completes. Clicking opens the battle detail page through the
 * held page, first playing a story when one is set and its guide is not done.
 */
using UnityEngine;
using UnityEngine.UI;
using IxvaZo;
using FendaTix;

public class BattleFieldCtrl : MonoBehaviour {
    public int m_BattleFieldId;
	public UIButton m_Button;

	public GameObject m_Pass;
	public GameObject m_UnderWay;
	public GameObject m_Disable;
	public UISprite m_ArrowSprite;
    public MainUIStory m_Story;

	public UISprite[] m_Stars;
    public string m_StarsActiveName;
    public string m_StarsNotActiveName;

	/// <summary>
	/// Copy made by SetActiveEffect; every HideAllState call destroys it.
	/// </summary>
	private GameObject m_ActiveEffectInst;

	public enum AnimationType
	{
		None,
		LevelComplete,
		LevelPending,
	}

	public enum AnimationState
	{
		Unfired,
		Fired,
		Playing,
		Completed,
		Invalid,
	}
	
	enum PresentState
	{
		Invalid,
		InEntertable,
		Pending,
		Complete,
	}
	
	private BattleField _bField;
	private BasePage m_HoldPage;
	private AnimationType m_AnimationType;
	private AnimationState m_AnimationState;
	private PresentState m_PresentingState;
	protected bool m_Dirty = true;
	
	public BattleField m_BattleField{
		get{
			if(_bField == null)
			{
				_bField = ModelHub.Ins.GetModel<BattleField>(m_BattleFieldId);		
			}
			return _bField;	
		}
	}
	
	/// <summary>
	/// None counts as completed at once, so Update goes straight to the default look; any other
	/// type waits as unfired.
	/// </summary>
	public void SetAnimation(AnimationType type)
	{
		if(type == AnimationType.None)
		{
			m_AnimationState = AnimationState.Completed;
		}else
		{
			m_AnimationState = AnimationState.Unfired;
		}
		
		m_AnimationType = type;
	}
	
	/// <summary>
	/// Only an unfired animation can fire; later calls change nothing.
	/// </summary>
	public void PlayAniamation()
	{
		if(m_AnimationState == AnimationState.Unfired)
		{
			m_AnimationState = AnimationState.Fired;
		}
	}
	
	public bool IsAnimationDone()
	{
		return m_AnimationState == AnimationState.Completed;
	}


	public void SetHoldPage(BasePage page)
	{
		m_HoldPage = page;
	}

	/// <summary>
	/// Replaces any earlier copy. A new one is made only when the field's enter state is Pending,
	/// parented here and given the prefab's local transform.
	/// </summary>
	public void SetActiveEffect(GameObject effect)
	{
		if(m_ActiveEffectInst != null)
		{
			Destroy(m_ActiveEffectInst);
			m_ActiveEffectInst = null;
		}

		EEnterable state = BattleUtilities.GetFieldEnterState(m_BattleFieldId);
		if(effect != null && state == EEnterable.Pending)
		{
			m_ActiveEffectInst = Instantiate(effect) as GameObject;
			m_ActiveEffectInst.transform.parent = transform;
			m_ActiveEffectInst.transform.localPosition = effect.transform.localPosition;
			m_ActiveEffectInst.transform.localRotation = effect.transform.localRotation;
			m_ActiveEffectInst.transform.localScale = effect.transform.localScale;
		}
	}

	public void MarkDirty()
	{
		m_Dirty = true;
	}

	void Awake()
	{
		m_Button.onClick.Add (new EventDelegate (OnEnterBattle));
		// Calls Start directly so the look is set as soon as the object wakes; Unity still calls
		// Start again later.
		Start ();
	}

	void Start () {
		// Without a field model the button stays hidden and disabled, and Update returns early.
		if(m_BattleField == null)
		{
			HideAllState();

			return;
		}


		Update();
	}

	/// <summary>
	/// Base of every look: turns off all three state objects, disables the button and destroys the
	/// effect copy. Each look then turns on only what it needs.
	/// </summary>
	void HideAllState()
	{
		m_UnderWay.SetActive(false);
		m_Pass.SetActive(false);
		m_Disable.SetActive(false);
		m_Button.isEnabled = false;

		if(m_ActiveEffectInst != null)
		{
			Destroy(m_ActiveEffectInst);
			m_ActiveEffectInst = null;
		}
	}
	
	void Update(){
		if(m_BattleField == null)
		{
			return;
		}

		if(m_AnimationType == AnimationType.None)
		{
			PresentDefault();
		}
		else if(m_AnimationState == AnimationState.Completed)
		{
			PresentDefault();
		}
		else if(m_AnimationState == AnimationState.Unfired)
		{
			// While unfired, the field keeps the disabled look until the animation is fired.
			PresentInEnterable();
		}
		else if(m_AnimationState == AnimationState.Fired)
		{
			if(m_AnimationType == AnimationType.LevelComplete)
			{
				// Set to Playing before the call; the play method then sets Completed, so later
				// frames use PresentDefault.
				m_AnimationState = AnimationState.Playing;
				PlayLevelCompleteAnimation();
			}
			else if(m_AnimationType == AnimationType.LevelPending)
			{
				m_AnimationState = AnimationState.Playing;
				PlayeLevelPendingAnimation();
			}
		}
	}
	
	void PlayLevelCompleteAnimation()
	{
		HideAllState();

		m_Button.isEnabled = true;
		m_Pass.SetActive(true);
				
		FieldRecord record = Player.Ins.Records.GetFieldRecord(m_BattleFieldId);
		// BattleState is used as the star count; for example, 2 enables stars 0 and 1.
		for(int i = 0; i < record.BattleState; i++)
		{
			m_Stars[i].enabled = true;
		}
		
		m_AnimationState = AnimationState.Completed;
	}
	
	void PlayeLevelPendingAnimation()
	{
		HideAllState();
		// Resets every star to the inactive sprite before the under-way look is shown.
		foreach(UISprite sprite in m_Stars)
		{
            sprite.spriteName = m_StarsNotActiveName;
		}
				
		m_Button.isEnabled = true;
		m_UnderWay.SetActive(true);
		m_AnimationState = AnimationState.Completed;
	}
	
	/// <summary>
	/// Any enter state other than the three listed leaves the current look unchanged.
	/// </summary>
	void PresentDefault(){
		EEnterable state = BattleUtilities.GetFieldEnterState(m_BattleFieldId);
		switch (state) {
		case EEnterable.InEnterable:
			{
				PresentInEnterable();
			}
			break;
		case EEnterable.Pending:
			{
				PresentPending();
			}
			break;
		case EEnterable.Completed:
			{
				PresentComplete();
			}
			break;
		default:
			{
			}
			break;
		}
	}
	
	void PresentInEnterable()
	{
		// Returns when this look is already shown, so HideAllState does not destroy and rebuild it
		// every frame.
		if(m_PresentingState == PresentState.InEntertable)
		{
			return;
		}
		
		HideAllState();
		m_Disable.SetActive(true);
		m_PresentingState = PresentState.InEntertable;	
	}
	
	void PresentPending()
	{
		// Runs before the early return, so the arrow sprite is flagged as changed on every call
		// while pending.
		m_ArrowSprite.MarkAsChanged ();

		if(m_PresentingState == PresentState.Pending)
		{
			return;
		}
	
		HideAllState();
		m_Button.isEnabled = true;
		m_UnderWay.SetActive(true);
		m_PresentingState = PresentState.Pending;
	}
	
	void PresentComplete()
	{
		if(m_PresentingState == PresentState.Complete)
		{
			return;
		}
		
		HideAllState();
		
		m_Button.isEnabled = true;
		m_Pass.SetActive(true);	
		
		FieldRecord record = Player.Ins.Records.GetFieldRecord(m_BattleFieldId);
		// Stars below BattleState get the active sprite and the rest the inactive one; for
		// example, 2 with three stars gives active, active, inactive.
		for(int i = 0; i < m_Stars.Length; i++)
		{
			if(i < record.BattleState)
			{
                m_Stars[i].spriteName = m_StarsActiveName;
			}
			else
			{
                m_Stars[i].spriteName = m_StarsNotActiveName;
			}
		}
		
		m_PresentingState = PresentState.Complete;		
	}

	void OnEnterBattle()
	{
        BasePage.PageEvent evt = new BasePage.PageEvent(m_BattleField.ProtoID);

        // With no story, or a story whose guide is done, the detail page opens at once; otherwise
        // the story is spawned and the page opens after it despawns.
        if (m_Story == null || Statistics.Ins.GuideCompleted(m_Story.m_StoryFieldID))
        {
            m_HoldPage.PageManager.PopUp(BattleDetailPage.Ins, evt);
        }
        else
        {
            Story story = (StoryManager.Instance.Spawn(m_Story)).GetComponent<Story>();
            story.OnStoryDeSpawnEvent = OnStoryDeSpawn;
        }
    }

    void OnStoryDeSpawn(Story story)
    {
        // Records the guide as completed; the detail page opens only when that operation reports
        // success.
        Statistics.CompleteGuide op = new Statistics.CompleteGuide((story as MainUIStory).m_StoryFieldID);
        op.Execute();
        m_HoldPage.WaitOperation(op, EventDidCompleted);        
    }

    void EventDidCompleted(IOperation op)    
    {        
        if (op.Result.IsAllRight)
        {
            BasePage.PageEvent evt = new BasePage.PageEvent(m_BattleField.ProtoID);
            m_HoldPage.PageManager.PopUp(BattleDetailPage.Ins, evt);
        }
        else
        {
            // On failure, passes the same callback to the page's common handler.
            m_HoldPage.HandleCommonException(op, EventDidCompleted);
            return;
        }
    } 
}
