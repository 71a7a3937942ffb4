/*
 * Defines the numeric message ids of this program as ushort constants in one class with no methods
 * or state. The ids are grouped into numeric blocks, and each block is set apart by blank lines or
 * #region markers. Each name keeps its direction prefix (such as G2CS or AS2G) and, for most ids,
 * a CMD_ or MSG_ head; the names are used as they stand. Because the members are const, the
 * compiler copies each value into every place that uses it, so a changed number takes effect only
 * in code rebuilt against it. Every constant has its own value except CMD_Z2G_THEME_BOSS_START,
 * which is defined as MSG_CS2G_THEME_BOSS_SYNC and so shares 7134.
 */
namespace ETHotfix
{
    /// <summary>
    /// A plain, non-static class whose members are all ushort consts, so they are reached through
    /// the type name, as IMSGID.CMD_G2CS_GM_COMMAND, and never through an instance. ushort bounds
    /// every id to 0 to 65535. The highest value here is 17222, so a new block above it still has
    /// ample room.
    /// </summary>
    public class IMSGID
    {
        /// <summary>
        /// The GM_COMMAND ids take 101 to 107 with no gap, one for each direction prefix. The next
        /// block starts at 1001, so no id in this class falls between 108 and 1000.
        /// </summary>
        public const ushort CMD_G2CS_GM_COMMAND = 101;
        public const ushort MSG_CS2G_GM_COMMAND = 102;
        public const ushort CMD_G2G_GM_COMMAND = 103;
        
        public const ushort CMD_G2AS_GM_COMMAND = 104;
        public const ushort MSG_AS2G_GM_COMMAND = 105;
        
        public const ushort CMD_G2M_GM_COMMAND = 106;
        public const ushort MSG_M2A_GM_COMMAND = 107;
        
        /// <summary>
        /// 1001 to 1010 run without a gap. Several ids come in name pairs with the direction
        /// reversed, such as MSG_A2M_SERVER_READY (1003) and MSG_M2A_SERVER_READY (1004).
        /// ADMIN_OPER takes three numbers, 1005 to 1007: one CMD_M2A, one CMD_A2M and one MSG_M2A.
        /// </summary>
        public const ushort MSG_A2M_REPORT_STATE = 1001;
        public const ushort CMD_M2A_QUERY_STATE = 1002;
        public const ushort MSG_A2M_SERVER_READY = 1003;
        public const ushort MSG_M2A_SERVER_READY = 1004;
        public const ushort CMD_M2A_ADMIN_OPER = 1005;
        public const ushort CMD_A2M_ADMIN_OPER = 1006;
        public const ushort MSG_M2A_ADMIN_OPER = 1007;
        public const ushort CMD_A2M_LOAD_WHITELIST = 1008;
        public const ushort CMD_A2M_LOAD_WORD_FILTER = 1009;
        public const ushort CMD_A2M_LOAD_DIST_ALIAS = 1010;

        /// <summary>
        /// 1901 stands alone between the 1001 and 2001 blocks, and S2S is the only prefix of that
        /// form in this class.
        /// </summary>
        public const ushort CMD_S2S_GET_GAMEPLAY_DATA = 1901;

        /// <summary>
        /// 2001 to 2005 run without a gap. The blank line before 2004 only groups the names and
        /// marks no jump in numbers, and the next block starts at 3001.
        /// </summary>
        public const ushort CMD_L2A_VERIFY_LOGIN = 2001;
        public const ushort MSG_G2A_REPORT_LOGIN = 2002;
        public const ushort MSG_G2A_REPORT_LOGOUT = 2003;

        public const ushort MSG_G2A_REPORT_CHARGE = 2004;
        public const ushort CMD_G2A_GM_REGISTER = 2005;



        /// <summary>
        /// This block takes 3001 to 3004 and 3006 to 3008. No constant in the class has 3005, so it
        /// is the one free number inside the block.
        /// </summary>
        public const ushort CMD_P2D_QUERY_LOGIN_HISTORY = 3001;
        public const ushort CMD_P2L_QUERY_ROLE_INFO = 3002;
        public const ushort CMD_P2G_EMALL_CHECK_CHARGE = 3003;
        public const ushort CMD_P2G_EMALL_BUILD_ORDER = 3004;
        public const ushort CMD_P2M_EMAIL_HIVE = 3006;
        public const ushort CMD_P2G_STORE_REFUND = 3007;
        public const ushort CMD_P2G_QUERY_ROLE_INFO = 3008;//查询角色基本信息

        /// <summary>
        /// 4001 to 4015 run without a gap, but the names mix G2L, L2G and D2L prefixes. The block
        /// number therefore does not tell the direction; read the prefix.
        /// </summary>
        public const ushort MSG_G2L_REPORT_STATE = 4001;
        public const ushort CMD_G2L_GM_REGISTER = 4002;
        public const ushort CMD_G2L_BLOCK_USER = 4003;
        public const ushort CMD_G2L_UNBLOCK_USER = 4004;
        public const ushort CMD_G2L_BAN_CHAT = 4005;
        public const ushort CMD_G2L_UNBAN_CHAT = 4006;
        public const ushort CMD_G2L_QUERY_REGISTERED = 4007;
        /// <summary>
        /// CMD_P2L_QUERY_ROLE_INFO (3002), CMD_L2G_QUERY_ROLE_INFO (4008) and
        /// CMD_P2G_QUERY_ROLE_INFO (3008) share the QUERY_ROLE_INFO tail but are three different
        /// numbers, so matching on the tail alone picks the wrong id.
        /// </summary>
        public const ushort CMD_L2G_QUERY_ROLE_INFO = 4008;
        public const ushort MSG_L2G_SERVER_READY = 4009;
        public const ushort CMD_D2L_QUERY_ROLES = 4010;
        public const ushort CMD_L2G_QUERY_LOGIN_ROLE = 4011;
        public const ushort CMD_G2L_UNBIND_ROLE = 4012;
        public const ushort CMD_G2L_BIND_ROLE = 4013;
        public const ushort CMD_G2L_TRANSFER_ROLE = 4014;
        public const ushort CMD_D2L_LOGIN_USER = 4015;

