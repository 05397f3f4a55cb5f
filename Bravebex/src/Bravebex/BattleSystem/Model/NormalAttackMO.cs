/*
 * A melee attack that, on its first update after start, gathers every FastBody in its attack area
 * on the caster's target layer. It applies the attack to the living casters among them, stopping
 * after the first one unless multi-hit is set. InRange measures the same area around a prospective
 * caster, and the editor draws the area as a yellow box.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Model
{
    public class NormalAttackMO : SkillAttackMO
    {
        [System.NonSerialized]
        [HideInInspector]
        public Bravebex.BattleSystem.Data.NormalAttackVO vo;

        bool m_HitTested;
        
        PSController m_StartPS = new PSController ();

        protected override void OnAwake ()
        {
            base.OnAwake ();
            
            m_StartPS.Initialize (gameObject);
        }
        
        protected override void OnStart ()
        {
            // This is reset on each start, so a pooled attack tests for hits again after reuse.
            m_HitTested = false;

            base.OnStart ();
            vo = ValueObject as Bravebex.BattleSystem.Data.NormalAttackVO;
        }
        
        public override void PlayEffect (int combo)
        {
            m_StartPS.Play ();
            vo.m_BindEffect.SetActive(true);
        }

        protected override void OnUpdate ()
        {
            if (!m_HitTested) {
                var bounds = Utilities.TransformBounds (this.transform, vo.m_AttackArea);
                // Results go into the shared Utilities.CachedFastbodies buffer. count is the
                // number of entries this call filled, so only that many are read.
                int count = FastPhysics.Instance.OverlapAreaNonAlloc (bounds.min, bounds.max, Utilities.CachedFastbodies, vo.m_Caster.m_TargetLayer);
                for (int i = 0; i < count; i ++) {
                    FastBody fastbody = Utilities.CachedFastbodies [i];

                    SkillCasterMO caster = fastbody.GetComponent<SkillCasterMO> ();
                    
                    
                    if (caster.IsAlived ()) {
                        caster.OnGetAttack (this);
                        
                        // Without multi-hit, only the first living body in buffer order is hit.
                        if (!vo.m_MultiHit)
                            break;
                    }
                }
                
                // Set after one pass, so the area is tested only on the first update.
                m_HitTested = true;
            }

            base.OnUpdate ();
        }
        
        public override bool InRange (SkillCasterMO caster, out SkillAttackMO.PositionSide relativePos)
        {   
            // InRange can be called before OnStart assigns vo, so the value object is fetched from
            // the component here.
            if (vo == null) {
                vo = GetComponent<Bravebex.BattleSystem.Data.NormalAttackVO> ();
            }
            
            // The area is placed on the caster's transform, not on this attack's transform.
            var bounds = Utilities.TransformBounds (caster.transform, vo.m_AttackArea);
            return SkillAttackMO.InSkillCasterRange (caster, bounds, out relativePos);
        }

        protected override void OnEditorDraw ()
        {
            // Reads the component directly because vo is not serialized and is unset in edit mode.
            var vo = GetComponent<Bravebex.BattleSystem.Data.NormalAttackVO> ();
            
            Gizmos.color = Color.yellow;
            var bounds = Utilities.TransformBounds (this.transform, vo.m_AttackArea);
            Gizmos.DrawWireCube (bounds.center, bounds.size);
            
            base.OnEditorDraw ();
        }
    }
}
