/*
 * Groups several network operations into one composite that is executed, updated, reset and
 * queried as a single operation, and defines three fixed groups of data syncs. QsNetGroupOperation
 * forwards Execute, Update and Reset to each child in list order. It reports the highest-ranked
 * child state from a priority table and builds one error from the first failing child. Execute
 * first calls CanExecute, which replaces the stored error and requires a logged-in player;
 * subclasses add their own gate or a step before the children run. SyncDailyData, SyncAllData and
 * CheckAllData differ in which children they hold, the flag passed to each child, and those extra
 * steps.
 */
using UnityEngine;
using System.Collections.Generic;
using TinyJSON;
using FendaTix;
using IxvaZo;

namespace IxvaZo
{
    public class QsNetOpHelper
    {
        /// <summary>
        /// Composite operation: the children live in subOps, and _ErrCode is the group's own error,
        /// which Result fills in from the children and which CanExecute and Reset replace with a
        /// fresh object.
        /// </summary>
        public class QsNetGroupOperation : IOperation
        {
            protected List<IOperation> subOps = new List<IOperation>();
            protected bool opFired;
            protected QsError _ErrCode = new QsError();

            /// <summary>
            /// Ranks child states; the group reports the highest-ranked state found among its
            /// children. UnFired ranks highest, so a single child that has not fired keeps the
            /// whole group UnFired.
            /// </summary>
            private static Dictionary<OpState, int> StatePriority = new Dictionary<OpState, int>
        {
            { OpState.Fail, 2 },
            { OpState.Success, 1 },
            { OpState.Timeout, 3 },
            { OpState.Transfer, 4 },
            { OpState.UnFired, 5 },
        };

            public virtual OpState State
            {
                get
                {
                    // Starts from Success (rank 1), so an empty group reports Success. Example:
                    // children Success, Fail, Timeout move the result to Fail (2), then Timeout
                    // (3), and Timeout is returned.
                    OpState state = OpState.Success;
                    foreach (var op in subOps)
                    {
                        if (StatePriority[op.State] > StatePriority[state])
                        {
                            state = op.State;
                        }
                    }
                    return state;
                }
            }
            /// <summary>
            /// System errors take priority over logic errors, and the first child in list order
            /// gives the code. _ErrCode is not cleared here, so once an error is set it stays until
            /// Reset or the next CanExecute.
            /// </summary>
            public virtual QsError Result
            {
                get
                {
                    foreach (var op in subOps)
                    {
                        if (op.Result.IsSystemError)
                        {
                            _ErrCode.SetError(op.Result.eCode, op.Result.iCode, op.Result.pCode);
                            break; // once find an error code, break out
                        }
                    }

                    // The logic-error pass runs only while the stored error is still clear. So an
                    // error already set by CanExecute, such as the login error, blocks child logic
                    // errors, though a child system error found in the first pass still overwrites
                    // it.
                    if (_ErrCode.IsAllRight)
                    {
                        foreach (var op in subOps)
                        {
                            if (op.Result.IsLogicError)
                            {
                                _ErrCode.SetError(op.Result.eCode, op.Result.iCode, op.Result.pCode);
                                break; // once find an error code, break out
                            }
                        }
                    }

                    return _ErrCode;
                }
            }

