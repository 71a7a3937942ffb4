using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The role's objects of the cyclea part.
    /// </summary>
    public partial class Role
    {
        /// <summary>
        /// 神器触发: the artifact messages of the action now running, sent with its result (not saved).
        /// </summary>
        public List<string> ArtifactTriggers { get; } = new List<string>();

        /// <summary>
        /// The power of the role's star team, worked out while the role is loaded (not saved).
        /// </summary>
        public RoleTeam Team { get; } = new RoleTeam();

        public TeamContainer Teams { get; private set; }

        public EngineTalentInfo EngineTalentInfo { get; private set; }

        public HeroPoetryInfo HeroPoetryInfo { get; private set; }

        public PowerChipInfo PowerChip { get; private set; }

        public RewardBoardContainer RewardBoard { get; private set; }

        public DiceMapInfo DiceMapInfo { get; private set; }

        public DiceMapNodeContainer DiceMapNodeContainer { get; private set; }

        /// <summary>
        /// Counts the main-line levels up to a chapter's level from the chapter table (the Hotfix's
        /// LevelHelper.GetTotalLevelCount, bound by PlayerComponentSystem.Load).
        /// </summary>
        public static Func<int, int, bool, int> TotalLevelCounter;

        /// <summary>
        /// 已通关的主线关卡数: the levels before the one the role fights now.
        /// </summary>
        public int TotalPassLevel => TotalLevelCounter?.Invoke(this.Profile.BattleChapter, this.Profile.BattleLevel, true) ?? 0;

        /// <summary>
        /// 已到达的主线关卡数: the levels up to the one the role fights now.
        /// </summary>
        public int TotalCheckLevel => TotalLevelCounter?.Invoke(this.Profile.BattleChapter, this.Profile.BattleLevel, false) ?? 0;

        partial void ImportCyclea(DData data)
        {
            this.Teams = this.AddDContainer(new TeamContainer(this, data));
            this.EngineTalentInfo = this.AddDObject(new EngineTalentInfo(this, data));
            this.HeroPoetryInfo = this.AddDObject(new HeroPoetryInfo(this, data));
            this.PowerChip = this.AddDObject(new PowerChipInfo(this, data));
            this.RewardBoard = this.AddDContainer(new RewardBoardContainer(this, data));
            this.DiceMapInfo = this.AddDObject(new DiceMapInfo(this, data));
            this.DiceMapNodeContainer = this.AddDContainer(new DiceMapNodeContainer(this, data));
        }
    }
}
