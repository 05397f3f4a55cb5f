/*
 * A box defined in local space and exposed as world-space bounds, which tests SkillCasters against
 * it through FastPhysics. OnTriggerTest keeps each target's m_EnterBreakTrigger flag in step and
 * calls the enter or exit hook only when that state changes. CanTriggerBreak and IsAnyTargetAlived
 * query the bodies on the player's target layer inside the box. The last instance to run Start
 * becomes the static Instance.
 */
using UnityEngine;

public class BreakTrigger : MonoBehaviour
{
    public Bounds m_LocalBounds;

    public static BreakTrigger Instance;
    void Start () {
        Instance = this;
	}

    public Bounds bounds
    {
        get
        {
            // Recomputed from the current transform on every read, so moving the object moves the
            // trigger.
            return Utilities.TransformBounds(transform, m_LocalBounds);
        }
    }

    public virtual void OnTriggerTest(SkillCaster target)
    {
        // Targets without a fastbody are ignored, and their flag is left unchanged.
        if (target.fastbody != null)
        {
            if (FastPhysics.Instance.OverlapBody(target.fastbody, bounds.min, bounds.max))
            {
                // Inside the box, entry also requires CanBeBreakAttack. A target that stays inside
                // but stops being attackable is treated as leaving.
                if (!target.m_EnterBreakTrigger && target.CanBeBreakAttack())
                {
                    target.OnInBreakTrigger();
                    target.m_EnterBreakTrigger = true;
                }
                else if (target.m_EnterBreakTrigger && !target.CanBeBreakAttack())
                {
                    target.OnOutBreakTrigger();
                    target.m_EnterBreakTrigger = false;
                }
            }
            else
            {
                // Leaving fires the exit hook only if entry was recorded, so the hook fires once
                // per stay.
                if (target.m_EnterBreakTrigger)
                {
                    target.OnOutBreakTrigger();
                    target.m_EnterBreakTrigger = false;
                }
            }
        }
    }

    public virtual bool CanTriggerBreak()
    {
        // Uses the shared Utilities.CachedFastbodies as scratch; length is how many entries this
        // query filled.
        int length = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, CharacterController2D.Instance.m_TargetLayer);
        for (int i = 0; i < length; i++)
        {
            FastBody fastbody = Utilities.CachedFastbodies[i];

            SkillCaster target = fastbody.GetComponent<SkillCaster>();
            // Non-casters, dead targets and targets that cannot be break-attacked are skipped, and
            // the first valid target ends the search.
            if (target==null || !target.IsAlived() || !target.CanBeBreakAttack())
            {
                continue;
            }

            return true;
        }

        return false;
    }

    public virtual bool IsAnyTargetAlived()
    {
        int length = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, CharacterController2D.Instance.m_TargetLayer);
        for (int i = 0; i < length; i++)
        {
            FastBody fastbody = Utilities.CachedFastbodies[i];

            // Only a live SimpleAI counts here, unlike CanTriggerBreak, which accepts any
            // qualifying SkillCaster.
            SimpleAI simpleAI = fastbody.GetComponent<SimpleAI>();
            if (simpleAI!=null && simpleAI.IsAlived())
            {
                return true;
            }
        }

        return false;
    }

    void OnDrawGizmos()
    {
        // The gizmo is drawn only while the component is enabled.
        if (enabled)
        {
            Gizmos.color = Color.green;
            Bounds bounds = this.bounds;
            Gizmos.DrawWireCube(bounds.center, bounds.size);
        }
    }
}
