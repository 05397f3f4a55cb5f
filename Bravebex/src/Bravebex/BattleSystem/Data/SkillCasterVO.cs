/*
 * Settings shared by skill casters: the skill prefab list, cooldowns, facing, shield and break
 * offsets, damage ratios and hit sounds. GetSkillPrefabByID maps a Skill id to a model type. It
 * then returns the first prefab in m_Skills whose SkillAttackMO component has exactly that type,
 * or null if none does.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Bravebex.BattleSystem.Data
{
    public class SkillCasterVO : MonoBehaviour
    {
        public List<GameObject> m_Skills;
        public List<Vector2> m_CoolDown;
        public FaceDirection m_FaceDirection = FaceDirection.Left;
        /// <summary>
        /// Read through GetShieldDamageRatio; SweepAttackVO.CalculateShieldDamageFactor combines
        /// these ratios over all living casters hit by an attack.
        /// </summary>
        public float m_ShieldDamageRatio;
        /// <summary>
        /// BreakAttackVO.GetFirstDelta subtracts this from the caster's x to get the point that
        /// break timing is measured against.
        /// </summary>
        public float m_BreakAttackOffset;
        public Vector3 m_SpeechOffset = new Vector3(0, 1.3f, 0);
        public bool m_ShowDamageText = false;
        public Vector2 m_RepelSpeed = new Vector2(10, 0);
        public float m_HitAngle = 1;
        public GameObject m_ShieldEffect;

        //Damage And Support
        public float A_atkRation = 1;
        public float A_hpRatio = 1;
        public float A_rageRatio;
        //音效
        public AudioItem m_ShieldSound;
        public AudioItem m_GetHitSound;
        public AudioItem m_GetCriticalHitSound;

        [HideInInspector]
        public Animator animator;

        virtual public float GetShieldDamageRatio()
        {
            return m_ShieldDamageRatio;
        }

        public GameObject GetSkillPrefabByID(int id)
        {
            // Fallback type: any id not matched by a case below searches for a ThornAttackMO
            // prefab.
            System.Type type = typeof(Bravebex.BattleSystem.Model.ThornAttackMO);
            switch (id)
            {
                case (int)Skill.Sweep:
                    {
                        type = typeof(Bravebex.BattleSystem.Model.SweepAttackMO);
                    }
                    break;
                case (int)Skill.BreakB:
                    {
                        type = typeof(Bravebex.BattleSystem.Model.BreakAttackMO);
                    }
                    break;
                case (int)Skill.SmallJet:
                    {
                        type = typeof(Bravebex.BattleSystem.Model.SmallJetAttackMO);
                    }
                    break;
                case (int)Skill.BigJet:
                    {
                        type = typeof(Bravebex.BattleSystem.Model.BigJetAttackMO);
                    }
                    break;
                case (int)Skill.Parry:
                    {
                        type = typeof(Bravebex.BattleSystem.Model.ParryAttackMO);
                    }
                    break;
            }

            // Compares exact runtime types, so a subclass of the wanted model does not match;
            // every entry must carry a SkillAttackMO component for the lookup to work.
            for (int i = 0; i < m_Skills.Count; i++)
            {
                Bravebex.BattleSystem.Model.SkillAttackMO attack = m_Skills[i].GetComponent<Bravebex.BattleSystem.Model.SkillAttackMO>();
                if (type == attack.GetType())
                {
                    return m_Skills[i];
                }
            }

            // No prefab of the wanted type is in the list.
            return null;
        }
    }
}