        /// <summary>
        /// 5001 to 5008 run without a gap. The blank line before 5006 groups names only.
        /// </summary>
        public const ushort CMD_G2C_REGISTER_BILL = 5001;
        public const ushort CMD_G2C_QUERY_BILL = 5002;
        public const ushort CMD_P2C_NOTIFY_CHARGED = 5003;
        public const ushort MSG_G2C_SERVER_READY = 5004;
        public const ushort CMD_G2C_APPLY_REBATE = 5005;

        public const ushort CMD_G2C_NOTIFY_CONSUME = 5006;
        public const ushort CMD_G2C_NOTIFY_REFUND = 5007;
        public const ushort CMD_G2C_NOTIFY_REPAY = 5008;

        /// <summary>
        /// 6001 to 6004 form one block of four ids with no gap.
        /// </summary>
        public const ushort CMD_G2D_SET_NAME = 6001;
        public const ushort CMD_G2D_QUERY_NAME = 6002;
        public const ushort CMD_G2D_EXCHANGE_CODE = 6003;
        public const ushort CMD_G2D_EXCHANGE_CHANNELCODE = 6004;

        /// <summary>
        /// 7001 to 7044 is the longest gapless run in the class, at 44 ids. It mixes the G2G, CS2G,
        /// C2G, L2G, A2G and B2G prefixes, and 7045 to 7100 are free before the FRIEND block at
        /// 7101.
        /// </summary>
        public const ushort CMD_L2G_CREATE_ROLE = 7001;
        public const ushort CMD_L2G_LOGIN_DIST = 7002;
        public const ushort MSG_A2G_REPLACE_LOGIN = 7003;
        public const ushort MSG_A2G_ADDICTION_KICKOUT = 7004;
        public const ushort CMD_C2G_NOTIFY_CHARGED = 7005;
        public const ushort MSG_L2G_BLOCK_USER = 7006;
        public const ushort MSG_L2G_BAN_CHAT = 7007;
        public const ushort MSG_L2G_UNBAN_CHAT = 7008;
        /// <summary>
        /// MSG_B2G_BATTLE_CHECK (7009) differs from CMD_G2B_BATTLE_CHECK (8001) and
        /// CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK (7324), although all three end in BATTLE_CHECK.
        /// </summary>
        public const ushort MSG_B2G_BATTLE_CHECK = 7009;
        public const ushort CMD_G2G_QUERY_PALYER = 7010;
        public const ushort MSG_G2G_CROSS_CHAT = 7011;
        public const ushort MSG_CS2G_SERVER_READY = 7012;
        public const ushort CMD_CS2G_LOAD_FIGURES = 7013;
        public const ushort MSG_CS2G_LISTEN_FIGURES = 7014;
        public const ushort MSG_CS2G_DIRTY_FIGURES = 7015;
        public const ushort MSG_G2G_PLAYER_PUSH = 7016;
        public const ushort CMD_C2G_REQUEST_REWARD = 7017;
        public const ushort CMD_CS2G_LOAD_LEGION_FIGURES = 7018;//加载军团排行榜
        public const ushort MSG_G2G_ROLE_MESSAGE = 7019;
        public const ushort MSG_G2G_HORN_ROLE = 7020;
        public const ushort MSG_G2G_HORN_SERVER = 7021;
        public const ushort MSG_G2G_LOG_RECORD = 7022;
        public const ushort MSG_G2G_ROLE_NOTICE = 7023;
        public const ushort MSG_G2G_ROLE_CONFIRM = 7024;
        public const ushort MSG_G2G_ROLE_OPTION = 7025;
        public const ushort CMD_G2G_ROLE_TEAM = 7026;
        public const ushort CMD_G2G_ROLE_TEAM_POWER = 7027;
        public const ushort CMD_G2G_ROLE_ATTRIB = 7028;
        public const ushort MSG_CS2G_LEGION_LOG_RECORD = 7029;//日志记录
        public const ushort MSG_G2G_CROSS_BULLET_CHAT = 7030;
        public const ushort MSG_G2G_CROSS_BULLET_BROADCAST = 7031;
        public const ushort MSG_G2G_CLEAR_LOG_RECORD = 7032;
        public const ushort MSG_G2G_SEND_MAIL = 7033;
        public const ushort CMD_G2G_QUERY_BATTLE_LOG = 7034;
        public const ushort MSG_CS2G_WORLD_LOAD_DATA = 7035;
        public const ushort MSG_CS2G_WORLD_SYNC_DATA = 7036;
        public const ushort CMD_CS2G_RANK_INSERT = 7037;//插入数据
        public const ushort CMD_CS2G_RANK_BATCH_INSERT = 7038;//插入数据

        /// <summary>
        /// CMD_CS2G_RANK_BALANCE (7039) and CMD_CS2G_RANK_BALANCE_DIST (7040) share their tails
        /// with CMD_AS2G_RANK_BALANCE (10018) and CMD_AS2G_RANK_BALANCE_DIST (10019). Likewise,
        /// CMD_CS2G_RANK_GET_RAW (7041) shares its tail with 9025 and 10024. Each name keeps its
        /// own number.
        /// </summary>
        public const ushort CMD_CS2G_RANK_BALANCE = 7039;
        public const ushort CMD_CS2G_RANK_BALANCE_DIST = 7040;
        public const ushort CMD_CS2G_RANK_GET_RAW = 7041;
        public const ushort CMD_CS2G_DIST_OPEN_TIME = 7042;
        
        /// <summary>
        /// 7043 and 7044 close the 7001 run. CMD_CS2G_PUSHNOTIFICATION (7043) and
        /// CMD_AS2G_PUSHNOTIFACTION (10026) are separate ids despite their similar names.
        /// </summary>
        public const ushort CMD_CS2G_PUSHNOTIFICATION = 7043;
        public const ushort CMD_CS2G_REFRESH_LATEST_FIGURES = 7044;



