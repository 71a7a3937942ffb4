/*
 * Declares a bool-returning delegate over a BuffData and an isAdd flag, and the BuffType enum of
 * int buff codes. Every member has an explicit number, so each code keeps its number whatever
 * order the members are listed in. Members are grouped into number bands, several of them marked
 * by the banded comments, and gaps are left unassigned between and inside the bands. Codes from
 * 900 up hold non-buff logic markers, with MaxHandle at 1000 and Max at 99999 above all others.
 * Casting an unlisted number such as 4 gives a BuffType with no name, and its ToString is just
 * "4".
 */
namespace ETHotfix
{
    /// <summary>
    /// Any method taking a BuffData and a bool and returning a bool fits this delegate; no BuffType
    /// member refers to it, so the two only share a file.
    /// </summary>
    public delegate bool CheckExecuteBuff(BuffData buffData, bool isAdd);
    
    /// <summary>
    /// The underlying type is int and every value is written out, so a new member needs a number
    /// not yet taken, and moving lines around changes no value.
    /// </summary>
    public enum BuffType
    {
        /// <summary>
        /// None is 0, the value a BuffType field holds before anything is assigned to it.
        /// </summary>
        None = 0,
        Slow = 1,   //减速      -
        Dazy = 2,   //眩晕      C
        Frozen = 3, //冰冻      C
        /// <summary>
        /// Numbers 4 and 5 have no member, so Imprison follows Frozen 3 with a gap.
        /// </summary>
        Imprison = 6,               //禁锢              C（测试待严）
        BrokenArmorDeep = 7,        //穿刺              -
        BrokenArmorCrit = 8,        //必定暴击          -
        /// <summary>
        /// 9 is unassigned between BrokenArmorCrit 8 and SpeedUp 10.
        /// </summary>
        SpeedUp = 10,               //加速              -
        BrokenArmorDamage = 11,     //易伤              -
        HighHpCrit = 12,            //怪物高血量暴击    -
        HitFly = 13,                //击飞              这个影响，会把技能取消掉，只能跳过一部分技能的释放，这个BUFF就废弃啦
        Slience = 14,               //沉默              C
        Blindness = 15,             //致盲              C
        /// <summary>
        /// 16 is skipped after Blindness 15.
        /// </summary>
        Dread = 17,                 //惊恐              C
        DazyAll = 18,               //晕眩              C (群体眩晕用)（迪茜别法下的甘埜尼）
        CantCooldown = 19,          //无法冷却          -
        Adsorb = 20,                //引力              C
        CantAction = 21,            //无法行动          C
        StopSkill = 22,              //停止技能          C
        Chaos = 23,                  //混乱：攻击于自己靠近的友方、同类型及敌方
        /// <summary>
        /// OffField 24 is the last member below TopAttr 50, leaving 25 to 49 free.
        /// </summary>
        OffField = 24,               //下场：战车

        //初始属性(50-100)
        TopAttr = 50,               //属性叠加      - (指定属性)
        MaxHurtHpPercent = 51,      //BOSS于单次伤害下的伤害值最高为其血量X%(probability表示概率，组合，如10,2000)
        MaxSkillHurtHpPercent =52,  //BOSS于技能作用下的伤害值最高为单次X%
        ShieldMaxHurtFromAtkPercent =53,    //每次受到伤害大于最大生命值/50的时候免疫一次，不少于npc攻击力*4倍（升级）
        /// <summary>
        /// 55 to 99 hold no member, so this initial-attribute band only uses 50 to 54.
        /// </summary>
        MaxHurtAtkPercent =54,  //BOSS于单次攻击伤害下的伤害值最高为单次X%

