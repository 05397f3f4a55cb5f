/*
 * Drives the in-game HUD from a story and fires checkpoints based on distance. When InGameStory
 * starts, it caches the control UI manager and adds a power amount to the character. On each
 * update it copies its public opacity and active flags onto the four HUD widgets and locks or
 * unlocks the five action buttons, so animating those fields animates the HUD.
 * InGameStoryCheckPointTrigger copies its checkpoint list at start. On each unpaused frame it
 * compares the scene's global distance with the distance it saw earlier. The first checkpoint
 * inside that window spawns its story, its pooled object under the active control UI, or both, and
 * is then removed so it fires only once.
 */
using UnityEngine;
using System;
using Object = System.Object;

public class InGameStory : Story
{
    // 动画事件不可用中文啊啊啊啊啊
    public float m_BloodControlOpacity = 1f;
    public float m_AngerControlOpacity = 1f;
    public float m_DirControlOpacity = 1f;
    public float m_SkillControlOpacity = 1f;

    /// <summary>
    /// Each active flag toggles the whole widget GameObject, whatever its opacity.
    /// </summary>
    public bool m_BloodControlActive = true;
    public bool m_AngerControlActive = true;
    public bool m_DirControlActive = true;
    public bool m_SkillControlActive = true;


    /// <summary>
    /// Each button flag is inverted into a lock, so false locks the button on the next update.
    /// </summary>
    public bool m_JumpButtonActive = true;
    public bool m_SweepButtonActive = true;
    public bool m_JetButtonActive = true;
    public bool m_SprintButtonActive = true;
    public bool m_WhirlButtonActive = true;

    
    ControlUIManager controlUIManager;
    /// <summary>
    /// Passed to IncreaseAngle once at start, before the base start logic runs.
    /// </summary>
    public float m_CharacterPowerAdd;

    protected override void OnStart()
    {
        // OnUpdate uses this field on every frame, so it relies on the UI interface being a
        // ControlUIManager.
        controlUIManager = UIInterface.Instance as ControlUIManager;
        CharacterController2D.Instance.IncreaseAngle(m_CharacterPowerAdd);

        base.OnStart();
    }

    protected override void OnUpdate()
    {
        {
            var widget = controlUIManager.GetBloodWidget();
            widget.alpha = m_BloodControlOpacity;
            widget.gameObject.SetActive(m_BloodControlActive);
        }
        {
            var widget = controlUIManager.GetAngerWidget();
            widget.alpha = m_AngerControlOpacity;
            widget.gameObject.SetActive(m_AngerControlActive);
        }
        {
            var widget = controlUIManager.GetDirWidget();
            widget.alpha = m_DirControlOpacity;
            widget.gameObject.SetActive(m_DirControlActive);
        }
        {
            var widget = controlUIManager.GetSkillWidget();
            widget.alpha = m_SkillControlOpacity;
            widget.gameObject.SetActive(m_SkillControlActive);
        }

        // Locks are reapplied every frame, so while this story updates it overrides any other code
        // that unlocks these buttons.
        controlUIManager.buttonJump.SetLock(!m_JumpButtonActive);
        controlUIManager.buttonSweep.SetLock(!m_SweepButtonActive);
        controlUIManager.buttonJet.SetLock(!m_JetButtonActive);
        controlUIManager.buttonSprint.SetLock(!m_SprintButtonActive);
        // The special button stays locked when the character has no special skill sprite, even if
        // the whirl flag is true.
        controlUIManager.buttonSpecial.SetLock(!m_WhirlButtonActive || string.IsNullOrEmpty(CharacterController2D.Instance.m_SpecialSkillSprite));

        base.OnUpdate();
    }

    public void ResetGlobalDistance()
    {
        // InGameStoryCheckPointTrigger reads this distance to decide which checkpoints have been
        // crossed.
        SceneManager.Instance.m_GlobalDistance = 0;
    }
}

public class InGameStoryCheckPointTrigger : MonoBehaviour
{
    [Serializable]
    public struct CheckPoint
    {
        public float distance;
        public Story story;
        public Poolable poolable;
    }