        /// <summary>
        /// The FRIEND ids take 7101 to 7106 with no gap, and 7107 to 7130 hold no id.
        /// </summary>
        public const ushort CMD_G2G_FRIEND_APPLY = 7101;
        public const ushort CMD_G2G_FRIEND_BIND = 7102;
        public const ushort CMD_G2G_FRIEND_UNBIND = 7103;
        public const ushort CMD_G2G_FRIEND_POINT = 7104;
        public const ushort CMD_G2G_FRIEND_DUEL = 7105;
        public const ushort CMD_G2G_FRIEND_CHAT = 7106;

        /// <summary>
        /// This block is sparse and holds only 7131, 7134, 7140 and 7141. MSG_CS2G_THEME_BOSS_SYNC
        /// (7134) is also reached through CMD_Z2G_THEME_BOSS_START further down, so changing 7134
        /// here changes both names.
        /// </summary>
        public const ushort CMD_CS2G_THEME_RANK_BALANCE = 7131;
        public const ushort MSG_CS2G_THEME_BOSS_SYNC = 7134;
        /// <summary>
        /// The two ANNIVERSARY ids carry the same GAME_CAMP and CAKE_DIVIDEND words as
        /// MSG_G2CS_ANNIVERSARY_GAME_CAMP_BALANCE (12033) and
        /// MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_BALANCE (12034), with the prefix reversed and the
        /// numbers far apart.
        /// </summary>
        public const ushort CMD_CS2G_ANNIVERSARY_GAME_CAMP_BONUS = 7140;
        public const ushort CMD_CS2G_ANNIVERSARY_CAKE_DIVIDEND = 7141;

        
        /// <summary>
        /// 7201 to 7237 run without a gap. Within that run, 7234 is
        /// CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST, which sits here although the other ZONELEGIONCUP
        /// ids are in the 13701 block.
        /// </summary>
        public const ushort CMD_G2G_LEGION_SEARCH = 7201;
        public const ushort CMD_G2G_LEGION_VIEW = 7202;
        public const ushort CMD_G2G_LEGION_LOAD_REPLICA = 7203;
        public const ushort MSG_G2G_LEGION_SYNC_REPLICA = 7204;
        public const ushort MSG_G2G_LEGION_REMOVE_REPLICA = 7205;
        public const ushort MSG_G2G_LEGION_SYNC_MASTER = 7206;
        public const ushort MSG_G2G_LEGION_REMOVE_APPLICANT = 7207;
        public const ushort CMD_G2G_LEGION_APPLY_JOIN = 7208;
        public const ushort CMD_G2G_LEGION_AGREE_JOIN = 7209;
        public const ushort CMD_G2G_LEGION_REJECT_JOIN = 7210;
        public const ushort CMD_G2G_LEGION_JOIN = 7211;
        public const ushort CMD_G2G_LEGION_QUIT = 7212;
        public const ushort CMD_G2G_LEGION_KICKOUT = 7213;
        public const ushort CMD_G2G_LEGION_RENAME = 7214;
        public const ushort CMD_G2G_LEGION_SET_ICON = 7215;
        public const ushort CMD_G2G_LEGION_SET_POST = 7216;
        public const ushort CMD_G2G_LEGION_TRANSFER = 7217;
        public const ushort CMD_G2G_LEGION_IMPEACH = 7218;
        public const ushort CMD_G2G_LEGION_SET_NOTICE = 7219;
        public const ushort CMD_G2G_LEGION_SEND_SLOGAN = 7220;
        public const ushort CMD_G2G_LEGION_SET_SETTINGS = 7221;
        public const ushort CMD_G2G_LEGION_QUERY_RECORD = 7222;
        public const ushort CMD_G2G_LEGION_DONATE = 7223;
        public const ushort CMD_G2G_LEGION_ACTIVE = 7224;
        public const ushort CMD_G2G_LEGION_BOSS_BALANCE = 7225;
        public const ushort CMD_G2G_LEGION_BOSS_RANKS = 7226;
        public const ushort CMD_G2G_LEGION_ADD_AID = 7227;
        public const ushort CMD_G2G_LEGION_AID_PROGRESS = 7228;
        public const ushort CMD_G2G_LEGION_AID_REWARD = 7229;
        public const ushort CMD_G2G_LEGION_WAR_GET_BOX = 7230;
        public const ushort MSG_G2G_LEGION_BROADCAST = 7231;
        public const ushort MSG_G2G_LEGION_CHAT = 7232;
        public const ushort CMD_G2G_LEGION_SYNC_CHAT = 7233;

        // 按服活动
        public const ushort CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST = 7234;//设置决赛权限
        public const ushort CMD_G2G_LEGION_REDPACKET_SEND = 7235;//军团红包
        public const ushort CMD_G2G_LEGION_REDPACKET_GET = 7236;//军团红包
        /// <summary>
        /// 7237 closes the legion run, and 7238 to 7300 hold no id before the region that follows.
        /// </summary>
        public const ushort CMD_G2G_LEGION_DAILYSHOP_BARGAIN = 7237;
        #region 军团战
        /// <summary>
        /// 7301 to 7308 hold the CS2G LEGIONWAR ids and 7321 to 7326 hold the G2CS ones, leaving
        /// 7309 to 7320 free between them. MSG_CS2G_ZONE_LEGIONWAR_RESET (7308) and
        /// MSG_G2CS_ZONE_LEGIONWAR_RESET (7326) differ only in prefix.
        /// </summary>
        public const ushort CMD_CS2G_ZONE_LEGIONWAR_MATCH = 7301;
        public const ushort CMD_CS2G_ZONE_LEGIONWAR_MATCH_TEAM = 7302;
        public const ushort CMD_CS2G_ZONE_LEGIONWAR_BALANCE = 7303;
        public const ushort CMD_CS2G_ZONE_LEGIONWAR_WEEK_BALANCE = 7304;
        public const ushort CMD_CS2G_ZONE_LEGIONWAR_BATTLE_BALANCE = 7305;
        public const ushort MSG_CS2G_ZONE_LEGIONWAR_BATTLE_DEFEND = 7306;
        public const ushort MSG_CS2G_ZONE_LEGIONWAR_TEAM_SCORE = 7307;
        public const ushort MSG_CS2G_ZONE_LEGIONWAR_RESET = 7308;
        //战斗分布式
        public const ushort CMD_G2CS_ZONE_LEGIONWAR_GET_BATTLE_LIST_ZONE = 7321;
        /// <summary>
        /// This id shares its BATTLE_BALANCE tail with CMD_CS2G_ZONE_LEGIONWAR_BATTLE_BALANCE
        /// (7305); the two are 17 apart and unrelated by any formula.
        /// </summary>
        public const ushort CMD_G2CS_ZONE_LEGIONWAR_BATTLE_BALANCE = 7322;
        public const ushort CMD_G2CS_ZONE_LEGIONWAR_GET_ENEMY_POINTS = 7323;
        public const ushort CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK = 7324;
        public const ushort MSG_G2CS_ZONE_LEGIONWAR_BATTLE_ERROR = 7325;
        public const ushort MSG_G2CS_ZONE_LEGIONWAR_RESET = 7326;