        //持续伤害(100 - 200 )
        LastBuff = 100,             //持续性伤害的生命扣除      C（共有方法执行 皮影戏中亦有使用）
        /// <summary>
        /// LastBuff takes 100, the first number of its band, so the named damage-over-time kinds
        /// start at 101.
        /// </summary>
        LastFire = 101,             //火焰                      C
        LastFrozen = 102,           //冰霜                      待定
        LastElectric = 103,         //电击                      C
        LastPoison = 104,           //毒素                      C
        Bleeding = 105,             //流血                      C
        LastPercent = 106,          //持续性伤害百分比          C
        ArmyPear = 107,             //金梨哥军团攻击怪物时，根据当前怪物的数量与军团数量差，无敌X%时间
        /// <summary>
        /// 108 has no member; SecondLostFixLife follows ArmyPear 107 at 109.
        /// </summary>
        SecondLostFixLife = 109,    //每秒持续掉固定生命，不受免伤等影响
        LastVoidFire = 110,         //虚空之炎
        PoisonSpit = 111,       //毒液喷吐 
        /// <summary>
        /// LastHurt 112 is the highest code below 200, so 113 to 199 are free.
        /// </summary>
        LastHurt = 112,               //每次伤害buff数值


        //增益持续恢复类似BUFF(200-299)
        LastHelpBuff = 200,  //持续增益(不允许超过最大值)         C
        /// <summary>
        /// Cure 201 and ShieldCure 205 carry the same comment text but are separate codes.
        /// </summary>
        Cure = 201,         //治疗                              C
        PeriodSelfBuff = 202,   //持续性自身(随机自身友军全体加属性)(异界之门，延展型当做装备)
                                //公式：temp1上限等级，temp2增幅，temp3战场上敌人最低属性
        AreaDamage = 203, //范围性百分比
        /// <summary>
        /// Angry 204 and Anger 425 are different codes despite the similar names.
        /// </summary>
        Angry = 204,//愤怒
        ShieldCure = 205,//治疗
        CureValue = 206,//治疗±
        LastAtkPercent = 207,//持续（攻击力）伤害百分比
        /// <summary>
        /// LastCustom 208 is the top of its band; 209 to 299 hold no member.
        /// </summary>
        LastCustom = 208,  //持续固定属性（任意buff） 百分比

