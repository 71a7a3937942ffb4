using System;

namespace ETModel
{
    /// <summary>
    /// 账号: an account as the account Redis keeps it (a hash under its account key, the Index):
    /// password, user id and login token, real name, and for anti-addiction the online time of the
    /// day, the charge of the month and the game server the account is logged in on.
    /// </summary>
    public class User : DDirtyObject
    {
        public User(string account, DData db) : base(account, db, false)
        {
        }

        public string Account => this.GetString("account");

        public string Password => this.GetString("password");

        public string UserId => this.GetString("userId");

        public int AppId => this.GetInt("appId");

        public int Channel => this.GetInt("channelId");

        /// <summary>
        /// The chat ban the login server copies in from its black-chat list (SyncLocalAccount): its
        /// reason and time.
        /// </summary>
        public string BanChatTips
        {
            get => this.GetString("b_chat");
            set => this.SetString("b_chat", value);
        }

        public long BanChatTime
        {
            get => this.GetLong("b_chatt");
            set => this.SetLong("b_chatt", value);
        }

        /// <summary>
        /// Zero means no ban, a negative time a lasting one; otherwise it holds until the time passes
        /// (as SerProfileInfo.IsBanChat).
        /// </summary>
        public bool IsBanChat
        {
            get
            {
                long time = this.BanChatTime;
                return time != 0 && (time < 0 || time > DateMgr.Game.Now);
            }
        }

        // The block keys are guessed after "b_chat"/"b_chatt": only the game server sets them (DoBlockUser).
        public string BlockTips
        {
            get => this.GetString("b_block");
            set => this.SetString("b_block", value);
        }

        public long BlockTime
        {
            get => this.GetLong("b_blockt");
            set => this.SetLong("b_blockt", value);
        }

        public string Token
        {
            get => this.GetString("token");
            set => this.SetString("token", value);
        }

        public long TokenTime
        {
            get => this.GetLong("tokent");
            set => this.SetLong("tokent", value);
        }

        public string IDCard
        {
            get => this.GetString("idCard");
            set => this.SetString("idCard", value);
        }

        public string RealName
        {
            get => this.GetString("rname");
            set => this.SetString("rname", value);
        }

        /// <summary>
        /// Whether the account gave its real name (an id card).
        /// </summary>
        public bool IsAutiAddicationAuth => !string.IsNullOrEmpty(this.IDCard);

        /// <summary>
        /// 18 or older by the birth date of the id card (its 7th to 14th digits, yyyyMMdd).
        /// </summary>
        public bool IsAdult
        {
            get
            {
                string card = this.IDCard;
                if (card == null || card.Length != 18 || !DateTime.TryParseExact(card.Substring(6, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime birth))
                {
                    return false;
                }

                return birth.AddYears(18) <= DateMgr.Game.GetDate();
            }
        }

        // The keys below are ours: nothing in the code names them.
        public long LastUpdateTime
        {
            get => this.GetLong("lut");
            set => this.SetLong("lut", value);
        }

        public int DailyOnline
        {
            get => this.GetInt("don");
            set => this.SetInt("don", value);
        }

        public int MonthlyCharge
        {
            get => this.GetInt("mch");
            set => this.SetInt("mch", value);
        }

        public int LoginDist
        {
            get => this.GetInt("ldist");
            set => this.SetInt("ldist", value);
        }

        public long LoginPlayer
        {
            get => this.GetLong("lplayer");
            set => this.SetLong("lplayer", value);
        }

        public bool IsOnline => this.LoginPlayer != 0;

        /// <summary>
        /// A new day since the last update starts the day's online time again, a new month the
        /// month's charge.
        /// </summary>
        public void Update(long now)
        {
            long last = this.LastUpdateTime;
            if (last <= 0)
            {
                return;
            }

            if (DateMgr.Game.GetDayStartTime(last) != DateMgr.Game.GetDayStartTime(now))
            {
                this.DailyOnline = 0;
            }

            DateTime from = DateMgr.Game.GetDate(last);
            DateTime to = DateMgr.Game.GetDate(now);
            if (from.Year != to.Year || from.Month != to.Month)
            {
                this.MonthlyCharge = 0;
            }
        }

        /// <summary>
        /// The account as the game servers get it, without its password.
        /// </summary>
        public DData ExportForUser()
        {
            DData data = this.Export();
            data.Remove("password");
            return data;
        }
    }
}
