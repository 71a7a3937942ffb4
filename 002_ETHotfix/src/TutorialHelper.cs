/*
 * Holds the string keys that name tutorials and the serializable classes that tutorial data is
 * read into. TutorialData is one tutorial: a Type plus a list of TutorialNode steps. Steps point
 * to each other by number through NextNo, and a step with buttons can also branch through the
 * NextNo of each TutorialOptionNode. Dialog steps describe the character on each side with a
 * TutorialDialogRole. TutorialTypeData is a separate table of TutorialTypeNode entries, one per
 * tutorial Type, that set how and when each tutorial starts and which Type follows it.
 */
using System.Collections.Generic;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Each constant's value is the exact text of its name, so any string comparison against data
    /// sees that text. Renaming a value stops it matching data that still holds the old text.
    /// </summary>
    public class TutorialType
    {
        // *空
        public const string None = "None";
        
        // *起名
        public const string Name = "Name";
        /// <summary>
        /// Name and Name_New are two separate keys with different values, so a check for one never
        /// matches the other; the same holds for the other _New pairs below.
        /// </summary>
        public const string Name_New = "Name_New";
        
        // *开始战斗
        public const string StartBattle = "StartBattle";
        
        // *释放技能
        public const string ReleaseSkill = "ReleaseSkill";
        
        // * 第二次上阵
        public const string TakeOnSecondHero = "TakeOnSecondHero";
        public const string TakeOnSecondHero_New = "TakeOnSecondHero_New";
        
        // *继续战斗
        public const string ContinueBattle_3_New = "ContinueBattle_3_New";
        /// <summary>
        /// The digits are part of the key itself; this class defines no plain ContinueBattle key.
        /// </summary>
        public const string ContinueBattle_6_New = "ContinueBattle_6_New";
        
        // *释放范围技能
        public const string ReleaseAreaSkill = "ReleaseAreaSkill";
        
        // *进阶
        public const string Promotion = "Promotion";
        
        // *战斗加速
        public const string BattleSpeed = "BattleSpeed";
        
        // *探索1-2
        public const string Explore = "Explore";
        
        // *镜头稍等移动
        public const string DollyAfter = "DollyAfter";
        
        // *第三次上阵
        public const string TakeOnThirdHero = "TakeOnThirdHero";
        
        // *BOSS战
        public const string BossBattle = "BossBattle";
        
        // *水仙
        public const string Narcissus = "Narcissus";
        
        // *开启战斗自动
        public const string AutoBattle = "AutoBattle";
        
        // *结束对话并离场
        public const string NarcissusLeave = "NarcissusLeave";
        
        // *装备
        public const string Equip = "Equip";
        
        // *基地
        public const string Base = "Base";
        
        // *试炼
        public const string Tower = "Tower";
        
        // *提升英雄等阶
        public const string Evolution = "Evolution";
        
        // *第一次招募
        public const string Draw = "Draw";
        public const string Draw_New = "Draw_New";
        
        // *升星
        public const string StarUp = "StarUp";
        
        // *图鉴
        public const string MonsterBook = "MonsterBook";
        
        // *奇境
        public const string SecretMap = "SecretMap";
        
        // *天梯
        public const string Ladder = "Ladder";
        
        // *星盘
        public const string StarDisk = "StarDisk";
        
        // *神器
        public const string Artifact = "Artifact";
        
        // *Boss试炼
        public const string DailyBoss = "DailyBoss";
        
        // 援军
        public const string Reinforcement = "Reinforcement";
        
        // 冒险等级
        public const string Adventure = "Adventure";
        
        // 上阵聪明果
        public const string TakeOnComp = "TakeOnComp";
        
        // 上阵装备
        public const string TakeOnArmor = "TakeOnArmor";
        // 作坊
        public const string WorkShop = "WorkShop";
        
        // 深渊地图
        public const string Abyss = "Abyss";

        // 科技实验室
        public const string ArkLab = "ArkLab";

        // 悬赏任务
        public const string Award = "Award";

        // 魔晶矿脉
        public const string MagicMine = "MagicMine";

        /// <summary>
        /// Unlike every other member of this class, this value differs from its name, so it does
        /// not follow the name-equals-value pattern of the tutorial keys.
        /// </summary>
        public const string SpineName = "Guide_Spine";

        // 战场光环
        public const string BattleHalo = "BattleHalo";

        // 修炼中心
        public const string Study = "Study";
        
        // 试炼之地
        public const string Drill = "Drill";

        // 竞技场
        public const string Arena = "Arena";

        //通关战役1-2
        public const string EndSite = "EndSite";

        //晋升英雄
        public const string PromotionHero = "PromotionHero";
        public const string TakeHero = "TakeHero";

        //先锋
        public const string Pioneer = "Pioneer";
        
        // *显示首充ICON
        public const string ShowFirstCharge = "ShowFirstCharge";
        
        // 合成英雄
        public const string CompositeHero = "CompositeHero";

        // 阵容第四位开放
        public const string TakeOnFour = "TakeOnFour";

        // 招募十次
        public const string DrawTen = "DrawTen";
        /// <summary>
        /// Like Draw and Draw_New, this pair of keys is distinct text and is matched separately.
        /// </summary>
        public const string DrawTen_New = "DrawTen_New";

        // 招募十次后
        public const string AfterTenDraw = "AfterTenDraw";
        public const string AfterTenDraw_New = "AfterTenDraw_New";

        // 英雄图鉴
        public const string HerosNotes = "HerosNotes";

        // 提交图鉴第一个
        public const string Atlas = "Atlas";

        // 图鉴任务第一阶段完成
        public const string HandBookTaskDone = "HandBookTaskDone";

        // 图鉴第二阶段任务
        public const string SecondBook = "SecondBook";
        
        //1-5通关试炼
        public const string Trial = "Trial";
        
        //星座
        public const string Zodiac = "Zodiac";
        
        //千界魔军
        public const string Legion = "Legion";

        //千界魔军大厅
        public const string LegionHall = "LegionHall";

        //魔晶矿脉之主教程
        public const string MagicMineBoss = "MagicMineBoss";

        //七日试炼
        public const string Probation = "Probation";
        
        public const string DrawSenior = "DrawSenior";
        
        // 试炼魔能
        public const string PowerModule = "PowerModule";
        
        // 图腾试炼失败
        public const string TotemFail = "TotemFail";

        // 通天塔试炼失败
        public const string FirstFail = "FirstFail";
        
        // 作坊 合成
        public const string Compose = "Compose";

        // 擅长分解
        public const string ComposeEx = "ComposeEx";

        // 成功兑换
        public const string ComposeExChange = "ComposeExChange";

        // 迷雾荒野
        public const string Wilds = "Wilds";

        // 魔法道具
        public const string MagicProps = "MagicProps";

        // 击败BOSS
        public const string Peak = "Peak";
        
        // 要塞营地
        public const string FortCamp = "FortCamp";
        
        // 黑潮愿望
        public const string BlackTideAward = "BlackTideAward";

        // 营火焰火
        public const string FireWorks = "FireWorks";
        
        // 世界树
        public const string EnduranceRace = "EnduranceRace";
        public const string StartJourney = "StartJourney";
        
        
        // *千界试炼
        public const string TryTower = "TryTower";
        
        public const string TryTowerSolo = "TryTowerSolo";
        public const string JumpGame = "JumpGame";

        // 灵气
        public const string WuKong = "WuKong";
        
        // 食材
        public const string Food = "Food";
        
        public const string Lobster = "Lobster";
        public const string LunarLight = "LunarLight";

        public const string TakeStarTower = "TakeStarTower";
        
                // 月光森林
        public const string LunarLightTree = "LunarLightTree";

        // 世界树引导
        public const string WorldTree = "WorldTree";

        // 快速探索
        public const string FastExplore = "FastExplore";

        // 小怪躲避
        public const string DodgeBall = "DodgeBall";
        
        // 放风筝 弓箭手
        public const string PaperKite = "PaperKite";
        
        // 春节活动
        public const string SpringFestival = "SpringFestival";
        
        // 春节
        public const string SpringDraw = "SpringDraw";
        
        // 诗词
        public const string HeroPoetry = "HeroPoetry";
        
        // 夜晚钓鱼
        public const string Fish = "Fish";

        // 英雄之魂
        public const string HeroSpirit = "HeroSpirit";

        // 每日英雄礼包
        public const string DailyUnitUpGiftPack = "DailyUnitUpGiftPack";

        // 英雄跳跃挑战小游戏（被动技能棋盘版）
        public const string JumpMapGame = "JumpMapGame";

        // 帝国内战
        public const string VoidClashTutorial = "VoidClashTutorial";

        // 周年庆典一级引导
        public const string AnniversaryTutorial = "AnniversaryTutorial";
        // 周年庆典棋子抽奖引导
        public const string AnniversaryStarDraw = "AnniversaryStarDraw";
        // 周年庆典小游戏引导
        public const string AnniversaryGame="AnniversaryGame";
    }
    
    /// <summary>
    /// Marked Serializable with public fields so that Unity's serializer can fill it; Type holds
    /// one of the string keys above.
    /// </summary>
    [System.Serializable]
    public class TutorialData
    {
        public string Type;
        /// <summary>
        /// Steps refer to each other through No and NextNo values, not list positions; this class
        /// itself does not check that No values are unique or that every NextNo exists.
        /// </summary>
        public List<TutorialNode> Nodes;
    }

    /// <summary>
    /// One step of a tutorial. A single flat class carries the fields for every style of step, so
    /// any one step uses only part of them and leaves the rest at their default values.
    /// </summary>
    [System.Serializable]
    public class TutorialNode
    {
        public int No;                                  // 节点索引
        public string Style;                            // 节点类型
        public string SubStyle;                         // 完成条件
        public string Name;                             // 名字
        public string Content;                          // 内容，高亮和标注节点用到的字段
        public string PlayerContent;                    // 玩家内容，对话节点用到的字段
        /// <summary>
        /// Each option carries its own NextNo, separate from the node's NextNo, so different
        /// buttons can lead to different steps.
        /// </summary>
        public List<TutorialOptionNode> Options;        // 选项内容
        public int NextNo;                              // 下个节点

        public TutorialDialogRole LeftRole;             // 左侧角色
        public TutorialDialogRole RightRole;            // 右侧角色

        /// <summary>
        /// The note gives meaning only to 0 and 1, but the int type does not restrict the value to
        /// that range.
        /// </summary>
        public int Speaker;                             // 说话角色 0：左 1：右

        public bool IsDisplay;                          // 是否展示
        public bool FlipModel;                          // 翻转角色
        /// <summary>
        /// As with Speaker, only the two noted values have a stated meaning.
        /// </summary>
        public int Anchor;                              // 0：中心 1：轴心
        public Vector2 ModelOffset;                     // 模型偏移
        public Vector2 ContentOffset;                   // 内容偏移
        public Vector2 OptionOffset;                    // 选项偏移

        public bool HasPlayer;                          // 左侧或者右侧显示玩家的头像
        /// <summary>
        /// Measured in seconds as a float, so fractions such as 1.5 can be stored.
        /// </summary>
        public float Second;                            // 几秒自动触发下一步
        public Vector3 Pos;                             // 模型位置
        public Vector2 Size;                            // 模型大小
        public Vector2 Drag;                            // 拖拽偏移

        public int UnitID;                              // 显示模型的英雄ID
        public int FocusUnitID;                         // 相机聚焦对象

        public bool Flag;                               // 标志
        public int IntArg;                              // Int参数
        public int IntArg2;                             // 第二个Int参数
        public float FloatArg;                          // Float参数
        /// <summary>
        /// The length of this list is not tied to any other field of the node.
        /// </summary>
        public List<bool> ToggleList;                   // 显示模型列表
        public bool IsRound;                            // 是否显示圆
        public string Path;                             // 路径节点用到

        public bool CantJump;                           // 不可跳过
        public bool AutoWidth;                          // 文字自动宽度

        public string JumpWindow;                       // 跳转界面
        public int Condition;                           // 条件
    }
    
    /// <summary>
    /// One button on a step: Title is the button text, and NextNo is the step it leads to.
    /// </summary>
    [System.Serializable]
    public class TutorialOptionNode
    {
        public string Title;            // 按钮标题
        public string Content;          // 按钮代表的对话内容
        public int NextNo;              // 下个节点
    }

    /// <summary>
    /// Describes one character in a dialog step; a node holds one of these for the left side and
    /// one for the right.
    /// </summary>
    [System.Serializable]
    public class TutorialDialogRole
    {
        public string Name;             // 名字
        public int UnitID;              // 模型ID
        public string Model;            // 模型
        public Vector2 Offset;          // 偏移
        public float Scale;             // 缩小
        public bool Dim;                // 调亮
        public bool Flip;               // 翻转
        public string Image;            // 图片
    }

    /// <summary>
    /// Wraps the full list of per-tutorial settings in one serializable object.
    /// </summary>
    [System.Serializable]
    public class TutorialTypeData
    {
        public List<TutorialTypeNode> Nodes;
    }

    /// <summary>
    /// Settings for one tutorial, matched by its Type string. NextType names the tutorial that
    /// follows, so entries link into sequences by their key strings rather than by list order.
    /// </summary>
    [System.Serializable]
    public class TutorialTypeNode
    {
        public string Type;                             // 引导的类型
        public string NextType;                         // 下个引导类型
        public string DoneType;                         // 完成此引导时显示的password  (此功能已废弃)
        public string Desc;                             // 配置描述
        public string CheckType;                        // 配置的检查类型
        /// <summary>
        /// Pairs with CheckType: the string names the kind of check and this int is the value used
        /// for it.
        /// </summary>
        public int CheckValue;                          // 配置的检查值
        public bool IsForce;                            // 是否强制播放一次
        public bool IsContinue;                         // 大引导is连续的，无须等到countdown播放
        public int Place;                               // 播放时机...
        /// <summary>
        /// Stored as a plain int, not as Unity's KeyCode enum type.
        /// </summary>
        public int Key;                                 // KeyCode
        public bool Disable;                            // 屏蔽
        public int Route;                               // 分支
        public bool OnlyReplace;                        // 是否仅能被替代执行
        public bool IsPureStory;                        // 是否是纯剧情引导(无弹窗)
    }
}