        //立即生效BUFF(300-399)
        OnceBuff = 300,             //立即生效           C
        /// <summary>
        /// Electrical starts at 301, right after the OnceBuff marker at 300.
        /// </summary>
        Electrical = 301,           //感电（非本源）      -
        Barb = 302,                 //尖刺（非本源）      -
        Hold = 303,                 //攒势（非本源）      -
        SoulRecover = 304,          //灵魂（非本源）      -
        SoulDevoured = 305,         //灵魂侵蚀（非本源）  -
        SoulDef = 306,              //灵魂防御（非本源）  -
        HitBackClose = 307,         //近战反弹（非本源）  -
        FireReduce = 308,           //导火索（非本源）    -
        FrozenReduce = 309,         //摔碎（非本源）      -
        ElectricReduce = 310,       //退潮（非本源）      -
        PoisonReduce = 311,         //扩散（非本源）      -
        DamageUp = 312,             //增伤（非本源）      -
        BlockUp = 313,              //格挡增强（非本源）  -
        AtkSpeedUp = 314,           //攻速提升（非本源）  -
        PriorityAtk = 315,          //优先攻击低血量（非本源）  -
        HitBackSlight = 316,        //轻微反伤（非本源）  -
        CureLostHpSelf = 317,       //治疗已损失（非本源）  -
        CureLostHpHero = 318,       //治疗已损失（非本源）  -
        MainPassiveSkillCDUp =319,  //主动或者被动返回措施CD提升
        HitBackAndDaze = 320,       //近战反伤眩晕 被攻击几率
        CureDamage = 321 ,          //攻击治疗盾
        HpShield = 322,             //血量护盾,固定的伤害抵挡值
        DamageDecCount = 323,
        ToughnessBuff = 324,
        ShieldTarget = 325,
        SkillRefreshCD = 326,
        SameUnitDamage = 327,
        ResistControl = 328,
        AtkBaseUp = 329,
        AtkRefreshCD = 330,
        MutinySpread = 331,
        SkillDamageUp = 332,
        MainSkillDamageUp = 333,
        OnceMainSkillDamageUp = 334,
        DamageDec = 335,
        FireTransmit = 336,
        EnemyDieAtkPercent = 337,
        /// <summary>
        /// 338 and 339 are skipped after EnemyDieAtkPercent 337.
        /// </summary>
        TwilightImprint = 340,
        TwilightImprintDamage = 341,
        TwilightImprintBroken = 342,
        HurtDeep = 343,
        AllSummonDamage = 344,
        AllSummonCrit = 345,
        DoSelfSummon = 346,
        ImmortalRevive = 347,
        LifeStealHola = 348,
        DeadMasterRevive = 349,
        DamageReduceUp = 350,
        CritUp = 351,
        CurHpDamage = 352,
        AttrChainTM = 353,
        HitBackEdge = 354,
        RealDamage = 355,
        HpPercent = 356,
        AllReduce = 357,
        KillLowMonster = 358,
        HitBack = 359,
        ReleaseMain = 360,
        LimitAtkSpeed = 361,
        SummonResilient = 362,
        FireImmunity = 363,
        FrozenImmunity = 364,
        ElectricImmunity = 365,
        PoisonImmunity = 366,
        /// <summary>
        /// 367 and 369 have no member, on either side of MoveResistControl 368.
        /// </summary>
        MoveResistControl = 368,
        GroundRecover = 370,
        ExtShootSummon = 371,
        SwallowSummon = 372,
        DodgeRange = 373,
        DodgeSummoner = 374,
        DodgeMage = 375,
        DodgeArcher = 376,
        DodgeGuardian = 377,
        Dodge = 378,
        DodgeValue = 379,
        DamageDecSummoner = 380,
        DamageDecMage = 381,
        DamageDecArcher = 382,
        DamageDecGuardian = 383,
        DamageDecByMaxHp = 384,
        AttrHurt = 385,
        FireHurt = 386,
        FrozenHurt = 387,
        ElectricHurt = 388,
        PoisonHurt = 389,
        TimeBack = 390,
        ShieldPercent = 391,
        ShieldDec = 392,
        CurePercent = 393,
        CureDec = 394,
        DyingProtect = 395,
        CritedUp = 396,
        AtkSpeedDown = 397,
        DamageDeepEx = 398,
        /// <summary>
        /// SureCrit 399 is the last code of the 300-399 band.
        /// </summary>
        SureCrit = 399,

        /// <summary>
        /// From 400 on, no band comment appears; numbering just goes on after SureCrit 399, with
        /// holes such as 402, 410 and 421.
        /// </summary>
        CritCount = 400,
        Dedicate = 401,
        BottomPartDisable = 403,
        ShieldDamageReduce = 404,
        CritCure = 405,
        CantAtk = 406,
        OnceSureCrit = 407,
        Resilient = 408,
        MainSkillCanCrit = 409,
        CritResistUp = 411,
        CritDamageUp = 412,
        AtkHpDamage = 413,
        AtkDownMainCD = 414,
        AtkExtDamage = 415,
        Invincible = 416,
        BrokenArmorAppend = 417,
        PesterDamage = 418,
        SoulShockCrit = 419,
        RidiculeDamage = 420,
        LeaderDamage = 422,
        Anger = 425,
        CalmAngry = 426,
        DamageDecSummon = 427,
        BreakShield = 428,
        SpiderSacrifice = 430,
        IronWall = 431,
        Scavenge = 432,
        DieDread = 434,
        LifeSteal = 435,
        MutinyBoom = 436,
        SkillShieldAdd = 437,
        SkyShield = 438,
        LionDazy = 439,
        SummonHurt = 440,
        OnceCastleSkill = 441,
        SummonDamage = 442,
        BrokenArmorMagic = 443,
        DeadFlag = 444,
        ReflexCurtain = 445,
        TrickeryShield = 446,
        VoidFire = 447,
        BrokenMarks = 448,
        DoubleShoot = 449,
        NoCure = 450,
        AtkCount = 451,
        SkillAtkWave = 452,
        SkillAtkCount = 453,
        SkillLastTime = 454,
        BuffMaxCount = 455,
        SkillHitBackDist = 456,
        TheVoidSkillCD = 457,
        LeaderSkillCDUp = 458,
        SkillCoolUp = 459,
        SummonAllAttr = 460,
        VolumeMonster = 461,
        AtkComponentAtkUp = 462,
        SkillAreaUp = 463,
        ShieldResilient = 464,
        /// <summary>
        /// 465 is skipped before ShareAttack 466, and 467 before AllSkillCDDesc 468.
        /// </summary>
        ShareAttack = 466,
        AllSkillCDDesc = 468,
        SmokeBomb = 469,
        ControlSummoner = 470,
        PhysicsAtkResilient = 471,
        MagicAtkResilient = 472,
        AtkResilient = 473,
        DazyedTimeUp = 474,
        BurnedTimeUp = 475,
        FrozenedTimeUp = 476,
        SlowedTimeUp = 477,
        EachUnitTeamFeature = 478,
        EachUnitETeamFeature = 479,
        SkillCDSpeed = 480,
        SkillCDSpeedDec = 481,
        LinkUnit = 482,
        OnceAtkSkill = 483,
        Catapult = 484,
        NoHeroDamageReduce = 485,
        NoHeroAtkDamageReduce = 486,
        MainSkillEffectDownEffect = 487,
        NoShield = 488,
        SkillDamageDec = 489,
        LockCD = 490,
        /// <summary>
        /// CustomType 499 and Custom 500 are two separate codes, one just below and one at the
        /// start of the 500s.
        /// </summary>
        CustomType = 499,

