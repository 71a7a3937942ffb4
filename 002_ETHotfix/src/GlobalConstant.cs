using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// The battle's fixed values: map layout (the starts of the air, middle and land bands, row and
    /// column spacing), the slots of each kind of unit in a team, keys of the motions a unit plays,
    /// and a few defaults. The slot numbers follow the code (guards 101-106, chargers 201-202,
    /// turrets 301-302, armor 304, castle 10000); the layout values are a guess, nothing in the code
    /// shows them.
    /// </summary>
    public static class GlobalConstant
    {
        public static bool PrintBattleLog = false;

        public static readonly Fix64 Fix64TOLERANCE = Fix64.New(0.0001f); // a guess

        // 地图分层（guessed values）
        public static readonly Fix64 LandStart = Fix64.New(0);
        public static readonly Fix64 MiddleStart = Fix64.New(6);
        public static readonly Fix64 AirStart = Fix64.New(8);
        public static readonly Fix64 RowInteval = Fix64.New(1);
        public static readonly Fix64 ColInteval = Fix64.New(1);
        public static readonly Fix64 LandSkillY = Fix64.New(0);
        public static readonly Fix64 PlayerBattleOffsetY = Fix64.New(0);
        public static readonly Fix64 RandomBirthOffsetY = Fix64.New(0.5f);
        public static readonly Fix64 CloseYOffset = Fix64.New(1);
        public static readonly Fix64 DefaultBody = Fix64.New(0.5f);
        public static readonly Fix64 CastleAtkArea = Fix64.New(2);

        // 连锁闪电每跳间隔（秒，a guess）
        public const float ChainLightningTime = 0.2f;

        public static readonly Fix3 DefaultFix3 = Fix3.zero;
        public static readonly Fix3 SmallFix3 = Fix3.New(Fix64.New(0.01f), Fix64.New(0.01f), Fix64.New(0.01f)); // a guess
        public static readonly Fix3 FarVec = Fix3.New(Fix64.New(10000), Fix64.New(10000), Fix64.zero); // a guess
        public static readonly Vector2 DefaultVector2 = new Vector2(0, 0);

        /// <summary>
        /// Shared and empty: callers must not add to it.
        /// </summary>
        public static readonly List<long> DefaultList = new List<long>();

        // 动作键
        public const string Motion_Attack = "Motion_Attack";
        public const string Motion_Move = "Motion_Move";
        public const string Motion_Idle = "Motion_Idle";

        // 阵容槽位
        public static readonly int[] GuardRoboteSlot = { 101, 102, 103, 104, 105, 106 };
        public static readonly int[] AllGuardRoboteSlot = GuardRoboteSlot;
        public static readonly int[] ChargerRoboteSlot = { 201, 202 };
        public const int TurretRoboteSlot = 302;
        public static readonly List<int> AllHeroSlot = new List<int> { 101, 102, 103, 104, 105, 106, 201, 202 };
        public static readonly int[] AllTrialSlot = { 101, 102, 103, 104, 105, 106, 201, 202 };
        public static readonly int[] TrialTowerSingleSlot = { 101, 102, 103, 104, 105, 106, 201, 202, 301, 302, 304 };
        public static readonly int[] HomeGuardSlotGuard = GuardRoboteSlot;
        public static readonly int[] HomeGuardSlotCharger = ChargerRoboteSlot;

        public static readonly EquipType[] EquipTypes = { EquipType.Weapon, EquipType.Helmet, EquipType.Clothes, EquipType.Shoes };

        // 部件品质（a guess: white to red）
        public static readonly int[] PartQuality = { (int)Quality.White, (int)Quality.Green, (int)Quality.Blue, (int)Quality.Purple, (int)Quality.Orange, (int)Quality.Gold, (int)Quality.Red };

        public static readonly UnitJob[] ZodiacJobs = { UnitJob.Summoner, UnitJob.Mage, UnitJob.Archer, UnitJob.Vanguard, UnitJob.Guardian };

        public static readonly GlobalAttrRequire[] AttrRequires = (GlobalAttrRequire[])Enum.GetValues(typeof(GlobalAttrRequire));

        /// <summary>
        /// A part's skill level: one per quality grade (a guess).
        /// </summary>
        public static int GetPartSkillLevel(int quality)
        {
            return Math.Max(1, quality);
        }

        /// <summary>
        /// An armor's quality addition, in percent: 10 per grade above white (a guess).
        /// </summary>
        public static int GetArmorAddition(int quality)
        {
            return Math.Max(0, quality - 1) * 10;
        }
    }
}
