/*
 * Mail records read from stored data, with MailType holding the type codes and the expiry rule. A
 * mail's lifetime depends only on whether it has attachments: 30 days with them and 7 without,
 * measured from CreateTime against DateMgr.Game.Now. Read state is a two-bit mask in "s", one bit
 * for the message and one for the attachment. Every Restore overload ends in the constructor,
 * which turns the index into the integer IID.
 */
using System;
using System.Collections.Generic;


namespace ETModel
{
	public class MailType
	{
        public const int Normal = 0;                    // 普通邮件  无附件七天后删除  有附件30天后删除
        public const int Important = 1;                 // 重要邮件  无附件七天后删除  有附件30天后删除
        public const int Charge = 2;                    // 充值邮件
        public const int Admin = 9;                     // 管理员邮件
        public const int ManualGrant = 10;              // 补发邮件 (GM repairs' makeup grants; number guessed)

        /// <summary>
        /// A negative now, which is the default, means the current game time is used; zero or any
        /// positive value is used as given. Expiry is inclusive: without attachments, a gap of
        /// exactly 604800 already counts as expired.
        /// </summary>
        public static bool IsExpired(MailData mail, long sendTime, long now = -1)
        {
            if (now < 0)
            {
                now = DateMgr.Game.Now;
            }

            return (now - sendTime) >= GetExpireTime(mail);
        }

        /// <summary>
        /// Returns seconds: 2592000 for a mail with attachments and 604800 otherwise.
        /// </summary>
        public static int GetExpireTime(MailData mail)
        {
            if (mail.HasAttach)
            {
                return 30 * 24 * 60 * 60;
            }

            return 7 * 24 * 60 * 60;
        }
	}

	public class MailData : DDirtyObject
	{
        private const int STATE_READ_MESSAGE = 0x01;
        private const int STATE_READ_ATTACH  = 0x02;
        /// <summary>
        /// Both bits at once, 0x01 | 0x02.
        /// </summary>
        private const int ATTACH_READ        = 0x03;

        public int IID { get; private set; }
		
		// 类型  0：普通  1：重要
		public int Type
		{
			get { return GetInt("t"); }
		}

        public string Title { get { return GetString("title"); } }

		// 内容
		public string Content
		{
			get { return GetString("content"); }
		}

		// 附件
		public DData[] Attach
		{
			get { return GetDataArray("attach"); }
		}

        public string LogFrom { get { return GetString("log"); } }

        // 创建时间
        public long CreateTime 
        {
            get { return GetLong("ct"); }
            set { SetLong("ct", value); }
        }

        public string From { get { return GetString("from") ?? "Mail_System"; } }

		// 阅读状态
		public int State
		{
			get { return GetInt("s"); }
			set { SetInt("s", value); }
		}

		/// <summary>
		/// Any type other than Normal counts, so Charge, Admin and ManualGrant mails are all
		/// important.
		/// </summary>
		public bool IsImportant { get { return Type != MailType.Normal; } }

		public bool IsCharge    { get { return Type == MailType.Charge; } }

		public bool HasAttach   { get { return Attach != null; } }

        public bool IsRead      { get { return (State & STATE_READ_MESSAGE) != 0; } }

        /// <summary>
        /// A mail without attachments always reports its attachment as read.
        /// </summary>
        public bool IsAttachRead{ get { return !HasAttach || (State & STATE_READ_ATTACH) != 0; } }

        public bool IsTimeout   { get { return MailType.IsExpired(this, this.CreateTime); } }

        /// <summary>
        /// The value turns negative once the mail has expired.
        /// </summary>
        public long LeftTime    { get { return this.CreateTime + MailType.GetExpireTime(this) - DateMgr.Game.Now; } }

        /// <summary>
        /// Only a mail without attachments gets the message bit here; a mail with attachments is
        /// left unchanged.
        /// </summary>
        public void SetRead()
        {
            if (this.HasAttach) return;
            State |= STATE_READ_MESSAGE;
        }

        /// <summary>
        /// Sets the message bit and the attachment bit in one step.
        /// </summary>
        public void SetAttachRead()
        {
            State |= ATTACH_READ;
        }

        // 邮件触发时的数据 需存档
        public int Attrib { get { return this.GetInt("a"); } set { this.Remove("a"); } }
        public int RoleLevel { get { return this.GetInt("lv"); } set { this.Remove("lv"); } }
        public int VipLevel { get { return this.GetInt("vip"); } set { this.Remove("vip"); } }
        public int Channel { get { return this.GetInt("chn"); } set { this.Remove("chn"); } }

        // 充值记录
        public DData Charge
        {
            get { return GetData("pay"); }
            set { SetData("pay", value); }
        }


        /// <summary>
        /// Uses index "0", so the restored mail has IID 0.
        /// </summary>
        public static MailData Restore(DData data)
        {
            return Restore("0", data);
        }

        public static MailData Restore(long iid, string data)
        {
            return Restore(iid.ToString(), DData.FromRedis(data));
        }

        public static MailData Restore(string index, string data)
        {
            return Restore(index, DData.FromRedis(data));
        }

        public static MailData Restore(string index, DData data)
        {
            return new MailData(index, data);
        }

        /// <summary>
        /// Convert.ToInt32 throws for an index that is not numeric or does not fit in an int. This
        /// includes a long iid above the int range passed through Restore.
        /// </summary>
        public MailData(string index, DData db)
            : base(index, db, false)
        {
            IID = Convert.ToInt32(index);
        }
	}

}
