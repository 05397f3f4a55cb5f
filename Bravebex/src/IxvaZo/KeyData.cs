/*
 * Tracks the player's key count and the server timestamp when the next key is due, updated by two
 * nested network operations that write each reply back into the same KeyData. Any change to the
 * count sets NextKeyTime to -1, marking the data stale so a refresh may be sent again. RequireKey
 * refuses to send while keys are at the cap or the due time lies ahead, and UseKey spends a key
 * and resyncs.
 */
using System;
using UnityEngine;
using DataSim;
using FendaTix;

namespace IxvaZo {
    public class KeyData : GameProperty, ICountable
    {
        /// <summary>
        /// Interval the server sends when no key is pending; stored unchanged, it keeps RequireKey
        /// blocked until something resets NextKeyTime.
        /// </summary>
        public const int FullKeyTime = Int32.MaxValue;

        private MediumModel Model;

        public KeyData(MediumModel model)
        {
            Model = model;
            Number = 0;
            NextKeyTime = -1;
        } 

        public override IBaseModel Prototype
        {
            get { return Model; }
        }

        public int NumberMax { get; set; }

        private int _Number;
        public int Number
        {
            get { return _Number; }
            set
            {
                // Only a real change resets the due time, so reassigning the same count keeps it.
                if (_Number != value)
                {
                    _Number = value;
                    ForceSync();
                }
            }
        }

        public int NextKeyTime {get;set;}

        public bool IsKeyFull()
        {
            return Number >= PlayerOptions.Ins.KeyIncMaxLimit;
        }

        //直接设置成-1， 等待下次UI刷新的时候重新拉数据，强制同步Key
        public void ForceSync()
        {
            NextKeyTime = -1;
        }

        ///获得下次体力补充的时间间隔
        public int GetNextDeliverTime()
        {
            return NextKeyTime - QsTimeUtil.ServerTimeStamp;
        }

        public void SetNextSyncTime(int nextKeyInterval)
        {
            // With server time 1000, an interval of 60 gives 1060, and 0 or less gives 1005 so a
            // retry follows soon; FullKeyTime is stored as is, because adding to Int32.MaxValue
            // would overflow.
            if (nextKeyInterval == FullKeyTime)
            {
                NextKeyTime = FullKeyTime;
            }
            else if (nextKeyInterval <= 0)
            {
                NextKeyTime = QsTimeUtil.ServerTimeStamp + 5;
            }
            else
            {
                NextKeyTime = QsTimeUtil.ServerTimeStamp + nextKeyInterval;
            }
        }

        public class RequireKey : QsNetOperation
        {
            private KeyData _Key;

            public RequireKey(KeyData key)
            {
                _ModID = (int)QsNetModId.Player;
                _ReqID = (int)RoleOperationId.eRefresh_Key;
                _RspID = (int)RoleOperationId.eRefresh_Key + (int)RoleOperationId.eRsp_Offset;
                _Idempotent = true;
                _Key = key;
            }

            public override bool CanExecute()
            {
                bool can = base.CanExecute();
                if (!can)
                {
                    return false;
                }
                //体力已满
                if (_Key.IsKeyFull() || QsTimeUtil.ServerTimeStamp < _Key.NextKeyTime)
                {
                    Result.SetError((int)ErrorType.QsErrType_OPERATION, 10004 /*KeyIsFull*/, 2);
                    return false;
                }
                return can;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                RspRolePack.RspRefreshKey rspRefreshKey = (RspRolePack.RspRefreshKey)pack;
                // Setting Number can reset NextKeyTime to -1, so the due time must be set after
                // it.
                _Key.Number = rspRefreshKey.curKey;
                _Key.SetNextSyncTime(rspRefreshKey.keyTime);
            }

            protected override void MockResponse()
            {
                _Key.Number = MockServer.Ins.KeyCnt;
                _Key.SetNextSyncTime(MockServer.Ins.KeyNextGenInterval);
            }
        }

        public class UseKey : QsNetOperation
        {
            private KeyData _Key;

            public UseKey(KeyData key)
            {
                _ModID = (int)QsNetModId.Player;
                _ReqID = (int)RoleOperationId.eUse_Key;
                _RspID = (int)RoleOperationId.eUse_Key + (int)RoleOperationId.eRsp_Offset;
                _Key = key;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                RspRolePack.RspUseKey rspUseKey = (RspRolePack.RspUseKey)pack;
                _Key.Number = rspUseKey.curKey;
                _Key.SetNextSyncTime(rspUseKey.keyTime);
            }

            protected override void MockResponse()
            {
                _Key.Number = MockServer.Ins.DecKey(1);
                _Key.SetNextSyncTime(MockServer.Ins.KeyNextGenInterval);
            }
        }
    }
}
