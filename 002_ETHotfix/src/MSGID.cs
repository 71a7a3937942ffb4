/*
 * Defines numeric ids as ushort constants, grouped into blocks of nearby values that share a name
 * stem, and turns an id back into text. GetCMD and GetMSG each look an id up in their own private
 * static dictionary, which every caller shares for the life of the type. Each returns the stored
 * name, or the id's decimal digits when the table has no entry for it. Command ids and message ids
 * reuse some of the same numbers, so the caller must already know which kind of id it holds and
 * call the matching method. The shown code imposes no order on calls.
 */
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// Every member is a constant or static, so nothing needs an instance and callers write
    /// MSGID.BUY_GOLD directly. Because each id is a const, the compiler copies its value into
    /// every place that reads it, including other assemblies. After renumbering an id, every
    /// project that uses it must be rebuilt, or it keeps the old number. Const values can also
    /// serve as case labels in switch statements.
    /// </summary>
    public class MSGID
    {
        //所有Message均是静态常量形式集中放置在MSGID类中
        //下面有4个区间：
        //1. [1,499]保留 目前主要用于CMD消息
        //2. [500,999]服务器推送消息
        //3. [1000,1099]集团推送消息
        //4. [1100,1199]好友推送消息
        public const ushort CMD_GM_COMMAND = 100;

        /// <summary>
        /// Ids from 1002 to 1031 begin by twos and then run mostly by ones. Several of these
        /// numbers are reused by the legion message ids near the end: 1002, 1004 and 1006 each name
        /// one command here and one message there. The number alone therefore does not tell which
        /// constant was meant.
        /// </summary>
        public const ushort BUY_GOLD = 1002;
        public const ushort UNLOCK = 1004;
        public const ushort TUTORIAL_DONE = 1006;
        public const ushort NAME_CHANGE = 1008;
        /// <summary>
        /// From 1008 the step changes from two to one, so 1008, 1009 and 1010 are all taken. Below
        /// 1011 in this run, only 1003, 1005 and 1007 stay free.
        /// </summary>
        public const ushort USE_GIFTCODE = 1009;
        public const ushort USE_CHANNELGIFTCODE = 1010;
        /// <summary>
        /// 1016 to 1018 are consecutive. 1011 to 1015 have no constant in this class, commands or
        /// messages, so a new value placed there clashes with nothing here.
        /// </summary>
        public const ushort DAILY_REDDOT = 1016;
        public const ushort SETFIGHTAUTO = 1017;
        public const ushort SETFIGHTSPEED = 1018;
        /// <summary>
        /// 1021 to 1025 are consecutive, 1026 is skipped, and 1027 to 1031 follow.
        /// </summary>
        public const ushort SEVEN_LOGIN = 1021;
        public const ushort REFRESH_ADDRESS = 1022;
        public const ushort LEVEL_BONUS = 1023;
        public const ushort ENTER_CHAPTER = 1024;
        public const ushort QUESTION_BONUS = 1025;
        public const ushort TUTORIAL_DEAL = 1027;
        /// <summary>
        /// 1028 to 1031 close the run. 1031 is the highest value below the lone id at 1099.
        /// </summary>
        public const ushort CMD_ACCOUNT_TRANSFER = 1028;
        public const ushort CMD_ACCOUNT_BIND = 1029;
        public const ushort CMD_ACCOUNT_UNBINDTRANSFER = 1030;
        public const ushort CMD_UPLOAD_FIREBASETOKEN = 1031;

        /// <summary>
        /// This id stands alone at 1099, the top of the 1000 to 1099 hundred, so 1032 to 1098 have
        /// no command constant.
        /// </summary>
        public const ushort CMD_DOANLOADBONUS = 1099;

        /// <summary>
        /// 1201 to 1226 form one unbroken run of 26 ids. 1201 is also the value of
        /// MSG_PUSH_RED_PACKET_ENTER near the end, so for that number only the choice between
        /// GetCMD and GetMSG separates the two names.
        /// </summary>
        public const ushort PLAYER_QUERY_INFO = 1201;
        public const ushort LOAD_LOG_RECORD = 1202;
        public const ushort SET_RECORD = 1203;
        public const ushort SET_DAILY_RECORD = 1204;
        public const ushort CHAT_SEND = 1205;
        public const ushort CHAT_REPORT = 1206;
        public const ushort REPORT_TA_LOG = 1207;
        public const ushort LOAD_BATTLE_RECORD = 1208;
        public const ushort QUERY_BATTLE_RECORD = 1209;
        public const ushort GET_RANDOM_NAME = 1210;
        public const ushort QUERY_HANGBATTLE_RECORD = 1211;
        public const ushort FIGURE_CHANGE = 1212;
        public const ushort FIGURE_NEWFLAG = 1213;
        public const ushort ACTIVE_APPELLATION = 1214;
        public const ushort RECOVERY_APPELLATION = 1215;
        public const ushort REMOVE_APPELLATION = 1216;
        public const ushort CMD_HERO_BLESS = 1217;
        public const ushort CMD_CHAPTER_ACHIEVE = 1218;
        public const ushort RECOVERY_HEAD = 1219;
        public const ushort CMD_CHAT_SHARE_DRAW = 1220;
        public const ushort PLAYER_QUERY_QQGROUP = 1221;
        public const ushort CMD_BULLET_CHAT_ENTER_ROOM = 1222;
        public const ushort CMD_BULLET_CHAT_LEAVE_ROOM = 1223;
        public const ushort CMD_BULLET_CHAT_SEND = 1224;
        public const ushort CMD_VIPCARD_CHAT_HEAD = 1225;
        /// <summary>
        /// 1226 ends the run. No constant in this class takes a value from 1227 to 1400.
        /// </summary>
        public const ushort CMD_SET_PUSHNOTIFICATION = 1226;

        /// <summary>
        /// Seven ids, 1401 to 1407, with no gap. 1408 to 1410 are unassigned before the next group
        /// starts at 1411.
        /// </summary>
        public const ushort CHARGE_BUILD_ORDER = 1401;
        public const ushort CHARGE_BY_VOUCHER = 1402;
        public const ushort CHARGE_QUERY_ORDERS = 1403;
        public const ushort CHARGE_FINISH_ORDER = 1404;
        public const ushort CHARGE_FAKE_NOTIFY = 1405;
        public const ushort CHARGE_HIVE_VERIFY = 1406;
        public const ushort CHARGE_HIVE_RESTORE = 1407;

        /// <summary>
        /// 1411 to 1417 are all taken, although 1417 is listed after the theme draw ids. Within a
        /// group, the order of declaration is not always the numeric order.
        /// </summary>
        public const ushort CMD_YUMMY_DRAW = 1411;
        public const ushort CMD_YUMMY_FLAPPY_START = 1412;
        public const ushort CMD_YUMMY_FLAPPY_BALANCE = 1413;
        public const ushort CMD_YUMMY_FLAPPY_BUY = 1414;
        public const ushort CMD_THEME_SHAPE_DRAW = 1415;
        public const ushort CMD_THEME_THRONE_DRAW = 1416;
        public const ushort CMD_YUMMY_FLAPPY_AUTO = 1417;

        /// <summary>
        /// Four ids, 1421 to 1424, followed by six unassigned values, 1425 to 1430.
        /// </summary>
        public const ushort CMD_THEME_TOHNOTOWER_BATTLE = 1421;
        public const ushort CMD_THEME_TOHNOTOWER_BATTLE_OVER = 1422;
        public const ushort CMD_THEME_TOHNOTOWER_BATTLE_JUPM = 1423;
        public const ushort CMD_THEME_TOHNOTOWER_WIPE = 1424;

        /// <summary>
        /// 1431 to 1435. With 1436 to 1448 unassigned, this is the last gap before the long
        /// unbroken run that starts at 1449.
        /// </summary>
        public const ushort CMD_THEME_BOSS_BATTLE = 1431;
        public const ushort CMD_THEME_BOSS_SWEEP = 1432;
        public const ushort CMD_THEME_BOSS_RECEIVE = 1433;
        public const ushort CMD_THEME_BOSS_SYNC = 1434;
        public const ushort CMD_THEME_HERO_GRADE_FAVOR = 1435;

        /// <summary>
        /// 1449 opens a run with no gaps. It continues through 1477 in this group and 1478 to 1500
        /// in the next, 52 values in all, and 1501 beyond it is ACTIVITY_BUY. A new id for these
        /// names cannot sit next to them numerically without colliding, so it has to take a free
        /// value elsewhere.
        /// </summary>
        public const ushort CMD_CARNIVAL_CARD_AUTO = 1449;
        public const ushort CMD_THEME_BONUS_FREE = 1450;
        public const ushort CMD_THEME_BUY = 1451;
        public const ushort CMD_THEME_BONUS = 1452;
        public const ushort CMD_THEME_TASK = 1453;
        public const ushort CMD_THEME_SHOP = 1454;
        public const ushort CMD_THEME_SET_NEW = 1455;
        public const ushort CMD_THEME_RUSH_USE = 1456;
        public const ushort CMD_THEME_HERO_DRAW = 1457;
        public const ushort CMD_THEME_HERO_BATTLE = 1458;
        public const ushort CMD_THEME_HERO_BALANCE = 1459;
        public const ushort CMD_THEME_HERO_QUICK_BATTLE = 1460;
        public const ushort CMD_THEME_RANK_THUMB = 1461;
        public const ushort CMD_THEME_WISH_DRAW = 1462;
        public const ushort CMD_THEME_WISH_DRAW_SET = 1463;
        public const ushort CMD_THEME_BUY_SCORE = 1464;
        public const ushort CMD_THEME_ASSIGN_SET = 1465;
        public const ushort CMD_THEME_ASSIGN_GET = 1466;
        /// <summary>
        /// The carnival names are spread out by value: 1449 sits before the theme ids, 1467 to 1473
        /// are in the middle, and 1492 is in the next group. One name stem is not one numeric
        /// range.
        /// </summary>
        public const ushort CMD_CARNIVAL_DRAW = 1467;
        public const ushort CMD_CARNIVAL_CARD_START = 1468;
        public const ushort CMD_CARNIVAL_CARD_VERIFY = 1469;
        public const ushort CMD_CARNIVAL_CARD_BALANCE = 1470;
        public const ushort CMD_CARNIVAL_DUNGEON_BATTLE = 1471;
        public const ushort CMD_CARNIVAL_DUNGEON_BALANCE = 1472;
        public const ushort CMD_CARNIVAL_CARD_BUY_TIMES = 1473;
        public const ushort CMD_THEME_WISH_TIMES_REWARD = 1474;
        public const ushort CMD_THEME_DISPLAY_REWARD = 1475;
        public const ushort CMD_THEME_DISPLAY_BATTLE = 1476;
        public const ushort CMD_THEME_DISPLAY_BALANCE = 1477;
        /// <summary>
        /// These three use five digits, 12401 to 12403, and are the largest values in the class,
        /// far above the 1470s they are listed among. They still fit, because ushort holds 0 to
        /// 65535. A value above 65535 would not compile as a ushort constant.
        /// </summary>
        public const ushort CMD_HERO_DRILL_INFO = 12401;
        public const ushort CMD_HERO_DRILL_COMPLETE = 12402;
        public const ushort CMD_HERO_DRILL_REWARD = 12403;

        /// <summary>
        /// 1478 follows straight on from 1477 above, so the run is unbroken even though the drill
        /// ids sit between them in the text.
        /// </summary>
        public const ushort CMD_RALLY_PUZZLE = 1478;
        public const ushort CMD_RALLY_DRAW_SET_FAVOR = 1479;
        public const ushort CMD_RALLY_DRAW = 1480;
        public const ushort CMD_RALLY_RUSH_BET = 1481;
        public const ushort CMD_RALLY_RUSH_SEED = 1482;
        public const ushort CMD_RALLY_BUY_PUZZLE = 1483;
        public const ushort CMD_RALLY_RUSH_EASY = 1484;
        public const ushort CMD_RALLY_MATCH_ROLES = 1485;
        public const ushort CMD_RALLY_MATCH_WEAK = 1486;
        public const ushort CMD_RALLY_MATCH_OPPONENT = 1487;
        public const ushort CMD_RALLY_MATCH_CHALLENGE = 1488;
        public const ushort CMD_RALLY_MATCH_STARBOX = 1489;
        public const ushort CMD_RALLY_MATCH_SELFRANK = 1490;
        public const ushort CMD_RALLY_MATCH_MODEL = 1491;
        /// <summary>
        /// 1492 and 1493 carry carnival and theme names yet fall inside this run by value. When
        /// checking whether a number is taken, search by number rather than by name.
        /// </summary>
        public const ushort CMD_CARNIVAL_DUNGEON_JUMP = 1492;
        public const ushort CMD_THEME_HERO_JUMP = 1493;
        public const ushort CMD_THEME_PERSENT_SELECT = 1494;
        public const ushort CMD_THEME_PERSENT_DRAW = 1495;
        /// <summary>
        /// 1496 to 1499 fill the last slots before 1500. CMD_YUMMY_SYNTHESIS_AUTO shares their name
        /// stem but has the value 1519, in the activity group.
        /// </summary>
        public const ushort CMD_YUMMY_SYNTHESIS_BUY = 1496;
        public const ushort CMD_YUMMY_SYNTHESIS_START = 1497;
        public const ushort CMD_YUMMY_SYNTHESIS_BALANCE = 1498;
        public const ushort CMD_YUMMY_SYNTHESIS_STAR_REWARD = 1499;
        /// <summary>
        /// 1500 closes the run. It is numerically next to ACTIVITY_BUY at 1501, though the two are
        /// far apart in the file.
        /// </summary>
        public const ushort CMD_THEME_SET_FAVOR_PASS = 1500;

        /// <summary>
        /// 1901 to 1913, with no gaps. This group is listed before the 1800 group, so values do not
        /// ascend through the file. To find out whether a number is free, search the whole class
        /// for it rather than looking at neighbouring lines.
        /// </summary>
        public const ushort CMD_MARKET_DRAW = 1901;
        public const ushort CMD_MARKET_CHANGETOKEN = 1902;
        public const ushort CMD_MARKET_EXCHANGE = 1903;
        public const ushort CMD_MARKET_STARDRAW = 1904;
        public const ushort CMD_VALENTINE_QUESTION_START = 1905;
        public const ushort CMD_VALENTINE_QUESTION_VERIFY = 1906;
        public const ushort CMD_VALENTINE_QUESTION_BALANCE = 1907;
        public const ushort CMD_VALENTINE_QUESTION_BUY_TIMES = 1908;
        public const ushort CMD_CUSTOMGIFT_SET = 1909;
        public const ushort CMD_REDPACKETRAIN_REWARD = 1910;
        public const ushort CMD_MID_AUTUMN_STACK_START = 1911;
        public const ushort CMD_MID_AUTUMN_STACK_BALANCE = 1912;
        public const ushort CMD_MID_AUTUMN_STACK_BUY_TIMES = 1913;

        /// <summary>
        /// 1930 to 1941, with no gaps. The boss relay ids, 1937 to 1940, sit inside the run, and
        /// 1941 returns to the bubble names.
        /// </summary>
        public const ushort CMD_HALLOWEEN_DIVINATION = 1930;
        public const ushort CMD_HALLOWEEN_DRAW = 1931;
        public const ushort CMD_HALLOWEEN_DRAW_RANK = 1932;
        public const ushort CMD_HALLOWEEN_BUBBLE_STAR_REWARD = 1933;
        public const ushort CMD_HALLOWEEN_BUBBLE_BUY = 1934;
        public const ushort CMD_HALLOWEEN_BUBBLE_BALANCE = 1935;
        public const ushort CMD_HALLOWEEN_BUBBLE_START = 1936;
        public const ushort CMD_THEME_BOSS_RELAY_BUY = 1937;
        public const ushort CMD_THEME_BOSS_RELAY_START = 1938;
        public const ushort CMD_THEME_BOSS_RELAY_JUMP = 1939;
        public const ushort CMD_THEME_BOSS_RELAY_BALANCE = 1940;
        public const ushort CMD_HALLOWEEN_BUBBLE_AUTO = 1941;

        /// <summary>
        /// 1950, 1951 and 1959 here, together with 1952 to 1958 in the next group, make every value
        /// from 1950 to 1959 taken.
        /// </summary>
        public const ushort CMD_ANNIVERSARY_DRAW = 1950;
        public const ushort CMD_THEME_TIMEMEMORY_VIEWED = 1951;
        public const ushort CMD_ANNIVERSARY_DIVIDEND = 1959;

        /// <summary>
        /// Seven consecutive ids, 1952 to 1958, fill the hole between 1951 and 1959 just above.
        /// </summary>
        public const ushort CMD_MERGEBIGWATERMELON_STAR_REWARD = 1952;
        public const ushort CMD_MERGEBIGWATERMELON_BUY = 1953;
        public const ushort CMD_MERGEBIGWATERMELON_BALANCE = 1954;
        public const ushort CMD_MERGEBIGWATERMELON_START = 1955;
        public const ushort CMD_MERGEBIGWATERMELON_AUTO = 1956;
        public const ushort CMD_MERGEBIGWATERMELON_PROP_USE = 1957;
        public const ushort CMD_MERGEBIGWATERMELON_PROP_BUY = 1958;

        /// <summary>
        /// 1800 to 1809, all taken, although they are listed after the 1950s. The spring ids 1804
        /// to 1806 and 1809 are interleaved with the jump map ids, so a name stem does not map to a
        /// contiguous range.
        /// </summary>
        public const ushort CMD_JUMPMAPGAME_STAR_REWARD = 1800;
        public const ushort CMD_JUMPMAPGAME_BUY = 1801;
        public const ushort CMD_JUMPMAPGAME_BALANCE = 1802;
        public const ushort CMD_JUMPMAPGAME_START = 1803;
        public const ushort CMD_NEWSPRINGSIGN_DAILY = 1804;
        public const ushort CMD_NEWSPRINGSIGN_STEP = 1805;
        public const ushort CMD_SPRING_EXCHANGE = 1806;
        public const ushort CMD_JUMPMAPGAME_REVIVE = 1807;
        public const ushort CMD_JUMPMAPGAME_AUTO = 1808;
        public const ushort CMD_SPRING_EXCHANGE_BUY = 1809;

        /// <summary>
        /// 1820 to 1822. The area lucky code ids near the end carry similar names but the values
        /// 9901 to 9903, so they are distinct ids, and a check against one set never matches the
        /// other.
        /// </summary>
        public const ushort CMD_ZONE_LUCKY_CODE_EXCHANGE = 1820;
        public const ushort CMD_ZONE_LUCKY_CODE_DISPLAY = 1821;
        public const ushort CMD_ZONE_LUCKY_CODE_BOARD = 1822;

        /// <summary>
        /// 1501 to 1519, with only 1510 unassigned, followed by two gift pack ids at 1551 and 1552.
        /// 1501 follows directly on 1500 from the theme run.
        /// </summary>
        public const ushort ACTIVITY_BUY = 1501;
        public const ushort ACTIVITY_BONUS = 1502;
        public const ushort ACTIVITY_BUY_SCORE = 1503;
        public const ushort ACTIVITY_VIEW_ADS = 1504;
        public const ushort ACTIVITY_DAILY_SIGN = 1505;
        public const ushort ACTIVITY_TASK = 1506;
        public const ushort CMD_ACTIVITY_SUPPLY_BONUS = 1507;
        public const ushort CMD_ACTIVITY_SHARE_TASK = 1508;
        public const ushort ACTIVITY_RESET = 1509;
        public const ushort ACTIVITY_TASK_ALL = 1511;
        public const ushort ACTIVITY_SET_DAILY_SALE = 1512;
        public const ushort ACTIVITY_REMNANT_EXCHANGE = 1513;
        public const ushort CMD_CHAIN_GROUP_SELECT = 1514;
        public const ushort CMD_DIAMOND_MONTHLY_CARD_GIVE = 1515;
        public const ushort CMD_HERO_BOOST_SELECT = 1516;
        public const ushort CMD_ACTIVITY_TAP_SIGN = 1517;
        public const ushort CMD_ACTIVITY_FACEBOOK_SIGN = 1518;
        /// <summary>
        /// 1519 shares a name stem with 1496 to 1499, yet its value places it in this run.
        /// </summary>
        public const ushort CMD_YUMMY_SYNTHESIS_AUTO = 1519;
        /// <summary>
        /// 1551 and 1552 stand apart, with 1520 to 1550 and 1553 to 1600 unassigned around them.
        /// </summary>
        public const ushort GIFTPACK_CUSTOM = 1551;
        public const ushort GIFTPACK_PUSH = 1552;

        /// <summary>
        /// 1601 to 1610, with no gaps. 1611 to 1619 are unassigned before the ladder group.
        /// </summary>
        public const ushort CMD_RANK_QUERY_BOARD = 1601;
        public const ushort CMD_RANK_QUERY_TOP = 1602;
        public const ushort CMD_RANK_QUERY_TOP1 = 1603;
        public const ushort CMD_RANK_QUERY_INDEX = 1604;
        public const ushort CMD_RANK_QUERY_TOP1_BATCH = 1605;
        public const ushort CMD_RANK_WORSHIP_TOP = 1606;
        public const ushort CMD_SERVER_ACHIEVE_QUERY = 1607;
        public const ushort CMD_SERVER_ACHIEVE_BONUS = 1608;
        public const ushort CMD_SERVER_ACHIEVE_BONUS_ALL = 1609;
        public const ushort CMD_RANK_QUERY_AROUND = 1610;

        /// <summary>
        /// 1620 to 1632, with every value taken, so the next free number after this group is 1633.
        /// </summary>
        public const ushort LADDER_CHECKVERSION = 1620;
        public const ushort LADDER_REFRESH = 1621;
        public const ushort LADDER_MATCHBATTLE = 1622;
        // The view and the team copy have no id in any file: guessed, the block's two gaps in their methods' order.
        public const ushort LADDER_VIEW_TEAM = 1623;
        public const ushort LADDER_LOAD_OPPONENT = 1624;
        public const ushort LADDER_CHECKBATTLE = 1625;
        public const ushort LADDER_BALANCEBATTLE = 1626;
        public const ushort LADDER_TEAM_COPY = 1627;
        public const ushort LADDER_STARTBATTLE = 1628;
        public const ushort LADDER_CHALLENGE_BUY = 1629;
        public const ushort LADDER_JUMP_BATTLE = 1630;
        public const ushort LADDER_WEEKLY_BONUS = 1631;
        public const ushort LADDER_WORSHIP = 1632;

        /// <summary>
        /// 1641 to 1648, with no gaps.
        /// </summary>
        public const ushort ASSIGN_ACCEPT = 1641;
        public const ushort ASSIGN_SPEEDUP = 1642;
        public const ushort ASSIGN_RESET = 1643;
        public const ushort ASSIGN_FINISH = 1644;
        public const ushort ASSIGN_WORKED = 1645;
        public const ushort ASSIGN_ALLACCEPT = 1646;
        public const ushort ASSIGN_ALLFINISH = 1647;
        public const ushort ASSIGN_LOCK = 1648;

        /// <summary>
        /// 1651 to 1655, with no gaps. 1649 and 1650 are unassigned between this group and the one
        /// above.
        /// </summary>
        public const ushort REWARDBOARD_ACCEPT = 1651;
        public const ushort REWARDBOARD_SPEEDUP = 1652;
        public const ushort REWARDBOARD_REFRESH = 1653;
        public const ushort REWARDBOARD_FINISH = 1654;
        public const ushort REWARDBOARD_UPDATE = 1655;

        /// <summary>
        /// A single id at 1681, with 1656 to 1680 and 1682 to 1720 unassigned around it.
        /// </summary>
        public const ushort HOME_HEROBONUS = 1681;

        /// <summary>
        /// 1721 to 1725, with no gaps.
        /// </summary>
        public const ushort TOWER_START_BATTLE = 1721;
        public const ushort TOWER_BALANCE_GAME = 1722;
        public const ushort TOWER_DAILY_REWARD = 1723;
        public const ushort TOWER_ACHIEVE = 1724;
        public const ushort TOWER_JUMP = 1725;

        /// <summary>
        /// 1731 to 1735. The first three names match the tower group at the same offsets, ten
        /// higher: start battle 1721 becomes 1731, balance 1722 becomes 1732, and daily reward 1723
        /// becomes 1733.
        /// </summary>
        public const ushort RACETOWER_START_BATTLE = 1731;
        public const ushort RACETOWER_BALANCE_GAME = 1732;
        public const ushort RACETOWER_DAILY_REWARD = 1733;
        public const ushort RACETOWER_TASK_REWARD = 1734;
        public const ushort RACETOWER_TASK_SCHEDULE = 1735;

        /// <summary>
        /// 1740 to 1750 here run straight into 1751 to 1753 below, so 1740 to 1753 is unbroken
        /// across the throne and zodiac names.
        /// </summary>
        public const ushort THRONE_DECOMPOSECHIP = 1740;
        public const ushort THRONE_UPGRADE = 1741;
        public const ushort THRONE_SETUNIT = 1742;
        public const ushort THRONE_OFFUNIT = 1743;
        public const ushort THRONE_REPLACE = 1744;
        public const ushort THRONE_STARUP = 1745;
        public const ushort THRONE_COMPOSE = 1746;
        public const ushort THRONE_REBIRTH = 1747;
        public const ushort THRONE_ENERGY = 1748;
        public const ushort THRONE_ENERGYOFF = 1749;
        public const ushort THRONE_FETTERUPGRADE = 1750;

        public const ushort ZODIAC_UPGRADE = 1751;
        public const ushort ZODIAC_RESET = 1752;
        public const ushort ZODIAC_STELE_UPGRADE = 1753;

        /// <summary>
        /// 1771 to 1778, with no gaps.
        /// </summary>
        public const ushort CMD_RELIC_DRAW = 1771;
        public const ushort CMD_RELIC_DRAW_GUARD = 1772;
        public const ushort CMD_RELIC_UPGRADE = 1773;
        public const ushort CMD_RELIC_USE = 1774;
        public const ushort CMD_RELIC_SHARE = 1775;
        public const ushort CMD_RELIC_ACCU = 1776;
        public const ushort CMD_RELIC_USE_ASS = 1777;
        public const ushort CMD_RELIC_SET_SHOW = 1778;

        /// <summary>
        /// This group takes 2001, 2005, 2006, 2009, 2017, 2019, 2022, 2025 and 2026, then every
        /// value from 2028 to 2041. Holes such as 2002 to 2004 have no constant, so lookups of them
        /// return plain digits unless a table entry exists.
        /// </summary>
        public const ushort UNIT_LEVELUP = 2001;
        public const ushort UNIT_BAG_CAPACITY = 2005;
        public const ushort UNIT_LOCK = 2006;
        public const ushort UNIT_QUALITY = 2009;
        public const ushort UNIT_QUICK_QUALITY = 2017;
        public const ushort UNIT_REBIRTH = 2019;
        public const ushort UNIT_GET = 2022;
        public const ushort UNIT_BIOGRAPHY = 2025;
        public const ushort UNIT_DISMISS = 2026;
        public const ushort UNIT_OTHERWORLD_LINK = 2028;
        public const ushort UNIT_OTHERWORLD_DISLINK = 2029;
        public const ushort UNIT_ROLLBACK = 2030;
        public const ushort UNIT_DISPLACE = 2031;
        public const ushort UNIT_DRESS = 2032;
        public const ushort UNIT_AWAKEN = 2033;
        public const ushort UNIT_AWAKEN_BACK = 2034;
        public const ushort UNIT_BUYDAILYUPGIFTPACK = 2035;
        public const ushort UNIT_ATLASBONUS = 2036;
        /// <summary>
        /// From 2037 the names take the CMD_ prefix, but the numbers continue the same run. Here
        /// the prefix does not mark a separate range.
        /// </summary>
        public const ushort CMD_UNIT_DRESS_CHAGNE = 2037;
        public const ushort CMD_UNIT_REPLACEMENT = 2038;
        public const ushort CMD_UNIT_REPLACEMENT_SELECT = 2039;
        public const ushort CMD_UNIT_SPIRITREALM_LINK = 2040;
        public const ushort CMD_UNIT_SPIRITREALM_DISLINK = 2041;

        /// <summary>
        /// 2101 to 2113, with no gaps. 2107 has a name unlike its neighbours but still holds its
        /// place in the run.
        /// </summary>
        public const ushort CMD_RESONATE_UNLOCK = 2101;
        public const ushort CMD_RESONATE_TAKEON = 2102;
        public const ushort CMD_RESONATE_TAKEOFF = 2103;
        public const ushort CMD_RESONATE_RESETTIME = 2104;
        public const ushort CMD_RESONATE_BREAKTHROUGH = 2105;
        public const ushort CMD_RESONATE_LEVELUP = 2106;
        public const ushort CMD_SET_QUICK_UP_LIKE = 2107;
        public const ushort CMD_RESONATE_HOLY_CORE = 2108;
        public const ushort CMD_RESONATE_HOLY_RESETTIME = 2109;
        public const ushort CMD_RESONATE_HOLY_TAKEON = 2110;
        public const ushort CMD_RESONATE_HOLY_TAKEOFF = 2111;
        public const ushort CMD_RESONATE_EQUIP_GROUP = 2112;
        public const ushort CMD_RESONATE_BREAKTHROUGH_ATLAS = 2113;

        /// <summary>
        /// 2201 to 2207, with no gaps.
        /// </summary>
        public const ushort MAIL_SEND = 2201;
        public const ushort MAIL_REFRESH = 2202;
        public const ushort MAIL_DELETE = 2203;
        public const ushort MAIL_REDA = 2204;
        public const ushort MAIL_ATTACHED = 2205;
        public const ushort MAIL_ATTACHEDALL = 2206;
        public const ushort MAIL_VERSION = 2207;

        /// <summary>
        /// 3001 to 3009, then 3012 to 3028. 3010 and 3011 are the only values in that span without
        /// a constant.
        /// </summary>
        public const ushort TEAM_UNIT_UP = 3001;
        public const ushort TEAM_UNIT_DOWN = 3002;
        public const ushort TEAM_ADD = 3003;
        public const ushort TEAM_CREATE = 3004;
        public const ushort TEAM_RESET = 3005;
        public const ushort TEAM_SWITCH = 3006;
        public const ushort TEAM_SET_NAME = 3007;
        public const ushort TEAM_SET_FAVOUR = 3008;
        public const ushort TEAM_SET_SHAPE = 3009;
        public const ushort QUERY_OTHERTEAM = 3012;
        public const ushort TEAM_BONUS = 3013;
        public const ushort TEAM_SKILL_UP = 3014;
        public const ushort TEAM_UNIT_ALL_DOWN = 3015;
        public const ushort TEAM_REINFORCEMENTS_SET = 3016;
        /// <summary>
        /// The preset names take ten consecutive values, 3017 to 3026. The two equip swap ids
        /// follow at 3027 and 3028.
        /// </summary>
        public const ushort TEAM_PRESET_CREATE = 3017;
        public const ushort TEAM_PRESET_CAPTURE_CURRENT = 3018;
        public const ushort TEAM_PRESET_COPY = 3019;
        public const ushort TEAM_PRESET_UPDATE_META = 3020;
        public const ushort TEAM_PRESET_SAVE = 3021;
        public const ushort TEAM_PRESET_DELETE = 3022;
        public const ushort TEAM_PRESET_REORDER = 3023;
        public const ushort TEAM_PRESET_APPLY_CHECK = 3024;
        public const ushort TEAM_PRESET_APPLY = 3025;
        public const ushort TEAM_PRESET_AUTO_FILL = 3026;
        public const ushort TEAM_EQUIP_SWAP_ONE = 3027;
        public const ushort TEAM_EQUIP_SWAP_ALL = 3028;

        /// <summary>
        /// 3150 to 3152. The battle log group below repeats the same suffix order ten higher, at
        /// 3160 to 3162: 3150 maps to 3160, 3151 to 3161 and 3152 to 3162.
        /// </summary>
        public const ushort CMD_MATCHTEAM_GET = 3150;
        public const ushort CMD_MATCHTEAM_GETTEAM = 3151;
        public const ushort CMD_MATCHTEAM_GETTEAMS = 3152;

        public const ushort CMD_BATTLELOGDATA_GET = 3160;
        public const ushort CMD_BATTLELOGDATA_GETLOG = 3161;
        public const ushort CMD_BATTLELOGDATA_GETLOGS = 3162;

        /// <summary>
        /// 3201 to 3224, twenty-four values with no gap.
        /// </summary>
        public const ushort CMD_FRIEND_SEARCH = 3201;
        public const ushort CMD_FRIEND_SUGGEST = 3202;
        public const ushort CMD_FRIEND_APPLY = 3203;
        public const ushort CMD_FRIEND_APPLY_ALL = 3204;
        public const ushort CMD_FRIEND_AGREE = 3205;
        public const ushort CMD_FRIEND_REJECT = 3206;
        public const ushort CMD_FRIEND_DELETE = 3207;
        public const ushort CMD_FRIEND_AGREE_ALL = 3208;
        public const ushort CMD_FRIEND_REJECT_ALL = 3209;
        public const ushort CMD_FRIEND_DELETE_ALL = 3210;
        public const ushort CMD_FRIEND_BLACK = 3211;
        public const ushort CMD_FRIEND_BLACK_OUT = 3212;
        public const ushort CMD_FRIEND_LOAD = 3213;
        public const ushort CMD_FRIEND_LOAD_APPLY = 3214;
        public const ushort CMD_FRIEND_LOAD_BLACK = 3215;
        public const ushort CMD_FRIEND_LOCK = 3216;
        public const ushort CMD_FRIEND_POINT_SEND = 3217;
        public const ushort CMD_FRIEND_POINT_RECV = 3218;
        public const ushort CMD_FRIEND_POINT_ALL = 3219;
        public const ushort CMD_FRIEND_DRAW = 3220;
        public const ushort CMD_FRIEND_DUEL = 3221;
        public const ushort CMD_FRIEND_CHAT = 3222;
        public const ushort CMD_FRIEND_LOAD_CHAT = 3223;
        public const ushort CMD_SETDUEL = 3224;

        /// <summary>
        /// 3501 to 3519, then 3522 to 3535. 3520 and 3521 have no constant.
        /// </summary>
        public const ushort CMD_LEGION_CREATE = 3501;
        public const ushort CMD_LEGION_DISMISS = 3502;
        public const ushort CMD_LEGION_SEARCH = 3503;
        public const ushort CMD_LEGION_APPLY_JOIN = 3504;
        public const ushort CMD_LEGION_AGREE_JOIN = 3505;
        public const ushort CMD_LEGION_REJECT_JOIN = 3506;
        public const ushort CMD_LEGION_QUIT = 3507;
        public const ushort CMD_LEGION_KICKOUT = 3508;
        public const ushort CMD_LEGION_RENAME = 3509;
        public const ushort CMD_LEGION_SET_POST = 3510;
        public const ushort CMD_LEGION_TRANSFER = 3511;
        public const ushort CMD_LEGION_IMPEACH = 3512;
        public const ushort CMD_LEGION_SET_NOTICE = 3513;
        public const ushort CMD_LEGION_SET_SETTINGS = 3514;
        public const ushort CMD_LEGION_SEND_SLOGAN = 3515;
        public const ushort CMD_LEGION_QUERY_RECORD = 3516;
        public const ushort CMD_LEGION_LOAD_APPLICANTS = 3517;
        public const ushort CMD_LEGION_SET_ICON = 3518;
        public const ushort CMD_LEGION_DONATE = 3519;
        /// <summary>
        /// 3522 resumes the run after the two unassigned values.
        /// </summary>
        public const ushort CMD_LEGION_ADD_AID = 3522;
        public const ushort CMD_LEGION_ADD_AID_PROGRESS = 3523;
        public const ushort CMD_LEGION_REWARD_AID = 3524;
        public const ushort CMD_LEGION_AID_ACHIEVE = 3525;
        public const ushort CMD_LEGION_SEND_AID_CHAT = 3526;
        public const ushort CMD_LEGION_VIEW = 3527;
        public const ushort CMD_LEGION_WAR_ACHIEVE = 3528;
        public const ushort CMD_LEGION_WAR_GET_BALANCE_BOX = 3529;
        public const ushort CMD_LEGION_WAR_QUIT_MEMBERS = 3530;
        public const ushort CMD_LEGION_REDPACKET_SEND = 3531;
        public const ushort CMD_LEGION_REDPACKET_GET = 3532;
        public const ushort CMD_LEGION_REDPACKET_FIGURES = 3533;
        public const ushort CMD_LEGION_DAILYSHOP_BARGAIN = 3534;
        public const ushort CMD_LEGION_DAILYSHOP_BUY = 3535;

        /// <summary>
        /// 3551 to 3560, with no gaps. The zone cup ids repeat the suffixes of 3551 to 3557 in the
        /// same order, each 4699 higher, so 3551 + 4699 = 8250. The destiny arena cup ids do the
        /// same at 5902 higher, so 3551 + 5902 = 9453.
        /// </summary>
        public const ushort CMD_ZONELEGIONCUP_VOTE = 3551;
        public const ushort CMD_ZONELEGIONCUP_VOTE_LIST = 3552;
        public const ushort CMD_ZONELEGIONCUP_VOTE_MATCH = 3553;
        public const ushort CMD_ZONELEGIONCUP_LOAD_GROUPS = 3554;
        public const ushort CMD_ZONELEGIONCUP_MY_MATCH = 3555;
        public const ushort CMD_ZONELEGIONCUP_UPDATE_TEAM = 3556;
        public const ushort CMD_ZONELEGIONCUP_LOAD_MATCH = 3557;
        public const ushort CMD_ZONELEGIONCUP_LAST_CHAMPION = 3558;
        public const ushort CMD_ZONELEGIONCUP_SET_TEAM_LIST = 3559;
        public const ushort CMD_ZONELEGIONCUP_GET_TEAM = 3560;

        /// <summary>
        /// 4001 to 4014, with no gaps.
        /// </summary>
        public const ushort CMD_COLLECTION_COMPOUND = 4001;
        public const ushort CMD_COLLECTION_ACTIVE = 4002;
        public const ushort CMD_COLLECTION_STAR = 4003;
        public const ushort CMD_COLLECTION_UPGRADE = 4004;
        public const ushort CMD_COLLECTION_SWAPSKILL = 4005;
        public const ushort CMD_COLLECTION_CONFIGSKILL = 4006;
        public const ushort CMD_COLLECTION_TAKEOFFSKILL = 4007;
        public const ushort CMD_COLLECTION_ATTR = 4008;
        public const ushort CMD_COLLECTION_CHANGEPOOL = 4009;
        public const ushort CMD_COLLECTION_STELE_ACTIVE = 4010;
        public const ushort CMD_COLLECTION_STELE_RESET = 4011;
        public const ushort CMD_COLLECTION_DECOMPOSE = 4012;
        public const ushort CMD_COLLECTION_AUTO = 4013;
        public const ushort CMD_COLLECTION_LEVEL_ATTR = 4014;

        /// <summary>
        /// The values from 4102 to 4114 leave out 4105's neighbour 4106 and also 4109. 4101 has no
        /// constant either.
        /// </summary>
        public const ushort ITEM_BOX_OPEN = 4102;
        public const ushort ITEM_BOX_ALLOPEN = 4103;
        public const ushort ITEM_USE = 4104;
        public const ushort ITEM_WEEK_CARD = 4105;
        public const ushort CUSTOMBOX_USE = 4107;
        public const ushort ITEM_STARDUST_COMPOSE = 4108;
        public const ushort ITEM_ALL_USE_BOX = 4110;
        public const ushort ITEM_ALL_USE_UNIT = 4111;
        public const ushort CMD_ITEM_COMMON_COMPOSE = 4112;
        public const ushort CMD_ITEM_PROP_SYNTHESIS = 4113;
        public const ushort CMD_ITEM_LIMIT_BOXS = 4114;

        /// <summary>
        /// The equip names take 4202 to 4215 and the emblem names take 4230 to 4244, both without
        /// gaps. 4216 to 4229 are unassigned between them.
        /// </summary>
        public const ushort CMD_EQUIP_TAKEON = 4202;
        public const ushort CMD_EQUIP_TAKEOFF = 4203;
        public const ushort CMD_EQUIP_STRENGTH = 4204;
        public const ushort CMD_EQUIP_ONEEQUIP = 4205;
        public const ushort CMD_EQUIP_ONEDISEQUIP = 4206;
        public const ushort CMD_EQUIP_EQUIPCHANGE = 4207;
        public const ushort CMD_EQUIP_DECOMPOSE = 4208;
        public const ushort CMD_EQUIP_ALLDECOMPOSE = 4209;
        public const ushort CMD_EQUIP_COMPOSE = 4210;
        public const ushort CMD_EQUIP_ALLCOMPOSE = 4211;
        public const ushort CMD_EQUIP_STARUP = 4212;
        public const ushort CMD_EQUIP_REFINE = 4213;
        public const ushort CMD_EQUIP_AWAKE = 4214;
        public const ushort CMD_EQUIP_GOLDCOMPOSE = 4215;
        public const ushort CMD_EMBLEM_TAKEON = 4230;
        public const ushort CMD_EMBLEM_TAKEOFF = 4231;
        public const ushort CMD_EMBLEM_COMPOSE = 4232;
        public const ushort CMD_EMBLEM_DECOMPOSE = 4233;
        public const ushort CMD_EMBLEM_RESET = 4234;
        public const ushort CMD_EMBLEM_RESETSAVE = 4235;
        public const ushort CMD_EMBLEM_REFINE = 4236;
        public const ushort CMD_EMBLEM_BOX = 4237;
        public const ushort CMD_EMBLEM_SELECT = 4238;
        public const ushort CMD_EMBLEM_LOCK = 4239;
        public const ushort CMD_EMBLEM_BACK = 4240;
        public const ushort CMD_EMBLEM_STARUP = 4241;
        public const ushort CMD_EMBLEM_HOLYTAKEON = 4242;
        public const ushort CMD_EMBLEM_HOLYTAKEOFF = 4243;
        public const ushort CMD_EMBLEM_ALLCOMPOSE = 4244;

        /// <summary>
        /// 4301 to 4303, with no gaps.
        /// </summary>
        public const ushort SHOP_BUYITEM = 4301;
        public const ushort SHOP_REFRESH = 4302;
        public const ushort SHOP_BUYITEM_AUTO = 4303;

        /// <summary>
        /// 5001 to 5012, with 5009 left unassigned.
        /// </summary>
        public const ushort START_BATTLE = 5001;
        public const ushort JUMP_BATTLE = 5002;
        public const ushort BALANCE_GAME = 5003;
        public const ushort HOOK_ADDBATTLE = 5004;
        public const ushort HOOK_BATTLE = 5005;
        public const ushort HOOK_ENDBATTLE = 5006;
        public const ushort HOOK_CLEARBATTLE = 5007;
        public const ushort BATTLE_ABANDON = 5008;
        public const ushort UPLOAD_BATTLEINFO = 5010;
        public const ushort HOOK_CLEARBATTLE_SAVEDATA = 5011;
        public const ushort BATTLE_FIRST_CHARGE = 5012;

        /// <summary>
        /// 6011 to 6022, with no gaps.
        /// </summary>
        public const ushort LODE_RECEIVE = 6011;
        public const ushort LODE_RECEIVE_ALL = 6012;
        public const ushort LODE_CHALLENGE = 6013;
        public const ushort LODE_BALANCE = 6014;
        public const ushort LODE_HERO_SETTLE = 6015;
        public const ushort LODE_BOSS_INIT = 6016;
        public const ushort LODE_BOSS_OVER = 6017;
        public const ushort LODE_BATTLE_BOSS = 6018;
        public const ushort LODE_BALANCE_BOSS = 6019;
        public const ushort LODE_HERO_DOWN = 6020;
        public const ushort LODE_JUMP = 6021;
        public const ushort LODE_JUMP_BOSS = 6022;

        /// <summary>
        /// 6051 to 6059, with no gaps.
        /// </summary>
        public const ushort DRAW_BUYTOKEN = 6051;
        public const ushort DRAW_START = 6052;
        public const ushort DRAW_WISH = 6053;
        public const ushort DRAW_RACE_START = 6054;
        public const ushort DRAW_RACE_UNLOCK = 6055;
        public const ushort DRAW_SCORE_START = 6056;
        public const ushort DRAW_RACEACCU = 6057;
        public const ushort DRAW_NORMAL = 6058;
        public const ushort DRAW_SCORE_REWARD = 6059;

        /// <summary>
        /// 6071 to 6075. The weekly ids sit three above their daily counterparts: reward 6071
        /// becomes 6074, and active 6072 becomes 6075.
        /// </summary>
        public const ushort TASK_DAILY_REWARD = 6071;
        public const ushort TASK_DAILY_ACTIVE = 6072;
        public const ushort TASK_MAIN_REWARD = 6073;
        public const ushort TASK_WEEKLY_REWARD = 6074;
        public const ushort TASK_WEEKLY_ACTIVE = 6075;

        /// <summary>
        /// A lone id at 6091.
        /// </summary>
        public const ushort WISH_START = 6091;

        /// <summary>
        /// 6101 to 6104, with no gaps.
        /// </summary>
        public const ushort EXPLORE_REWARD = 6101;
        public const ushort EXPLORE_REFRESH = 6102;
        public const ushort EXPLORE_QUICK = 6103;
        public const ushort EXPLORE_QUICK_LEGACY = 6104;

        /// <summary>
        /// 6121 to 6140, twenty values with no gap. 6141 opens the next group, so nothing is free
        /// from 6121 through 6144.
        /// </summary>
        public const ushort SECRETMAP_ENTER = 6121;
        public const ushort SECRETMAP_MOVE = 6122;
        public const ushort SECRETMAP_TRANSMIT = 6123;
        public const ushort SECRETMAP_ASSIGN = 6124;
        public const ushort SECRETMAP_ASSIGN_REFRESH = 6125;
        public const ushort SECRETMAP_ASSIGN_REC = 6126;
        public const ushort SECRETMAP_JUMP = 6127;
        public const ushort SECRETMAP_START_BATTLE = 6128;
        public const ushort SECRETMAP_BALANCE_GAME = 6129;
        public const ushort SECRETMAP_RES_REC = 6130;
        public const ushort SECRETMAP_ARCHIEVE_REC = 6131;
        public const ushort SECRETMAP_CASE = 6132;
        public const ushort SECRETMAP_EVENT_MOVE = 6133;
        public const ushort SECRETMAP_OPTION = 6134;
        public const ushort SECRETMAP_SPECIAL = 6135;
        public const ushort SECRETMAP_GAMEPOINT = 6136;
        public const ushort SECRETMAP_TOGGLE = 6137;
        public const ushort SECRETMAP_TURRET = 6138;
        public const ushort SECRETMAP_CIRCUIT = 6139;
        public const ushort SECRETMAP_JUMP_BATTLE = 6140;

        /// <summary>
        /// 6141 to 6144, then 6149 and 6150. 6145 to 6148 are unassigned.
        /// </summary>
        public const ushort DAILYBOSS_START_BATTLE = 6141;
        public const ushort DAILYBOSS_BUYTIMES = 6142;
        public const ushort DAILYBOSS_SWEEP = 6143;
        public const ushort DAILYBOSS_SWEEP_ALL = 6144;
        public const ushort DAILYBOSS_BALANCE_GAME = 6149;
        public const ushort DAILYBOSS_RECEIVE = 6150;

        /// <summary>
        /// 6153 to 6157, with 6158 and 6159 directly after under other names, so 6153 to 6159 is
        /// unbroken. The picture reward id, 6155, sits between the atlas names.
        /// </summary>
        public const ushort MONSTERATLAS_NEW = 6153;
        public const ushort MONSTERATLAS_ACTUP = 6154;
        public const ushort PICTRUEREWORD_GET = 6155;
        public const ushort MONSTERATLAS_NEW_ALL = 6156;
        public const ushort MONSTERATLAS_ALL = 6157;

        public const ushort CMD_ORIGINALTAR_ACTIVE = 6158;
        public const ushort CMD_ORIGINALTAR_RESET = 6159;

        /// <summary>
        /// 6180 to 6182, with no gaps.
        /// </summary>
        public const ushort DRAW_RUINS = 6180;
        public const ushort DRAW_RUINS_BUY = 6181;
        public const ushort REMNANT_RECEIVEBOX = 6182;

        /// <summary>
        /// 6191 to 6193. The last name takes the CMD_ prefix without a break in the numbers.
        /// </summary>
        public const ushort HOLY_ITEM_ACTIVE = 6191;
        public const ushort HOLY_ITEM_UPGRADE = 6192;
        public const ushort CMD_HOLY_ITEM_ROLLBACK = 6193;

        /// <summary>
        /// 6303 to 6305. 6300 to 6302 have no constant.
        /// </summary>
        public const ushort BOOK_TASKWORK = 6303;
        public const ushort BOOK_UPDATE = 6304;
        public const ushort BOOK_UNLOCKTASK = 6305;

        /// <summary>
        /// 6400 to 6412. This group starts on the round hundred, as do several later groups such as
        /// 6500, 6600 and 6700.
        /// </summary>
        public const ushort TRIAL_START = 6400;
        public const ushort TRIAL_START_BATTLE = 6401;
        public const ushort TRIAL_FOOT_BATTLE = 6402;
        public const ushort TRIAL_GET_HERO = 6403;
        public const ushort TRIAL_CAMP = 6404;
        public const ushort TRIAL_ALTAR = 6405;
        public const ushort TRIAL_REVIVE = 6406;
        public const ushort TRIAL_BUY = 6407;
        public const ushort TRIAL_TRY_BATTLE = 6408;
        public const ushort TRIAL_SHOP_ENTER_EXIT = 6409;
        public const ushort TRIAL_NEXT = 6410;
        public const ushort TRIAL_SELECT_REMAINS = 6411;
        public const ushort TRIAL_STOREY_REWARD = 6412;

        /// <summary>
        /// 6500 to 6503, with no gaps.
        /// </summary>
        public const ushort POWERCHIP_UPGRAD = 6500;
        public const ushort POWERCHIP_SPEED = 6501;
        public const ushort POWERCHIP_HARVEST = 6502;
        public const ushort POWERCHIP_SCIENCE_UP = 6503;

        /// <summary>
        /// 6600 to 6602, with no gaps.
        /// </summary>
        public const ushort EXERCISE_TRY_BATTLE = 6600;
        public const ushort EXERCISE_BATTLE_OVER = 6601;
        public const ushort EXERCISE_GER_REWARD = 6602;

        /// <summary>
        /// 6700 to 6706. The names switch to the CMD_ prefix at 6703 without a break in the
        /// numbers.
        /// </summary>
        public const ushort LEGIONBOSS_START_BATTLE = 6700;
        public const ushort LEGIONBOSS_BALANCE_GAME = 6701;
        public const ushort LEGIONBOSS_ACHIEVE = 6702;
        public const ushort CMD_LEGIONBOSS_BUY = 6703;
        public const ushort CMD_LEGIONBOSS_RANK = 6704;
        public const ushort CMD_LEGIONBOSS_SWEEP = 6705;
        public const ushort CMD_LEGIONBOSS_SWEEP_ASSISTANT = 6706;

        /// <summary>
        /// 6800 and 6801.
        /// </summary>
        public const ushort ENGINE_UPGRAD = 6800;
        public const ushort CMD_ENGINE_CRYSTAL = 6801;

        /// <summary>
        /// 6850, then 6852 to 6854. 6851 is unassigned.
        /// </summary>
        public const ushort PART_PIECE = 6850;
        public const ushort PART_SYNTHESIS = 6852;
        public const ushort PART_SYNTHESIS_AUTO = 6853;
        public const ushort PART_SYNTHESIS_AUTONEW = 6854;

        /// <summary>
        /// 6901 to 6906, with no gaps.
        /// </summary>
        public const ushort CMD_LEGIONWAR_GET_ENEMY_POINTS = 6901;
        public const ushort CMD_LEGIONWAR_LOAD_OPPONENT = 6902;
        public const ushort CMD_LEGIONWAR_STARTBATTLE = 6903;
        public const ushort CMD_LEGIONWAR_MOP_UP = 6904;
        public const ushort CMD_LEGIONWAR_VIEW_TEAM = 6905;
        public const ushort CMD_LEGIONWAR_GET_BATTLE_LIST = 6906;

        /// <summary>
        /// 6950 to 6955, with no gaps.
        /// </summary>
        public const ushort TOHNO_BATTLE = 6950;
        public const ushort TOHNO_BATTLE_OVER = 6951;
        public const ushort TOHNO_STAR_REWARD = 6952;
        public const ushort TOHNO_STAR_WIPEOUT = 6953;
        public const ushort TOHNO_BATTLE_JUMP = 6954;
        public const ushort TOHNO_STAR_WIPEOUT_All = 6955;

        /// <summary>
        /// 7000 to 7003, with no gaps.
        /// </summary>
        public const ushort KUROSHIO_START_BATTLE = 7000;
        public const ushort KUROSHIO_BALANCE_GAME = 7001;
        public const ushort KUROSHIO_DAILY_SETTLEMENT = 7002;
        public const ushort KUROSHIO_DAILY_REWORD = 7003;

        /// <summary>
        /// 7500 to 7507, with no gaps.
        /// </summary>
        public const ushort DIAMONDADV_PLAY = 7500;
        public const ushort DIAMONDADV_BATTLE = 7501;
        public const ushort DIAMONDADV_BATTLE_OVER = 7502;
        public const ushort DIAMONDADV_WHEEL = 7503;
        public const ushort DIAMONDADV_BOX = 7504;
        public const ushort DIAMONDADV_TASKREWARD = 7505;
        public const ushort DIAMONDADV_JUMP = 7506;
        public const ushort DIAMONDADV_AUTO = 7507;

        /// <summary>
        /// 7550 to 7561. The skill ids 7557 to 7559 carry the same suffixes, in the same order, as
        /// the collection ids 4005 to 4007, exactly 3552 higher.
        /// </summary>
        public const ushort ARK_FETTERUPGRADE = 7550;
        public const ushort ARK_UNLOCKSHAPE = 7551;
        public const ushort ARK_UPGRADESTAR = 7552;
        public const ushort ARK_ARTISANUPGRADE = 7553;
        public const ushort ARK_SORTSKILL = 7554;
        public const ushort ARK_DRAWSHAPE = 7555;
        public const ushort ARK_RECEIVEBOX = 7556;
        public const ushort ARK_SWAPSKILL = 7557;
        public const ushort ARK_CONFIGSKILL = 7558;
        public const ushort ARK_TAKEOFFSKILL = 7559;
        public const ushort ARK_DECOMPOSECHIP = 7560;
        public const ushort ARK_WISHSHAPE = 7561;

        /// <summary>
        /// 8000 to 8007. The worship-all id at 8028 shares this name stem but is declared after the
        /// god region group.
        /// </summary>
        public const ushort CASTLEPEAK_MATCH = 8000;
        public const ushort CASTLEPEAK_LOAD_OPPONENT = 8001;
        public const ushort CASTLEPEAK_STARTBATTLE = 8002;
        public const ushort CASTLEPEAK_GET_LIST = 8003;
        public const ushort CASTLEPEAK_GET_TOPLIST = 8004;
        public const ushort CASTLEPEAK_WORSHIP = 8005;
        public const ushort CASTLEPEAK_GOD = 8006;
        public const ushort CASTLEPEAK_REWARD = 8007;

        /// <summary>
        /// 8008 to 8026, skipping 8011 and 8020. The group starts right where the castle group
        /// stops at 8007.
        /// </summary>
        public const ushort GODREGION_GET_ALL = 8008;
        public const ushort GODREGION_LOAD_ENEMY = 8009;
        public const ushort GODREGION_BATTLE_SETTLE = 8010;
        public const ushort GODREGION_HOST_DATA = 8012;
        public const ushort GODREGION_HOST_ALL_DATA = 8013;
        public const ushort GODREGION_TO_GUARD = 8014;
        public const ushort GODREGION_REQUEST_GRAYER = 8015;
        public const ushort GODREGION_HOST_REQUEST = 8016;
        public const ushort GODREGION_REQUEST_GRAYER_ARGEE = 8017;
        public const ushort GODREGION_REQUEST_GRAYER_REFUES = 8018;
        public const ushort GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL = 8019;
        public const ushort GODREGION_HOST_REQUEST_SETTING = 8021;
        public const ushort GODREGION_OVER_BLESSING = 8022;
        public const ushort GODREGION_GET_SHOW_DATA = 8023;
        public const ushort GODREGION_REQUEST_GRAYER_CANCEL = 8024;
        public const ushort GODREGION_SHOW_HOST_REWARD = 8025;
        public const ushort GODREGION_GET_HOST_REWARD = 8026;

        /// <summary>
        /// 8028 follows 8026, with 8027 unassigned.
        /// </summary>
        public const ushort CASTLEPEAK_WORSHIP_All = 8028;

        /// <summary>
        /// 8100 to 8119, with no gaps.
        /// </summary>
        public const ushort CMD_AREA_TRAIN_SERVICE = 8100;
        public const ushort CMD_AREA_TRAIN_JOIN = 8101;
        public const ushort CMD_AREA_TRAIN_VIEW_ROOM = 8102;
        public const ushort CMD_AREA_TRAIN_START_SENIOR = 8103;
        public const ushort CMD_AREA_TRAIN_START_NORMAL = 8104;
        public const ushort CMD_AREA_TRAIN_STOP = 8105;
        public const ushort CMD_AREA_VIEW_PLAYER = 8106;
        public const ushort CMD_AREA_TRAIN_LOAD_OPPONENT = 8107;
        public const ushort CMD_AREA_TRAIN_START_BATTLE = 8108;
        public const ushort CMD_AREA_TRAIN_VIEW_CAMPS = 8109;
        public const ushort CMD_AREA_TRAIN_TRANSFER_CAMP = 8110;
        public const ushort CMD_AREA_TRAIN_FIND_EMPTY = 8111;
        public const ushort CMD_AREA_TRAIN_FIND_ENEMY = 8112;
        public const ushort CMD_AREA_TRAIN_FIND_SNATCH = 8113;
        public const ushort CMD_AREA_TRAIN_BUY_BATTLE_TIMES = 8114;
        public const ushort CMD_AREA_TRAIN_DRAW_LOW = 8115;
        public const ushort CMD_AREA_TRAIN_DRAW_HIGH = 8116;
        public const ushort CMD_AREA_TRAIN_DRAW_LOW_BOX = 8117;
        public const ushort CMD_AREA_TRAIN_DRAW_HIGH_BOX = 8118;
        public const ushort CMD_AREA_TRAIN_ATK_ROBOT = 8119;

        /// <summary>
        /// 8200 to 8204, with no gaps.
        /// </summary>
        public const ushort ZONEDAN_JOIN = 8200;
        public const ushort ZONEDAN_MATE = 8201;
        public const ushort ZONEDAN_WORSHIP = 8202;
        public const ushort ZONEDAN_DAILY_REWARD = 8203;
        public const ushort ZONEDAN_REACH_REWARD = 8204;

        /// <summary>
        /// 8250 to 8257. The values 8250 to 8256 follow the legion cup suffix order, each 4699
        /// above its counterpart, so 3557 + 4699 = 8256. 8257 has a name with no counterpart there.
        /// </summary>
        public const ushort CMD_ZONECUP_VOTE = 8250;
        public const ushort CMD_ZONECUP_VOTE_LIST = 8251;
        public const ushort CMD_ZONECUP_VOTE_MATCH = 8252;
        public const ushort CMD_ZONECUP_LOAD_GROUPS = 8253;
        public const ushort CMD_ZONECUP_MY_MATCH = 8254;
        public const ushort CMD_ZONECUP_UPDATE_TEAM = 8255;
        public const ushort CMD_ZONECUP_LOAD_MATCH = 8256;
        public const ushort CMD_ZONECUP_DAN_RANK = 8257;

        /// <summary>
        /// 8300 to 8306, with no gaps.
        /// </summary>
        public const ushort HOME_GUARD_UP_DOWN = 8300;
        public const ushort HOME_GUARD_BATTLE = 8301;
        public const ushort HOME_GUARD_SELECT_ASSIST = 8302;
        public const ushort HOME_GUARD_BATTLE_OVER = 8303;
        public const ushort HOME_GUARD_CHANGE_UNIT = 8304;
        public const ushort HOME_GUARD_PROGRESS_REWARD = 8305;
        public const ushort HOME_GUARD_PROGRESS_REWARD_END = 8306;

        /// <summary>
        /// 8400 to 8423, twenty-four values with no gap.
        /// </summary>
        public const ushort CMD_DICEMAP_ROLL = 8400;
        public const ushort CMD_DICEMAP_FINISH = 8401;
        public const ushort CMD_DICEMAP_UP_EVENT = 8402;
        public const ushort CMD_DICEMAP_SHOP_BUY = 8403;
        public const ushort CMD_DICEMAP_UPGRADE = 8404;
        public const ushort CMD_DICEMAP_GET_SCORE_SHOP = 8405;
        public const ushort CMD_DICEMAP_BUY_SCORE_SHOP = 8406;
        public const ushort CMD_DICEMAP_GET_ACHIEVE_REWARD = 8407;
        public const ushort CMD_DICEMAP_BALANCE_DICE = 8408;
        public const ushort CMD_DICEMAP_BUY_DICE = 8409;
        public const ushort CMD_DICEMAP_SET_AUTO = 8410;
        public const ushort CMD_DICEMAP_GET_MATCH = 8411;
        public const ushort CMD_DICEMAP_SELECT_MATCH = 8412;
        public const ushort CMD_DICEMAP_MATCH_ROLL = 8413;
        public const ushort CMD_DICEMAP_MATCH_EVENT_FINISH = 8414;
        public const ushort CMD_DICEMAP_GET_GUARDEN_REWARD = 8415;
        public const ushort CMD_DICEMAP_MATCH_RETURN = 8416;
        public const ushort CMD_DICEMAP_MATCH_FREEDOM = 8417;
        public const ushort CMD_DICEMAP_ARRESTED_FIGURE = 8418;
        public const ushort CMD_DICEMAP_MATCH_RETURN_BROKEN_GUARDEN = 8419;
        public const ushort CMD_DICEMAP_OCCUPATION_FIGURE = 8420;
        public const ushort CMD_DICEMAP_REPAIR_BROKEN = 8421;
        public const ushort CMD_DICEMAP_FINISH_RUSH_END = 8422;
        public const ushort CMD_DICEMAP_ALL_REPAIR = 8423;

        /// <summary>
        /// A lone id at 8450.
        /// </summary>
        public const ushort CMD_ONLINEREWARD_GET = 8450;

        /// <summary>
        /// 8500 to 8505, with no gaps.
        /// </summary>
        public const ushort TRIAL_TOWER_START_BATTLE = 8500;
        public const ushort TRIAL_TOWER_BALANCE_GAME = 8501;
        public const ushort TRIAL_TOWER_PROGRESS_REWARD = 8502;
        public const ushort TRIAL_TOWER_JUMP = 8503;
        public const ushort TRIAL_TOWER_PROGRESS_REWARD_ALL = 8504;
        public const ushort TRIAL_TOWER_RANK_REWARD_ALL = 8505;

        /// <summary>
        /// 8600 to 8602, with no gaps.
        /// </summary>
        public const ushort GOLD_PRESENT_BUY = 8600;
        public const ushort GOLD_PRESENT_REFRESH = 8601;
        public const ushort GOLD_PRESENT_BUY_All = 8602;

        /// <summary>
        /// 8700 and 8701.
        /// </summary>
        public const ushort CMD_THEME_RED_PACKET_SEND = 8700;
        public const ushort CMD_THEME_RED_PACKET_REWARD = 8701;

        /// <summary>
        /// 8760 to 8764, with no gaps.
        /// </summary>
        public const ushort CMD_THEME_REGION_SURVEY_REFRESH = 8760;
        public const ushort CMD_THEME_REGION_SURVEY_START = 8761;
        public const ushort CMD_THEME_REGION_SURVEY_CLAIM = 8762;
        public const ushort CMD_THEME_REGION_SURVEY_CLAIM_ALL = 8763;
        public const ushort CMD_THEME_REGION_SURVEY_SYNC = 8764;

        /// <summary>
        /// 8800 and 8801.
        /// </summary>
        public const ushort CMD_WORLD_TREE_HARVEST = 8800;
        public const ushort CMD_WORLD_TREE_UP = 8801;

        /// <summary>
        /// 8850 to 8859, so every value in that run of ten is taken.
        /// </summary>
        public const ushort CMD_GLORYJOURNEY_MOVE = 8850;
        public const ushort CMD_GLORYJOURNEY_START = 8851;
        public const ushort CMD_GLORYJOURNEY_CRUSH = 8852;
        public const ushort CMD_GLORYJOURNEY_RESET = 8853;
        public const ushort CMD_GLORYJOURNEY_RECEIVE = 8854;
        public const ushort CMD_GLORYJOURNEY_SNEAK = 8855;
        public const ushort CMD_GLORYJOURNEY_TIMES = 8856;
        public const ushort CMD_GLORYJOURNEY_TASK = 8857;
        public const ushort CMD_GLORYJOURNEY_INIT = 8858;
        public const ushort CMD_GLORYJOURNEY_QUICK = 8859;

        /// <summary>
        /// 8870 to 8880, with 8875 left unassigned.
        /// </summary>
        public const ushort CMD_ABYSS_INIT = 8870;
        public const ushort CMD_ABYSS_START = 8871;
        public const ushort CMD_ABYSS_JUMP = 8872;
        public const ushort CMD_ABYSS_BALANCE = 8873;
        public const ushort CMD_ABYSS_LEVELBOX = 8874;
        public const ushort CMD_ABYSS_SPELL_USE = 8876;
        public const ushort CMD_ABYSS_RESET = 8877;
        public const ushort CMD_ABYSS_REFRESH = 8878;
        public const ushort CMD_ABYSS_SELECT = 8879;
        public const ushort CMD_ABYSS_OPENSTAR = 8880;

        /// <summary>
        /// 8890 and 8891.
        /// </summary>
        public const ushort SHAPEGUIDE_RUN = 8890;
        public const ushort SHAPEGUIDE_FINISH = 8891;

        /// <summary>
        /// 8900 and 8901. The boss rise ids at 8950 and 8951 and the spring outing ids at 8952 and
        /// 8953 use the same play-then-balance order.
        /// </summary>
        public const ushort CMD_RIFT_PLAY = 8900;
        public const ushort CMD_RIFT_BALANCE_GAME = 8901;

        /// <summary>
        /// 8920 to 8939, with 8926 left unassigned. No fixed offset links the ice snow names to the
        /// spring outing names: draw is 8924 against 8931, seven apart, but wish select is 8920
        /// against 8933, thirteen apart.
        /// </summary>
        public const ushort CMD_ICESNOW_WISH_SELECT = 8920;
        public const ushort CMD_ICESNOW_DODGEBALL_START = 8921;
        public const ushort CMD_ICESNOW_DODGEBALL_BALANCE = 8922;
        public const ushort CMD_ICESNOW_DODGEBALL_BUY = 8923;
        public const ushort CMD_ICESNOW_DRAW = 8924;
        public const ushort CMD_ICESNOW_DRAW_CHANGE = 8925;
        public const ushort CMD_ICESNOW_HOUSE_REFRESH = 8927;
        public const ushort CMD_ICESNOW_HOUSE_BOX = 8928;
        public const ushort CMD_ICESNOW_VIP_REC = 8929;
        public const ushort CMD_SPRINGOUTING_VIP_REC = 8930;
        public const ushort CMD_SPRINGOUTING_DRAW = 8931;
        public const ushort CMD_SPRINGOUTING_DRAW_CHANGE = 8932;
        public const ushort CMD_SPRINGOUTING_WISH_SELECT = 8933;
        public const ushort CMD_SPRINGOUTING_PAPERKITE_START = 8934;
        public const ushort CMD_SPRINGOUTING_PAPERKITE_BALANCE = 8935;
        public const ushort CMD_SPRINGOUTING_PAPERKITE_BUY = 8936;
        public const ushort CMD_SPRINGOUTING_PAPERKITE_AUTO = 8937;
        public const ushort CMD_THEME_WHEEL_SELECT = 8938;
        public const ushort CMD_THEME_WHEEL_DRAW = 8939;

        /// <summary>
        /// 8950 and 8951 here, plus 8952 and 8953 below, make 8950 to 8953 unbroken.
        /// </summary>
        public const ushort CMD_BOSS_RISE_PLAY = 8950;
        public const ushort CMD_BOSS_RISE_BALANCE_GAME = 8951;

        public const ushort CMD_SPRINGOUTING_PLAY = 8952;
        public const ushort CMD_SPRINGOUTING_BALANCE_GAME = 8953;

        /// <summary>
        /// 8980 to 8982, with no gaps.
        /// </summary>
        public const ushort CMD_ENGINETALENT_UP = 8980;
        public const ushort CMD_ENGINETALENT_OTHERATTR = 8981;
        public const ushort CMD_ENGINETALENT_RESET = 8982;

        /// <summary>
        /// 9000 to 9005, with no gaps.
        /// </summary>
        public const ushort CMD_HEROPOETRY_GIVE_HERO = 9000;
        public const ushort CMD_HEROPOETRY_START_BATTLE = 9001;
        public const ushort CMD_HEROPOETRY_BALANCE_GAME = 9002;
        public const ushort CMD_HEROPOETRY_BUY_HERO = 9003;
        public const ushort CMD_HEROPOETRY_CHAPTER_REWARD = 9004;
        public const ushort CMD_HEROPOETRY_UP_HERO = 9005;

        /// <summary>
        /// 9050 to 9061, with no gaps.
        /// </summary>
        public const ushort CMD_FISHING = 9050;
        public const ushort CMD_FISHING_BUY = 9051;
        public const ushort CMD_FISHING_ROD_UPGRADE = 9052;
        public const ushort CMD_FISHING_ROD_STARUP = 9053;
        public const ushort CMD_FISHING_BALANCE = 9054;
        public const ushort CMD_FISHING_FARM = 9055;
        public const ushort CMD_FISHING_AUTO = 9056;
        public const ushort CMD_FISHING_SELL = 9057;
        public const ushort CMD_FISHING_DIAMOND = 9058;
        public const ushort CMD_FISHING_FISH_UPGRADE = 9059;
        public const ushort CMD_FISHING_TASK = 9060;
        public const ushort CMD_FISHING_BAIT = 9061;

        /// <summary>
        /// 9070 and 9071.
        /// </summary>
        public const ushort CMD_TITLE_BONUS = 9070;
        public const ushort CMD_TITLE_TASK = 9071;

        /// <summary>
        /// 9100 to 9108, with no gaps.
        /// </summary>
        public const ushort CMD_DRONE_SET_SLOT = 9100;
        public const ushort CMD_DRONE_SET_SLOT_QUICK = 9101;
        public const ushort CMD_DRONE_UPGRADE = 9102;
        public const ushort CMD_DRONE_BREAK = 9103;
        public const ushort CMD_DRONE_STAR_UPGRADE = 9104;
        public const ushort CMD_DRONE_STAR_RESET = 9105;
        public const ushort CMD_DRONE_ENABLE = 9106;
        public const ushort CMD_DRONE_AVERAGE_LEVEL_ATTR = 9107;
        public const ushort CMD_DRONE_TOTAL_LEVEL_ATTR = 9108;

        /// <summary>
        /// 9150 to 9154, with no gaps.
        /// </summary>
        public const ushort CMD_WILDROAR_JOIN = 9150;
        public const ushort CMD_WILDROAR_GAME_DATA = 9151;
        public const ushort CMD_WILDROAR_GIT_STAGE = 9152;
        public const ushort CMD_WILDROAR_USE_ITEM = 9153;
        public const ushort CMD_WILDROAR_BUY_ITEM = 9154;

        /// <summary>
        /// 9200 to 9208, with no gaps.
        /// </summary>
        public const ushort CMD_CHALLENGEDUNGEON_INIT = 9200;
        public const ushort CMD_CHALLENGEDUNGEON_QUICKTEAM = 9201;
        public const ushort CMD_CHALLENGEDUNGEON_START = 9202;
        public const ushort CMD_CHALLENGEDUNGEON_JUMP = 9203;
        public const ushort CMD_CHALLENGEDUNGEON_BALANCE = 9204;
        public const ushort CMD_CHALLENGEDUNGEON_MATCH = 9205;
        public const ushort CMD_CHALLENGEDUNGEON_RECEIVEFIRST = 9206;
        public const ushort CMD_CHALLENGEDUNGEON_QUICK = 9207;
        public const ushort CMD_CHALLENGEDUNGEON_SWEEP = 9208;

        /// <summary>
        /// 9220 to 9227 and 9230 to 9237, with 9228 and 9229 unassigned. The plan names start at
        /// 9230.
        /// </summary>
        public const ushort CMD_HEROSPIRIT_ACTIVE = 9220;
        public const ushort CMD_HEROSPIRIT_STAR = 9221;
        public const ushort CMD_HEROSPIRIT_WISH = 9222;
        public const ushort CMD_HEROSPIRIT_SKILL_AWAKE = 9223;
        public const ushort CMD_HEROSPIRIT_RESET = 9224;
        public const ushort CMD_HEROSPIRIT_RESET_CHAPTER = 9225;
        public const ushort CMD_HEROSPIRIT_DRAW = 9226;
        public const ushort CMD_HEROSPIRIT_DRAW_ACCU = 9227;
        public const ushort CMD_HEROSPIRIT_PLAN_SWITCH = 9230;
        public const ushort CMD_HEROSPIRIT_PLAN_RENAME = 9231;
        public const ushort CMD_HEROSPIRIT_PLAN_ATTR_ORDER = 9232;
        public const ushort CMD_HEROSPIRIT_PLAN_ATTR_DISABLE = 9233;
        public const ushort CMD_HEROSPIRIT_PLAN_RESET = 9234;
        public const ushort CMD_HEROSPIRIT_PLAN_UPDATE = 9235;
        public const ushort CMD_HEROSPIRIT_PLAN_UPDATEALL = 9236;
        public const ushort CMD_HEROSPIRIT_PLAN_CHAPTERCONFIG = 9237;

        /// <summary>
        /// 9300 to 9306, with no gaps.
        /// </summary>
        public const ushort CMD_HOLYVAULT_START_BATTLE = 9300;
        public const ushort CMD_HOLYVAULT_BALANCE_GAME = 9301;
        public const ushort CMD_HOLYVAULT_DRAW = 9302;
        public const ushort CMD_HOLYVAULT_BUYTIMES = 9303;
        public const ushort CMD_HOLYVAULT_UPGRADE_DRAW = 9304;
        public const ushort CMD_HOLYVAULT_BUY_ACHIEVE = 9305;
        public const ushort CMD_HOLYVAULT_JUMP = 9306;

        /// <summary>
        /// 9400 to 9402 and 9404 to 9406. 9403 is unassigned.
        /// </summary>
        public const ushort CMD_AREA_GODFALL_SERVICE = 9400;
        public const ushort CMD_AREA_GODFALL_JOIN = 9401;
        public const ushort CMD_AREA_GODFALL_FAKE_JOIN = 9402;
        public const ushort CMD_AREA_GODFALL_DAILY_REWARD = 9404;
        public const ushort CMD_AREA_GODFALL_REACH_REWARD = 9405;
        public const ushort CMD_AREA_GODFALL_FIRST_TIP = 9406;

        /// <summary>
        /// 9450 to 9468, with no gaps. The cup ids 9453 to 9459 follow the legion cup suffix order,
        /// each 5902 above its counterpart, so 3557 + 5902 = 9459.
        /// </summary>
        public const ushort CMD_DESTINYARENA_GET_BATTLE_LIST = 9450;
        public const ushort CMD_DESTINYARENA_BATTLE_INFO = 9451;
        public const ushort CMD_DESTINYARENA_STARTBATTLE = 9452;
        public const ushort CMD_DESTINYARENA_CUP_VOTE = 9453;
        public const ushort CMD_DESTINYARENA_CUP_VOTE_LIST = 9454;
        public const ushort CMD_DESTINYARENA_CUP_VOTE_MATCH = 9455;
        public const ushort CMD_DESTINYARENA_CUP_LOAD_GROUPS = 9456;
        public const ushort CMD_DESTINYARENA_CUP_MY_MATCH = 9457;
        public const ushort CMD_DESTINYARENA_CUP_UPDATE_TEAM = 9458;
        public const ushort CMD_DESTINYARENA_CUP_LOAD_MATCH = 9459;
        public const ushort CMD_DESTINYARENA_CUP_RANK = 9460;
        public const ushort CMD_DESTINYARENA_SWEEP = 9461;
        public const ushort CMD_DESTINYARENA_INIT = 9462;
        public const ushort CMD_DESTINYARENA_RANK = 9463;
        public const ushort CMD_DESTINYARENA_BUY_TICKET = 9464;
        public const ushort CMD_DESTINYARENA_SEASON_VOTE_LIST = 9465;
        public const ushort CMD_DESTINYARENA_CUP_TOP3 = 9466;
        public const ushort CMD_DESTINYARENA_GET_PLAYER_INFO = 9467;
        public const ushort CMD_DESTINYARENA_BALANCE_TOP = 9468;

        /// <summary>
        /// 9500 to 9518, with no gaps.
        /// </summary>
        public const ushort CMD_MAZE_START = 9500;
        public const ushort CMD_MAZE_MATCHTEAM = 9501;
        public const ushort CMD_MAZE_BATTLE = 9502;
        public const ushort CMD_MAZE_NULL_POINT = 9503;
        public const ushort CMD_MAZE_REWORD_POINT = 9504;
        public const ushort CMD_MAZE_HOSPITAL_POINT = 9505;
        public const ushort CMD_MAZE_SHOP_ENTER_EXIT = 9506;
        public const ushort CMD_MAZE_SHOP_BUY = 9507;
        public const ushort CMD_MAZE_PUB_POINT = 9508;
        public const ushort CMD_MAZE_PUB_GET = 9509;
        public const ushort CMD_MAZE_STOREY_REWARD = 9510;
        public const ushort CMD_MAZE_NEXT = 9511;
        public const ushort CMD_MAZE_SELECT_REMAINS = 9512;
        public const ushort CMD_MAZE_SELECT_REMAINS_POINT = 9513;
        public const ushort CMD_MAZE_HOSPITAL_TO_POINT = 9514;
        public const ushort CMD_MAZE_REVIVE = 9515;
        public const ushort CMD_MAZE_ASSISTANT = 9516;
        public const ushort CMD_MAZE_BATTLE_START = 9517;
        public const ushort CMD_MAZE_BATTLE_JUMP = 9518;

        /// <summary>
        /// 9550 to 9552, with no gaps.
        /// </summary>
        public const ushort CMD_WELCOMEBACK_FIRST_REWARD = 9550;
        public const ushort CMD_WELCOMEBACK_SIGN_REWARD = 9551;
        public const ushort CMD_WELCOMEBACK_DAILY_REWARD = 9552;

        /// <summary>
        /// 9601 to 9604, with no gaps.
        /// </summary>
        public const ushort CMD_HEROCOMMENT_GET= 9601;
        public const ushort CMD_HEROCOMMENT_SCORE = 9602;
        public const ushort CMD_HEROCOMMENT_COMMENT = 9603;
        public const ushort CMD_HEROCOMMENT_GOOD = 9604;

        /// <summary>
        /// 9650 to 9655, with no gaps.
        /// </summary>
        public const ushort CMD_JOBTRIAL_START_BATTLE = 9650;
        public const ushort CMD_JOBTRIAL_BATTLE_JUMP = 9651;
        public const ushort CMD_JOBTRIAL_BATTLE_OVER = 9652;
        public const ushort CMD_JOBTRIAL_BOX = 9653;
        public const ushort CMD_JOBTRIAL_START_BATTLE_AUTO = 9654;
        public const ushort CMD_JOBTRIAL_FREE = 9655;

        /// <summary>
        /// 9680 to 9687, with no gaps.
        /// </summary>
        public const ushort CMD_VOIDCLASH_START_BATTLE = 9680;
        public const ushort CMD_VOIDCLASH_BATTLE_JUMP = 9681;
        public const ushort CMD_VOIDCLASH_BATTLE_OVER = 9682;
        public const ushort CMD_VOIDCLASH_SHOP = 9683;
        public const ushort CMD_VOIDCLASH_REWORE = 9684;
        public const ushort CMD_VOIDCLASH_LOOK_SCORE = 9685;
        public const ushort CMD_VOIDCLASH_LOOK_RESET = 9686;
        public const ushort CMD_VOIDCLASH_LOOK_AUTO = 9687;

        /// <summary>
        /// 9700 to 9703. Together with 9704 to 9710 and 9711 to 9716 below, 9700 to 9716 is one
        /// unbroken run across three groups.
        /// </summary>
        public const ushort CMD_ENGRAMFORGE_DRAW = 9700;
        public const ushort CMD_ENGRAMFORGE_UPSTAR = 9701;
        public const ushort CMD_ENGRAMFORGE_DEC = 9702;
        public const ushort CMD_ENGRAMFORGE_BATTLE_LEVEL = 9703;

        public const ushort CMD_ENGRAMFORGE_CUSTOM = 9704;
        public const ushort CMD_ENGRAMFORGE_CUSTOM_RESET = 9705;
        public const ushort CMD_ENGRAMFORGE_BATTLE_AWAKEN = 9706;
        public const ushort CMD_ENGRAMFORGE_EQUIP = 9707;
        public const ushort CMD_ENGRAMFORGE_EQUIP_CHILD = 9708;
        public const ushort CMD_ENGRAMFORGE_REBUILD = 9709;
        public const ushort CMD_ENGRAMFORGE_REBUILD_SET = 9710;

        public const ushort CMD_ENGRAMFORGE_DRAW_AUTO = 9711;
        public const ushort CMD_ENGRAMFORGE_CUSTOM_AUTO = 9712;
        public const ushort CMD_ENGRAMFORGE_EQUIP_CHANGE = 9713;
        public const ushort CMD_ENGRAMFORGE_LOCK = 9714;
        public const ushort CMD_ENGRAMFORGE_LOCK_ITEM = 9715;
        public const ushort CMD_ENGRAMFORGE_UNEQUIP_ITEM = 9716;

        /// <summary>
        /// 9720 to 9741 and 9743 to 9753. 9742 is the only value in that span without a constant.
        /// </summary>
        public const ushort CMD_AREA_CAMPWAR_SERVICE = 9720;
        public const ushort CMD_AREA_CAMPWAR_QUERY_ENTRY = 9721;
        public const ushort CMD_AREA_CAMPWAR_JOIN = 9722;
        public const ushort CMD_AREA_CAMPWAR_ELECTION_APPLY = 9723;
        public const ushort CMD_AREA_CAMPWAR_SET_CANDIDATE_TEXT = 9724;
        public const ushort CMD_AREA_CAMPWAR_QUERY_CANDIDATES = 9725;
        public const ushort CMD_AREA_CAMPWAR_VOTE = 9726;
        public const ushort CMD_AREA_CAMPWAR_QUERY_MAP = 9727;
        public const ushort CMD_AREA_CAMPWAR_QUERY_CITY = 9728;
        public const ushort CMD_AREA_CAMPWAR_ATTACK = 9729;
        public const ushort CMD_AREA_CAMPWAR_MOVE_OR_GARRISON = 9730;
        public const ushort CMD_AREA_CAMPWAR_QUERY_FACTION_HALL = 9731;
        public const ushort CMD_AREA_CAMPWAR_SET_DISPATCH_OPTIONS = 9732;
        public const ushort CMD_AREA_CAMPWAR_QUERY_DISPATCH_LIST = 9733;
        public const ushort CMD_AREA_CAMPWAR_DISPATCH = 9734;
        public const ushort CMD_AREA_CAMPWAR_QUERY_INCOME = 9735;
        public const ushort CMD_AREA_CAMPWAR_CLAIM_INCOME = 9736;
        public const ushort CMD_AREA_CAMPWAR_SET_FOCUS_TARGETS = 9737;
        public const ushort CMD_AREA_CAMPWAR_SUBSCRIBE_MAP = 9738;
        public const ushort CMD_AREA_CAMPWAR_SET_MEMBER_POST = 9739;
        public const ushort CMD_AREA_CAMPWAR_SET_FACTION_ANNOUNCEMENT = 9740;
        public const ushort CMD_AREA_CAMPWAR_QUERY_PUBLICITY = 9741;
        public const ushort CMD_AREA_CAMPWAR_IMPEACH = 9743;
        public const ushort CMD_AREA_CAMPWAR_QUERY_FACTION_NEWS = 9744;
        public const ushort CMD_AREA_CAMPWAR_QUERY_FACTION_ORDERS = 9745;
        public const ushort CMD_AREA_CAMPWAR_PUBLISH_FACTION_ORDER = 9746;
        public const ushort CMD_AREA_CAMPWAR_QUERY_AUCTION = 9747;
        public const ushort CMD_AREA_CAMPWAR_AUCTION_BID = 9748;
        public const ushort CMD_AREA_CAMPWAR_SET_AUCTION_WATCH = 9749;
        public const ushort CMD_AREA_CAMPWAR_QUERY_AUCTION_RECORDS = 9750;
        public const ushort CMD_AREA_CAMPWAR_CLAIM_AUCTION_REFUND = 9751;
        public const ushort CMD_AREA_CAMPWAR_CLAIM_AUCTION_DIVIDEND = 9752;
        public const ushort CMD_AREA_CAMPWAR_SUBSCRIBE_AUCTION = 9753;


        /// <summary>
        /// 9800 stands alone, with 9801 to 9899 unassigned.
        /// </summary>
        public const ushort CMD_AREA_DEFAULT_SERVICE = 9800;
        /// <summary>
        /// 9900 to 9907, with no gaps. 9907 is the highest four-digit value in the class.
        /// </summary>
        public const ushort CMD_AREA_THEME_SERVICE = 9900;
        public const ushort CMD_AREA_LUCKY_CODE_EXCHANGE = 9901;
        public const ushort CMD_AREA_LUCKY_CODE_DISPLAY = 9902;
        public const ushort CMD_AREA_LUCKY_CODE_BOARD = 9903;
        public const ushort CMD_AREA_ANNIVERSARY_GAME_JOIN = 9904;
        public const ushort CMD_AREA_ANNIVERSARY_GAME_RANK = 9905;
        public const ushort CMD_AREA_ANNIVERSARY_GAME_CAMPS = 9906;
        public const ushort CMD_AREA_ANNIVERSARY_GAME_TARGET = 9907;

        /// <summary>
        /// The message ids start here. No command constant falls between 500 and 999, so the values
        /// in this group cannot be confused with any command by number alone.
        /// </summary>
        public const ushort MSG_GM_COMMAND = 500;
        public const ushort MSG_SHOW_CONFIRM = 501;
        public const ushort MSG_SHOW_OPTION = 502;
        public const ushort MSG_SHOW_NOTICE = 503;
        public const ushort MSG_PUSH_RECORD_VERSION = 504;
        public const ushort MSG_PUSH_SERVER_ACHIEVE = 505;
        public const ushort MSG_PUSH_SERVER_ACHIEVE_VERSION = 506;
        public const ushort MSG_PUSH_NEW_ORDERS = 507;
        public const ushort MSG_PUSH_CHAT_MESSAGE = 508;
        public const ushort MSG_PUSH_APP_VERSION = 509;
        public const ushort MSG_REGION_REFRESH = 510;
        public const ushort MSG_GODREGION_REQUEST = 511;
        public const ushort MSG_PUSH_VIP_JOIN = 512;
        public const ushort MSG_PUSH_BULLET_CHAT_MESSAGE = 513;
        public const ushort MSG_PUSH_ZONECUP_VOTE = 514;
        public const ushort MSG_WORLD_LOAD_DATA = 515;
        public const ushort MSG_WORLD_SYNC_DATA = 516;
        public const ushort MSG_PUSH_ZONELEGIONCUP_VOTE = 517;
        public const ushort MSG_PUSH_MAIL_DELETED = 518;
        public const ushort MSG_PUSH_DESTINYARENA_CUP_VOTE = 519;
        public const ushort MSG_PUSH_DIST_ALIAS_ADD = 519;
        public const ushort MSG_PUSH_DIST_ALIAS_DEL = 520;
        public const ushort MSG_PUSH_DIST_ALIAS_CLEAR = 521;
        public const ushort MSG_PUSH_DIST_ALIAS_LOAD = 522;
        public const ushort MSG_PUSH_AREA_CAMPWAR_CHANGED = 523;

        /// <summary>
        /// 1001 to 1006 fall inside the command run from 1002 to 1031: 1002, 1004 and 1006 equal
        /// BUY_GOLD, UNLOCK and TUTORIAL_DONE. For these numbers, GetMSG rather than GetCMD must be
        /// called to get the message name.
        /// </summary>
        public const ushort MSG_LEGION_LOAD_DATA = 1001;
        public const ushort MSG_LEGION_SYNC_DATA = 1002;
        public const ushort MSG_LEGION_SYNC_ACTION = 1003;
        public const ushort MSG_LEGION_QUIT = 1004;
        public const ushort MSG_LEGION_RECORD_VERSION = 1005;
        public const ushort MSG_LEGION_WILDROAD_UPDATE = 1006;

        /// <summary>
        /// 1101 to 1104. No command constant uses these values.
        /// </summary>
        public const ushort MSG_FRIEND_APPLY = 1101;
        public const ushort MSG_FRIEND_BIND = 1102;
        public const ushort MSG_FRIEND_CHAT = 1103;
        public const ushort MSG_FRIEND_CHAT_VERSION = 1104;

        /// <summary>
        /// 1200 and 1201. 1201 equals PLAYER_QUERY_INFO among the commands.
        /// </summary>
        public const ushort MSG_PUSH_RED_PACKET = 1200;
        public const ushort MSG_PUSH_RED_PACKET_ENTER = 1201;

        /// <summary>
        /// Name table for message ids, read only by GetMSG. Being static, one instance serves every
        /// caller. It starts empty when the type is initialised, so GetMSG can return a name only
        /// for ids that some code has added here. It stays separate from the command table because
        /// message and command ids reuse numbers such as 1004.
        /// </summary>
        private static Dictionary<ushort, string> s_Msg2Names = new Dictionary<ushort, string>();
        /// <summary>
        /// Name table for command ids, read only by GetCMD, with the same lifetime and starting
        /// state as the message table. Keys are the raw ushort values, so a command and a message
        /// sharing a number can map to different names, one in each table.
        /// </summary>
        private static Dictionary<ushort, string> s_Cmd2Names = new Dictionary<ushort, string>();

        /// <summary>
        /// Turns a command id into text by looking it up in the command table. When the id is
        /// present, the stored name is returned as is, so the result is null only if null was
        /// stored as the value. When it is absent, the result is the decimal form of the number:
        /// with no entry for 1003, GetCMD(1003) gives "1003". A missing id does not throw.
        /// </summary>
        public static string GetCMD(ushort msgId){
            // The null start value is overwritten either way. TryGetValue always assigns the out
            // parameter: the stored value on success, and default, which is null for string, on
            // failure.
            string name = null;            
            if(!s_Cmd2Names.TryGetValue(msgId,out name)){
                // Fallback for ids with no entry. The ushort's decimal digits come out with no
                // separators, so 9907 becomes "9907", and the caller still gets a non-null label.
                return msgId.ToString();
            }
            else{
                return name;
            }
        }

        /// <summary>
        /// Same lookup as GetCMD, but against the message table. One number can give different text
        /// from the two methods: 1004 read through GetMSG uses the entry stored for messages, and
        /// through GetCMD the entry for commands. When neither table has it, both return "1004".
        /// </summary>
        public static string GetMSG(ushort msgId){
            string name = null;
            if(!s_Msg2Names.TryGetValue(msgId,out name)){
                // Fallback mirroring GetCMD: the decimal digits of the id, for example "523" for
                // 523 when the message table has no entry for it.
                return msgId.ToString();
            }
            else{
                return name;
            }
        }
    }
}