        Custom = 500,
        TimeTravel = 501,
        ManipulationExplode = 502,
        ConcentricCritDamage = 503,
        GlowingShieldStrengthen = 505,
        ShadowSightStrengthen = 506,
        LeaderShieldStrengthen = 507,
        CureLostHpStrengthen = 508,
        LeaderDazyStrengthen = 509,
        CastleReduceStrengthen = 510,
        SlowStrengthen = 511,
        DamageDeepStrengthen = 512,
        ArmorTabletStrengthen = 513,
        WarCritStrengthen = 514,
        ArchorHurtDeep = 515,
        BrokenHurtDeep = 516,
        SummonDie = 517,
        SummonDamageMove = 518,
        SummonRandomBoss = 519,
        ElementDamagePercent = 520,
        ChargerAtkLifeStealHola = 521,
        SkillCountShoot = 522,
        SkillCountShootEx = 523,
        FightTheDeath = 524,
        OnceSkillUp = 525,
        SkillCDReset = 526,
        CureGetShield = 527,
        ChargerShield = 528,
        GuardianFloorHp = 529,
        HeroHp = 530,
        CheckChargerShield = 531,
        ElementTime = 532,
        LowHpExtDamage = 533,
        HighHpExtDamage = 534,
        ResilientDamage = 535,
        /// <summary>
        /// 536 to 549 are unassigned after ResilientDamage 535.
        /// </summary>
        EnthusiasmWar = 550,
        ArchorBrokenArmor = 551,
        ArcherDamageDelay = 560,
        ArcherDamageDelayBuff = 561,
        MegaSkill2Damage = 562,
        DefendThrough = 564,
        SkillEnemy = 575,
        SkillSelf = 576,
        AtkDefDec = 577,
        AtkDef = 578,
        DefThrough = 579,
        ResThrough = 580,
        SameTargerAtkSpeed = 581,
        ElementAtkEffect = 582,
        ArmorDieBuff = 583,
        Crit2Atk = 584,
        Crit2ExtDamage = 585,
        NoCrit = 586,
        MaxHpDamage = 587,
        Hit = 588,
        HitValue = 589,
        HitDec = 590,
        HitValueDec = 591,
        DodgeDec = 592,
        DodgeValueDec = 593,
        AddHpUpLimit = 594,
        SkillCooldownDec = 595,
        MainSkillEffectUp = 596,
        SummonStrengthen = 597,
        LifeTimePercent = 598,
        LifeTimeDec = 599,

