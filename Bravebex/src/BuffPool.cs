/*
 * Tracks the buffs active on one object. NewBuff spawns a buff prefab as a child, first replacing
 * any buff with the same source ID. Buffs leave the list through NotifyBuffDeSpawn when they
 * despawn. Each Update rebuilds BuffData from zero over the live list: it sets Invincible, takes
 * the latest-listed Magnet and Revive data, and sums the additive records. Start creates the
 * initial buffs, using their object names as source IDs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffPool : MonoBehaviour
{
    /// <summary>
    /// Aggregate view rebuilt every frame. Magnet and Revive are references that are null when no
    /// such buff is active; the other fields are totals.
    /// </summary>
    public class BuffData
    {
        public bool Invincible;
        public MagnetData Magnet;
        public DamageBuffData Damage;
        public ShieldBuffData Shield;
        public AddingBuffData Adding;
        public SummaryBuffData Summary;
        public AirAttackBuffData AirAttack;
        public ReviveBuffData Revive;
        public ImmuneBuffData Immunity;
    }
    
    /// <summary>
    /// Each entry is spawned in Start under its own object name, so entries sharing a name replace
    /// one another.
    /// </summary>
    public List<BaseBuff> m_InitialBuff;

    BuffData m_BuffData;
    List<BaseBuff> m_Pool;

	void Start () 
    {
        // Cleared so a reused component starts with an empty list.
        if (m_Pool == null)
        {
            m_Pool = new List<BaseBuff>();
        }
        m_Pool.Clear();

        m_BuffData = new BuffData();

        for (int i = 0; i < m_InitialBuff.Count; i++)
        {
            NewBuff(m_InitialBuff[i], m_InitialBuff[i].name);
        }
	}

    void OnDeSpawn()
    {
        if (m_Pool != null)
        {
            ClearBuffs();
        }
    }

    void Update()
    {
        // Starting each frame from zeroed data means an expired buff stops contributing on the
        // next Update without being subtracted.
        ResetBuffData();
        int count = m_Pool.Count;
        for (int i = 0; i < count; i ++) {
            BaseBuff buff = m_Pool[i];
            // Types not tested here, such as HealBuff or ProxyBuff, add nothing to BuffData.
            if (buff is InvincibleBuff) {
                m_BuffData.Invincible = true;
            } else if (buff is MagnetBuff) {
                // Magnet and Revive are not merged: with several active, the one latest in the
                // list wins.
                m_BuffData.Magnet = (buff as MagnetBuff).m_MagnetData;
            } else if (buff is ReviveBuff) {
                m_BuffData.Revive = (buff as ReviveBuff).m_ReviveBuffData;
            } else if (buff is DamageBuff) {
                m_BuffData.Damage = DamageBuffData.Merge(m_BuffData.Damage, (buff as DamageBuff).m_DamageBuffData);
            } else if (buff is ShieldBuff) {
                m_BuffData.Shield = ShieldBuffData.Merge(m_BuffData.Shield, (buff as ShieldBuff).m_ShieldBuffData);
            }  else if (buff is AddingBuff) {
                m_BuffData.Adding = AddingBuffData.Merge(m_BuffData.Adding, (buff as AddingBuff).m_AddingBuffData);
            } else if (buff is SummaryBuff) {
                m_BuffData.Summary = SummaryBuffData.Merge(m_BuffData.Summary, (buff as SummaryBuff).m_SummaryBuffData);
            } else if (buff is AirAttackBuff) {
                m_BuffData.AirAttack = AirAttackBuffData.Merge(m_BuffData.AirAttack, (buff as AirAttackBuff).m_AirAttackBuffData);
            } else if (buff is ImmuneBuff) {
                 m_BuffData.Immunity = ImmuneBuffData.Merge(m_BuffData.Immunity, (buff as ImmuneBuff).m_ImmuneBuffData);
                 // Summed immunity is clamped to 0-1, so 0.6 plus 0.7 gives 1.
                 m_BuffData.Immunity.immunity = Mathf.Clamp01(m_BuffData.Immunity.immunity);
            }
        }
    }

    void ResetBuffData()
    {
        // m_BuffData is null until Start, and calls before then do nothing.
        if (m_BuffData!=null)
        {
            m_BuffData.Invincible = false;
            m_BuffData.Magnet = null;
            m_BuffData.Revive = null;
            m_BuffData.Damage = new DamageBuffData();
            m_BuffData.Shield = new ShieldBuffData();
            m_BuffData.Adding = new AddingBuffData();
            m_BuffData.Summary = new SummaryBuffData();
            m_BuffData.AirAttack = new AirAttackBuffData();
            m_BuffData.Immunity = new ImmuneBuffData();
        }
    }
 
    #region internal API
    public BaseBuff NewBuff(BaseBuff prefab, string sourceID)
    {
        // Uses the prefab's own infinite flag and duration.
        return NewBuff(prefab, sourceID, prefab.m_IsInfinite, prefab.m_DurationTime);
    }

    public BaseBuff NewBuff(BaseBuff prefab, string sourceID, bool isInfinite, float duration)
    {
        // A null or destroyed prefab returns null without touching the pool.
        if (prefab)
        {
            //delete the existing source buffer first (for level/skill/boss buff)
            for (int i=0; i<m_Pool.Count; )
            {
                // i is not advanced after a despawn, because the buff's OnDeSpawn calls
                // NotifyBuffDeSpawn, which removes it and shifts the next entry into slot i.
                if (m_Pool[i].m_SourceID == sourceID)
                {
                    PoolSpawner.DeSpawn(m_Pool[i].gameObject);
                }
                else
                {
                    i ++;
                }
            }

            if (!string.IsNullOrEmpty(prefab.m_ShowBuffText))
            {
                UIInterface.Instance.ShowBuffText(prefab.m_ShowBuffText);
            }

            // Spawned as a child at this object's position and rotation.
            BaseBuff buffInstance = PoolSpawner.Spawn(prefab.gameObject, 
                transform.position, 
                transform.rotation, 
                transform).GetComponent<BaseBuff>();
            // Must be set before the buff can despawn, since BaseBuff.OnDeSpawn reports back
            // through it.
            buffInstance.m_BuffPool = this;
            buffInstance.m_SourceID = sourceID;

            //initialized from pool
            buffInstance.m_IsInfinite = isInfinite;
            // The caller's duration replaces whatever a reused pooled instance held.
            buffInstance.m_DurationTime = duration;

            m_Pool.Add(buffInstance);

            return buffInstance;
        }

        return null;
    }

    public void ClearBuffs()
    {
        for (int i = 0; i < m_Pool.Count; )
        {
            BaseBuff buff = m_Pool[i];
            // Only finite buffs are removed. The index advances only past the infinite ones,
            // because each despawned entry leaves the list.
            if (!buff.m_IsInfinite)
            {
                PoolSpawner.DeSpawn(buff.gameObject);
            }
            else
            {
                i ++;
            }
        }

        // Totals are reset at once, so Buff reads zero before the next Update.
        ResetBuffData();
    }

    public void NotifyBuffDeSpawn(BaseBuff buff)
    {
        // Does nothing for a buff that is not in the list.
        m_Pool.Remove(buff);
    }

    public T FindBuffOfType<T>() where T: BaseBuff
    {
        int length = m_Pool.Count;
        BaseBuff foundBuff = null;
        float minRemainedTime = float.MaxValue;
        for (int i=0; i<length; i++)
        {
            BaseBuff buff = m_Pool[i];
            // Exact type match: subclasses of T are not returned.
            if (buff.GetType() == typeof(T))
            {
                // An infinite buff is taken only if nothing has been picked yet, and any finite
                // buff overrides it. Among finite buffs the least remaining time wins, with ties
                // going to the later entry. For example, infinite, then finite 3s, then finite 2s
                // yields the 2s buff.
                if (buff.m_IsInfinite)
                {
                    if (foundBuff==null)
                    {
                        foundBuff = buff;
                    }
                }
                else
                {
                    float remainedTime = buff.GetRemainedTime();
                    if (remainedTime <= minRemainedTime)
                    {
                        foundBuff = buff;
                        minRemainedTime = remainedTime;
                    }
                }
            }
        }
        // Null when no buff of exactly type T is active.
        return foundBuff as T;
    }
    #endregion

    public BuffData Buff {
        get
        {
            return m_BuffData;
        }
    }

    public List<BaseBuff> GetBuffList()
    {
        // Returns the live list, not a copy.
        return m_Pool;
    }
}
