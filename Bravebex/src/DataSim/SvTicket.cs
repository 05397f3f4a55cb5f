/*
 * A simulated ticket supply that refills lazily against MockServer time. Each read of Count,
 * NumLeftToday or NextKeyGenInterval first calls Update. Update restores the daily quota when the
 * server day changes. It then grants at most one ticket if the delivery time has come, the holding
 * cap is not reached and quota remains. UseTicket spends a ticket and restarts the timer when
 * spending from a full stock.
 */
using UnityEngine;
using FendaTix;

namespace DataSim
{
    public class SvTicket
    {
        private int _Count = 0;
        private int _LastDeliverDay = -1;
        private int _NumLeftToday = 0;

        private int _NextGenTime = 0;

        public int MaxNumToHold = 3;
        public int DeliverInterval = 600;
        public int DeliverNumPerDay = 50;

        public SvTicket(int hold, int interval, int numPerday)
        {
            MaxNumToHold = hold;
            DeliverInterval = interval;
            DeliverNumPerDay = numPerday;
        }
        public int Count 
        {
            get 
            {
                Update();
                return _Count;
            }
        }
        public int NumLeftToday 
        {
            get 
            {
                Update();
                return _NumLeftToday;
            }
        }
        
        public int NextKeyGenInterval
        {
            get
            {
                Update();
                if (_NumLeftToday == 0)
                {
                    // With the day's quota used up, the wait is the seconds left until the next
                    // midnight.
                    return MockServer.Ins.GetNextMidNightSec() - MockServer.Ins.Second;
                }
                else if (_Count == MaxNumToHold)
                {
                    // A full stock has no pending delivery, so the wait is reported as
                    // int.MaxValue.
                    return int.MaxValue;
                }
                else
                {
                    return _NextGenTime - MockServer.Ins.Second;
                }
            }
        }

        private void Update ()
        {
            // as a new day comes
            if (_LastDeliverDay != MockServer.Ins.Day)
            {
                _NumLeftToday = DeliverNumPerDay;
                _LastDeliverDay = MockServer.Ins.Day;
            }

            // if we have left key to deliver
            if (_NextGenTime <= MockServer.Ins.Second && _Count < MaxNumToHold && _NumLeftToday > 0)
            {
                _NumLeftToday -- ;
                _Count ++ ;
                _NextGenTime = MockServer.Ins.Second + DeliverInterval;
            }
        }

        public void Init()
        {
            _LastDeliverDay = MockServer.Ins.Day;
            _Count = 0;
            _NumLeftToday = DeliverNumPerDay;
            // A past time makes the first ticket available on the first Update after Init.
            _NextGenTime = -1;
        }
        public void UseTicket()
        {
            if (_Count <= 0)
            {
                Debuger.LogError("QsTicket Fital Error");
            }

            // Delivery stops while the stock is full, so spending from a full stock starts a fresh
            // interval from now.
            if (_Count == MaxNumToHold)
            {
                _NextGenTime = MockServer.Ins.Second + DeliverInterval;
            }
            
            _Count -- ;
        }

    }
}
