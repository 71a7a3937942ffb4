/*
 * Defines the strings used to build Redis keys and the helpers that join those strings with a
 * colon. The DB_TYPE values are matched by RedisConfig.GetPoolSize to choose a pool size. The KEY_
 * constants are short segments that GenerateKey, DIST_KEY, ZONE_KEY and PUSH_KEY combine with
 * another segment or an id. The static arrays and sets group selected segments into lists and
 * exclusion sets. Every method only builds strings, and only DIST_KEY(string) reads anything
 * outside its arguments, namely App.DistIdStr.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class RedisConst
    {
        /// <summary>
        /// These strings are compared by RedisConfig.GetPoolSize's switch, and the comparison is
        /// exact and case-sensitive, so "dist" falls to the default of 100. Global, Dist and Login
        /// map to 256, Common and User map to 150, and Cross maps to 128.
        /// </summary>
        public const string DB_TYPE_GLOBAL = "Global";
        public const string DB_TYPE_DIST = "Dist";
        /// <summary>
        /// Account has no case in GetPoolSize, so an Account config gets 100 unless its own
        /// PoolSize or App.Options.RedisPoolSize is positive.
        /// </summary>
        public const string DB_TYPE_ACCOUNT = "Account";
        public const string DB_TYPE_LOGIN = "Login";
        public const string DB_TYPE_CROSS = "Cross";
        /// <summary>
        /// Region also has no case in GetPoolSize and takes the same default of 100.
        /// </summary>
        public const string DB_TYPE_REGION = "Region";
        public const string DB_TYPE_COMMON = "Common";
        public const string DB_TYPE_USER = "User";

        // 垃圾集合的扩展key。
        public const string KEY_TRASH = ":trash";

        // 键的分割符。
        public const char KEY_SEPARATOR = ':';

        // 字符串转颁发账户uuid。
        public const string KEY_NAME2GUID = "name2guid";
        // 颁发账户uuid对应的字符串。
        public const string KEY_GUID2NAME = "guid2name";
        // 军团名转颁发账户uuid。
        public const string KEY_LEGION2GUID = "legion2guid";
        // 颁发账户uuid对应的军团名。
        public const string KEY_GUID2LEGION = "guid2legion";

        // 简档缓存
        public const string KEY_SER_CACHE_PROFILE = "scp";

        /// <summary>
        /// This has the same value "m" as KEY_LEGION_MEMBERS, so joining either segment with the
        /// same other parts produces the same string.
        /// </summary>
        public const string KEY_MAIL = "m";

        /// <summary>
        /// The user segments from here through KEY_USER_DESTINYARENACUP all appear in
        /// RoleAutoLoadKeys except KEY_USER_ARENA, KEY_USER_ORDER and KEY_USER_PART_EX_INFO. When
        /// adding a segment here, also decide whether it belongs in that array.
        /// </summary>
        public const string KEY_USER_SERPROFILE = "sp";
        public const string KEY_USER_FIGURE = "fi";
        public const string KEY_USER_PROFILE = "profile";
        public const string KEY_USER_DAILY = "daily";
        public const string KEY_USER_WEEKLY = "weekly";
        public const string KEY_USER_MONTHLY = "monthly";
        public const string KEY_USER_RECORD = "recordp";
        public const string KEY_USER_DAILY_RECORD = "recordd";
        public const string KEY_USER_WEEKLY_RECORD = "recordw";
        public const string KEY_USER_EXPLORE = "explore";
        public const string KEY_USER_TASK = "task";
        public const string KEY_USER_MAGICMINE = "mmine";
        public const string KEY_USER_LADDER = "ladder";
        public const string KEY_USER_ARENA = "arena";
        public const string KEY_USER_PROFIT = "profit";
        public const string KEY_USER_REWARDBOARD = "rboard";
        public const string KEY_USER_COLLECTION = "collections";
        public const string KEY_USER_EQUIP = "equips";
        public const string KEY_USER_HEROEQUIP = "hequips";
        public const string KEY_USER_EMBLEM = "emblems";
        public const string KEY_USER_LODE = "lode";
        public const string KEY_USER_ITEM = "items";
        public const string KEY_USER_TEAM = "teams";
        public const string KEY_USER_TEAM_PRESET = "teampresets";
        public const string KEY_USER_UNIT = "units";
        public const string KEY_USER_SECRETMAP = "smap";
        public const string KEY_USER_SECRETMAP_NODE = "smapnode";
        public const string KEY_USER_SECRETMAP_ASSIGN = "smapassign";
        public const string KEY_USER_SHOP = "shops";
        public const string KEY_USER_ACTIVITY = "activity";
        public const string KEY_USER_THEME = "theme";
        public const string KEY_USER_GIFTPACK = "gpack";
        public const string KEY_USER_CHARGE = "charge";
        public const string KEY_USER_ORDER = "order";
        public const string KEY_USER_SHAPES = "shapes";
        public const string KEY_USER_DRAW = "draw";
        public const string KEY_USER_HOLY_ITEM = "holy";
        public const string KEY_USER_RELIC = "relic";
        public const string KEY_USER_LEGION = "leg";
        public const string KEY_USER_FRIEND = "fri";
        public const string KEY_USER_THRONE = "throne";
        public const string KEY_USER_TRIAL = "trial";
        public const string KEY_USER_TRIAL_NODE = "trialnode";
        public const string KEY_USER_ZODIAC = "zodiac";
        public const string KEY_USER_POWERCHIP = "powerchip";
        public const string KEY_USER_SPECIAL_UNIT = "sunits";
        public const string KEY_USER_APPELLATION = "title";
        public const string KEY_USER_RESONANCE = "resonance";
        public const string KEY_USER_HOOKBATTLE = "bhook";
        public const string KEY_USER_DIAMONDADV = "diamonad";
        public const string KEY_USER_CASTLEPEAK = "castlepeak";
        public const string KEY_USER_ZONEDAN = "zonedan";
        public const string KEY_USER_ZONECUP = "zonecup";
        public const string KEY_USER_CASTLETRAINCAMP = "traincamp";
        public const string KEY_USER_TOHNE = "tohno";
        public const string KEY_USER_HOMEGUARD = "homeguard";
        public const string KEY_USER_DICEMAP = "dice";
        public const string KEY_USER_DICEMAP_NODE = "dicenode";
        public const string KEY_USER_TRIALTOWER = "trialtower";
        public const string KEY_USER_DAILYBOSS = "dailyboss";
        public const string KEY_USER_GLORYJOURNEY = "gloryjourney";
        public const string KEY_USER_GLORYJOURNEY_NODE = "gjnode";
        public const string KEY_USER_ABYSS = "abyss";
        public const string KEY_USER_CHALLENGEDUNGEON = "challengedg";
        public const string KEY_USER_ENGINETALENT = "enginetalent";
        public const string KEY_USER_HEROPOETRY = "heropoetry";
        public const string KEY_USER_ZONELEGIONCUP = "zonelegioncup";
        public const string KEY_USER_DRONE = "drone";
        public const string KEY_USER_FISHING = "fishing";
        public const string KEY_USER_FISHS = "fishs";
        public const string KEY_USER_HOLYVAULT = "holyvault";
        public const string KEY_USER_HEROSPIRITINFO = "herospiritinfo";
        public const string KEY_USER_HEROSPIRIT = "herospirit";
        public const string KEY_USER_GODFALL = "godfall";
        public const string KEY_USER_CAMPWAR = "campwar";
        public const string KEY_USER_MAZE = "maze";
        public const string KEY_USER_MAZE_NODE = "mazenodes";
        public const string KEY_USER_HEROCOMMENT = "herocomment";
        public const string KEY_USER_COLLECTIONSTELE = "collectionst";
        public const string KEY_USER_JOBTRIAL = "jobtrial";
        public const string KEY_USER_ORIGINALTAR = "originaltar";
        /// <summary>
        /// The KEY_UESER_ spelling is part of the identifier, and RoleAutoLoadKeys refers to it
        /// under that name.
        /// </summary>
        public const string KEY_UESER_ENGRAMFORGE_ITEMS = "efitems";
        public const string KEY_UESER_ENGRAMFORGE_INFO = "efinfo";
        public const string KEY_USER_PART_EX_INFO = "partx";
        public const string KEY_USER_DESTINYARENAINFO = "destinyarenainfo";
        public const string KEY_USER_DESTINYARENACUP = "destinyarenacup";
        
        //客户端数据
        public const string KEY_USER_CLIENT_PROFILE = "cprofile";
        /// <summary>
        /// Like KEY_USER_CLIENT_PROFILE above, every client value starts with "c", and none of them
        /// is in RoleAutoLoadKeys. The leading "c" does not by itself mark a segment as a client
        /// key, since server segments such as "charge", "castlepeak" and "campwar" also start with
        /// it. For example, KEY_USER_CHARGE is "charge" while KEY_USER_CLIENT_CHARGE_RECORD is
        /// "ccharge".
        /// </summary>
        public const string KEY_USER_CLIENT_MAIL = "cmail";
        public const string KEY_USER_CLIENT_DAILY = "cdaily";
        public const string KEY_USER_CLIENT_CHAT_VERSION = "cchatver";
        public const string KEY_USER_CLIENT_LADDER_RECORD = "cladder";
        public const string KEY_USER_CLIENT_NORMAL_RECORD = "cnormal";
        public const string KEY_USER_CLIENT_TOWER_RECORD = "ctower";
        public const string KEY_USER_CLIENT_RACETOWER_RECORD = "crtower";
        public const string KEY_USER_CLIENT_SERVER_ACHIEVE = "csachieve";
        public const string KEY_USER_CLIENT_SERVER_WORSHIP = "csworship";
        public const string KEY_USER_CLIENT_REMNANT_RECORD = "csremdraw";
        public const string KEY_USER_CLIENT_WISHDRAW_RECORD = "cswishdraw";
        public const string KEY_USER_CLIENT_WISHDRAW2_RECORD = "cswishdraw2";
        public const string KEY_USER_CLIENT_WISHDRAW3_RECORD = "cswishdraw3";
        public const string KEY_USER_CLIENT_CASTLEPEAK_RECORD = "ccsatlepeak";
        public const string KEY_USER_CLIENT_SHAPEDRAW_RECORD = "cshapedraw";
        public const string KEY_USER_CLIENT_THRONEDRAW_RECORD = "cthronedraw";
        public const string KEY_USER_CLIENT_CHARGE_RECORD = "ccharge";
        public const string KEY_USER_CLIENT_ZONEDAN_RECORD = "czonedan";
        public const string KEY_USER_CLIENT_ZONECUP_RECORD = "czonecup";
        public const string KEY_USER_CLIENT_ZONEDESTINYARENA_RECORD = "czonedestinyarena";
        public const string KEY_USER_CLIENT_RALLYMATCH_RECORD = "crlmat";
        public const string KEY_USER_CLIENT_CASTLETRAINCAMP_RECORD = "ctraincamp";
        public const string KEY_USER_CLIENT_CASTLETRAINCAMP_DRAWLOW_RECORD = "ctraincampdrawlow";
        public const string KEY_USER_CLIENT_CASTLETRAINCAMP_DRAWHIGHT_RECORD = "ctraincampdrawhight";
        public const string KEY_USER_CLIENT_GODREGION_RECORD = "cgodregion";
        public const string KEY_USER_CLIENT_TRIAL_TOWER_S_RECORD = "ctrtosing";
        public const string KEY_USER_CLIENT_TRIAL_TOWER_A_RECORD = "ctrtoall";
        public const string KEY_USER_CLIENT_HOLYVAULT_DRAW_RECORD = "cholyvaultdraw";
        public const string KEY_USER_CLIENT_AREAGODFALL_RECORD = "careagodfall";
        public const string KEY_USER_CLIENT_CAMPWAR_BATTLE_RECORD = "ccampwarbattle";
        public const string KEY_USER_CLIENT_CAMPWAR_BATTLEFIELD_RECORD = "ccampwarbattlefield";

        //客户端军团日志
        public const string KEY_LEGION_CLIENT_PROFILE = "clprofile";
        /// <summary>
        /// These legion client values, together with KEY_LEGION_CLIENT_PROFILE above, all start
        /// with "c" and are not in LegionAutoLoadKeys.
        /// </summary>
        public const string KEY_LEGION_CLIENT_DAILY = "cldaily";
        public const string KEY_LEGION_CLIENT_NEWS_RECORD = "clnews";
        public const string KEY_LEGION_CLIENT_AIDLOG_RECORD = "claidlog";
        public const string KEY_LEGION_CLIENT_WARLOG_RECORD = "clwarlog";
        public const string KEY_LEGION_CLIENT_WILD_ROAR_ITEM_LOG = "cwildroar";

        /// <summary>
        /// Most legion segments are one or two letters, so a new value must be checked against the
        /// existing ones. LOG_VERSION appears only in LegionNoExportKeys, and BOSS_RANKS, BOSS_RANK
        /// and TREASURES are in neither legion set.
        /// </summary>
        public const string KEY_LEGION_LOG_VERSION = "log";
        public const string KEY_LEGION_PROFILE = "p";
        public const string KEY_LEGION_MEMBERS = "m";
        public const string KEY_LEGION_APPLICANTS = "a";
        public const string KEY_LEGION_BOSS = "b";
        public const string KEY_LEGION_BOSS_RANKS = "rank";
        public const string KEY_LEGION_BOSS_RANK = "boss";
        public const string KEY_LEGION_DAILY = "d";
        public const string KEY_LEGION_WEEKLY = "w";
        public const string KEY_LEGION_TREASURES = "t";
        public const string KEY_LEGION_AIDS = "aid";
        public const string KEY_LEGION_BATTLE_INFO = "bi";
        public const string KEY_LEGION_POINTS = "points";
        public const string KEY_LEGION_CUP_INFO = "ci";
        public const string KEY_LEGION_WILD_ROAR_INFO = "wild";
        public const string KEY_LEGION_REDPACKETS = "redpackets";
        public const string KEY_LEGION_BARGAIN_INFO = "bargain";

        /// <summary>
        /// Pairs each domain key with the same object key, keeping the input order. For example,
        /// ["sp", "daily"] with "1001" gives ["sp:1001", "daily:1001"]. An empty list gives an
        /// empty array, and a null list throws when Count is read.
        /// </summary>
        public static string[] GenerateKey(List<string> domainKeys, string objectKey)
        {
            var keys = new string[domainKeys.Count];
            int c = 0;
            // c advances once per element, so slot i of the result always matches element i of the
            // enumeration.
            foreach (var key in domainKeys)
                keys[c++] = key + ":" + objectKey;
            return keys;
        }

        /// <summary>
        /// This behaves the same as the list overload but sizes the result from Length. ["a"] with
        /// "7" gives ["a:7"].
        /// </summary>
        public static string[] GenerateKey(string[] domainKeys, string objectKey)
        {
            var keys = new string[domainKeys.Length];
            int c = 0;
            foreach (var key in domainKeys)
                keys[c++] = key + ":" + objectKey;
            return keys;
        }

        /// <summary>
        /// Joins a single pair. For example, ("guid2name", "abc") gives "guid2name:abc".
        /// </summary>
        public static string GenerateKey(string domainKey, string objectKey)
        {
            return domainKey + ":" + objectKey;
        }

        /// <summary>
        /// Suffixes the key with App.DistIdStr, so the result depends on that value at the moment
        /// of the call.
        /// </summary>
        public static string DIST_KEY(string key)
        {
            return DIST_KEY(key, App.DistIdStr);
        }

        public static string DIST_KEY(string key, int distId)
        {
            // Formats the int with ToString before joining, so ("rank", 3) gives "rank:3".
            return DIST_KEY(key, distId.ToString());
        }

        public static string DIST_KEY(string key, string distId)
        {
            return key + ":" + distId;
        }

        /// <summary>
        /// The output has the same shape as DIST_KEY with an int. ZONE_KEY("rank", 2) and
        /// DIST_KEY("rank", 2) both give "rank:2", so the two cannot be told apart by format alone.
        /// </summary>
        public static string ZONE_KEY(string key, int zoneId)
        {
            return $"{key}:{zoneId}";
        }

        /// <summary>
        /// Uses the same key:number format as ZONE_KEY, so PUSH_KEY("p", 5) gives "p:5".
        /// </summary>
        public static string PUSH_KEY(string key, int type)
        {
            return $"{key}:{type}";
        }

        /// <summary>
        /// This is a plain public array of user segments in declaration order. KEY_USER_SERPROFILE
        /// is also listed in NoExportKeys.
        /// </summary>
        public static string[] RoleAutoLoadKeys = new[] 
        {
            KEY_USER_SERPROFILE,
            KEY_USER_FIGURE,
            KEY_USER_PROFILE,
            KEY_USER_DAILY,
            KEY_USER_WEEKLY,
            KEY_USER_MONTHLY,
            KEY_USER_RECORD,
            KEY_USER_DAILY_RECORD,
            KEY_USER_WEEKLY_RECORD,
            KEY_USER_EXPLORE,
            KEY_USER_TASK,
            KEY_USER_MAGICMINE,
            KEY_USER_LADDER,
            KEY_USER_PROFIT,
            KEY_USER_REWARDBOARD,
            KEY_USER_COLLECTION,
            KEY_USER_EQUIP,
            KEY_USER_HEROEQUIP,
            KEY_USER_EMBLEM,
            KEY_USER_ITEM,
            KEY_USER_TEAM,
            KEY_USER_TEAM_PRESET,
            KEY_USER_UNIT,
            KEY_USER_SECRETMAP,
            KEY_USER_SECRETMAP_NODE,
            KEY_USER_SECRETMAP_ASSIGN,
            KEY_USER_SHAPES,
            KEY_USER_SHOP,
            KEY_USER_CHARGE,
            KEY_USER_ACTIVITY,
            KEY_USER_THEME,
            KEY_USER_GIFTPACK,
            KEY_USER_RESONANCE,
            KEY_USER_DRAW,
            KEY_USER_HOLY_ITEM,
            KEY_USER_RELIC,
            KEY_USER_LEGION,
            KEY_USER_FRIEND,
            KEY_USER_LODE,
            KEY_USER_THRONE,
            KEY_USER_TRIAL,
            KEY_USER_TRIAL_NODE,
            KEY_USER_ZODIAC,
            KEY_USER_POWERCHIP,
            KEY_USER_SPECIAL_UNIT,
            KEY_USER_FISHS,
            KEY_USER_FISHING,
            KEY_USER_HOLYVAULT,
            KEY_USER_HEROSPIRITINFO,
            KEY_USER_HEROSPIRIT,
            KEY_USER_COLLECTIONSTELE,
            KEY_UESER_ENGRAMFORGE_ITEMS,
            KEY_USER_GODFALL,
            KEY_USER_CAMPWAR,
            KEY_USER_MAZE,
            KEY_USER_HOOKBATTLE,
            KEY_USER_APPELLATION,
            KEY_USER_DIAMONDADV,
            KEY_USER_CASTLEPEAK,
            KEY_USER_ZONEDAN,
            KEY_USER_ZONECUP,
            KEY_USER_CASTLETRAINCAMP,
            KEY_USER_TOHNE,
            KEY_USER_HOMEGUARD,
            KEY_USER_DICEMAP,
            KEY_USER_DICEMAP_NODE,
            KEY_USER_TRIALTOWER,
            KEY_USER_DAILYBOSS,
            KEY_USER_GLORYJOURNEY,
            KEY_USER_GLORYJOURNEY_NODE,
            KEY_USER_ABYSS,
            KEY_USER_CHALLENGEDUNGEON,
            KEY_USER_ENGINETALENT,
            KEY_USER_HEROPOETRY,
            KEY_USER_ZONELEGIONCUP,
            KEY_USER_DESTINYARENAINFO,
            KEY_USER_DESTINYARENACUP,
            KEY_USER_DRONE,
            KEY_USER_MAZE_NODE,
            KEY_USER_HEROCOMMENT,
            KEY_USER_JOBTRIAL,
            KEY_USER_ORIGINALTAR,
            KEY_UESER_ENGRAMFORGE_INFO
        };

        /// <summary>
        /// Lookups use the default ordinal string comparison, so membership needs an exact,
        /// case-sensitive match. The only entry, KEY_USER_SERPROFILE, is also in RoleAutoLoadKeys.
        /// </summary>
        public static HashSet<string> NoExportKeys = new HashSet<string>()
        {
            KEY_USER_SERPROFILE,// 账号基本信息
        };

        /// <summary>
        /// Lists thirteen legion segments, leaving out LOG_VERSION, BOSS_RANKS, BOSS_RANK and
        /// TREASURES.
        /// </summary>
        public static string[] LegionAutoLoadKeys = new[]
        {
            KEY_LEGION_PROFILE,
            KEY_LEGION_DAILY,
            KEY_LEGION_WEEKLY,
            KEY_LEGION_MEMBERS,
            KEY_LEGION_APPLICANTS,
            KEY_LEGION_BOSS,
            KEY_LEGION_AIDS,
            KEY_LEGION_BATTLE_INFO,
            KEY_LEGION_POINTS,
            KEY_LEGION_CUP_INFO,
            KEY_LEGION_WILD_ROAR_INFO,
            KEY_LEGION_REDPACKETS,
            KEY_LEGION_BARGAIN_INFO
        };

        /// <summary>
        /// Its only entry, KEY_LEGION_LOG_VERSION, does not appear in LegionAutoLoadKeys.
        /// </summary>
        public static HashSet<string> LegionNoExportKeys = new HashSet<string>()
        {
            KEY_LEGION_LOG_VERSION
        };
    }
}
