/*
 * A parry attack that locks its targets once at start, then lives for one second after its damage
 * delay before despawning. Animation events routed to it make the locked PKBossAIMO targets escape
 * or take damage. The hit effect plays at the average damage centre of all locked targets. When
 * the attack ends, every locked target is told that it finished.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Model
{
    public class ParryAttackMO : BreakAttackMO
    {
        [System.NonSerialized]
        private Bravebex.BattleSystem.Data.ParryAttackVO vo;
        
        System.Collections.Generic.List<Model.SkillCasterMO> lst;

        float timeLine = 1;

        protected override void OnStart ()
        {
            base.OnStart ();
            // The ParryAttackVO component becomes the ValueObject after base.OnStart.
            vo = GetComponent<Bravebex.BattleSystem.Data.ParryAttackVO> ();
            this.ValueObject = vo;
            
            // Targets are locked once, and the later repel, damage and end calls all use this
            // list.
            lst = LockTarget ();

            ATrace.Log ("ParryAttackMO: + OnStart: lst = " + lst.Count, "Host");

            timeLine = 1.0f;
        }
        
        protected override void OnUpdate ()
        {
            this.UpdateBaseData ();
        }

        protected void UpdateBaseData ()
        {
            if (vo.m_FollowCaster && vo.m_Caster != null) {
                transform.position = vo.m_Caster.transform.position;
            }

            // The one-second countdown begins only after the damage delay. With a delay of 0.2 s,
            // the attack despawns about 1.2 s after it starts.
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
        }

        public override void TriggerDamageCal ()
        {
            int count = 0;
            Vector3 effectPos = Vector3.zero;
            // Only PKBossAIMO targets take damage, but every locked target contributes to the
            // effect position.
            for (int i = 0; i < lst.Count; i++) {
                Bravebex.BattleSystem.Model.AI.PKBossAIMO pk = lst [i] as Bravebex.BattleSystem.Model.AI.PKBossAIMO;
                if (pk != null) {
                    pk.OnDamage (this);
                }
                
                effectPos += lst [i].GetDamageEffectCenter ();
                count ++;
            }

            // Checking for a non-empty list avoids dividing by zero. For example, two targets with
            // centres at x 2 and x 4 give an effect at about x 3, before the random spread each
            // centre adds.
            if (lst.Count > 0) {
                vo.IncreaseAngle ();

                effectPos /= (float)count;
                vo.PlayHitVisualEffect (m_CurrentCombo, effectPos);
            }
        }
    }
}
