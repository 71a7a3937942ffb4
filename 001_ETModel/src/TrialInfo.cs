using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 试炼山谷: a role's trial run, as the trial team reads it (the maze's MazeInfo keeps the same
    /// kinds of values): each unit's state (PlayerData, by unit IID: HpP, SkillP, HolyP), the
    /// equipment qualities, equipment and holy item levels its heroes fight with, and the remains
    /// got. The data keys are guessed.
    /// </summary>
    public class TrialInfo : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_TRIAL;

        public TrialInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        /// <summary>
        /// The storey the run is on.
        /// </summary>
        public int InStorey
        {
            get { return GetInt("st", 0); }
            set { SetInt("st", value); }
        }

        /// <summary>
        /// The node of the storey the run is on (the key is guessed).
        /// </summary>
        public int InNode
        {
            get { return GetInt("in", 0); }
            set { SetInt("in", value); }
        }

        /// <summary>
        /// The storeys whose reward was taken, one bit a storey from 0 (the key is guessed).
        /// </summary>
        public static readonly BitFlagValue s_BonusFlags = new BitFlagValue("bf", 1);

        public DData PlayerData
        {
            get { return GetData("pd"); }
            set { Set("pd", value); }
        }

        public List<int> EquipQulity
        {
            get { return GetIntList("eq"); }
            set { Set("eq", value); }
        }

        public int EquipLevel
        {
            get { return GetInt("el", 0); }
            set { SetInt("el", value); }
        }

        public int HolyItemLv
        {
            get { return GetInt("hl", 0); }
            set { SetInt("hl", value); }
        }

        public List<int> Remains
        {
            get { return GetIntList("rm"); }
            set { Set("rm", value); }
        }

        public DData RemainsWinData
        {
            get { return GetData("rw"); }
            set { Set("rw", value); }
        }
    }
}
