/*
 * Describes a simulated player: its type, its battle simulator, the next action to take, and three
 * motive configs for battle, entity and upgrade choices. PlayerState can be read and set to mark
 * whether the player is playing, while NumBattlePlayed and ControlSkill are read-only. PlayBattle
 * takes a simulator result for a field id.
 */
using UnityEngine;

namespace DataSim
{
    public interface IPlayer
    {
        PlayerType GetPlayerType();

        void Init();

        IBattleSimulator GetBattleSimulator();

        IPlayerAction GetNextAction();

        BattleMotiveConf GetBattleMotiveConf();

        EntityMotiveConf GetEntityMotiveConf();

        UpgradeMotiveConf GetUpgradeMotiveConf();

        PlayerState PlayerState
        {
            get;
            set;
        }

        int NumBattlePlayed
        {
            get;
        }

        float ControlSkill
        {
            get;
        }

        /// <summary>
        /// In game play stats
        /// </summary>
        /// <param name="fieldId">Field identifier.</param>
        /// <param name="res">Res.</param>
        void PlayBattle(int fieldId, BattleSimResult res);
    }

    public enum PlayerState
    {
        Playing,
        NotPlaying
    }

    public enum PlayerType
    {
        Player,
        Cheat,
        Attack,
        Stupid,
        Normal
    }
}
