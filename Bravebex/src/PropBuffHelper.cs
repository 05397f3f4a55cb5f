/*
 * Queues prop buffs in one list per PropBuffUseType, each paired with the prop data it came from.
 * ExtracBuffProp hands them out first in, first out, and records the data of each extracted item
 * in a separate list. GetExtractedList exposes that list, and ClearAllBuffProp empties it together
 * with every queue.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class PropBuffItem
{
    public PropBuffUseType Type;
    public BaseBuff Buff;
}

public class PropBuffItemContainer
{
    /// <summary>
    /// Gives every slot of the per-type array a list so that indexing by type never finds null; the
    /// field initializer creates the array before this body runs.
    /// </summary>
    public PropBuffItemContainer()
    {
        for (int i = 0; i < (int)PropBuffUseType.eCount; ++i)
        {
            m_BuffPropList[i] = new List<Item>();
        }
    }

    /// <summary>
    /// Returns null once the queue for that type is empty, which is how PropBuffItemUser knows to
    /// stop draining it.
    /// </summary>
    public PropBuffItem ExtracBuffProp(PropBuffUseType type)
    {
        if (m_BuffPropList[(int)type].Count > 0)
        {
            Item it = m_BuffPropList[(int)type][0];
            PropBuffItem pb = it.propbuff;
            m_ExtractedList.Add(it.propdata);
            m_BuffPropList[(int)type].RemoveAt(0);
            return pb;
        }
        return null;
    }



    public void AddBuffProp(IxvaZo.EndlessPropData data, PropBuffItem prop)
    {
        // The skill check is per use type and compares exact types, so a second SkillBuff for the
        // same type is dropped silently while buffs of any other class always queue.
        if(prop.Buff.GetType() == typeof(SkillBuff))
        {
            //只能添加一次技能
            for (int i = 0; i < m_BuffPropList[(int)prop.Type].Count; ++i )
            {
                Item it = m_BuffPropList[(int)prop.Type][i];
                if (it.propbuff.Buff.GetType() == typeof(SkillBuff))
                {
                    return;
                }
            }
        }

        Item it1 = new Item();
        it1.propbuff = prop;
        it1.propdata = data;
        m_BuffPropList[(int)prop.Type].Add(it1);
    }

    public void ClearAllBuffProp()
    {
        for (int i = 0; i < (int)PropBuffUseType.eCount; ++i)
        {
            m_BuffPropList[i].Clear();
        }
        m_ExtractedList.Clear();
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later extractions and clears.
    /// </summary>
    public List<IxvaZo.EndlessPropData> GetExtractedList()
    {
        return m_ExtractedList;
    }

    class Item
    {
        public PropBuffItem propbuff;
        public IxvaZo.EndlessPropData propdata;

    }
    private List<Item>[] m_BuffPropList = new List<Item>[(int)PropBuffUseType.eCount];
    private List<IxvaZo.EndlessPropData> m_ExtractedList = new List<IxvaZo.EndlessPropData>();
}
