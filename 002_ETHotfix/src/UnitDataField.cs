/*
 * Lists string constants for unit data, unit attributes and one team attribute, spread over three
 * classes with no state or logic. Each text equals its constant's name except one, which is marked
 * where it is declared. Being const, the texts are fixed into callers when those callers are
 * compiled.
 */
namespace ETHotfix
{
    /// <summary>
    /// 常用的单位数据
    /// </summary>
    public class UnitDataField
    {
        public const string Middle                    = "Middle";
        public const string Row                       = "Row";
        public const string ExistGuide                = "ExistGuide";
        public const string CantSummoned              = "CantSummoned";
        public const string SkillAtk                  = "SkillAtk";
        public const string ExploreMove               = "ExploreMove";
        public const string CanWish                   = "CanWish";
        public const string SputColumnAI              = "SputColumnAI";
    }

    /// <summary>
    /// 常用的单位属性
    /// </summary>
    public class UnitAttrField
    {
        /// <summary>
        /// All nine Motion_ texts share one prefix, so a StartsWith check on Motion_ selects every
        /// one of them. Motion_Skill is also a prefix of Motion_SkillAtkNum, and Motion_Appear is a
        /// prefix of Motion_AppearX.
        /// </summary>
        public const string Motion_Idle              = "Motion_Idle";
        public const string Motion_Move              = "Motion_Move";
        public const string Motion_Attack            = "Motion_Attack";
        public const string Motion_Skill             = "Motion_Skill";
        public const string Motion_Die               = "Motion_Die";
        public const string Motion_SkillAtkNum       = "Motion_SkillAtkNum";
        public const string Motion_Appear            = "Motion_Appear";
        public const string Motion_AppearX           = "Motion_AppearX";
        public const string Motion_CustomFall        = "Motion_CustomFall";
        /// <summary>
        /// This is the only text here that ends in an underscore, so any text formed by appending
        /// to it keeps the underscore as a separator.
        /// </summary>
        public const string CastleBroken_            = "CastleBroken_";
        public const string HitEffectCount           = "HitEffectCount";
        public const string HitCritCount             = "HitCritCount"; // 计算暴击的命中数
        /// <summary>
        /// A string, while OtherBarType.ControlValue is the int 2. FightMana below likewise differs
        /// from OtherBarType.FightMana, which is the int 3.
        /// </summary>
        public const string ControlValue             = "ControlValue"; // 控制值
        public const string ExtAtkCount              = "ExtAtkCount"; // 额外的攻击次数
        public const string BattleRecordPos          = "BattleRecordPos"; // 上轮死亡位置
        public const string OnceAtkSkill             = "OnceAtkSkill"; // 仅释放一次的技能
        /// <summary>
        /// OnceAtkSkill is a prefix of OnceAtkSkillCount, and the two share a description.
        /// </summary>
        public const string OnceAtkSkillCount        = "OnceAtkSkillCount"; // 仅释放一次的技能
        /// <summary>
        /// The identifier is InPreAttack but the text is InAttack, so code that writes the literal
        /// must use InAttack.
        /// </summary>
        public const string InPreAttack              = "InAttack";
        public const string FightMana                = "FightMana"; // 战斗法力值
        public const string StealShieldInteval       = "StealShieldInteval"; // 偷取护盾间隔
        public const string TriggerSkillAdd          = "TriggerSkillAdd"; // 加给召唤物的主动技能触发属性加成，ETC有用到
        public const string AllSite                  = "AllSite"; // 是否占用全部位置
        public const string BirthX                   = "BirthX"; // 出生坐标指定
        /// <summary>
        /// BirthX and BirthOffsetX share a description but are distinct texts.
        /// </summary>
        public const string BirthOffsetX             = "BirthOffsetX"; // 出生坐标指定
        /// <summary>
        /// BindId sits inside TempSkillBindId and SkillBindId, so only whole-string comparison
        /// separates the three.
        /// </summary>
        public const string BindId                   = "BindId"; // 绑定id

        /// <summary>
        /// 技能绑定id，根据技能id加1减1，用于随机数池的技能
        /// </summary>
        public const string TempSkillBindId          = "TempSkillBindId";

