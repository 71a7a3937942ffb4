using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 邮件: builds the data of a mail (as MailData reads it) to one role (Personal) or to every role
    /// (Everyone); MailComponentSystem posts it. A built mail is held as a Mail too (the callers keep
    /// Mail.Personal.Create(...) in a Mail).
    /// </summary>
    public abstract class Mail
    {
        /// <summary>
        /// The mail's data.
        /// </summary>
        public abstract DData Export();

        /// <summary>
        /// The conditions an everyone-mail carries in "a" (MailComponentSystem checks them when a role
        /// takes the mail). The bit values are a guess, one bit each in the order named.
        /// </summary>
        public static class Attrib
        {
            public const int TimeLimit = 1;     // 保留发送时间: expires from its send time
            public const int NewUser = 2;       // 只发给发送前创建的角色
            public const int VipLimit = 4;
            public const int RoleLimit = 8;
            public const int ChannelLimit = 16;

            /// <summary>
            /// Whether attrib has the flag; takes the flag out of attrib.
            /// </summary>
            public static bool HasAttrib(ref int attrib, int flag)
            {
                bool has = (attrib & flag) != 0;
                attrib &= ~flag;
                return has;
            }
        }

        /// <summary>
        /// A text the client shows in its language: the text key, then each argument after a '|'
        /// (the form is a guess).
        /// </summary>
        public static string Localize(string key, params object[] args)
        {
            return args == null || args.Length == 0 ? key : key + "|" + string.Join("|", args);
        }

        public abstract class Builder<T> : Mail where T : Builder<T>
        {
            protected DData Data;

            protected T Init(DData data)
            {
                this.Data = data;
                return (T)this;
            }

            protected T Init(string title, string content, string from)
            {
                this.Data = new DData("title", title, "content", content, "ct", (long)DateMgr.Game.Now);
                if (from != null)
                {
                    this.Data.Set("from", from);
                }

                return (T)this;
            }

            public T SetType(int type)
            {
                this.Data.Set("t", type);
                return (T)this;
            }

            public T SetImportant()
            {
                return this.SetType(MailType.Important);
            }

            public T SetCharge(DData charge)
            {
                this.Data.Set("pay", charge);
                return this.SetType(MailType.Charge);
            }

            /// <summary>
            /// A time of 0 or less keeps the time the mail was created.
            /// </summary>
            public T SetSendTime(long time)
            {
                if (time > 0)
                {
                    this.Data.Set("ct", time);
                }

                return (T)this;
            }

            /// <summary>
            /// No attachment when there is none to give.
            /// </summary>
            public T SetAttach(IList<DData> attach, string logFrom, bool important = false)
            {
                if (attach != null && attach.Count > 0)
                {
                    this.Data.Set("attach", BonusInfo.Export(attach));
                    this.Data.Set("log", logFrom);
                    if (important)
                    {
                        this.SetImportant();
                    }
                }

                return (T)this;
            }

            public T SetAttach(IList<BonusInfo> attach, string logFrom, bool important = false)
            {
                return this.SetAttach(attach == null ? null : BonusInfo.Export(attach), logFrom, important);
            }

            public T SetAttach(BonusInfo attach, string logFrom, bool important = false)
            {
                return this.SetAttach(new[] { attach }, logFrom, important);
            }

            /// <summary>
            /// Pairs of class id and amount, one after the other.
            /// </summary>
            public T SetAttach(int[] attach, string logFrom, bool important = false)
            {
                return this.SetAttach(attach == null ? null : BonusInfo.Export(attach, logFrom), logFrom, important);
            }

            public T SetAttach(BonusInfos attach, string logFrom, bool important = false)
            {
                return this.SetAttach(attach?.ToArray(), logFrom, important);
            }

            protected T AddAttrib(int flag, string key = null, int value = 0)
            {
                this.Data.Set("a", this.Data.QueryInt("a") | flag);
                if (key != null)
                {
                    this.Data.Set(key, value);
                }

                return (T)this;
            }

            public T KeepSendTime()
            {
                return this.AddAttrib(Attrib.TimeLimit);
            }

            public override DData Export()
            {
                return this.Data;
            }
        }

        public class Personal : Builder<Personal>
        {
            public static Personal Create(string title, string content, string from = null)
            {
                return new Personal().Init(title, content, from);
            }

            public static Personal Import(DData data)
            {
                return new Personal().Init(data);
            }
        }

        public class Everyone : Builder<Everyone>
        {
            public static Everyone Create(string title, string content, string from = null)
            {
                return new Everyone().Init(title, content, from);
            }

            public static Everyone Import(DData data)
            {
                return new Everyone().Init(data);
            }

            public Everyone CheckRoleCreated()
            {
                return this.AddAttrib(Attrib.NewUser);
            }

            public Everyone SetVipLevel(int level)
            {
                return this.AddAttrib(Attrib.VipLimit, "vip", level);
            }

            public Everyone SetRoleLevel(int level)
            {
                return this.AddAttrib(Attrib.RoleLimit, "lv", level);
            }

            public Everyone SetChannel(int channel)
            {
                return this.AddAttrib(Attrib.ChannelLimit, "chn", channel);
            }
        }
    }
}
