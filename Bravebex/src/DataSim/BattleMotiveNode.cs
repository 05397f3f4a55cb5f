/*
 * A motive node for one battle field that weighs three factors. The first is a pass factor that is
 * zero once the field has been passed and otherwise depends on the play count. The second is a
 * matching perfect factor that is zero once the field has been perfected. The third is a fun
 * factor on a constant input. The constructor builds these factors and registers the node in
 * MotiveMap. Connect then appends one factor per drop item, pointing at that item's registered
 * node.
 */
using FendaTix;

namespace DataSim
{
    public class BattleMotiveNode : MotiveNode
    {
        public int m_NumPlayed = 0;
        public int m_NumPassed = 0;
        public int m_NumPerfect = 0;

        public BattleMotiveNode(int fId, IPlayer player)
            : base(fId, player)
        {
            m_NumPlayed = 0;
            m_NumPassed = 0;
            m_NumPerfect = 0;
            // try to pass it, per play per time if not passed
            IEvaluatable motiveIfOk = new BranchEvaluatable(
                new BoolEvaluatable(Passed),
                new ConstEvaluatable(0),
                new ProxyEvaluatable(
                    new FloatEvaluatable(GetNumPlayed),
                    player.GetBattleMotiveConf().m_PassTendOnContinuousFail
                )
            );

            // Weight for the pass factor; MotiveNode.Connect scales the constructor's weights so
            // they sum to 1.
            IEvaluator passFactor = new IdentityEvaluator();
            float passMotive = player.GetBattleMotiveConf().m_PassFactor;
            AddFactor(passFactor, motiveIfOk, passMotive);

            // try to get all stars, start play only when you have passed it
            IEvaluator eval = new IdentityEvaluator();

            // Same shape as the pass factor, but it branches on Perfected, so it stays nonzero
            // after a pass until a perfect run is recorded.
            IEvaluatable botIfPassedMotive = new BranchEvaluatable(
                new BoolEvaluatable(Perfected),
                new ConstEvaluatable(0),
                new ProxyEvaluatable(
                    new FloatEvaluatable(GetNumPlayed),
                    player.GetBattleMotiveConf().m_PassTendOnContinuousFail
                )
            );

            float campainMotive = player.GetBattleMotiveConf().m_PerfectFactor;
            AddFactor(eval, botIfPassedMotive, campainMotive);

            // battle play fun
            IEvaluator funny = player.GetBattleMotiveConf().m_FunnyOnRepeativePlay;
            // With a constant input of 1, this factor's value is whatever m_FunnyOnRepeativePlay
            // returns for 1, times its weight.
            IEvaluatable costomer = new ConstEvaluatable(1.0f);

            float bFunnyFactor = player.GetBattleMotiveConf().m_BattleFunnyFactor;

            AddFactor(funny, costomer, bFunnyFactor);

            // If a node with this id is already registered, MotiveMap keeps the old one and logs a
            // warning.
            MotiveMap.Ins.AddMotive(this);
        }

        public override void Connect()
        {
            // The base call runs before the drop factors are appended.
            base.Connect();
            // node factors acquired by FieldNode
            BattleField bttField = ModelHub.Ins.GetModel<BattleField>(m_Id);
            foreach (int dropId in bttField.DropList)
            {
                IdentityEvaluator itEval = new IdentityEvaluator();
                MotiveNode node = MotiveMap.Ins.GetData(dropId);
                // The drop weight is split evenly across drops: m_DropFactor 0.3 with 3 drops
                // gives 0.1 per drop. With an empty DropList the loop never runs, so there is no
                // division by zero.
                float factor = m_Player.GetBattleMotiveConf().m_DropFactor / (bttField.DropList.Length);
                AddFactor(itEval, node, factor);
            }
        }

        private bool Passed() { return m_NumPassed > 0; }

        private bool Perfected(){ return m_NumPerfect > 0; }

        /// <summary>
        /// Counts every play as a failure while the field has never been passed: 4 plays and 0
        /// passes gives 4, and any pass gives 0. UpgradeMotiveNode reads this for pending fields.
        /// </summary>
        public float GetNumContinuousFailed() 
        {
            if (m_NumPassed == 0)
            {
                return m_NumPlayed;
            }
            return 0; 
        }

        public float GetNumPlayed() { return m_NumPlayed; }
    }
}