        /// <summary>
        /// Atn through Defense take 600 to 605, and their Dec forms at 610 to 615 keep the same
        /// order ten higher, e.g. Def 602 and DefDec 612.
        /// </summary>
        Atn = 600,
        Int = 601,
        Def = 602,
        Res = 603,
        Atk = 604,
        Defense = 605,
        /// <summary>
        /// AtnReduce 606 and IntReduce 607 are distinct codes from AtnDec 610 and IntDec 611.
        /// </summary>
        AtnReduce = 606,
        IntReduce = 607,
        AtnDec = 610,
        IntDec = 611,
        DefDec = 612,
        ResDec = 613,
        AtkDec = 614,
        DefenseDec = 615,
        AtnHurt = 616,
        IntHurt = 617,
        NormalDamage = 618,
        NoDodge = 619,
        ShadowFlow = 620,
        Crit2Damage = 621,
        ShieldAdd = 622,
        Pester = 623,
        PesterDaze = 624,
        SoulShock = 625,
        AtkAppendDamage = 626,
        DownMainCD = 627,
        RepairMark = 628,
        RepairCurePercent = 629,
        DedicateFlag = 630,
        ResistCrit = 631,
        LowDistExtDamage = 632,
        HighDistExtDamage = 633,
        DragonReverse = 635,
        CritCompensate = 636,
        GhostEyes = 637,
        FlowerMark = 638,
        AtkArea = 639,
        ThunderousMark = 640,
        Thunderous = 641,
        TriggerSkill = 642,
        CureVirtualHp = 643,
        DyingCureVirtualHp = 644,
        LuckyDodge = 646,
        NarcissusBless = 647,
        IceMirrorRes = 648,
        OnceDamage = 649,
        OnceArmorDamage = 650,
        CantRelive = 651,
        NoMock = 652,
        FirstHpDownSkill = 653,
        FireAbsorb = 654,
        ElectricReturn = 655,
        MagicShield = 656,
        DecControlValue = 657,
        RepeatAttack = 658,
        TriggerDamage = 659,
        ShiftDamage = 660,
        FightMana = 661,
        SaveOverCure = 662,
        OverCure = 663,
        BloodyRose = 664,
        AtkValueDown = 665,
        ShieldSteal = 666,
        SkillTargetExtDamage = 667,
        RemoveBuff = 668,
        DamageCure = 669,
        CuredAppend = 670,
        RCurePercent = 671,
        HighShield = 672,
        Floor1Shield = 673,
        Floor2Shield = 674,
        Floor3Shield = 675,
        PhysicsShield = 676,
        Mutiny = 677,
        SkillDamageReduce = 678,
        FinalSkillHurtPlus = 679,
        /// <summary>
        /// SkillCD 680 is separate from SkillCooldownDec 595, AllSkillCDDesc 468 and SkillCDDec
        /// 761.
        /// </summary>
        SkillCD = 680,
        FromCantSelect = 681,
        LootLife = 682,
        CritShield = 683,
        SkillHurt = 684,
        DodgeNoOppoEnemy = 685,
        FloorShield = 686,
        AtkHurt = 687,
        KeepAlive = 688,
        SkillShareDamage = 689,
        /// <summary>
        /// 690 to 697 hold no member before ReleaseBuffCount 698.
        /// </summary>
        ReleaseBuffCount = 698,
        ShowEffect = 699,

        AttackBonusBuff = 700,
        TrialSkillReleaseCure = 701,
        TrialNoRelive = 702,
        TrialHeroDie = 703,
        TrialMinHpShield = 704,
        AtkDamageReduce = 705,
        MatchTargetSelfBuff = 706,
        ShowPartEffect = 707,
        SkiilAfterUpAtk = 708,
        SkiilAfterUpHp = 709,
        /// <summary>
        /// Value codes 710 to 715 and DownValue codes 720 to 725 list the six stats in the same
        /// order, each DownValue ten above its Value, e.g. AtkValue 712 and AtkDownValue 722.
        /// </summary>
        AtnValue = 710,
        IntValue = 711,
        AtkValue = 712,
        DefValue = 713,
        ResValue = 714,
        DefendValue = 715,
        AtnDownValue = 720,
        IntDownValue = 721,
        AtkDownValue = 722,
        DefDownValue = 723,
        ResDownValue = 724,
        DefendDownValue = 725,
       
