/*
 * A weighted motive graph. Each MotiveNode holds factors, and each factor pairs an input with an
 * evaluator and an influence weight. Connect rescales the weights once so they sum to 1.
 * OnEvaluate then sums evaluator(input) times weight, so factors must be added before Connect.
 * MotiveMap is a process-wide registry keyed by node id. Nodes add themselves to it and find each
 * other through it, including nodes used as inputs to other nodes' factors.
 */
using System.Collections.Generic;

using FendaTix;

namespace DataSim
{
    public class MotiveNode : EvaluatableNode
    {
        /// <summary>
        /// One term of a node's value: m_Evaluator is applied to m_Input's current value and scaled
        /// by m_Influence.
        /// </summary>
        public class Factor
        {
            public IEvaluator m_Evaluator;
            public IEvaluatable m_Input;
            public float m_Influence;
            public Factor (IEvaluator eval, IEvaluatable input, float fac)
            {
                m_Evaluator = eval;
                m_Input = input;
                m_Influence = fac;
            }
        }

        public readonly int m_Id;

        protected List<Factor> m_Factors = new List<Factor>();

        public IPlayer m_Player;
        private bool m_Inited = false;

        public MotiveNode(int id, IPlayer player)
        {
            m_Id = id;
            m_Player = player;
        }

        public override void Connect()
        {
            // Only the first call normalizes; later calls return at once, so the weights are not
            // divided again.
            if (m_Inited)
            {
                return ;
            }
            // Example: weights 2, 1, 1 sum to 4 and become 0.5, 0.25, 0.25. With no factors, both
            // loops do nothing.
            float totalInfluence = 0;
            for (int i = 0; i < m_Factors.Count; ++ i)
            {
                totalInfluence += m_Factors[i].m_Influence;
            }
            for (int i = 0; i < m_Factors.Count; ++ i)
            {
                m_Factors[i].m_Influence /= totalInfluence;
            }
            m_Inited = true;
        }

        protected override float OnEvaluate ()
        {
            float res = 0;
            string toLog = string.Empty;
            for (int i = 0; i < m_Factors.Count; ++i)
            {
                float input = m_Factors[i].m_Input.Evaluate();
                
                // The input is evaluated fresh on every call, so a node used as an input
                // contributes its current value.
                float factorEvaluated = m_Factors[i].m_Evaluator.Evaluate(input);

                float factor = factorEvaluated * m_Factors[i].m_Influence;

                if (GetType() == typeof(BattleMotiveNode))
                {
                    toLog += m_Id + " : " + i + " : " + factorEvaluated + "\n";
                }

                res += factor;
            }
            if (GetType() == typeof(BattleMotiveNode))
            {
                toLog += "total " + res.ToString() + "\n";
            }
            return res;
        }

        public void AddFactor(IEvaluator eval, IEvaluatable input, float fac)
        {
            m_Factors.Add(new Factor(eval, input, fac));
        }
    }

    public class MotiveMap
    {
        /// <summary>
        /// Fixed ids for the upgrade motive nodes; UpgradeMotiveNode and EntityMotiveNode look
        /// nodes up by these ids.
        /// </summary>
        public const int LevelUpMotiveId = 101;
        public const int StarUpMotiveId = 102;
        public const int Equip0UpMotiveId = 103;
        public const int Equip1UpMotiveId = 104;
        public const int Equip2UpMotiveId = 105;
        public const int Equip3UpMotiveId = 106;
        public const int Equip4UpMotiveId = 107;

        private MotiveMap() { }
        private static readonly MotiveMap instance = new MotiveMap();
        public static MotiveMap Ins
        {
            get { return instance; }
        }

        private Dictionary<int, MotiveNode> Motives = new Dictionary<int, MotiveNode>();

        /// <summary>
        /// Returns false and keeps the existing node when the id is already present, so the first
        /// registration wins.
        /// </summary>
        public bool AddMotive(MotiveNode node)
        {
            if (Motives.ContainsKey(node.m_Id))
            {
                Debuger.LogWarning(string.Format("Game data({0}) already added to map, ignored", node.m_Id));
                return false;
            }
            Motives.Add(node.m_Id, node);
            return true;
        }

        public MotiveNode GetData(int id)
        {
            MotiveNode node = null;
            // Leaves node null when the id is absent, so callers get null rather than an
            // exception.
            Motives.TryGetValue(id, out node);
            return node;
        }

        public T GetData<T>(int id) where T : MotiveNode
        {
            // Also returns null when the node exists but is not of type T.
            return GetData(id) as T;
        }
    }
}
