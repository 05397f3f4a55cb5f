/*
 * Fires one-shot actions as this object's x position moves left past configured marks. Start
 * copies the inspector list into a private working list and sets the previous-frame x to
 * float.MaxValue. Each unpaused Update checks every remaining checkpoint and, for each one the
 * object has passed, spawns its target, runs its delegate, shows its speech and plays its sound.
 * It then removes the checkpoint, so each one fires at most once per Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PositionEventTrigger : MonoBehaviour
{
    [System.Serializable]
    public struct CheckPoint
    {
        public float Position;

        public Poolable TriggerTarget;
        public bool Reposition;
        public bool Reparent;

        public EventDelegate TriggerMethod;
        public Speech TriggerSpeech;
        public AudioItem TriggerSound;
    }

    [System.Serializable]
    public struct Speech
    {
        public string text;
        public float time;
    }

    public List<CheckPoint> m_CheckPoints;

    /// <summary>
    /// Working copy, so that fired entries can be removed without touching the serialized
    /// m_CheckPoints; Start refills it.
    /// </summary>
    private List<CheckPoint> m_CheckPointsInternal;

    private float m_LastFramePosition;

    void Start()
    {
        if (m_CheckPointsInternal == null)
        {
            m_CheckPointsInternal = new List<CheckPoint>();
        }

        m_CheckPointsInternal.Clear();
        m_CheckPointsInternal.AddRange(m_CheckPoints);
        // On the first unpaused frame, every checkpoint at or to the right of the current x fires
        // at once: at x = 5, marks at 5, 12 and 100 all fire.
        m_LastFramePosition = float.MaxValue;
    }

    // Update is called once per frame
    void Update()
    {
        if (SceneManager.Instance.Pause)
        {
            return;
        }

        // The index only advances when nothing was removed, because RemoveAt shifts the next entry
        // into the current slot.
        for (int current = 0; current < m_CheckPointsInternal.Count; )
        {
            CheckPoint target = m_CheckPointsInternal[current];
            // Fires when the mark lies in [current x, previous x]. With previous 10 and now 8, a
            // mark at 9 fires and a mark at 11 does not. If x grew, the range is empty and nothing
            // fires.
            if (transform.position.x <= target.Position
                && target.Position <= m_LastFramePosition)
            {
                if (target.TriggerTarget != null)
                {
                    // Reposition keeps the template's own position instead of this object's;
                    // Reparent parents the spawned copy under this transform.
                    PoolSpawner.Spawn(
                        target.TriggerTarget.gameObject,
                        target.Reposition ? target.TriggerTarget.transform.position : transform.position,
                        target.TriggerTarget.transform.rotation,
                        target.Reparent ? transform : null);
                }

                if (target.TriggerMethod != null)
                {
                    target.TriggerMethod.Execute();
                }

                // Speech needs non-empty text and a SkillCaster on this object; otherwise it is
                // skipped.
                if (!string.IsNullOrEmpty(target.TriggerSpeech.text))
                {
                    SkillCaster caster = GetComponent<SkillCaster>();
                    if (caster != null)
                    {
                        UIInterface.Instance.ShowSpeechText(caster, target.TriggerSpeech.text, target.TriggerSpeech.time);
                    }
                }

                if (target.TriggerSound.clip != null)
                {
                    SoundManager.PlayOnce(target.TriggerSound);
                }

                m_CheckPointsInternal.RemoveAt(current);
            }
            else
            {
                ++current;
            }
        }

        // Recorded only on unpaused frames, so a paused stretch is checked as one span after
        // resuming.
        m_LastFramePosition = transform.position.x;
    }
}
