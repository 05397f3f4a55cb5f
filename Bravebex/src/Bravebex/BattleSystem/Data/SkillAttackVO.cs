/*
 * Base settings component for attacks: damage, critical hits, knockback, stun, slow motion, sounds
 * and the owning caster. Damage and cooldown are read through virtual getters so subclasses can
 * scale or replace the raw fields. Editor gizmos pass from Unity's OnDrawGizmos to the overridable
 * OnEditorDraw.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
    public class SkillAttackVO : MonoBehaviour
    {
        public float ThornCooldownTime = 0f;
        public GameObject m_DamageEffect;

        public bool m_ShowDamageText = false;
        public PKTimeFreeze m_TimeFreeze; // foe 技能时间暂停，卡动作

        public float m_SlowingDistance;
        public float m_SlowingTime;
        public AttackType m_AttackType = AttackType.ShortAttak;

        // 会被战斗方定制
        [HideInInspector]
        public Bravebex.BattleSystem.Model.SkillCasterMO m_Caster;
        public string m_AnimationTrigger = "Attack";
        public bool m_CanCounRepelTimes = true;
        public bool m_CanbeBreakAttack = true;
        public bool m_CanInteruptSpecialAttack = false;
        public Vector2 m_RepluseForce = new Vector2(100, 100);
        public float m_RepluseTorque = 100.0f;
        public Vector2 m_PushBackSpeed = new Vector2(0, 0);
        /// <summary>
        /// The Range attribute only limits Inspector editing to 0..2; values set from code are not
        /// clamped.
        /// </summary>
        [Range(0, 2)] public float m_RepluseCone = 0.7f;
        public Vector2 m_DropForce = Vector2.one;
        public float m_StunTime = 0.0f;
        public float m_BaseDamage = 6;
        public float m_RatioDamage = 1;
        public float m_ShieldDamageFactor;
        public float m_CriticalProbability;
        public float m_CriticalDamageRatio = 2;
        public Color m_DamageTextColor = Color.white;

        // 音效
        public AudioItem m_StartSound;
        public AudioItem m_EndSound;

        public float m_SlowMotionDuration = 0;
        public float m_SlowMotionScale = 0.5f;

        /// <summary>
        /// The base version ignores the combo index; SweepAttackVO overrides it to return a
        /// per-combo cooldown.
        /// </summary>
        virtual public float GetThornCoolDownTime(int currentCombo = 0)
        {
            return ThornCooldownTime;
        }

        virtual public bool GetShowDamageText()
        {
            return m_ShowDamageText;
        }

        /// <summary>
        /// These return the raw fields, but overrides such as the break attack's add bonuses on
        /// top, so callers should read the getters rather than the fields.
        /// </summary>
        virtual public float GetCriticalProbability()
        {
            return m_CriticalProbability;
        }

        virtual public float GetCriticalDamageRatio()
        {
            return m_CriticalDamageRatio;
        }

        virtual public float GetBaseDamage()
        {
            return m_BaseDamage;
        }

        virtual public float GetRatioDamage()
        {
            return m_RatioDamage;
        }

        virtual protected void OnEditorDraw()
        {

        }

        /// <summary>
        /// Unity calls this in the editor to draw gizmos; the enabled check stops disabled attack
        /// components from drawing their areas.
        /// </summary>
        void OnDrawGizmos()
        {
            if (this.enabled)
            {
                OnEditorDraw();
            }
        }
    }
}
