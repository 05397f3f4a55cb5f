/*
 * EntityMotiveNode gives an item id a value only when the active knight's star-up or level-up cost
 * uses that item and the player holds too few of it. That value is borrowed from the matching
 * upgrade node's evaluation. UpgradeMotiveNode gives each upgrade id a constant motive. It adds
 * extra motive from how often the pending fields have been failed, read through
 * BattleMotiveNode.GetNumContinuousFailed. Both kinds of node register themselves in MotiveMap on
 * construction.
 */
using IxvaZo;
using FendaTix;

namespace DataSim
{
    public class EntityMotiveNode : MotiveNode
    {
        public EntityMotiveNode(int qsId, IPlayer player)
            : base(qsId, player)
        {
            MotiveMap.Ins.AddMotive(this);
        }

        public override void Connect()
        {
            base.Connect();
        }

        /// <summary>
        /// This replaces the factor sum entirely, so any factors added to an entity node do not
        /// affect its value.
        /// </summary>
        protected override float OnEvaluate()
        {
            float res = 0f;
            KnightData curKnight = Player.Ins.Asset.ActiveKnight;
            // The star-up check tests the star-up cost item count, matching the star-up cost
            // id.
            if (m_Id == curKnight.StarUpCostId && ! Player.Ins.Asset.Exist(curKnight.StarUpCostId, curKnight.StarUpCostCnt))
            {
                // Looks up the star-up upgrade node by its fixed id and scales its current value
                // by the configured source factor. GetData<T> gives null if no node of that type
                // is registered under the id.
                res += MotiveMap.Ins.GetData<UpgradeMotiveNode>(MotiveMap.StarUpMotiveId).Evaluate() * m_Player.GetEntityMotiveConf().m_StarUpSourceFactor;
            }
            // This check is independent of the star-up one. An item that is the cost for both
            // upgrades and is short for both adds both contributions.
            if (m_Id == curKnight.LevelUpCostId && ! Player.Ins.Asset.Exist(curKnight.LevelUpCostId, curKnight.LevelUpCostCnt))
            {
                res += MotiveMap.Ins.GetData<UpgradeMotiveNode>(MotiveMap.LevelUpMotiveId).Evaluate() * m_Player.GetEntityMotiveConf().m_LevelUpSourceFactor;
            }
            
            return res;
        }
    }

    public class UpgradeMotiveNode : MotiveNode
    {
        public UpgradeMotiveNode(int qsId, IPlayer player)
            : base(qsId, player)
        {
            // Id 101 selects the level-up motive and id 102 the star-up motive; every other id
            // falls through to the equip motive.
            IEvaluatable motive = null;
            if (qsId == MotiveMap.LevelUpMotiveId)
            {
                motive = new ConstEvaluatable(player.GetUpgradeMotiveConf().m_LevelUpMotive);
            }
            else if (qsId == MotiveMap.StarUpMotiveId)
            {
                motive = new ConstEvaluatable(player.GetUpgradeMotiveConf().m_StarUpMotive);
            }
            else
            {
                // equip
                motive = new ConstEvaluatable(player.GetUpgradeMotiveConf().m_EquipUpMotive);
            }
            
            IEvaluator eval = new IdentityEvaluator();
            // The weight comes from m_StarUpMotive whatever the id. It is also added to
            // m_Usedfactor, which scales the pending-field terms in OnEvaluate.
            float factor = player.GetUpgradeMotiveConf().m_StarUpMotive;
            m_Usedfactor += factor;
            AddFactor(eval, motive, factor);

            m_UpgradeOnContinuousFail = player.GetBattleMotiveConf().m_UpgradeOnContiousPendingFail;

            MotiveMap.Ins.AddMotive(this);
        }

        public override void Connect()
        {
            base.Connect();
        }

        private IEvaluator m_UpgradeOnContinuousFail;
        private float m_Usedfactor = 0;

        protected override float OnEvaluate()
        {
            // Starts from the weighted constant factor. After Connect, the single factor's weight
            // is normalized to 1 when nonzero.
            float res = base.OnEvaluate();

            // Divides each of the two pending-field terms by 2. Example: the evaluator returns 0.8
            // and m_Usedfactor is 0.4, giving 0.8 * 0.6 / 2 = 0.24 per field.
            float packageFactor = 2.0f;

            BattleField curField = BattleUtilities.GetPendingField(100001);
            // A null field means nothing is pending for that argument, so that term is skipped.
            if (curField != null)
            {
                BattleMotiveNode fd = MotiveMap.Ins.GetData<BattleMotiveNode>(curField.ProtoID);
                res += m_UpgradeOnContinuousFail.Evaluate(fd.GetNumContinuousFailed()) * (1-m_Usedfactor) / packageFactor;
            }
            // the second one

            curField = BattleUtilities.GetPendingField(100002);
            if (curField != null)
            {
                BattleMotiveNode fd = MotiveMap.Ins.GetData<BattleMotiveNode>(curField.ProtoID);
                res += m_UpgradeOnContinuousFail.Evaluate(fd.GetNumContinuousFailed()) * (1 - m_Usedfactor) / packageFactor;
            }
            return res;
        }
    }
}
