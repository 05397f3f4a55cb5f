/*
 * Keeps one countdown per id, with the number of ids taken from the parameter list given at
 * construction. Each entry's x is that id's own cooldown, and its y is a lockout that firing the
 * id applies to every other id. Trigger starts the timers, and Update must run every frame to
 * drain them toward zero. GetCooldownedIDs then reports the ids whose timer is exactly zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoolDownTable
{
    List<Vector2> m_Params;

    float[] m_CurCountDown;
    float[] m_MaxCountDown;

    public CoolDownTable(List<Vector2> p)
    {
        m_Params = p;
        m_CurCountDown = new float[p.Count] ;
        m_MaxCountDown = new float[p.Count];
    }

    public void Trigger(int id)
    {
        if (id < 0 || id >= m_MaxCountDown.Length)
            return;
        Trigger(id, m_Params[id].x);
    }

    public void Trigger(int id, float overrideCountDown)
    {
        if (id < 0 || id >= m_MaxCountDown.Length)
            return;

        // The loop sets the fired id's timer to the override value. It only raises the other
        // timers, and only when the fired entry's y is positive.
        for (int i = 0; i < m_MaxCountDown.Length; ++i)
        {
            if (i == id)
            {
                m_MaxCountDown[i] = overrideCountDown;
                m_CurCountDown[i] = m_MaxCountDown[i];
            }
            else
            {
                // Example: with params [(2, 0.5), (3, 0)], triggering id 0 sets timer 0 to 2 and
                // raises timer 1 to at least 0.5. Triggering id 1 leaves timer 0 alone, because
                // entry 1's y is 0.
                if (m_Params[id].y > 0)
                {
                    m_MaxCountDown[i] = Mathf.Max(m_CurCountDown[i], m_Params[id].y);
                    m_CurCountDown[i] = m_MaxCountDown[i];
                }
            }
        }
    }

    public void Update()
    {
        for (int i = 0; i < m_CurCountDown.Length; ++i)
        {
            // The clamp at 0 lets GetCooldownedIDs use an exact equality test.
            m_CurCountDown[i] = Mathf.Max(0, m_CurCountDown[i] - Time.deltaTime);
        }
    }

    public void Reset()
    {
        for (int i = 0; i < m_CurCountDown.Length; ++i)
        {
            m_CurCountDown[i] = 0;
        }
    }

    public float GetCurCountDown(int id)
    {
        return m_CurCountDown[id];
    }

    public float GetMaxCountDown(int id)
    {
        return m_MaxCountDown[id];
    }

    public void GetCooldownedIDs(List<int> ids)
    {
        ids.Clear();

        for (int i = 0; i < m_CurCountDown.Length; ++i)
        {
            if (m_CurCountDown[i] == 0)
                ids.Add(i);
        }
    }
}