        public const string SkillBindId              = "SkillBindId"; // 技能绑定id
        public const string InterruptId              = "InterruptId"; // 词条打断技能
        public const string InterruptValue           = "InterruptValue"; // 词条打断技能数值
        public const string InterruptCostValue       = "InterruptCostValue"; // 词条打断技能消耗数值
        public const string EffectDisplayId          = "EffectDisplayId"; // 御魂被动展示
        public const string RelivePos                = "RelivePos"; // 复活后的坐标
        /// <summary>
        /// NoShowLife and NoLifeHp, declared later, carry similar descriptions but are separate
        /// texts.
        /// </summary>
        public const string NoShowLife               = "NoShowLife"; // 是否显示生命值
        public const string DieBody                  = "DieBody"; // 身体停留
        public const string NoShieldEffect           = "NoShieldEffect"; // 是否不显示护盾
        public const string LimitFloor               = "LimitFloor"; // 限制层数
        public const string BossMockCD               = "BossMockCD"; // boss嘲讽CD
        public const string ArmyBindRace             = "ArmyBindRace"; // 小兵绑定主角种族
        public const string DeadDisplay              = "DeadDisplay"; // 死亡不隐藏显示
        public const string SummonType               = "SummonType"; // 召唤类型显示
        public const string CantMutiny               = "CantMutiny"; // 无法被叛变
        public const string LimitDraw                = "LimitDraw"; // 限制抽到
        public const string NoRecordDamage           = "NoRecordDamage"; // 不记录伤害
        public const string RealDamage               = "RealDamage"; // 确切伤害
        /// <summary>
        /// RealDamage is a prefix of RealDamageType, and the two share a description.
        /// </summary>
        public const string RealDamageType           = "RealDamageType"; // 确切伤害
        public const string BuffLastTime             = "BuffLastTime"; // buff持续时间
        /// <summary>
        /// FromBuffId and RemoveUnit repeat the descriptions of the lines before them, but each has
        /// its own text.
        /// </summary>
        public const string FromBuffId               = "FromBuffId"; // buff持续时间
        public const string CheckBuff                = "CheckBuff"; // 检查buff
        public const string RemoveUnit               = "RemoveUnit"; // 检查buff
        public const string IsChange                 = "IsChange"; // 验证的技能伤害属性字段
        public const string LootTime                 = "LootTime"; // 掠夺时间
        /// <summary>
        /// Same text as BuffDataField.IsUp, so the two compare equal as strings.
        /// </summary>
        public const string IsUp                     = "IsUp"; // 是否修正到地面
        public const string NoLifeHp                 = "NoLifeHp"; // 不显示生命值
        /// <summary>
        /// The HomeGuard texts share a prefix, and HomeGuardHoly is also a prefix of
        /// HomeGuardHolyLevel.
        /// </summary>
        public const string HomeGuardMageAtkUp       = "HomeGuardMageAtkUp";
        public const string HomeGuardArcherAtkUp     = "HomeGuardArcherAtkUp";
        public const string HomeGuardSummonerAtkUp   = "HomeGuardSummonerAtkUp";
        public const string HomeGuardVanguardAtkUp   = "HomeGuardVanguardAtkUp";
        public const string HomeGuardGuardianAtkUp   = "HomeGuardGuardianAtkUp";
        public const string HomeGuardMaxAtkUp        = "HomeGuardMaxAtkUp";
        public const string HomeGuardHoly            = "HomeGuardHoly";
        public const string HomeGuardHolyLevel       = "HomeGuardHolyLevel";
        public const string PartNewIcon              = "PartNewIcon";
        public const string IsReinforcements         = "IsReinforcements";
        public const string InitCantSelect           = "InitCantSelect";

        public const string CantReliveCount          = "CantReliveCount"; // 可被复活次数

        /// <summary>
        /// CantRelive is a prefix of CantReliveCount, declared just above with the same
        /// description, so a prefix check on CantRelive catches both.
        /// </summary>
        public const string CantRelive               = "CantRelive"; // 可被复活次数

        /// <summary>
        /// 驱魔异闻录boss特有属性 不会在复活时出来增援怪
        /// </summary>
        public const string NoReReinforcements = "NoReReinforcements";
    }

    /// <summary>
    /// 常用的全军属性
    /// </summary>
    public class TeamAttrField
    {
        public const string SameUnitList = "SameUnitList"; // 相同怪物列表
    }
}