        #endregion

        #region 野军团啸天def
        /// <summary>
        /// This region uses 7400 to 7403, 7406, 7407, 7409 to 7413 and 7415. The numbers 7404,
        /// 7405, 7408 and 7414 hold no id in this class.
        /// </summary>
        public const ushort CMD_G2CS_ZONE_WILDROAR_JOIN = 7400;//加入跨服
        public const ushort CMD_G2CS_WILDROAR_GAME_DATA = 7401;//请求数据
        public const ushort CMD_G2CS_WILDROAR_USE_ITEM = 7402;
        public const ushort CMD_G2CS_WILDROAR_RESET = 7403;
        public const ushort MSG_CS2G_WILDROAR_CLIENT = 7406;
        public const ushort CMD_G2CS_ZONE_WILDROAR_EXIT = 7407;//退出跨服
        public const ushort CMD_CS2G_WILDROAR_JOIN_ALL = 7409;//全部加入跨服
        public const ushort CMD_CS2G_WILDROAR_INHERIT =7410;//军团继承
        public const ushort CMD_G2G_WILDROAR_SET_JOIN_DATE = 7411;//设置军团加入时间
        public const ushort CMD_G2G_WILDROAR_SET_EXIT_DATE = 7412;//设置军团退出时间
        /// <summary>
        /// This id shares its SET_JOIN_DATE tail with CMD_G2G_WILDROAR_SET_JOIN_DATE (7411), but
        /// the two have different numbers and different prefixes.
        /// </summary>
        public const ushort MSG_CS2G_WILDROAR_SET_JOIN_DATE = 7413;//修改所有人军团的加入信息
        public const ushort MSG_CS2G_WILD_ROAR_ITEM_LOG = 7415;
        #endregion
        #region 战斗服定义

        /// <summary>
        /// 8001 to 8004 run with no gap, and the G2B and M2B prefixes share the block.
        /// </summary>
        public const ushort CMD_G2B_BATTLE_CHECK = 8001;
        public const ushort CMD_G2B_BATTLE_TEST = 8002;
        public const ushort CMD_M2B_SET_BATTLE_PRIORITY = 8003;
        public const ushort CMD_M2B_SET_BATTLE_PRIORITY_AGING = 8004;

        #endregion

        /// <summary>
        /// 9001 to 9028 run without a gap and hold rank and figure ids under mostly G2CS names.
        /// </summary>
        public const ushort MSG_G2CS_SERVER_READY = 9001;
        public const ushort CMD_G2CS_QUERY_FIGURES = 9002;
        public const ushort MSG_G2CS_SYNC_FIGURES = 9003;
        public const ushort CMD_G2CS_RANK_INSERT = 9004;
        public const ushort CMD_G2CS_RANK_DELETE = 9005;
        public const ushort CMD_G2CS_RANK_DROP = 9006;
        public const ushort CMD_G2CS_RANK_COUNT = 9007;
        public const ushort CMD_G2CS_RANK_QUERY = 9008;
        public const ushort CMD_G2CS_RANK_QUERY_INDEX = 9009;
        public const ushort CMD_G2CS_RANK_QUERY_RANGE = 9010;
        public const ushort CMD_G2CS_RANK_QUERY_RANGE_BY_SCORE = 9011;
        public const ushort CMD_G2CS_RANK_QUERY_TOP = 9012;
        public const ushort CMD_G2CS_RANK_QUERY_BOARD = 9013;
        public const ushort CMD_G2CS_RANK_QUERY_TOP1_BATCH = 9014;
        public const ushort MSG_G2CS_SYNC_LEGION_FIGURES = 9015;
        public const ushort CMD_G2CS_RANK_INCREMENT = 9016;
        public const ushort MSG_G2CS_THEME_RANK_BALANCE = 9017;
        /// <summary>
        /// INSERT_BATCH and INSERT_BATCH2 take 9018 and 9019 here and 10007 and 10008 in the AS
        /// block. CMD_CS2G_RANK_BATCH_INSERT (7038), with its words in the other order, is a
        /// further separate id.
        /// </summary>
        public const ushort CMD_G2CS_RANK_INSERT_BATCH = 9018;
        public const ushort CMD_G2CS_RANK_INSERT_BATCH2 = 9019;
        public const ushort MSG_G2CS_UPDATE_PVP_POWER = 9020;
        public const ushort MSG_G2CS_WORLD_LOAD_DATA = 9021;
        /// <summary>
        /// CMD_CS2G_RANK_QUERY_TOP (9022) sits among G2CS names, while the other CS2G rank ids are
        /// at 7037 to 7041, so the block number alone does not give the prefix.
        /// </summary>
        public const ushort CMD_CS2G_RANK_QUERY_TOP = 9022;
        public const ushort CMD_G2CS_RANK_TRUNCATE = 9023;
        public const ushort CMD_G2CS_RANK_INSERT_RAW = 9024;
        public const ushort CMD_G2CS_RANK_GET_RAW = 9025;
        public const ushort CMD_G2CS_RANK_QUERY_AROUND = 9026;
        public const ushort MSG_G2CS_SYNC_OPEN_TIME = 9027;
        /// <summary>
        /// REFRESH_LATEST_FIGURES appears under five prefixes, as 7044, 9028, 10027, 10028 and
        /// 10029, and each is a distinct number.
        /// </summary>
        public const ushort CMD_G2CS_REFRESH_LATEST_FIGURES = 9028;


