/*
 * Fetches the current and total progress of activities and stores each entry under its id in
 * ActivityData's progress table. It then flags an open activity page. The reply's array is kept as
 * it is in progress. The mock invents ten entries with consecutive ids starting at 1001.
 */
using LitJson;
using FendaTix;
using System;
using UnityEngine;

namespace IxvaZo
{
    public class OpSyncActivityProgress : QsSyncOperation
    {
        public RspMallPack.AcitvityProgressInfo[] progress;

        public OpSyncActivityProgress(bool checkData)
            : base(checkData)
        {
            _ModID = 108;
            _ReqID = 16011;
            _RspID = 46011;
        }
        protected override ReqPack PrepareRequest()
        {
            ReqMallPack.ReqActivityProgress reqPak = (ReqMallPack.ReqActivityProgress)base.PrepareRequest();
            return reqPak;
        }
        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspMallPack.RspActivityProgress rspPak = (RspMallPack.RspActivityProgress)pack;
            progress = rspPak.progress;
        }
        protected override void MockResponse()
        {
            System.Random rd = new System.Random();
            progress = new RspMallPack.AcitvityProgressInfo[10];
            for (int i = 0; i < 10; i++)
            {
                progress[i] = new RspMallPack.AcitvityProgressInfo();
                progress[i].Id = 1001 + i;
                // Next(1, 10) yields 1 to 9, so Total is 100 to 900 in steps of 100, and Current
                // is clamped so it never exceeds Total. For example, draws of 4 and 7 give Total
                // 400 and Current 400.
                progress[i].Total = rd.Next(1, 10) * 100;
                progress[i].Current = Math.Min(progress[i].Total, rd.Next(1, 10) * 100);
            }
        }
        protected override void OnSuccess()
        {
            base.OnSuccess();
            // Each entry overwrites any stored progress for the same id, and ids absent from the
            // reply keep their old values.
            for (int i = 0; i < progress.Length; i++)
            {
                RspMallPack.AcitvityProgressInfo pInfo = progress[i];
                ActivityData.Progress pData;
                pData = new ActivityData.Progress();
                pData.current = pInfo.Current;
                pData.total = pInfo.Total;
                ActivityData.Ins.activityProgress[pInfo.Id] = pData;
            }
            // Only an existing page instance is flagged.
            if (ActivityPage.Inst != null)
            {
                ActivityPage.Inst.Dirty = true;
            }
        }
    }
}
