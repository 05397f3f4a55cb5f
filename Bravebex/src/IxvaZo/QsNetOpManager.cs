/*
 * Tracks request and response network operations from firing to completion. A QsNetOperation
 * subclass calls Execute, which checks login and busy state, records the start time and registers
 * itself with the QsNetOpManager singleton and the NetManager handler list. It then sends the
 * request pack built by PrepareRequest. HandleNetPack later matches the reply by command id,
 * unregisters the operation and moves it to Success or Fail. Meanwhile QsNetOpManager.Update calls
 * each active operation's Update every frame, so one left in Transfer past its timeout is failed
 * as a timeout. Removals from the manager are deferred to its next Update, so an operation can
 * finish itself while the manager is iterating.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace IxvaZo
{
    public class QsNetOperation : INetHandle, IOperation
    {
        public QsNetOperation()
        {
        }

        public int debugView_OpState
        {
            get { return (int)_OpState; }
        }

        /// <summary>
        /// Returns a constant false, so Execute and Update always take the real network branch and
        /// the mock branches do not run.
        /// </summary>
        protected bool IsMocking
        {
            get { return false; }
        }

        public int ModID
        {
            get { return _ModID; }
        }

        public int ReqID
        {
            get { return _ReqID; }
        }

        public int RspID
        {
            get { return _RspID; }
        }

        public float TimeOut
        {
            get { return _TimeOut; }
        }

        public float StartTime
        {
            get { return _StartTime; }
        }

        public float EndTime
        {
            get { return _EndTime; }
        }

        public bool Idempotent
        {
            get { return _Idempotent; }
        }

        public virtual QsError Result
        {
            get { return _ErrCode; }
        }

        public virtual OpState State
        {
            get { return _OpState; }
        }

        /// <summary>
        /// Assigned on first read and kept for the life of the instance; Reset does not clear it,
        /// so re-executing the same operation sends the same packNo. Idempotent operations all
        /// share the fixed id 30. Other operations take the next value of the static counter, which
        /// is shared by every instance: the first gets 1001, the next 1002, and so on.
        /// </summary>
        protected int UniqueOperationId
        {
            get
            {
                if (_UniqueOperationId == -1)
                {
                    if (Idempotent)
                    {
                        _UniqueOperationId = 30;
                    }
                    else
                    {
                        _UniqueOperationId = OperationCounter++;
                    }
                }
                return _UniqueOperationId;
            }
            set { _UniqueOperationId = value; }
        }

        //operation state: unknown_start -> transfer_start -> state_fail/state_success/state_timeout
        public virtual bool IsDone()
        {
            // Success, Fail and Timeout all count as done; only a never-fired or in-flight
            // operation is not.
            if( _OpState == OpState.UnFired || _OpState == OpState.Transfer )
            {
                return false;
            }
            return true;
        }

        //try execute operation, no insist version
        public virtual bool CanExecute()
        {
            // Both checks run, and each records its error in _ErrCode; the return value is
            // whatever _ErrCode reports after both.
            if(!Player.Ins.IsLoggedIn)
            {
                _ErrCode.SetError(QsError.NotLoggedIn);
            }

            if (_OpState == OpState.Transfer)
            {
                _ErrCode.SetError(QsError.Busy);
            }
            return _ErrCode.IsAllRight;
        }

        public virtual void Execute()
        {
            // This check comes before CanExecute because CanExecute would otherwise mark the
            // in-flight operation as Fail and call OnFailed while its request is still
            // outstanding.
            if (_OpState == OpState.Transfer)
            {
                Debuger.LogWarning(string.Format("Net operation({0}:{1}:{2}) is still in transfer", _ModID, _ReqID, _RspID));
                return;
            }

            if (!CanExecute())
            {
                _OpState = OpState.Fail;
                OnFailed();
                return;
            }
                
            // The start time must be stored before the state becomes Transfer, because Update
            // measures the timeout from it as soon as the manager sees the operation.
            _StartTime = UnityEngine.Time.realtimeSinceStartup;
            _OpState = OpState.Transfer;

            // The operation is added to the manager before the send, so the per-frame timeout
            // check covers it even if the send never produces a reply.
            QsNetOpManager.Ins.AddOp(this);

            if( !IsMocking )
            {
                INetOperator op = NetManager.Instance();
                // The operation registers as a handler before sending, so a reply cannot arrive
                // before HandleNetPack is listening.
                op.RegisterHandle(this);
                BasePack pack = PrepareRequest();
                op.SendPack(pack);
            }
            else if(MockSimulateDelay)
            {
                //distribute fraction to logarithmic function base 10 
                float fraction = Mathf.Log10(UnityEngine.Random.Range(1, 10));
                //convert to monotonous decreasing function
                fraction = 1.0f - fraction;

                // -bound the max and min response time
                float upperBound = Mathf.Min(MockMaxResponseTime, TimeOut);
                // With the defaults (min 0, max 0.1, timeout 10) the bounds are 0 and 0.1.
                // Random.Range with int arguments yields 1 to 9, so a roll of 1 gives fraction 1
                // and a 0.1 s delay, while a roll of 9 gives about 0.046 and a delay of about
                // 0.0046 s.
                float lowerBound = Mathf.Min(MockMinResponseTime, upperBound);
                MockResponseTime = lowerBound + (upperBound - lowerBound) * fraction;
                MockRequest();
            }
            else
            {
                MockExecutationDone();
            }
        }

        public virtual void Update()
        {
            // Update does nothing outside Transfer, so an operation that has finished but is not
            // yet removed from the manager's list is harmless.
            if (State != OpState.Transfer){
                return;
            }

            if( IsMocking )
            {
                if ((UnityEngine.Time.realtimeSinceStartup) > (StartTime + MockResponseTime))
                {
                    MockExecutationDone();
                }
            }
            else
            {
                // With the default 10 s timeout and a start at 100.0 s, the operation times out on
                // the first frame after realtime passes 110.0 s.
                if ((UnityEngine.Time.realtimeSinceStartup) > (StartTime + TimeOut))
                {
                    OnTimeOut();
                    return;
                }
            }
        }

        public virtual void Reset()
        {
            _OpState = OpState.UnFired;
            _ErrCode.SetError(QsError.NoError);
            // The removal only takes effect on the manager's next Update; calling Execute again
            // before then cancels the removal in AddOp.
            QsNetOpManager.Ins.RemoveOp(this);
        }

        /// <summary>
        /// The pack class is looked up from the (ModID, ReqID) pair and created by reflection, so a
        /// subclass must set both ids before Execute. Overrides can call this base version and then
        /// fill in their own request fields.
        /// </summary>
        protected virtual ReqPack PrepareRequest()
        {
            INetOperator op = NetManager.Instance();
            Type type = op.GetPackType(_ModID, _ReqID);
            ReqPack pack = Activator.CreateInstance(type) as ReqPack;
            pack.playerID = Player.Ins.PlayerID;
            pack.version = GameMeta.Version;
            pack.deviceID = Player.Ins.DeviceID;

            pack.packNo = UniqueOperationId;
            return pack;
        }

        // -handle successful rsp
        protected virtual void ProcessResponse(RspPack pack)
        {
            // overwrite me!
        }

        protected virtual void MockRequest()
        {
            // overwrite me!
        }

        protected virtual void MockResponse()
        {
            // overwrite me!
        }

        protected virtual void OnSuccess()
        {
            // Overrides should call this base method so the global UI effect controller still gets
            // marked dirty after each success.
            if (GlobalUIEffectCtrl.Inst != null)
            {
                GlobalUIEffectCtrl.Inst.MarkDirty();
            }
        }

        protected virtual void OnFailed()
        {
            // overwrite me!
        }
        /// <summary>
        /// A response pack is created here only to read its eventID for the log text. The operation
        /// unregisters and schedules its removal before its state becomes Timeout, so a reply that
        /// arrives late is no longer delivered to it.
        /// </summary>
        protected virtual void OnTimeOut()
        {
            INetOperator op = NetManager.Instance();
            Type type = op.GetPackType(_ModID, _RspID);
            RspPack pack = Activator.CreateInstance(type) as RspPack;
            op.RemoveHandle(this);
            QsNetOpManager.Ins.RemoveOp(this);
            _ErrCode.SetError(QsError.ConnTimeOut);
            _OpState = OpState.Timeout;
            OnFailed();

            string debugMessage = string.Format("Net Timeout: {0} req({1}) rsp({2}) {3} ", pack.eventID, _ReqID, _RspID, DebugInfo());
            HttpLogger.LogPacket log = HttpLogger.CreateLogPacket(HttpLogger.ErrorHandled, debugMessage, isManual: true);
            HttpLogger.Ins.SendLog(log);

            ErrorLogger.Instance.LogNet(debugMessage);

            if (RuntimeGlobalVariables.IsDevModeEnable)
            {
                Debuger.Log(debugMessage);
            }
        }

        public virtual void HandleNetPack(BasePack pack)
        {
            // Every registered handler may be given packs for other commands, so anything whose
            // command is not this operation's RspID is ignored.
            if (pack.GetPackCmd() == _RspID) // is response we need?
            {
                // This rejects replies that arrive when the operation is not waiting, for example
                // after it has already timed out.
                if (State != OpState.Transfer)
                {
                    Debuger.LogError(string.Format("Operation({0}, {1}) State wrong, expected {2}, got {3}",
                        _ReqID, RspID, OpState.Transfer, State));
                    return;
                }

                // The operation unregisters before ProcessResponse and the callbacks run, so those
                // may call Execute again to start a new request.
                QsNetOpManager.Ins.RemoveOp(this);
                INetOperator op = NetManager.Instance();
                op.RemoveHandle(this);
                RspPack rsp = (RspPack)pack;
                // On success ProcessResponse runs before OnSuccess, so success callbacks see data
                // that has already been applied.
                if (rsp.state == QsError.Success) // -successful?
                {
                    _OpState = OpState.Success;
                    ProcessResponse(rsp);
                    OnSuccess();
                }
                else
                {
                    // This sets LocalRemoteInconsistency; the chain below is skipped for these codes.
                    if (rsp.state == QsError.DataConflict ||
                        rsp.state == QsError.ReplayedAction ||
                        rsp.state == QsError.AlreadyExist)
                    {
                        string err = "Client/Server data/logic not match\n";
                        err += "Rsp id: " + _RspID.ToString() + "\n";
                        err += "Server error code: " + rsp.state.ToString();

                        Debuger.LogWarning(err);
                        _ErrCode.SetError(QsError.LocalRemoteInconsistency);
                    }

                    else if (rsp.state == QsError.NotEnoughMoney)
                    {
                        // Each server code below is mapped to a client-side error code, and any
                        // code not listed here is reported as Unknown. Every failing branch ends
                        // in Fail and OnFailed.
                        _ErrCode.SetError(QsError.NoEnough);
                    }
                    else if(rsp.state == QsError.InvalidVersion)
                    {
                        string err = "Version mismatch\n";
                        Debuger.LogWarning(err);
                        _ErrCode.SetError(QsError.VersionMismatch);
                    }
                    else if( rsp.state == QsError.KickOut )
                    {
                        string err = "Player Kicked out";
                        Debuger.Log(err);
                        _ErrCode.SetError(QsError.KickOutByServer);
                    }

                    else if (rsp.state == QsError.HasCheated)
                    {
                        _ErrCode.SetError(QsError.ServiceBusy);
                    }                    
                    else
                    {
                        Debuger.LogError("Unknown network error: " + rsp.state.ToString());
                        _ErrCode.SetError(QsError.Unknown);
                    }

                    _OpState = OpState.Fail;
                    OnFailed();
                }
            }
        }

        /// <summary>
        /// Only logs the connection state; it does not change the operation's state or timing.
        /// </summary>
        public virtual void HandleNetState(QsNetState state)
        {
            switch (state)
            {
                case QsNetState.Connecting:
                    Debuger.Log("Connecting Server");
                    break;
                case QsNetState.Connected:
                    Debuger.Log("Connected");
                    break;
                case QsNetState.Reconnecting:
                    Debuger.Log("Reconnect Server");
                    break;
                case QsNetState.TimeOut:
                    Debuger.Log("Time Out!");
                    break;
                case QsNetState.DisConnect:
                    Debuger.Log("DisConnected!");
                    break;
            }
        }

        protected virtual string DebugInfo()
        {
            return string.Empty;
        }

        /// <summary>
        /// Mock用
        /// </summary>
        private void MockExecutationDone()
        {
            // In the mock path the same completion order as a real success is used: remove, set
            // Success, fill mock data, then OnSuccess.
            QsNetOpManager.Ins.RemoveOp(this);
            _OpState = OpState.Success;
            MockResponse();
            OnSuccess();
        }

        protected int _ModID = -1;
        protected int _ReqID = -1;
        protected int _RspID = -1;
        protected float _StartTime = 0;
        protected float _EndTime = 0;
        /// <summary>
        /// The timeout is in seconds of realtimeSinceStartup, so the clock keeps running while the
        /// game is paused or scaled.
        /// </summary>
        protected float _TimeOut = 10.0f;
        protected bool _Idempotent;
        protected OpState _OpState = OpState.UnFired;
        protected QsError _ErrCode = new QsError();
        protected bool MockSimulateDelay = true;
        protected float MockMinResponseTime;
        protected float MockMaxResponseTime = 0.1f;
        protected float MockResponseTime;
        private int _UniqueOperationId = -1;
        /// <summary>
        /// This static counter is shared by all operations and is only read for non-idempotent
        /// ones, in UniqueOperationId.
        /// </summary>
        private static int OperationCounter = 1001;
    }

	
    /// <summary>
    /// Sync operations are idempotent, so every one of them sends packNo 30. They also turn off the
    /// simulated mock delay.
    /// </summary>
    public class QsSyncOperation : QsNetOperation
    {
        public QsSyncOperation(bool checkData)
        {
            _CheckData = checkData;
            _Idempotent = true;
            MockSimulateDelay = false;
        }

        public static void AssertEqual<T>(T a, T b ) 
        {
            // Only logs the mismatch and never throws or stops the caller. If a is null, the
            // Equals call itself throws.
            if (!a.Equals(b))
            {
                Debuger.LogError("Local/Remote Data Inconsistency: " + a.ToString() + ' ' + b.ToString() );
            }
        }
       
        protected bool _CheckData;
    }

    /// <summary>
    /// Singleton that owns the list of in-flight operations and drives their per-frame Update.
    /// </summary>
    public sealed class QsNetOpManager
    {
        private static readonly QsNetOpManager instance = new QsNetOpManager();

        public static QsNetOpManager Ins
        {
            get
            {
                return instance;
            }
        }

        public QsNetOpManager()
        {
        }

        /// <summary>
        /// This runs at the start of each Update, before the iteration, so operations removed
        /// during the last frame are no longer updated.
        /// </summary>
        private void RemovePendingList()
        {
            int pendingRemoveCount = PendingRemove.Count;
            for (int i = 0; i < pendingRemoveCount; ++i)
            {
                ActiveList.Remove(PendingRemove[i]);
            }

            PendingRemove.Clear();
        }

        public void Update()
        {
            RemovePendingList();

            // The count is read once, so an operation added by AddOp during this loop is first
            // updated on the next frame. RemoveOp only queues a removal, so the list is not
            // changed while the loop is running.
            int acvtiveCount = ActiveList.Count;
            for (int i = 0; i < acvtiveCount; ++i)
            {
                ActiveList[i].Update();
            }
        }

        public void AddOp(QsNetOperation op)
        {
            // If the operation was queued for removal, that removal is cancelled and its existing
            // entry kept. For example, Reset followed by Execute in the same frame leaves exactly
            // one entry.
            if (PendingRemove.Remove(op))
            {
                return;
            }

            if (ActiveList.Contains(op))
            {
                Debuger.LogWarning(string.Format("Same net operation({0}:{1}:{2}) is executing", op.ModID, op.ReqID, op.RspID));
                return;
            }

            ActiveList.Add(op);
        }

        public void RemoveOp(QsNetOperation op)
        {
            // Operations that are not active, or already queued for removal, are ignored, so
            // repeated removals in one frame queue only once.
            if (!ActiveList.Contains(op))
            {
                return;
            }

            if (PendingRemove.Contains(op))
            {
                return;
            }

            PendingRemove.Add(op);
        }

        private List<QsNetOperation> ActiveList = new List<QsNetOperation>();
        private List<QsNetOperation> PendingRemove = new List<QsNetOperation>();
    }
}