        #region 跨服天剑
        /// <summary>
        /// 9201 to 9204 run with no gap.
        /// </summary>
        public const ushort CMD_G2CS_ZONEDAN_JOIN = 9201;
        public const ushort CMD_G2CS_ZONEDAN_MATE = 9202;
        public const ushort MSG_G2CS_ZONEDAN_REMOVE_BATTLE = 9203;
        public const ushort CMD_G2CS_ZONEDAN_BATTLE_OVER = 9204;
        #endregion
        #region 跨服灵神赛
        /// <summary>
        /// 9211 to 9221 set a layout that the 13701 and 17205 blocks repeat at the same offsets.
        /// SYNC_REMOTE out and back is base+0 and base+1, VOTE is base+2, VOTE_LIST base+3,
        /// VOTE_MATCH base+4, reverse VOTE base+5, LOAD_GROUPS base+6, LOAD_MATCH base+7, MY_MATCH
        /// base+8, UPDATE_TEAM base+9 and RESET base+10. For example, VOTE is 9213, 13703 and
        /// 17207.
        /// </summary>
        public const ushort MSG_G2CS_ZONECUP_SYNC_REMOTE = 9211;
        public const ushort MSG_CS2G_ZONECUP_SYNC_REMOTE = 9212;
        public const ushort CMD_G2CS_ZONECUP_VOTE = 9213;
        public const ushort CMD_G2CS_ZONECUP_VOTE_LIST = 9214;
        public const ushort CMD_G2CS_ZONECUP_VOTE_MATCH = 9215;
        public const ushort CMD_CS2G_ZONECUP_VOTE = 9216;
        public const ushort CMD_G2CS_ZONECUP_LOAD_GROUPS = 9217;
        public const ushort CMD_G2CS_ZONECUP_LOAD_MATCH = 9218;
        public const ushort CMD_G2CS_ZONECUP_MY_MATCH = 9219;
        public const ushort CMD_G2CS_ZONECUP_UPDATE_TEAM = 9220;
        public const ushort MSG_CS2G_ZONECUP_RESET = 9221;
        /// <summary>
        /// At base+11 the three blocks differ in name: DAN_RANK here (9222), LAST_CHAMPION in the
        /// 13701 block (13712) and CUP_RANK in the 17205 block (17216).
        /// </summary>
        public const ushort CMD_G2CS_ZONECUP_DAN_RANK = 9222;
        #endregion

        #region 跨服神域
        /// <summary>
        /// Most GODREGION ids follow in order from 9231 up to 9252.
        /// </summary>
        public const ushort CMD_G2CS_GODREGION_GET_TOP3 = 9231;
        public const ushort CMD_G2CS_GODREGION_GET_ALL = 9232;
        public const ushort CMD_G2CS_GODREGION_CHECK_BATTLE = 9233;
        public const ushort MSG_G2CS_GODREGION_REMOVE_BATTLE = 9234;
        public const ushort CMD_G2CS_GODREGION_BATTLE_OVER = 9235;
        public const ushort CMD_G2CS_GODREGION_SYNC_DATA = 9236;
        public const ushort CMD_G2CS_GODREGION_HOST_DATA = 9237;
        public const ushort CMD_G2CS_GODREGION_HOST_ALL_DATA = 9238;
        public const ushort		    CMD_G2CS_GODREGION_TO_GUARD							= 9329;	//前往进入值守
        public const ushort		    CMD_G2CS_GODREGION_HOST_REQUEST                     = 9240;//请求服务器主辉权
        public const ushort		    CMD_G2CS_GODREGION_REQUEST_GRAYER                   = 9241;//给审批玩家发送是否同意的结果
        public const ushort		    CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE             = 9242;//给审批玩家发送是否同意的结果
        public const ushort		    CMD_G2CS_GODREGION_REQUEST_GRAYER_REFUES            = 9243;//给审批玩家发送是否同意的结果
        public const ushort		    CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL  = 9244;//申请玩家全部同意失败
        public const ushort		    CMD_G2CS_GODREGION_HOST_REQUEST_SETING				= 9245;//申请设置下一届玩法设置
        public const ushort		    CMD_G2CS_GODREGION_OVER_BLESSING					= 9246;//转换祝福值
        public const ushort		    CMD_G2CS_GODREGION_GET_SHOW_DATA					= 9247;//神域展示数据
        public const ushort		    CMD_G2CS_GODREGION_REQUEST_GRAYER_CANCEL            = 9248;//给审批玩家发送是否同意的结果
        public const ushort		    CMD_G2CS_GODREGION_SHOW_HOST_REWARD					= 9249;//展示奖励	
        public const ushort		    CMD_G2CS_GODREGION_GET_HOST_REWARD					= 9250;//领取奖励
        public const ushort		    MSG_CS2G_GODREGION_REFRESH_HOST						= 9251;//刷新辉主	
        public const ushort		    MSG_CS2G_GODREGION_REQUEST                          = 9252;//cs发送信息给banner