        LastFireUp = 730,        //LastFire buff加强
        BleedingUp = 731,     //Bleeding buff加强
        CureTarget = 732,//治疗目标
        CureTargetDec = 733,//治疗目标

        // The numbers from 740 are guessed from the callers: the pairs BuffData reads as ranges
        // (VirtualBeat-DefenceReduce, SlowWeakness-BindSoul, PowerBuff-MoveSpeedBuff,
        // PowerUpBuff-PhysicalAndMagicDefenceUpBuff) stay next to each other, and DodgeBase and
        // DamageDecBase keep room for the job offsets UnitData adds to them.
        VirtualBeat = 740,
        DefenceReduce = 741,
        SlowWeakness = 742,
        BindSoul = 743,
        PowerBuff = 744,
        MoveSpeedBuff = 745,
        PowerUpBuff = 746,
        PhysicalAndMagicDefenceUpBuff = 747,
        PushBack = 748,
        AbnormalReset = 749,
        AbnormalReverse = 750,
        BadStates = 751,
        BadStatesReverse = 752,
        AddLastPercentPercent = 753,
        Effect_LastBuffRatio = 754,
        Cant_CureLost = 755,
        /// <summary>
        /// CritDamage 756 is a different code from CritDamageUp 412.
        /// </summary>
        CritDamage = 756,
        CustomHurtAll = 757,
        CustomHurtSelf = 758,
        HitBackDamage = 759,
        MutinyBoomHp = 760,
        SkillCDDec = 761,
        SkillCDDivBase = 762,
        终极战争黑白 = 763,
        /// <summary>
        /// 764 to 769 are free below DodgeBase 770, and 771 to 779 carry no member, so DodgeBase
        /// plus 3 is 773, a number with no name of its own; DodgeBase is also distinct from Dodge
        /// 378.
        /// </summary>
        DodgeBase = 770,
        /// <summary>
        /// 781 to 899 carry no member, so any offset added to DamageDecBase gives an unnamed code;
        /// it is distinct from DamageDec 335.
        /// </summary>
        DamageDecBase = 780,

        /////// 把非buff类型的逻辑保留至此 /////////
        IsHandle = 900, //多个伤
        SelfHpBoundBuff = 901,  //自己的触发型buff执行范围内加血量或减血量

        BindBuff = 902, //绑定buff
        FromTopBuff = 903,  //按照buff来源的最高属性计算
        SelfHpDownBuff = 904,   //自己的血量降低时执行佣兵的触发型buff
        AccumulateCountBuff = 905,  //累积后再生效
        SameUnitBuff = 906,     //单位出现几次生效一次
        SelfBuff = 907,         //自己触发的buff
        EnemyBuff = 908,        //敌人触发的buff
        SummonerHpDownBuff = 909,   //自己召唤物的血量降低时执行的触发型buff
        FirstHpDown = 910,  //第一次自己的血量降低时执行的触发型buff
        SummonerHpBoundBuff = 911,  //召唤物血量变化时，自己的触发型buff血量范围内的执行
        ContinuousBuff = 912,   //连续触发后再生效
        AccumulateDamageBuff = 913, //累计伤害多少后再生效接下来的百分比
        LockAtkTarget = 914,    //锁定目标攻击
        TriggerBuff = 915,//时间降临,技能释放buff
        UnitAliveNumBuff = 916,//单位存活数量buff
        AccumulateHpBuff = 917, //开场buff
        AddHpUpLimitValue = 918, //提升生命上限
        /// <summary>
        /// MaxHandle 1000 is greater than every code from IsHandle 900 to 918, while SummonTime
        /// 1001 and GanDian 9001 sit above it; 919 to 999 are free.
        /// </summary>
        MaxHandle = 1000,
        SummonTime = 1001,//召唤物，按时间归零
        GanDian = 9001, //误放毒药中毒改造

           
       /// <summary>
       /// Max 99999 exceeds every other member; GanDian 9001 is the next highest.
       /// </summary>
       Max = 99999,
    }
}
