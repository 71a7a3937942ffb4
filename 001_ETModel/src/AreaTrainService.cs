/*
 * Play service holding AreaTrain data, timers, a scanner, a bounded sorted member list and active
 * battles keyed by int. ScanTrain and RefreshRobot run whatever actions are stored in TrainTimer
 * and RobotTimer.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class AreaTrainService : IPlayService
    {
        public int Id { get; init; }

        public AreaTrain Data;
        public ChainTimer Timer;
        public Scanner Scanner;
        public long TrainTimerId;
        public System.Action TrainTimer;
        public LimitSortedList<AreaTrainMember> SortedMembers;
        public long RobotTimerId;
        public System.Action RobotTimer;

        public Dictionary<int, AreaTrainBattle> Battles = new Dictionary<int, AreaTrainBattle>();

        public void ScanTrain()
        {
            // The null-conditional call does nothing until TrainTimer is assigned; RefreshRobot
            // does the same with RobotTimer.
            TrainTimer?.Invoke();
        }

        public void RefreshRobot()
        {
            RobotTimer?.Invoke();
        }
    }

    public class AreaTrainBattle
    {
        public int Id;
        public int Camp;
        public int Seat;
        public string Attacker;
        public string AtkName;
        public long AtkPower;
        public string Defender;
        public string DefName;
        public long DefPower;
        public long ExpiredTime;
        /// <summary>
        /// Fix64 is taken from the global namespace, not from ETModel.
        /// </summary>
        public global::Fix64 Addition;
        public bool IsWin;
        public bool IsSign;
        public bool IsVip;
    }
}