        #endregion
        #region 奖励第阿森
        /// <summary>
        /// The block from 10001 mirrors the rank and figure operations of the 9001 block. It runs
        /// without gaps up to 10030.
        /// </summary>
        public const ushort CMD_AS2AS_LOAD_FIGURES = 10001;
        public const ushort MSG_AS2AS_FIGURES_DIRTY = 10002;
        /// <summary>
        /// CMD_AS2G_LOAD_FIGURES (10003) and CMD_AS2AS_LOAD_FIGURES (10001) share a tail with
        /// CMD_CS2G_LOAD_FIGURES (7013), and each is its own id.
        /// </summary>
        public const ushort CMD_AS2G_LOAD_FIGURES = 10003;
        public const ushort CMD_G2AS_QUERY_FIGURES = 10004;
        public const ushort MSG_G2AS_SYNC_FIGURES = 10005;
        /// <summary>
        /// The order here differs from the 9001 block, so no fixed offset maps one block to the
        /// other. RANK_INSERT is 9004 against 10006, and RANK_DELETE is 9005 against 10010.
        /// </summary>
        public const ushort CMD_G2AS_RANK_INSERT = 10006;
        public const ushort CMD_G2AS_RANK_INSERT_BATCH = 10007;
        public const ushort CMD_G2AS_RANK_INSERT_BATCH2 = 10008;
        public const ushort CMD_G2AS_RANK_INCREMENT = 10009;
        public const ushort CMD_G2AS_RANK_DELETE = 10010;
        public const ushort CMD_G2AS_RANK_DROP = 10011;
        public const ushort CMD_G2AS_RANK_COUNT = 10012;
        public const ushort CMD_G2AS_RANK_QUERY = 10013;
        public const ushort CMD_G2AS_RANK_QUERY_INDEX = 10014;
        public const ushort CMD_G2AS_RANK_QUERY_RANGE = 10015;
        public const ushort CMD_G2AS_RANK_QUERY_RANGE_BY_SCORE = 10016;
        public const ushort CMD_G2AS_RANK_QUERY_TOP = 10017;

        /// <summary>
        /// These two match CMD_CS2G_RANK_BALANCE and CMD_CS2G_RANK_BALANCE_DIST (7039, 7040) by
        /// tail only.
        /// </summary>
        public const ushort CMD_AS2G_RANK_BALANCE = 10018;
        public const ushort CMD_AS2G_RANK_BALANCE_DIST = 10019;

        public const ushort CMD_AS2G_RANK_INSERT = 10020;//插入数据
        public const ushort CMD_AS2G_RANK_BATCH_INSERT = 10021;//插入数据
        public const ushort CMD_G2AS_RANK_TRUNCATE = 10022;
        public const ushort CMD_G2AS_RANK_INSERT_RAW = 10023;
        public const ushort CMD_G2AS_RANK_GET_RAW = 10024;
        public const ushort CMD_G2AS_RANK_QUERY_AROUND = 10025;
        public const ushort CMD_AS2G_PUSHNOTIFACTION = 10026;        
        public const ushort CMD_AS2AS_REFRESH_LATEST_FIGURES = 10027;
        public const ushort CMD_AS2G_REFRESH_LATEST_FIGURES = 10028;
        public const ushort CMD_G2AS_REFRESH_LATEST_FIGURES = 10029;
        // The area's listen to a dist's figures, as MSG_CS2G_LISTEN_FIGURES (7014) is the zone's; no file names its id: guessed, the block's next.
        public const ushort MSG_AS2G_LISTEN_FIGURES = 10030;
        #endregion
        #region 外服竞训
        /// <summary>
        /// 10101 to 10116 run without a gap. Like the GODFALL and CAMPWAR names below, these names
        /// have no CMD_ or MSG_ head, unlike most ids in this class.
        /// </summary>
        public const ushort G2AS_AREA_TRAIN_JOIN = 10101;
        public const ushort G2AS_AREA_TRAIN_VIEW_ROOM = 10102;
        public const ushort G2AS_AREA_TRAIN_START_SENIOR = 10103;
        public const ushort G2AS_AREA_TRAIN_START_NORMAL = 10104;
        public const ushort G2AS_AREA_TRAIN_STOP = 10105;
        public const ushort G2AS_AREA_TRAIN_VIEW_PLAYER = 10106;
        public const ushort G2AS_AREA_TRAIN_LOAD_OPPONENT = 10107;
        public const ushort G2AS_AREA_TRAIN_START_BATTLE = 10108;
        public const ushort G2AS_AREA_TRAIN_BATTLE_OVER = 10109;
        public const ushort G2AS_AREA_TRAIN_REMOVE_BATTLE = 10110;
        public const ushort G2AS_AREA_TRAIN_VIEW_CAMPS = 10111;
        public const ushort G2AS_AREA_TRAIN_TRANSFER_CAMP = 10112;
        public const ushort G2AS_AREA_TRAIN_FIND_EMPTY = 10113;
        public const ushort G2AS_AREA_TRAIN_FIND_ENEMY = 10114;
        public const ushort G2AS_AREA_TRAIN_FIND_SNATCH = 10115;
        public const ushort G2AS_AREA_TRAIN_ATK_ROBOT = 10116;
        #endregion

        #region 排位诛神
        /// <summary>
        /// 10201 is the only id in its region.
        /// </summary>
        public const ushort G2AS_AREA_GODFALL_JOIN = 10201;
        #endregion
        #region 幸运码
        /// <summary>
        /// Exchange, display and board take 10301 to 10303 here and 12040 to 12042 under the
        /// G2CS_ZONE names, in the same order. Each G2CS id is therefore the G2AS one plus 1739;
        /// for example, 10301 + 1739 = 12040.
        /// </summary>
        public const ushort CMD_G2AS_AREA_LUCKY_CODE_EXCHANGE = 10301;
        public const ushort CMD_G2AS_AREA_LUCKY_CODE_DISPLAY = 10302;
        public const ushort CMD_G2AS_AREA_LUCKY_CODE_BOARD = 10303;
        #endregion

