namespace ETModel
{
    /// <summary>
    /// 玩家档案: the role's resources, progress and flags, saved under "profile". Gold and diamond
    /// are under "gold" and "diamond" (as RoleSystem creates them); every other key here is guessed.
    /// </summary>
    public partial class PlayerProfile : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_PROFILE;

        public PlayerProfile(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        #region 资源

        public long Gold
        {
            get { return GetLong("gold"); }
            set { SetLong("gold", value); }
        }

        public long Diamond
        {
            get { return GetLong("diamond"); }
            set { SetLong("diamond", value); }
        }

        /// <summary>
        /// 英雄经验
        /// </summary>
        public long UnitExp
        {
            get { return GetLong("uexp"); }
            set { SetLong("uexp", value); }
        }

        #endregion

        #region 进度

        // A new role fights chapter 1's level 1 and the tower's floor 1 (its passed floors are TowerLevel - 1):
        // the starts are guessed, as no file sets them.

        /// <summary>
        /// 当前章节
        /// </summary>
        public int BattleChapter
        {
            get { return GetInt("bc", 1); }
            set { SetInt("bc", value); }
        }

        /// <summary>
        /// 当前关卡
        /// </summary>
        public int BattleLevel
        {
            get { return GetInt("bl", 1); }
            set { SetInt("bl", value); }
        }

        /// <summary>
        /// 试炼塔层数
        /// </summary>
        public int TowerLevel
        {
            get { return GetInt("tl", 1); }
            set { SetInt("tl", value); }
        }

        /// <summary>
        /// 神徽幸运值
        /// </summary>
        public int EmblemValue
        {
            get { return GetInt("ev"); }
            set { SetInt("ev", value); }
        }

        /// <summary>
        /// 工匠等级
        /// </summary>
        public int ArtisanLevel
        {
            get { return GetInt("al"); }
            set { SetInt("al", value); }
        }

        /// <summary>
        /// 收藏值
        /// </summary>
        public int CollectValue
        {
            get { return GetInt("cv"); }
            set { SetInt("cv", value); }
        }

        /// <summary>
        /// 矿脉首领等级
        /// </summary>
        public int LodeBossLevel
        {
            get { return GetInt("lbl"); }
            set { SetInt("lbl", value); }
        }

        /// <summary>
        /// 矿脉首领刷新时间
        /// </summary>
        public int LodeBossTime
        {
            get { return GetInt("lbt"); }
            set { SetInt("lbt", value); }
        }

        /// <summary>
        /// 矿脉首领状态 (0 none, 1 to 3 as the lode boss commands set it). The key is guessed.
        /// </summary>
        public int LodeBossType
        {
            get { return GetInt("lbs"); }
            set { SetInt("lbs", value); }
        }

        /// <summary>
        /// 世界树等级
        /// </summary>
        public int WorldTreeLevel
        {
            get { return GetInt("wtl"); }
            set { SetInt("wtl", value); }
        }

        /// <summary>
        /// 世界树欠款
        /// </summary>
        public int WorldTreeArrears
        {
            get { return GetInt("wta"); }
            set { SetInt("wta", value); }
        }

        /// <summary>
        /// 形态引导结束时间
        /// </summary>
        public int ShapeGuideTime
        {
            get { return GetInt("sgt"); }
            set { SetInt("sgt", value); }
        }

        /// <summary>
        /// 形态引导等级
        /// </summary>
        public int ShapeGuideLv
        {
            get { return GetInt("sgl"); }
            set { SetInt("sgl", value); }
        }

        /// <summary>
        /// 遗物抽取进度
        /// </summary>
        public int RelicDrawProg
        {
            get { return GetInt("rdp"); }
            set { SetInt("rdp", value); }
        }

        /// <summary>
        /// 遗物保底道具: the relic the week's draw guarantee gives (RelicConfigCategory.BuildGuardItem; key guessed)
        /// </summary>
        public int RelicDrawItem
        {
            get { return GetInt("rdi"); }
            set { SetInt("rdi", value); }
        }

        /// <summary>
        /// 遗物抽取累计领取
        /// </summary>
        public int RelicDrawAccuRec
        {
            get { return GetInt("rdar"); }
            set { SetInt("rdar", value); }
        }

        /// <summary>
        /// 图鉴等级
        /// </summary>
        public int HandBookLevel
        {
            get { return GetInt("hbl"); }
            set { SetInt("hbl", value); }
        }

        /// <summary>
        /// 引擎等级
        /// </summary>
        public int EngineLevel
        {
            get { return GetInt("egl"); }
            set { SetInt("egl", value); }
        }

        /// <summary>
        /// 祝福等级
        /// </summary>
        public int BlessLevel
        {
            get { return GetInt("bsl"); }
            set { SetInt("bsl", value); }
        }

        /// <summary>
        /// 充值加成档位
        /// </summary>
        public int ChargeBuffPay
        {
            get { return GetInt("cbp"); }
            set { SetInt("cbp", value); }
        }

        /// <summary>
        /// 充值加成次数
        /// </summary>
        public int ChargeBuffTimes
        {
            get { return GetInt("cbt"); }
            set { SetInt("cbt", value); }
        }

        /// <summary>
        /// 充值加成试炼塔次数
        /// </summary>
        public int ChargeBuffTowerTimes
        {
            get { return GetInt("cbtt"); }
            set { SetInt("cbtt", value); }
        }

        /// <summary>
        /// 充值加成2次数
        /// </summary>
        public int ChargeBuff2Times
        {
            get { return GetInt("cb2t"); }
            set { SetInt("cb2t", value); }
        }

        /// <summary>
        /// 当前聊天气泡
        /// </summary>
        public int ChatFrame
        {
            get { return GetInt("cf"); }
            set { SetInt("cf", value); }
        }

        /// <summary>
        /// 登录天数
        /// </summary>
        public int LoginDays
        {
            get { return GetInt("ld"); }
            set { SetInt("ld", value); }
        }

        /// <summary>
        /// 心愿形态
        /// </summary>
        public int WishShape
        {
            get { return GetInt("ws"); }
            set { SetInt("ws", value); }
        }

        /// <summary>
        /// 英雄背包等级
        /// </summary>
        public int UnitBagLevel
        {
            get { return GetInt("ubl"); }
            set { SetInt("ubl", value); }
        }

        /// <summary>
        /// 灵魂石计数
        /// </summary>
        public int SoulCount
        {
            get { return GetInt("sc"); }
            set { SetInt("sc", value); }
        }

        /// <summary>
        /// 灵魂宝箱累计领取
        /// </summary>
        public int SoulBoxAccuRec
        {
            get { return GetInt("sbar"); }
            set { SetInt("sbar", value); }
        }

        /// <summary>
        /// 上次活跃度
        /// </summary>
        public int LastActive
        {
            get { return GetInt("la"); }
            set { SetInt("la", value); }
        }

        /// <summary>
        /// 战斗速度档位
        /// </summary>
        public int FightSpeed
        {
            get { return GetInt("fs"); }
            set { SetInt("fs", value); }
        }

        /// <summary>
        /// 在线奖励计时开始
        /// </summary>
        public int OnlineRewardStartTime
        {
            get { return GetInt("orst"); }
            set { SetInt("orst", value); }
        }

        /// <summary>
        /// 在线奖励累计时长
        /// </summary>
        public int OnlineRewardTotalTime
        {
            get { return GetInt("ortt"); }
            set { SetInt("ortt", value); }
        }

        /// <summary>
        /// 切磋设置冷却
        /// </summary>
        public int DuelCoolTime
        {
            get { return GetInt("dct"); }
            set { SetInt("dct", value); }
        }

        /// <summary>
        /// 切磋状态
        /// </summary>
        public int DuelState
        {
            get { return GetInt("ds"); }
            set { SetInt("ds", value); }
        }

        /// <summary>
        /// 图鉴奖励等级
        /// </summary>
        public int PictureRewardLevel
        {
            get { return GetInt("prl"); }
            set { SetInt("prl", value); }
        }

        public bool HideRelicDisplay
        {
            get { return GetBoolean("hrd"); }
            set { SetBoolean("hrd", value); }
        }

        public string Account
        {
            get { return GetString("acc"); }
            set { SetString("acc", value); }
        }

        public string Ip
        {
            get { return GetString("ip"); }
            set { SetString("ip", value); }
        }

        public string Address
        {
            get { return GetString("addr"); }
            set { SetString("addr", value); }
        }

        /// <summary>
        /// 世界树产出 (what is waiting to be harvested).
        /// </summary>
        public DData WorldTreeData
        {
            get { return GetData("wtd"); }
            set { SetData("wtd", value); }
        }

        /// <summary>
        /// The skill slots of each theme (under the theme id; "0" the normal ones). The key is guessed.
        /// </summary>
        public DData SkillSlotsData
        {
            get { return GetData("ssd"); }
            set { SetData("ssd", value); }
        }

        /// <summary>
        /// The collection skills of each theme (under the theme id). The key is guessed.
        /// </summary>
        public DData CollectionSkillsData
        {
            get { return GetData("csd"); }
            set { SetData("csd", value); }
        }

        /// <summary>
        /// 快速升级偏好: what the client set for quick upgrades (CMD_SET_QUICK_UP_LIKE). The key is guessed.
        /// </summary>
        public DData QuickUpLike
        {
            get { return GetData("qul"); }
            set { SetData("qul", value); }
        }

        /// <summary>
        /// 时限头像框: the expiry time of each time-limited head frame, under its HeadFrameFlags index.
        /// </summary>
        public DData LimitedHead
        {
            get { return GetData("lh"); }
            set { SetData("lh", value); }
        }

        /// <summary>
        /// 推送开关: a set bit turns that push notification type off (Player.CheckPushNotificationSave).
        /// The key is guessed.
        /// </summary>
        public int PushNotificationSave
        {
            get { return GetInt("pns"); }
            set { SetInt("pns", value); }
        }

        /// <summary>
        /// 近7日活跃: the active points of the seven days up to Recent7DaysActiveEndDay
        /// (ProfileExtension.UpdateRecent7DaysActiveHistory moves the window).
        /// </summary>
        public int[] Recent7DaysActiveValues
        {
            get { return GetArray<int>("r7a"); }
            set { Set("r7a", value); }
        }

        public int Recent7DaysActiveEndDay
        {
            get { return GetInt("r7d"); }
            set { SetInt("r7d", value); }
        }

        public int GetRecent7DaysActive()
        {
            int total = 0;
            foreach (int value in this.Recent7DaysActiveValues ?? System.Array.Empty<int>())
            {
                total += value;
            }

            return total;
        }

        #endregion

        #region 标记

        /// <summary>
        /// A head frame's flag index is its id less FirstHeadFrame (the base frame).
        /// </summary>
        public const int FirstHeadFrame = 36001;

        public static readonly BitFlagValue UnlockFlagValue = new BitFlagValue(encode: "ul", length: 1);
        public static readonly BitFlagValue SlotFlagValue = new BitFlagValue(encode: "sl", length: 1);
        public static readonly BitFlagValue HeadIconFlags = new BitFlagValue(encode: "hi", length: 1);
        public static readonly BitFlagValue HeadFrameFlags = new BitFlagValue(encode: "hf", length: 1);
        public static readonly BitFlagValue ChatFrameFlags = new BitFlagValue(encode: "cfs", length: 1);
        public static readonly BitFlagValue HaveDress = new BitFlagValue(encode: "hd", length: 1);
        public static readonly BitFlagValue ExerciseFlags = new BitFlagValue(encode: "ex", length: 1);
        public static readonly BitFlagValue ExerciseRewardFlags = new BitFlagValue(encode: "exr", length: 1);
        public static readonly BitFlagValue ServerAchieveFlags = new BitFlagValue(encode: "sab", length: 1);

        // An unlock of 0 is none, always open (a guess: the shop rows' Unlock 0, which the shop's buy check reads as none).
        public bool IsUnlock(int id) => id <= 0 || UnlockFlagValue.Check(this, id);

        public void SetUnlock(int id, bool flag = true) => UnlockFlagValue.Set(this, id, flag);

        /// <summary>
        /// Sets the unlock flags 0 to max.
        /// </summary>
        public void SetAllUnlock(int max)
        {
            for (int id = 0; id <= max; id++)
            {
                UnlockFlagValue.Set(this, id, true);
            }
        }

        public bool IsSlotUnlock(int slot) => SlotFlagValue.Check(this, slot);

        public bool HasHeadIcon(int id) => HeadIconFlags.Check(this, id);

        public void SetGotHeadIcon(int id) => HeadIconFlags.Set(this, id);

        public bool HasHeadFrame(int id) => HeadFrameFlags.Check(this, id - FirstHeadFrame);

        /// <summary>
        /// Gives the frame; a time-limited one (expire above 0) keeps its expiry in LimitedHead, and
        /// giving it again moves the expiry. True only when the frame is new.
        /// </summary>
        public bool SetGotHeadFrame(int id, int expire)
        {
            int index = id - FirstHeadFrame;
            bool isNew = !HeadFrameFlags.Check(this, index);
            HeadFrameFlags.Set(this, index);
            if (expire > 0)
            {
                DData limited = this.LimitedHead ?? new DData();
                limited.Set(index.ToString(), expire);
                this.LimitedHead = limited;
            }

            return isNew;
        }

        public bool HasChatFrame(int id) => ChatFrameFlags.Check(this, id);

        public void SetGotChatFrame(int id) => ChatFrameFlags.Set(this, id);

        public bool GetHaveDress(int saveKey) => HaveDress.Check(this, saveKey);

        public void AddDress(int saveKey) => HaveDress.Set(this, saveKey);

        /// <summary>
        /// The dress a unit wears (0: its own look).
        /// </summary>
        public int GetDress(int unitId) => GetInt("dr" + unitId);

        public void SetDress(int unitId, int dress) => SetInt("dr" + unitId, dress);

        public bool IsExercise(int id) => ExerciseFlags.Check(this, id);

        public void SetExercise(int id, bool flag) => ExerciseFlags.Set(this, id, flag);

        public bool IsExerciseReward(int id) => ExerciseRewardFlags.Check(this, id);

        public void SetExerciseReward(int id, bool flag) => ExerciseRewardFlags.Set(this, id, flag);

        public bool CheckServerAchieveBonus(int id) => ServerAchieveFlags.Check(this, id);

        public static readonly BitFlagValue TitleTaskFlags = new BitFlagValue(encode: "ttb", length: 1);
        public static readonly BitFlagValue HandBook2Flags = new BitFlagValue(encode: "hb2", length: 1);
        public static readonly BitFlagValue OnlineRewardFlags = new BitFlagValue(encode: "orb", length: 1);
        public static readonly BitFlagValue HeroAtlasFlags = new BitFlagValue(encode: "hab", length: 1);
        public static readonly BitFlagValue EngineCrystalFlags = new BitFlagValue(encode: "ecr", length: 1);
        public static readonly BitFlagValue CollectAttrFlagValue = new BitFlagValue(encode: "cab", length: 1);
        public static readonly BitFlagValue TutorialFlags = new BitFlagValue(encode: "tut", length: 1);
        public static readonly BitFlagValue TacticsFlags = new BitFlagValue(encode: "tac", length: 1);
        public static readonly BitFlagValue RecommendHeroFlags = new BitFlagValue(encode: "rhb", length: 1);

        /// <summary>
        /// The fetter levels of shapes and thrones and the levels of collection groups, by id.
        /// </summary>
        public static readonly FragmentValue ShapeFetters = new FragmentValue(encode: "sf", length: 8);
        public static readonly FragmentValue ThroneFetters = new FragmentValue(encode: "tf", length: 8);
        public static readonly FragmentValue CollectionGroups = new FragmentValue(encode: "cg", length: 8);

        /// <summary>
        /// The recommended heroes of a team are flagged from team * RecommendHeroSpan on.
        /// </summary>
        public const int RecommendHeroSpan = 64;

        public bool CheckTitleTaskBonused(int id) => TitleTaskFlags.Check(this, id);

        public void SetTitleTaskBonused(int id, bool flag) => TitleTaskFlags.Set(this, id, flag);

        public bool CheckHandBook2Flags(int id) => HandBook2Flags.Check(this, id);

        public void SetHandBook2Flags(int id) => HandBook2Flags.Set(this, id);

        public bool IsOnlineRewardBonusRecived(int id) => OnlineRewardFlags.Check(this, id);

        public void SetOnlineRewardBonus(int id) => OnlineRewardFlags.Set(this, id);

        public bool IsHeroAtlasBonusRecived(int unitId) => HeroAtlasFlags.Check(this, unitId);

        public void SetHeroAtlasBonus(int unitId) => HeroAtlasFlags.Set(this, unitId);

        public bool IsGotEngineCrystal(int level) => EngineCrystalFlags.Check(this, level);

        public void SetGotEngineCrystal(int level, bool flag) => EngineCrystalFlags.Set(this, level, flag);

        public void ResetEngineCrystal(int maxLevel) => EngineCrystalFlags.Clear(this, maxLevel);

        public bool IsCollectAttrBonus(int id) => CollectAttrFlagValue.Check(this, id);

        public void SetCollectAttrBonus(int id, bool flag) => CollectAttrFlagValue.Set(this, id, flag);

        public void ResetCollectAttrBonus(int id) => CollectAttrFlagValue.Set(this, id, false);

        public bool GetTutorialFinish(int index) => TutorialFlags.Check(this, index);

        public void SetTutorials(int index, bool flag = true) => TutorialFlags.Set(this, index, flag);

        public bool GetTactics(int type) => TacticsFlags.Check(this, type);

        public void SetTactics(int type, bool flag) => TacticsFlags.Set(this, type, flag);

        public bool IsRecommendHeroBonusRecived(int team, int index) => RecommendHeroFlags.Check(this, team * RecommendHeroSpan + index);

        public void SetRecommendHeroBonus(int team, int index) => RecommendHeroFlags.Set(this, team * RecommendHeroSpan + index);

        public int GetShapeFetterLevel(int id) => ShapeFetters.Get(this, id);

        public void SetShapeFetterLevel(int id, int level) => ShapeFetters.Set(this, id, level);

        public int GetThroneFetterLevel(int id) => ThroneFetters.Get(this, id);

        public void SetThroneFetterLevel(int id, int level) => ThroneFetters.Set(this, id, level);

        public int GetCollectionGroupLevel(int group) => CollectionGroups.Get(this, group);

        public void SetCollectionGroupLevel(int group, int level) => CollectionGroups.Set(this, group, level);

        /// <summary>
        /// 作弊次数
        /// </summary>
        public void AddCheatCount(int count) => SetInt("cheat", GetInt("cheat") + count);

        #endregion
    }
}
