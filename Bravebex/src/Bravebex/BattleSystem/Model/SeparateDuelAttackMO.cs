/*
 * A duel variant of the parry attack. It reads a ParryAttackVO, runs OnSkillStart itself, locks
 * its targets once, and despawns one second after its damage delay has passed. Repel events make
 * the locked PKBossAIMO targets escape and also reset the host's target position through the PvP
 * scene manager. Damage events hurt the locked PKBossAIMO targets and play the hit effect at their
 * averaged centre.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Model
{
    public class SeparateDuelAttackMO : BreakAttackMO
    {
        [System.NonSerialized]
        private Bravebex.BattleSystem.Data.ParryAttackVO vo;

        System.Collections.Generic.List<Model.SkillCasterMO> lst;

        float timeLine = 1;
        protected override void OnStart ()
        {
            vo = GetComponent<Bravebex.BattleSystem.Data.ParryAttackVO> ();
            this.ValueObject = vo;
            // OnSkillStart is called directly here, before targets are locked.
            this.OnSkillStart ();

            lst = LockTarget ();
            timeLine = 1.0f;
        }
        
        protected override void OnUpdate ()
        {
            if (vo.m_FollowCaster && vo.m_Caster != null) {
                transform.position = vo.m_Caster.transform.position;
            }
            
            // Nothing counts down until the damage delay has elapsed since m_StartTime.
            if (Time.time - m_StartTime < m_DamageDelay) {
                return;
            }
            
            timeLine -= Time.deltaTime;
            if (timeLine < 0) {
                poolable.DeSpawn ();
            }
        }
        
        protected override void OnEnd ()
        {
            // Every locked target is told that the attack ended before the base end logic runs.
            for (int i = 0; i < lst.Count; i ++) {
                lst [i].OnAttackEnd (this);
            }
            
            base.OnEnd ();
            
        }
        
        public override void TriggerDoRepelAction ()
        {
            for (int i = 0; i < lst.Count; i ++) {
                Bravebex.BattleSystem.Model.AI.PKBossAIMO pk = lst [i] as Bravebex.BattleSystem.Model.AI.PKBossAIMO;
                if (pk != null) {
                    pk.DoRepelEscape ();
                }
            }

            // This requires the current scene manager to be a SceneManagerPvP; otherwise pvpMgr is
            // null and the next call throws.
            var pvpMgr = SceneManager.Instance as SceneManagerPvP;
            pvpMgr.ResetHostCharacterTargetPos();
        }
        
        public override void TriggerDamageCal ()
        {
            int count = 0;
            Vector3 effectPos = Vector3.zero;
            for (int i = 0; i < lst.Count; i++) {
                Bravebex.BattleSystem.Model.AI.PKBossAIMO pk = lst [i] as Bravebex.BattleSystem.Model.AI.PKBossAIMO;
                if (pk != null) {
                    pk.OnDamage (this);
                }
                
                effectPos += lst [i].GetDamageEffectCenter ();
                count++;
            }
            
            // The centres are averaged only when targets exist, so an empty list plays no effect
            // and never divides by zero.
            if (lst.Count > 0) {
                vo.IncreaseAngle ();
                
                effectPos /= (float)count;
                vo.PlayHitVisualEffect (m_CurrentCombo, effectPos);
            }
        }
    }
}