    /// <summary>
    /// The checkpoints as set up in the inspector. List order matters, because only the first
    /// crossed entry is handled in a frame.
    /// </summary>
    public System.Collections.Generic.List<CheckPoint> m_CheckPoints;

    /// <summary>
    /// A working copy that shrinks as checkpoints fire, so the list set in the inspector is left as
    /// it was.
    /// </summary>
    System.Collections.Generic.List<CheckPoint> m_CheckPointsInternal = new System.Collections.Generic.List<CheckPoint>();

    float m_LastFrameGlobalDistance;

    void Start()
    {
        m_CheckPointsInternal.Clear();
        m_CheckPointsInternal.AddRange(m_CheckPoints);

        // Starting from the current distance means checkpoints already behind at start do not
        // fire, except one at exactly the current distance.
        m_LastFrameGlobalDistance = SceneManager.Instance.m_GlobalDistance;
    }

    void Update()
    {   
        if (SceneManager.Instance.Pause)
        {
            return;
        }

        // The CharacterController2D branch comes first; the host character branch below runs only
        // when that character is missing or dead.
        if (CharacterController2D.Instance != null && CharacterController2D.Instance.IsAlived())
        {
            for (int i = 0; i < m_CheckPointsInternal.Count; i++)
            {
                CheckPoint item = m_CheckPointsInternal[i];

                // Both ends are inclusive. With a last distance of 100 and a current distance of
                // 120, checkpoints at 100, 110 and 120 all qualify, but only the first in list
                // order fires this frame and the rest are checked again on the next frame.
                if (m_LastFrameGlobalDistance <= item.distance && item.distance <= SceneManager.Instance.m_GlobalDistance)
                {
                    if (item.story != null)
                    {
                        StoryManager.Instance.Spawn(item.story);
                    }

                    if (item.poolable != null)
                    {   // AngerBar
                        Transform parent = (UIInterface.Instance as ControlUIManager).transform;
                        
                        // Spawned with no parent, then moved under the control UI and given the
                        // template's local position, rotation and scale, so the prefab keeps its
                        // layout relative to the UI.
                        GameObject obj = PoolSpawner.Spawn(item.poolable.gameObject, null);
                        obj.transform.parent = parent;
                        obj.transform.localPosition = item.poolable.transform.localPosition;
                        obj.transform.localRotation = item.poolable.transform.localRotation;
                        obj.transform.localScale = item.poolable.transform.localScale;
                    }

                    // Removing and then breaking keeps the index valid and leaves
                    // m_LastFrameGlobalDistance unchanged, so the other checkpoints in the same
                    // window are checked again on the next frame.
                    m_CheckPointsInternal.RemoveAt(i);
                    break;
                }
                
                // Refreshed only after a checkpoint that was not crossed; when the list is empty
                // it keeps its last value.
                m_LastFrameGlobalDistance = SceneManager.Instance.m_GlobalDistance;
            }
        }
        else if (Bravebex.BattleSystem.Model.HostCharacter.Instance != null
            && Bravebex.BattleSystem.Model.HostCharacter.Instance.IsAlived())
        {
            for (int i = 0; i < m_CheckPointsInternal.Count; i++)
            {
                CheckPoint item = m_CheckPointsInternal[i];

                if (m_LastFrameGlobalDistance <= item.distance && item.distance <= SceneManager.Instance.m_GlobalDistance)
                {
                    if (item.story != null)
                    {
                        StoryManager.Instance.Spawn(item.story);
                    }

                    if (item.poolable != null)
                    {   // AngerBar
                        // Same steps as the branch above, but the parent is the PK control UI,
                        // since this branch runs for the host character.
                        Transform parent = (UIInterface.Instance as PKControlUIManager).transform;

                        GameObject obj = PoolSpawner.Spawn(item.poolable.gameObject, null);
                        obj.transform.parent = parent;
                        obj.transform.localPosition = item.poolable.transform.localPosition;
                        obj.transform.localRotation = item.poolable.transform.localRotation;
                        obj.transform.localScale = item.poolable.transform.localScale;
                    }

                    m_CheckPointsInternal.RemoveAt(i);
                    break;
                }

                m_LastFrameGlobalDistance = SceneManager.Instance.m_GlobalDistance;
            }
        }
    }
}