        #region 跨服阵营战
        /// <summary>
        /// The G2AS ids take 10501 to 10533, skipping 10522, and the AS2G ids start again at 10551
        /// and run to 10558. Because 10534 to 10550 hold no id, the G2AS side can grow by 17 before
        /// it meets 10551.
        /// </summary>
        public const ushort G2AS_AREA_CAMPWAR_QUERY_ENTRY = 10501;
        public const ushort G2AS_AREA_CAMPWAR_JOIN = 10502;
        public const ushort G2AS_AREA_CAMPWAR_ELECTION_APPLY = 10503;
        public const ushort G2AS_AREA_CAMPWAR_SET_CANDIDATE_TEXT = 10504;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_CANDIDATES = 10505;
        public const ushort G2AS_AREA_CAMPWAR_VOTE = 10506;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_MAP = 10507;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_CITY = 10508;
        public const ushort G2AS_AREA_CAMPWAR_ATTACK = 10509;
        public const ushort G2AS_AREA_CAMPWAR_MOVE_OR_GARRISON = 10510;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_FACTION_HALL = 10511;
        public const ushort G2AS_AREA_CAMPWAR_SET_DISPATCH_OPTIONS = 10512;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_DISPATCH_LIST = 10513;
        public const ushort G2AS_AREA_CAMPWAR_DISPATCH = 10514;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_INCOME = 10515;
        public const ushort G2AS_AREA_CAMPWAR_CLAIM_INCOME = 10516;
        public const ushort G2AS_AREA_CAMPWAR_SET_FOCUS_TARGETS = 10517;
        public const ushort G2AS_AREA_CAMPWAR_SET_MEMBER_POST = 10518;
        public const ushort G2AS_AREA_CAMPWAR_SET_FACTION_ANNOUNCEMENT = 10519;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_PUBLICITY = 10520;
        public const ushort G2AS_AREA_CAMPWAR_ADD_TOKEN = 10521;
        public const ushort G2AS_AREA_CAMPWAR_IMPEACH = 10523;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_FACTION_NEWS = 10524;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_FACTION_ORDERS = 10525;
        public const ushort G2AS_AREA_CAMPWAR_PUBLISH_FACTION_ORDER = 10526;
        /// <summary>
        /// G2AS_AREA_CAMPWAR_CHAT (10527) and AS2G_AREA_CAMPWAR_CHAT (10556) differ only in prefix
        /// and are 29 apart.
        /// </summary>
        public const ushort G2AS_AREA_CAMPWAR_CHAT = 10527;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_AUCTION = 10528;
        public const ushort G2AS_AREA_CAMPWAR_AUCTION_COMMIT_BID = 10529;
        public const ushort G2AS_AREA_CAMPWAR_SET_AUCTION_WATCH = 10530;
        public const ushort G2AS_AREA_CAMPWAR_QUERY_AUCTION_RECORDS = 10531;
        public const ushort G2AS_AREA_CAMPWAR_CLAIM_AUCTION_REFUND = 10532;
        public const ushort G2AS_AREA_CAMPWAR_CLAIM_AUCTION_DIVIDEND = 10533;
        public const ushort AS2G_AREA_CAMPWAR_LOAD_MEMBER = 10551;
        public const ushort AS2G_AREA_CAMPWAR_FACTION_ASSIGNED = 10552;
        public const ushort AS2G_AREA_CAMPWAR_FACTION_RANK_REWARD = 10553;
        public const ushort AS2G_AREA_CAMPWAR_PUSH = 10554;
        public const ushort AS2G_AREA_CAMPWAR_MEMBER_ACTION_RESULT = 10555;
        public const ushort AS2G_AREA_CAMPWAR_CHAT = 10556;
        public const ushort AS2G_AREA_CAMPWAR_CLEAR_CHAT = 10557;
        public const ushort AS2G_AREA_CAMPWAR_AUCTION_DELIVERY = 10558;
        #endregion

        #region 战场器鸣
        /// <summary>
        /// RALLYMATCH takes 12001 to 12005. The later theme families start on multiples of ten:
        /// THEME_BOSS at 12010, VOIDCLASH at 12020, ANNIVERSARY at 12030 and ZONE_LUCKY_CODE at
        /// 12040.
        /// </summary>
        public const ushort CMD_G2CS_THEME_RALLYMATCH_ROLES = 12001;
        public const ushort CMD_G2CS_THEME_RALLYMATCH_ROLE = 12002;
        public const ushort CMD_G2CS_THEME_RALLYMATCH_REPLACE = 12003;
        public const ushort CMD_G2CS_THEME_RALLYMATCH_RANK = 12004;
        public const ushort CMD_G2CS_THEME_RALLYMATCH_MODEL = 12005;
        #endregion
        /// <summary>
        /// MSG_G2CS_THEME_BOSS_SYNC_REMOTE (12010) and MSG_CS2G_THEME_BOSS_SYNC (7134) have
        /// different numbers, although their names overlap.
        /// </summary>
        public const ushort MSG_G2CS_THEME_BOSS_SYNC_REMOTE = 12010;
        public const ushort CMD_G2CS_THEME_BOSS_SYNC_DAMAGE = 12011;
        // The zone's theme boss start to the dists is the dists' boss sync (MSG_CS2G_THEME_BOSS_SYNC, which imports it);
        // its top-players query (ZTheme_RallyMatch): number guessed.
        public const ushort CMD_Z2G_THEME_BOSS_START = MSG_CS2G_THEME_BOSS_SYNC;
        public const ushort CMD_Z2Z_TOP_REQ = 12013;

        /// <summary>
        /// 12020 to 12022 run with no gap.
        /// </summary>
        public const ushort CMD_G2CS_THEME_VOIDCLASH_SCORE = 12020;
        public const ushort CMD_G2CS_THEME_VOIDCLASH_QUERY_RANK = 12021;
        public const ushort CMD_G2CS_THEME_VOIDCLASH_QUERY_SCORE = 12022;

        #region 周年庆篝火狂欢
        /// <summary>
        /// 12030 to 12034 run with no gap.
        /// </summary>
        public const ushort CMD_G2CS_ANNIVERSARY_GAME_JOIN = 12030;
        public const ushort CMD_G2CS_ANNIVERSARY_GAME_SCORE = 12031;
        public const ushort CMD_G2CS_ANNIVERSARY_GAME_CAMPS = 12032;
        public const ushort MSG_G2CS_ANNIVERSARY_GAME_CAMP_BALANCE = 12033;
        public const ushort MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_BALANCE = 12034;
        #endregion
        public const ushort CMD_G2CS_ZONE_LUCKY_CODE_EXCHANGE = 12040;
        public const ushort CMD_G2CS_ZONE_LUCKY_CODE_DISPLAY = 12041;
        public const ushort CMD_G2CS_ZONE_LUCKY_CODE_BOARD = 12042;

