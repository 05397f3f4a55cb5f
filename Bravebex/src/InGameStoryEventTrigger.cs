/*
 * Fires stories when the first breakable target enters the break trigger area and when that same
 * target dies. On each unpaused frame with a live character, it probes the BreakTrigger bounds for
 * a body on the character's target layer. It locks onto the first alive SkillCaster that can be
 * break-attacked, and it raises the enter and death events once each. Events with a nonzero delay
 * are queued with a timestamp, and the same Update loop spawns them once the delay has passed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class InGameStoryEventTrigger : MonoBehaviour
{
    [Serializable]
    public class EventItem
    {
        public Story stroy;
        public float delay;
        [HideInInspector]
        public float time; // 此项数据不用赋初始值，内存已置零
    }

    public EventItem m_FirstBreakTargetIn;
    public EventItem m_FirstBreakTargetDie;

    BreakTrigger m_BreakTrigger;

    // delay 事件
    List<EventItem> m_DelayStoryList;

    /// <summary>
    /// Set once and not replaced, so later targets are ignored even after this one dies.
    /// </summary>
    SkillCaster m_FirstBreakTarget;
    bool m_IsFirstBreakTargetIn;
    bool m_IsFirstBreakTargetDie;



    
    void Start()
    {
        m_IsFirstBreakTargetIn = false;
        m_IsFirstBreakTargetDie = false;
        m_FirstBreakTarget = null;

        m_DelayStoryList = new List<EventItem>();

        m_BreakTrigger = FindObjectOfType<BreakTrigger>();
    }

    void Update()
    {
        if (SceneManager.Instance.Pause || !CharacterController2D.Instance.IsAlived())
        {
            return;
        }

        // 第一个出现布莱克目标的逻辑
        Bounds triggerbounds = m_BreakTrigger.bounds;
        FastBody triggeredbody = FastPhysics.Instance.OverlapArea(triggerbounds.min, triggerbounds.max, CharacterController2D.Instance.m_TargetLayer);
        // Probing only adopts a target while none has been locked yet.
        if (triggeredbody != null && m_FirstBreakTarget == null)
        {
            SkillCaster sc = triggeredbody.GetComponent<SkillCaster>();
            if (sc != null && sc.IsAlived() && sc.CanBeBreakAttack())
            {
                m_FirstBreakTarget = sc;
            }
        }

        // 第一个布莱克目标进入事件
        if (!m_IsFirstBreakTargetIn && m_FirstBreakTarget != null)
        {
            TriggerEvent(m_FirstBreakTargetIn);
            m_IsFirstBreakTargetIn = true;
        }

        // 第一个布莱克目标死亡事件
        if (!m_IsFirstBreakTargetDie && m_FirstBreakTarget != null && !m_FirstBreakTarget.IsAlived())
        {
            TriggerEvent(m_FirstBreakTargetDie);
            m_IsFirstBreakTargetDie = true;
        }

        // The index advances only when nothing is removed, so a removal does not skip the next
        // entry.
        for (int i = 0; i < m_DelayStoryList.Count; )
        {
            EventItem item = m_DelayStoryList[i];
            // The check is strictly greater: with a delay of 2 queued at time 10, the story spawns
            // on the first frame after 12.
            if (Time.time - item.time > item.delay)
            {
                StoryManager.Instance.Spawn(item.stroy);
                m_DelayStoryList.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    void TriggerEvent(EventItem item)
    {   // delay为零直接触发 否则加入到delay列表
        // An exact float compare; any positive delay, however small, goes through the queue and
        // waits at least until the next frame.
        if (item.delay == 0)
        {
            StoryManager.Instance.Spawn(item.stroy);
        }
        else
        {
            item.time = Time.time;
            m_DelayStoryList.Add(item);
        }
    }
}
