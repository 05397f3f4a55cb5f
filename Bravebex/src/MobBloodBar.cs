/*
 * Chooses which mob's health the inherited BloodBar shows. ShowBlood keeps mobs in descending
 * ShowPriority. Each UpdateBar pass drops dead, inactive or out-of-world mobs, then picks the
 * first one that is already activated or whose x has passed below its ShowPosition. While a mob is
 * shown, the distance bar is hidden, and a stunnable SpecialAI also gets its energy bar.
 */
using System.Collections.Generic;
using UnityEngine;
using IxvaZo;
using Bravebex.BattleSystem.Model;

public class MobBloodBar : BloodBar
{
    public UISlider m_EnergyBar;
    public GameObject m_DistanceBar;

    private struct Item
    {
        public SkillCaster mob;
        public bool activated;
    }
    List<Item> m_Mobs = new List<Item>();

    void RemoveInactiveOnes()
    {
        // The index advances only when nothing is removed, so no entry is skipped.
        for (int i = 0; i < m_Mobs.Count;)
        {
            if (!m_Mobs[i].mob.IsAlived()
                || !m_Mobs[i].mob.gameObject.activeInHierarchy
                || m_Mobs[i].mob.transform.position.OutofWorld())
            {
                m_Mobs.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    int FindActiveHighestPriorityOne()
    {
        // Returns the first hit in list order, so a higher-priority mob that has not yet crossed
        // its ShowPosition is passed over. Once activated, a mob stays eligible without the
        // position check.
        for (int i = 0; i < m_Mobs.Count; i++)
        {
            var item = m_Mobs[i];
            if (item.activated)
            {
                return i;
            }
            if (item.mob.transform.position.x < item.mob.m_BloodBarParams.ShowPosition)
            {
                item.activated = true;
                // Item is a struct, so the changed copy must be written back.
                m_Mobs[i] = item;
                return i;
            }
        }
        return -1;
    }

    protected override void UpdateBar(GroundLiveObject target)
    {
        RemoveInactiveOnes();
        var index = FindActiveHighestPriorityOne();
        if (index >= 0)
        {
            var mob = m_Mobs[index].mob;
            var si = mob as SpecialAI;
            if(si != null && si.m_CanBeStunned)
            {
                m_EnergyBar.gameObject.SetActive(true);
                // Energy is divided by 100, so 50 fills half the bar.
                m_EnergyBar.value = si.GetEnergy()/100f;
            }
            else
                m_EnergyBar.gameObject.SetActive(false);
            if(m_DistanceBar.activeSelf)
                m_DistanceBar.SetActive(false);
            base.UpdateBar(mob);
        }
        else
        {
            m_EnergyBar.gameObject.SetActive(false);
            base.UpdateBar(null);
        }
    }

    public void ShowBlood(SkillCaster mob)
    {
        var item = new Item();
        item.mob = mob;
        item.activated = false;
        for (int i = 0; i < m_Mobs.Count; i++)
        {
            // Inserts before the first strictly lower priority, so equal priorities keep arrival
            // order: adding 3 to [5,3] gives [5,3,3new].
            if(m_Mobs[i].mob.m_BloodBarParams.ShowPriority < mob.m_BloodBarParams.ShowPriority)
            {
                m_Mobs.Insert(i, item);
                return;
            }
        }
        m_Mobs.Add(item);
    }

    public void HideBlood(SkillCaster mob)
    {
        // Only the mob last shown is removed here; others stay until RemoveInactiveOnes drops
        // them.
        if (mob == m_LastTarget)
        {
            for (int i = 0; i < m_Mobs.Count; )
            {
                if(m_Mobs[i].mob == mob)
                {
                    m_Mobs.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            ResetBar();
        }
    }
}