        // 跨服联盟赛
        public const ushort MSG_G2CS_ZONELEGIONCUP_SYNC_REMOTE = 13701;
        /// <summary>
        /// This id is base+1 of the shared layout with base 13701, so it lines up with 9212 and
        /// 17206.
        /// </summary>
        public const ushort MSG_CS2G_ZONELEGIONCUP_SYNC_REMOTE = 13702;
        public const ushort CMD_G2CS_ZONELEGIONCUP_VOTE = 13703;
        public const ushort CMD_G2CS_ZONELEGIONCUP_VOTE_LIST = 13704;
        public const ushort CMD_G2CS_ZONELEGIONCUP_VOTE_MATCH = 13705;
        public const ushort CMD_CS2G_ZONELEGIONCUP_VOTE = 13706;
        public const ushort CMD_G2CS_ZONELEGIONCUP_LOAD_GROUPS = 13707;
        public const ushort CMD_G2CS_ZONELEGIONCUP_LOAD_MATCH = 13708;
        public const ushort CMD_G2CS_ZONELEGIONCUP_MY_MATCH = 13709;
        public const ushort CMD_G2CS_ZONELEGIONCUP_UPDATE_TEAM = 13710;
        public const ushort MSG_CS2G_ZONELEGIONCUP_RESET = 13711;
        public const ushort CMD_G2CS_ZONELEGIONCUP_LAST_CHAMPION = 13712;
        /// <summary>
        /// CMD_CS2G_ZONELEGIONCUP_GET_TEAM_LIST (13713) and CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST
        /// (7234) are far apart in number, although both concern TEAM_LIST.
        /// </summary>
        public const ushort CMD_CS2G_ZONELEGIONCUP_GET_TEAM_LIST = 13713;
        public const ushort CMD_CS2G_ZONELEGIONCUP_SEASON_BALANCE = 13714;

        /// <summary>
        /// 13712 to 13714 extend past the shared layout, 13715 holds no id, and this id takes
        /// 13716.
        /// </summary>
        public const ushort CMD_G2CS_ZONELEGIONCUP_GET_TEAM = 13716;
        #region 骰子
        /// <summary>
        /// 16001 to 16005 run with no gap.
        /// </summary>
        public const ushort CMD_CS2G_ZONE_DICEMAP_MATCH_DATA = 16001;
        public const ushort MSG_G2CS_ZONE_DICEMAP_UPDATE_PLAYER = 16002;
        public const ushort CMD_G2CS_ZONE_DICEMAP_GET_MATCH = 16003;
        public const ushort CMD_G2CS_ZONE_DICEMAP_SELECT_MATCH = 16004;
        public const ushort MSG_G2CS_ZONE_DICEMAP_FINISH_MATCH = 16005;
        #endregion
        #region 跨服军团红包
        /// <summary>
        /// 17001 to 17005 run with no gap. These ZONE_RED_PACKET ids are distinct from the
        /// LEGION_REDPACKET ids at 7235 and 7236.
        /// </summary>
        public const ushort MSG_CS2G_ZONE_RED_PACKET_SYNC = 17001;
        public const ushort MSG_G2CS_ZONE_RED_PACKET_SEND = 17002;
        public const ushort CMD_G2CS_ZONE_RED_PACKET_REWARD = 17003;
        public const ushort CMD_G2CS_ZONE_RED_PACKET_GET_LIST = 17004;
        public const ushort MSG_CS2G_ZONE_RED_PACKET_REMOVE = 17005;
        #endregion

        #region 悬赏榜
        /// <summary>
        /// 17103 is the only id in its region.
        /// </summary>
        public const ushort MSG_G2CS_ZONE_DAILYBOSS_ADD_DAMAGE = 17103;
        #endregion

        #region 天命竞技场
        /// <summary>
        /// The two DESTINYARENA regions interleave in number. This one has 17201 to 17204 and
        /// 17218, and the next has 17205 to 17217 and 17219 to 17222. Together they use every
        /// number from 17201 to 17222 exactly once, so a new id for either region goes at 17223 or
        /// above.
        /// </summary>
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_BATTLE_LIST = 17201;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_BATTLE_INFO = 17202;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_BATTLE_CHECK = 17203;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE = 17204;
        /// <summary>
        /// 17218 falls between SWEEP (17217) and SEASON_VOTE_LIST (17219) of the next region.
        /// </summary>
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_RANK = 17218;
        #endregion

        #region 天命竞技场赛
        /// <summary>
        /// 17205 is the base of the shared layout, so the VOTE id below is base+2 = 17207 and RESET
        /// is base+10 = 17215.
        /// </summary>
        public const ushort MSG_G2CS_ZONEDESTINYARENACUP_SYNC_REMOTE = 17205;
        public const ushort MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE = 17206;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE = 17207;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_LIST = 17208;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_MATCH = 17209;
        public const ushort CMD_CS2G_ZONEDESTINYARENACUP_VOTE = 17210;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_GROUPS = 17211;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_MATCH = 17212;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_MY_MATCH = 17213;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_UPDATE_TEAM = 17214;
        public const ushort MSG_CS2G_ZONEDESTINYARENACUP_RESET = 17215;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_RANK = 17216;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_SWEEP = 17217;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_SEASON_VOTE_LIST = 17219;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_CUP_TOP3 = 17220;
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_GET_PLAYER_INFO = 17221;
        /// <summary>
        /// 17222 is the highest id in the class.
        /// </summary>
        public const ushort CMD_G2CS_ZONE_DESTINYARENA_BALANCE_TOP = 17222;
        #endregion
    }
}
