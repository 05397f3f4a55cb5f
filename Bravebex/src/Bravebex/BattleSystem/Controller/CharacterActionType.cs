/*
 * Lists the actions a battle character can take: respawning, running, attacking, poking and the
 * duel steps.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Controller
{
    public enum CharacterActionType
    {
        Action_Respawn,
        Action_Run,
        Action_Attack,
        Action_Separate_Duel,
        Action_Duel,
        Action_Duel_Abort,
        Action_Poke,
    }
}