            /// <summary>
            /// True only when every child reports done; an empty group counts as done at once.
            /// </summary>
            public virtual bool IsDone()
            {
                foreach (var op in subOps)
                {
                    if (!op.IsDone())
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Gate used by Execute; returns true only when no error was recorded. SyncDailyData
            /// calls this base version after its own time check.
            /// </summary>
            public virtual bool CanExecute()
            {
                _ErrCode = new QsError();
                if (!Player.Ins.IsLoggedIn)
                {
                    // Error 15 is set when not logged in. It is cleared on the next check, so the
                    // group runs once the player is logged in.
                    _ErrCode.SetError(ECode.NOT_LOGGEDIN);
                }
                return _ErrCode.IsAllRight;
            }

            public virtual void Execute()
            {
                // When the gate fails no child is executed, so the children keep whatever state
                // they had and State keeps reflecting them.
                if (!CanExecute())
                    return;

                // Children are executed one after another in the order they were added to subOps.
                foreach (var op in subOps)
                {
                    op.Execute();
                }
            }

            public virtual void Update()
            {
                // Update reaches every child whatever its state, including children that are
                // already done or were never fired.
                foreach (var op in subOps)
                {
                    op.Update();
                }
            }

            public virtual void Reset()
            {
                // Clears the group's own error as well as resetting each child, so after Reset the
                // group reports an error again only when a child or CanExecute sets one.
                _ErrCode = new QsError();
                foreach (var op in subOps)
                {
                    op.Reset();
                }
            }
        }

        /// <summary>
        /// Daily refresh group: six syncs built with false, run only once the server time has
        /// reached the player's daily refresh time.
        /// </summary>
        public class SyncDailyData : QsNetGroupOperation
        {
            public SyncDailyData()
            {
                subOps.Add(new Player.SyncData(false));
                subOps.Add(new TaskHub.SyncData(false));
                subOps.Add(new MailHub.SyncData(false));
                subOps.Add(new Statistics.SyncData(false));
                subOps.Add(new TradeHub.SyncData(false));
                subOps.Add(new OpSyncActivityProgress(false));
            }

            public override bool CanExecute()
            {
                // Skips the daily sync until the server time reaches the next daily refresh. Error
                // 3 is cleared by the check that follows it, so the sync runs once that time comes.
                if (QsTimeUtil.ServerTimeStamp < Player.Ins.DailyRefreshTime)
                {
                    // Result returns the same _ErrCode object, so this sets the group's stored
                    // error directly.
                    this.Result.SetError(ECode.NO_QUALIFICATION);
                    return false;
                }

                return base.CanExecute();
            }
        }

        /// <summary>
        /// Full resync group: fifteen syncs built with false.
        /// </summary>
        public class SyncAllData : QsNetGroupOperation
        {
            public SyncAllData()
            {
                subOps.Add(new Player.SyncData(false));
                subOps.Add(new KnightData.SyncData(false));
                subOps.Add(new PetData.SyncData(false));
                subOps.Add(new AssetHub.CountablePropSyncData(false));
                subOps.Add(new AssetHub.EquipSyncData(false));
                subOps.Add(new TaskHub.SyncData(false));
                subOps.Add(new GiftDataHub.SyncData(false));
                subOps.Add(new OpBattleSync(false));
                subOps.Add(new IxvaZo.Statistics.SyncData(false));
                subOps.Add(new OpRankSync(false));

                subOps.Add(new IxvaZo.MailHub.SyncData(false));
                subOps.Add(new IxvaZo.BroadcastHub.SyncData(false));
                subOps.Add(new IxvaZo.PvpData.SyncRecords(false));
                subOps.Add(new TradeHub.SyncData(false));
                subOps.Add(new OpSyncActivityProgress(false));
            }

            public override void Execute()
            {
                // Player data is reset before base.Execute makes its login check, so the reset
                // happens even when the group then declines to run its children.
                Player.Ins.ResetAllData(false);
                base.Execute();
            }
        }

        /// <summary>
        /// Check group: thirteen syncs built with true. Unlike SyncAllData it includes a friend
        /// sync, leaves out the mail, PvP record and trade syncs, and does not reset player data
        /// first.
        /// </summary>
        public class CheckAllData : QsNetGroupOperation
        {
            public CheckAllData()
            {
                subOps.Add(new Player.SyncData(true));
                subOps.Add(new KnightData.SyncData(true));
                subOps.Add(new PetData.SyncData(true));
                subOps.Add(new AssetHub.CountablePropSyncData(true));
                subOps.Add(new AssetHub.EquipSyncData(true));
                subOps.Add(new TaskHub.SyncData(true));
                subOps.Add(new GiftDataHub.SyncData(true));
                subOps.Add(new OpBattleSync(true));
                subOps.Add(new Statistics.SyncData(true));
                subOps.Add(new OpFriendSync(true));
                subOps.Add(new OpRankSync(true));
                subOps.Add(new IxvaZo.BroadcastHub.SyncData(true));
                subOps.Add(new OpSyncActivityProgress(true));
            }
        }
    }
}
