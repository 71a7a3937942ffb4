/*
 * Routes game mail between callers and a store component kept in MailComponent.MB, and versions
 * each mailbox so clients can fetch only what changed. Senders build a Mail.Personal or
 * Mail.Everyone and export it to DData. VerifyMail then checks it, and the serialized text is
 * written to the store. Each write returns a mailbox version, and NotifyMailVersion pushes that
 * version to the player. Mail meant for all players goes into the shared "sysrole" mailbox;
 * SyncEveryoneMail later copies the eligible entries newer than a role's EveryoneMailVersion into
 * that role's own mailbox. The CMD_ handlers serve client requests to send, refresh, read, claim
 * attachments and delete, and Awake must run before any method that uses MB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace ETHotfix
{
    public static partial class MailComponentSystem
    {
        /// <summary>
        /// Upper bound on distinct mail ids accepted by one claim-all or delete request; longer
        /// lists are rejected with Data_Error before any store read.
        /// </summary>
        private const int MaxBatchMailCount = 500;

        public static void Awake(this MailComponent self)
        {
            // Creates the store component behind MB with "User" and "m" as its two construction
            // arguments; every method here that touches MB depends on this having run.
            self.MB = self.AddComponent<RedisHashMailComponent, string, string>("User", "m");
        }

        public static void Post(this Mail.Personal self, string guid)
        {
            // Hands the exported DData to Api.Player.SendMail, unlike the list overload, which
            // writes directly through the singleton MailComponent.
            Api.Player.SendMail(guid, self.Export());
        }

        //同时发送给多个用户
        public static void Post(this Mail.Personal self, IList<string> guids)
        {
            // Exports once and lets WriteMail serialize once, so every receiver in the list gets
            // the same stored text.
            SingleEntity<MailComponent>.Instance.WriteMail(guids, self.Export());
        }

        public static void Post(this Mail.Everyone self)
        {
            // Broadcast mail is written once into the shared mailbox; individual roles receive
            // their own copies later through SyncEveryoneMail.
            SingleEntity<MailComponent>.Instance.WriteEveryone(self.Export());
        }

        /// <summary>
        /// Validates, serializes and starts the write without waiting for the store, so the caller
        /// returns before the write completes; notify controls whether the receiver is told the new
        /// version, and invalid mail is only logged by VerifyMail and dropped.
        /// </summary>
        public static void WriteMail(this MailComponent self, string receiver, DData data, bool notify = true)
        {
            var mail = VerifyMail(data, receiver);
            if (null == mail)
                return;

            self.WriteMailAsync(receiver, mail.Export().ToRedis(), notify).Coroutine();
        }

        public static void WriteMail(this MailComponent self, IList<string> receivers, DData data, bool notify = true)
        {
            // Validation runs once for the whole batch, with "batch" used only as the receiver
            // label in the expiry log message.
            var mail = VerifyMail(data, "batch");
            if (null == mail)
                return;

            var smail = mail.Export().ToRedis();
            foreach (var receiver in receivers)
            {
                // Null or empty receivers are skipped so one bad entry doesn't stop the rest; each
                // remaining receiver gets its own unawaited write and, when notify is true, its
                // own version notice.
                if (string.IsNullOrEmpty(receiver))
                    continue;

                self.WriteMailAsync(receiver, smail, notify).Coroutine();
            }
        }

        /// <summary>
        /// Writes several mails to one receiver in a single multi-write, so one version comes back
        /// and at most one notice is sent.
        /// </summary>
        public static void WriteMails(this MailComponent self, string receiver, IList<DData> datas, bool notify = true)
        {
            var mails = new string[datas.Count];
            for (var i = 0; i < mails.Length; ++i)
            {
                var mail = VerifyMail(datas[i], receiver);
                mails[i] = mail.Export().ToRedis();
            }

            self.WriteMailAsync(receiver, mails, notify).Coroutine();
        }

        public static void WriteEveryone(this MailComponent self, DData data)
        {
            self.WriteEveryoneAsync(data).Coroutine();
        }

        public static void WriteEveryone(this MailComponent self, IList<DData> datas)
        {
            // Starts the batch broadcast without awaiting it; the all-or-nothing validation
            // happens inside WriteEveryoneAsync.
            WriteEveryoneAsync(self, datas).Coroutine();
        }

        public static async ETTask WriteEveryoneAsync(this MailComponent self, DData data)
        {
            var mail = VerifyMail(data);
            if (null == mail)
                return;

            string receiver = "sysrole";
            var smail = mail.Export().ToRedis();
            // The write returns the shared mailbox's version, and the notice is sent to the
            // "sysrole" id itself with that version.
            var version = await self.MB.WriteAsync(receiver, smail);
            NotifyMailVersion(receiver, version);
        }

        public static async ETTask WriteEveryoneAsync(this MailComponent self, IList<DData> datas)
        {
            string receiver = "sysrole";
            var smails = new string[datas.Count];
            for (var i = 0; i < smails.Length; ++i)
            {
                var mail = VerifyMail(datas[i], receiver);
                // One failing mail ends the method before anything is written, so the shared
                // mailbox receives either the whole list or none of it.
                if (null == mail)
                    return;

                smails[i] = mail.Export().ToRedis();
            }

            // A single multi-write yields one version for the whole batch and one notice.
            var version = await self.MB.WriteMultiAsync(receiver, smails);
            NotifyMailVersion(receiver, version);
        }

        /// <summary>
        /// Restores MailData from DData and rejects it, with an error log, when the title or
        /// content is empty or IsTimeout is already true. The checks run in that order, so a mail
        /// with an empty title is reported only for its title. Callers treat the null result as
        /// "skip this mail".
        /// </summary>
        private static MailData VerifyMail(DData data, string receiver = "sysrole")
        {
            var mail = MailData.Restore(data);
            if (string.IsNullOrEmpty(mail.Title))
            {
                Log.Error($"Mail title can't be empty.");
                return null;
            }
            if (string.IsNullOrEmpty(mail.Content))
            {
                Log.Error($"Mail content can't be empty.");
                return null;
            }
            if (mail.IsTimeout)
            {
                Log.Error($"Mail {mail.Title}({mail.CreateTime}) to {receiver} is expired, please check the send time.");
                return null;
            }
            return mail;
        }

        private static async ETTask WriteMailAsync(this MailComponent self, string receiver, string mail, bool notify = true)
        {
            // The notice is sent only after the write is awaited, so it carries the version this
            // write produced.
            var version = await self.MB.WriteAsync(receiver, mail);
            if (notify)
                NotifyMailVersion(receiver, version);
        }

        private static async ETTask WriteMailAsync(this MailComponent self, string receiver, string[] mails, bool notify = true)
        {
            var version = await self.MB.WriteMultiAsync(receiver, mails);
            if (notify)
                NotifyMailVersion(receiver, version);
        }

        private static void NotifyMailVersion(string guid, long version)
        {
            // Pushes a MailVersion message holding {version} to the player with this guid through
            // the PlayerComponent singleton.
            SingleComponent<PlayerComponent>.Instance.Send(guid, Pid.MailVersion, new DData("version", version));
        }

        public static void SendMailVersion(this MailComponent self, Role role)
        {
            // Reads the role's current mailbox version and pushes it, without the caller awaiting
            // the read.
            self.SendMailVersionAsync(role).Coroutine();
        }
        private static async ETTask SendMailVersionAsync(this MailComponent self, Role role)
        {
            var guid = role.Guid;
            var version = await self.GetMailVersionAsync(guid);
            NotifyMailVersion(guid, version);
        }

        public static async ETTask<MailData> GetMailAsync(this MailComponent self, string guid, long index)
        {
            var value = await self.MB.ReadAsync(guid, index);
            // A null value from the store is returned as null; CheckAttach and CMD_MAIL_READ both
            // handle that case.
            return value == null ? null : MailData.Restore(index, value);
        }

        public static ETTask<MailData> GetMailAsync(this MailComponent self, Role role, long index)
        {
            return self.GetMailAsync(role.Guid, index);
        }


        public static ETTask UpdateAsync(this MailComponent self, string guid, MailData mail)
        {
            // Overwrites the stored entry at mail.Index with the re-serialized mail; no version
            // notice is sent from here.
            return self.MB.UpdateAsync(guid, mail.Index, mail.Export().ToRedis());
        }


        public static async ETTask DeleteMailAsync(this MailComponent self, string guid, string index)
        {
            await self.MB.DeleteAsync(guid, index);
        }

        public static ETTask DeleteMailAsync(this MailComponent self, Role role, MailData mail)
        {
            // Records the mail's IID in the role's deleted-mail set and marks the Mail_Deleted
            // notice dirty before removing the stored entry; the returned task is only the store
            // deletion.
            role.SerProfile.AddDeletedMail(mail.IID);
            role.SetActionDirty(Notice.Notice_Mail_Deleted);
            return DeleteMailAsync(self, role.Guid, mail.Index);
        }

        private static void DeleteMulti(this MailComponent self, string guid, List<string> mails)
        {
            // Unawaited batch delete, used by CMD_MAIL_DELETE for mails that no longer hold a
            // claimable attachment.
            self.MB.DeleteMultiAsync(guid, mails).Coroutine();
        }

        public static ETTask DeleteMailAsync(this MailComponent self, string guid, string[] mails)
        {
            return self.MB.DeleteMultiAsync(guid, mails);
        }

        public static async ETTask<int> DeleteMailByTitleAsync(this MailComponent self, string guid, string title)
        {
            // Reads the mailbox from version 0, collects the indexes of mails whose title equals
            // the given one, and deletes them in one call. Returns how many were deleted, or 0
            // when the read has no data or nothing matched. The list is created only on the first
            // match.
            var mails = await self.MB.ReadRangeAsync(guid, 0);
            if (mails.Datas != null)
            {
                List<string> removeList = null;
                foreach (var kv in mails.Datas)
                {
                    var mail = MailData.Restore(kv.Key, kv.Value);
                    if (mail.Title == title)
                    {
                        if (removeList == null)
                            removeList = new List<string>();

                        removeList.Add(mail.Index);
                    }
                }

                if (removeList != null)
                {
                    await self.MB.DeleteMultiAsync(guid, removeList);
                    return removeList.Count;
                }
            }
            return 0;
        }

        public static async ETTask ClearAsync(this MailComponent self, string guid)
        {
            // Deletes every entry returned by the read in one batch; a null Datas leaves the store
            // untouched.
            var mails = await self.MB.ReadRangeAsync(guid, 0);
            if (mails.Datas != null)
            {
                var arr = mails.Datas.Keys.ToArray();
                await self.MB.DeleteMultiAsync(guid, arr);
            }
        }

        public static ETTask<DData> QueryMailAsync(this MailComponent self, Role role, long clientVersions)
        {
            return self.LoadAllMailAsync(role, clientVersions);
        }

        public static ETTask<RedisMailData> ReadRangeAsync(this MailComponent self, string guid, long version)
        {
            return self.MB.ReadRangeAsync(guid, version);
        }

        public static async ETTask<DData> LoadAllMailAsync(this MailComponent self, Role role, long clientVersion)
        {
            var guid = role.Guid;
            // Negative client versions are clamped to 0, so -3 is read as 0, the same as a full
            // load.
            clientVersion = clientVersion < 0 ? 0 : clientVersion;
            var mailbox = await self.MB.ReadRangeAsync(guid, clientVersion);
            // When the read has no data or the client is at or past the stored version, only the
            // version is returned, with no data key; for example client 12 and store 12 yields
            // {version:12}.
            if (mailbox.Datas == null || clientVersion >= mailbox.Version)
            {
                return new DData("version", mailbox.Version);
            }

            // 注意只有获取全量邮件时，添加判断，清除失效的，后面才能正常同步到后续的。
            DData added = new DData();
            List<string> removeList = null;
            List<MailData> removed = null;
            // Expired mails are collected for deletion and left out of the reply; every other mail
            // is added keyed by its index with its exported DData.
            foreach (var kv in mailbox.Datas)
            {
                var data = MailData.Restore(kv.Key, kv.Value);
                if (data.IsTimeout)
                {
                    if (removeList == null)
                    {
                        removeList = new List<string>();
                        removed = new List<MailData>();
                    }
                    removeList.Add(data.Index);
                    removed.Add(data);
                    continue;
                }

                added.Add(data.Index, data.Export());
            }

            if (removeList != null)
            {
                // Deletion is awaited before replying, and the reply still carries the version
                // read before the deletion.
                await self.MB.DeleteMultiAsync(guid, removeList);
            }

            return new DData("version", mailbox.Version, "data", added);
        }

        public static ETTask<long> GetMailVersionAsync(this MailComponent self, string guid)
        {
            return self.MB.GetVersionAsync(guid);
        }

        /// <summary>
        /// Runs the expiry sweep of LoadAllMailAsync at most once per 86400 units of
        /// DateMgr.Game.Now, with the last run kept in SerProfile.MailFilterTime.
        /// </summary>
        public static async ETTask TryFilter(this MailComponent self, Role role)
        {
            var filterTime = role.SerProfile.MailFilterTime;
            if (filterTime <= 0)
            {
                role.SerProfile.MailFilterTime = filterTime;
                return;
            }

            int now = DateMgr.Game.Now;
            // Example: filterTime 1000 and now 50000 differ by 49000, which is under 86400, so no
            // sweep happens.
            if (now - filterTime < 86400)
                return;

            // 清除过期的旧邮件
            await self.LoadAllMailAsync(role, 0);

            // The timestamp advances only after the sweep completes; if the sweep throws, the next
            // call tries again.
            role.SerProfile.MailFilterTime = now;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask SyncEveryoneMail(this MailComponent self, Role role)
        {
            // Shortcut for the notifying sync, used when the caller wants the player told of the
            // new version.
            return self.SyncEveryoneMail(role, true);
        }

        public static async ETTask SyncEveryoneMail(this MailComponent self, Role role, bool notify)
        {
            var guid = role.Guid;
            var fromVersion = role.SerProfile.EveryoneMailVersion;
            var mails = await self.MB.ReadRangeAsync("sysrole", fromVersion);
            // Nothing newer in the shared mailbox: the store's version is still copied into the
            // profile, which also lowers the profile's value if it was ahead of the store.
            if (mails.Version <= fromVersion)
            {
                role.SerProfile.EveryoneMailVersion = mails.Version;
                return;
            }

            // The profile version is set before the per-mail checks and is not reverted when a
            // mail is rejected or the later write fails.
            role.SerProfile.EveryoneMailVersion = mails.Version;

            if (mails.Datas != null && mails.Datas.Count > 0) // 未读信件不为空再执行后续操作
            {
                var sortList = new List<MailData>(mails.Datas.Count);
                foreach (var kv in mails.Datas)
                    sortList.Add(MailData.Restore(kv.Key, kv.Value));
                // Sorted ascending by IID so mails are written to the role in IID order; the
                // comparator subtracts IIDs, so 7 and 3 give 4 and 3 is placed first.
                sortList.SortQ((lhs, rhs) => lhs.IID - rhs.IID);

                var now = DateMgr.Game.Now;

                List<string> valid = null;
                foreach (var item in sortList)
                {
                    if (!CheckSyncMail(role, item, now))
                        continue;

                    if (valid == null)
                        valid = new List<string>();
                    valid.Add(item.Export().ToRedis());
                }

                if (valid != null)
                {
                    // One multi-write for all eligible mails, giving one new version and at most
                    // one notice; LoadMailBoxAsync passes false and sends the role's mailbox
                    // versions itself afterwards.
                    var newVersion = await self.MB.WriteMultiAsync(guid, valid.ToArray());
                    if (notify)
                        NotifyMailVersion(role.Guid, newVersion);
                }
            }
        }

        /// <summary>
        /// Decides whether a shared mail applies to this role. When it does, the targeting fields
        /// on the mail object are cleared, so the copy written to the role carries no limits. A
        /// zero Attrib passes unchanged.
        /// </summary>
        private static bool CheckSyncMail(Role role, MailData mail, long now)
        {
            var attrib = mail.Attrib;
            if (attrib != 0)
            {
                // Time-limited mails already expired at now, judged from their CreateTime, are
                // rejected.
                if (Mail.Attrib.HasAttrib(ref attrib, Mail.Attrib.TimeLimit) && MailType.IsExpired(mail, mail.CreateTime, now))
                    return false;

                // Rejected when the role was created after the mail: role time 2000 against mail
                // time 1500 is rejected, while 1500 or earlier passes.
                if (Mail.Attrib.HasAttrib(ref attrib, Mail.Attrib.NewUser) && role.CreateTime > mail.CreateTime)
                    return false;

                if (Mail.Attrib.HasAttrib(ref attrib, Mail.Attrib.VipLimit))
                {
                    // The role's VipLevel must be at least the mail's: a mail at 3 rejects a role
                    // at 2 and accepts one at 3, after which the copy's VipLevel is reset to 0.
                    if (role.VipLevel < mail.VipLevel)
                        return false;

                    mail.VipLevel = 0;
                }

                if (Mail.Attrib.HasAttrib(ref attrib, Mail.Attrib.RoleLimit))
                {
                    if (role.Level < mail.RoleLevel)
                        return false;

                    mail.RoleLevel = 0;
                }

                if (Mail.Attrib.HasAttrib(ref attrib, Mail.Attrib.ChannelLimit))
                {
                    // The channel must match exactly; the copy's Channel is then reset to 0.
                    if (role.SerProfile.Channel != mail.Channel)
                        return false;

                    mail.Channel = 0;
                }

                // Mails without TimeLimit get CreateTime set to now, so the role's copy is stamped
                // with the sync time; time-limited mails keep their original time and so keep
                // their expiry.
                if (!Mail.Attrib.HasAttrib(ref attrib, Mail.Attrib.TimeLimit))
                    mail.CreateTime = now;

                // Clearing Attrib leaves the copy untargeted; the checks above read the local
                // attrib copy taken at the start.
                mail.Attrib = 0;
            }
            return true;
        }

        /// <summary>
        /// Localized once, when the class is first used, then reused for every overflow mail.
        /// </summary>
        static readonly string Mail_OverflowTitle = Mail.Localize("Mail_OverflowTitle");
        static readonly string Mail_OverflowContent = Mail.Localize("Mail_OverflowContent");

        public static void FlushBagMail(this MailComponent self, Role role)
        {
            // Turns all of the role's overflow rewards into one personal mail with attachments,
            // then tells the player the bag is full; nothing happens when there are no overflow
            // rewards.
            int size = role.OverflowItems.Rewards.Count;
            if (size > 0)
            {
                try
                {
                    List<BonusInfo> bonusInfos = new List<BonusInfo>(size);
                    foreach (var item in role.OverflowItems.Rewards)
                        bonusInfos.Add(BonusInfo.Build(ItemConfigCategory.Instance.GetItemType(item.Value.Id), Convert.ToInt32(item.Value.Num), item.Value.Id, item.Value.IID));
                    // Overflow is cleared only after every reward was converted, so an exception
                    // in BonusInfo.Build leaves the overflow in place.
                    role.OverflowItems.Clear();
                    Post(Mail.Personal.Create(Mail_OverflowTitle, Mail_OverflowContent).SetAttach(bonusInfos, "背包溢出", false), role.Guid);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
                // Placed after the catch, so the notice is sent even if building or posting the
                // mail threw.
                role.Player.Notice("Mail_BagFull");
            }
        }

        // 用于一次性清理存在问题的邮件信息
        public static async ETVoid DebugDrop(this MailComponent self, string guid)
        {
            // Reads the mailbox from version 0 and deletes every entry, logging the count; an
            // empty key array skips the delete call but still logs 0.
            var mails = await self.MB.ReadRangeAsync(guid, 0);
            if (mails.Datas != null)
            {
                var arr = mails.Datas.Keys.ToArray();
                if (arr.Length > 0)
                    await self.MB.DeleteMultiAsync(guid, arr);
                Log.Info($"删除{arr.Length}封邮件");
            }
        }

        public static void EnterWorld(this MailComponent self, Role role)
        {
            // Starts mailbox loading on world entry without waiting for it.
            LoadMailBoxAsync(self, role).Coroutine();
        }

        public static async ETTask LoadMailBoxAsync(this MailComponent self, Role role)
        {
            // Loads the shared and personal version hashes, syncs newer shared mail into the role,
            // sends the version maps to the client and then runs the expiry sweep. Any exception
            // is logged with the role's name and guid instead of being propagated.
            try
            {
                // 加载未读系统邮件
                var values = await Redis.USER.GetHashAllAsync(RedisMailBox.GetVersionHash("sysrole"));
                if (values != null && values.Count > 0)
                {
                    long sysMailVersion = -1;
                    DData result = null;
                    foreach (var item in values)
                    {
                        // The "m" entry is compared with the role's EveryoneMailVersion instead of
                        // being forwarded; all other entries are forwarded as long values.
                        if (item.Key == "m")
                        {
                            // 系统邮件
                            sysMailVersion = long.Parse(item.Value);
                            continue;
                        }

                        if (null == result)
                            result = new DData();

                        result.Set(item.Key, long.Parse(item.Value));
                    }
                    if (result != null)
                        role.SendMessage(Pid.MailBoxVersion, result);

                    long clientMailVersion = role.SerProfile.EveryoneMailVersion;
                    // Sync happens only when the shared version is strictly ahead: shared 8 and
                    // profile 5 syncs, 5 and 5 skips. With no "m" entry the value stays -1, so no
                    // sync happens.
                    if (sysMailVersion > clientMailVersion)
                        await self.SyncEveryoneMail(role, false);
                }

                // 邮件按角色隔离 加载未读的个人邮件通知
                values = await Redis.USER.GetHashAllAsync(RedisMailBox.GetVersionHash(role.Guid));
                // The personal hash is read after the awaited shared sync, so the versions sent
                // include any mail just copied in.
                if (values != null && values.Count > 0)
                {
                    var result = new DData();
                    foreach (var item in values)
                    {
                        result.Set(item.Key, long.Parse(item.Value));
                    }
                    role.SendMessage(Pid.MailBoxVersion, result);
                }

                // The sweep runs last, after both version messages were sent.
                await TryFilter(self, role);
            }
            catch (Exception e)
            {
                Log.Error($"{role.Name}-{role.Guid} {nameof(LoadAllMailAsync)} with exception {e}");
            }
        }

        /// <summary>
        /// Handles a client send request: targetType 0 broadcasts, 1 sends to the given receivers,
        /// and any other value fails with Mail_Target_Error. Missing data or VER.Disable fails
        /// before any mail is built.
        /// </summary>
        public static async ETTask<DData> CMD_MAIL_SEND(this MailComponent self, Role role, DData args)
        {
            var targetType = args.QueryInt("targetType", 0);
            var data = args.QueryData("data");
            if (null == data || VER.Disable)
                return ResponseUtil.CommonError("Mail_Data_Error");

            string desc = null;
            switch (targetType)
            {
                case 0:
                    Post(Mail.Everyone.Import(data));
                    break;
                case 1:
                    var targets = args.QueryStringArray("receivers", false);
                    if (targets == null || targets.Length == 0)
                        desc = "Mail_TargetUser_Error";
                    else
                        Post(Mail.Personal.Import(data), targets);
                    break;
                default:
                    desc = "Mail_Target_Error";
                    break;
            }

            await ETTask.CompletedTask;

            // Success means only that the request was accepted; the writes run unawaited, and
            // validation failures inside them are only logged.
            return desc == null ? ResponseUtil.Success : ResponseUtil.CommonError(desc);
        }


        public static ETTask<DData> CMD_MAIL_REFRESH(this MailComponent self, Role role, DData args)
        {
            // Refresh is LoadAllMailAsync with the client's version, where the default 0 loads the
            // full mailbox.
            return self.QueryMailAsync(role, args.QueryLong("version", 0));
        }

        public static async ETTask<DData> CMD_MAIL_VERSION(this MailComponent self, Role role, DData args)
        {
            var cur = await self.GetMailVersionAsync(role.Guid);
            return new DData("version", cur);
        }

        public static async ETTask<DData> CMD_MAIL_READ(this MailComponent self, Role role, DData args)
        {
            var mail = await self.GetMailAsync(role, args.QueryLong("iid"));
            // Missing or already read mails are left alone and the reply is still success;
            // otherwise the read flag is saved back.
            if (null != mail && !mail.IsRead)
            {
                mail.SetRead();
                await self.UpdateAsync(role.Guid, mail);
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Returns the first reason an attachment can't be claimed, checked in this order: missing
        /// mail, no attachment, already claimed, expired. Null means claimable.
        /// </summary>
        private static string CheckAttach(MailData mail)
        {
            if (null == mail)
                return "Mail_Not_Existence";
            if (!mail.HasAttach)
                return "Mail_Attach_Empty";
            if (mail.IsAttachRead)
                return "Mail_Attach_Readed";
            if (mail.IsTimeout)
                return "Mail_Attachs_Expired";

            return null;
        }

        public static async ETTask<DData> CMD_MAIL_ATTACHED(this MailComponent self, Role role, DData args)
        {
            var iid = args.QueryLong("iid");
            var mail = await self.GetMailAsync(role, iid);
            var msg = CheckAttach(mail);
            // Attachment-state failures return {msg: reason} rather than CommonError.
            if (msg != null)
                return new DData("msg", msg);

            var bonusInfos = BonusInfo.Restore(mail.Attach);
            // Both bag checks run before anything changes, so a failed check leaves the mail
            // unclaimed.
            msg = role.CheckBonus(bonusInfos);
            if (msg != null)
                return ResponseUtil.CommonError(msg);

            msg = role.CheckSpecialMailBonus(bonusInfos);
            if (msg != null)
                return ResponseUtil.CommonError(msg);

            // The claimed flag is saved before the rewards are granted.
            mail.SetAttachRead();
            await self.UpdateAsync(role.Guid, mail);
            GiveBonus(role, mail, bonusInfos);

            return new DData();
        }

        /// <summary>
        /// Grants a mail's rewards, consuming a charge mail's charge first. Items that
        /// ThemesConfigCategory marks as expiring are given as-is only if the role has one of their
        /// themes with a StartTime earlier than the mail's CreateTime. Otherwise they are swapped
        /// for the configured replacement item times the amount, or for gold equal to the amount
        /// when no replacement exists.
        /// </summary>
        private static void GiveBonus(Role role, MailData mail, List<BonusInfo> bonusInfos)
        {
            if (mail.IsCharge)
                ChargeComponentSystem.Consume(SingleComponent<ChargeComponent>.Instance, role, mail.Charge);

            var createTime = mail.CreateTime;
            foreach (var item in bonusInfos)
            {
                var seed = item.Seed;

                if (ThemesConfigCategory.Instance.IsExpireItem(item.ClassId))
                {
                    var themeIds = ThemesConfigCategory.Instance.GetListByItem(item.ClassId);
                    bool success = false;
                    for (int i = 0; i < themeIds.Count; i++)
                    {
                        var theme = role.GetTheme(themeIds[i]);
                        if (theme != null && createTime > theme.StartTime)
                        {
                            success = true;
                            break;
                        }
                    }

                    if (success)
                    {
                        role.GiveBonus(item, mail.LogFrom, 0, seed);
                        continue;
                    }

                    // Example: replacement ItemNum 5 and item Amount 3 give 15 of the replacement
                    // item.
                    var expireItem = ExpiredItemConfigCategory.Instance.Get(item.ClassId);
                    if (expireItem != null)
                        role.GiveBonus(expireItem.ItemId, expireItem.ItemNum * item.Amount, mail.LogFrom);
                    else
                        role.AddGold(item.Amount, mail.LogFrom);
                }
                else
                {
                    if (FigureItemConfigCategory.Instance.Contains(item.ClassId))
                    {
                        var itemConfig = FigureItemConfigCategory.Instance.Get(item.ClassId);
                        // For these two child types the seed becomes the mail's age: now 10000 and
                        // createTime 4000 give seed 6000. Other items keep their stored seed.
                        if (itemConfig.ChildType == 6 || itemConfig.ChildType == 2)
                        {
                            seed = DateMgr.Game.Now - (int)createTime;
                        }
                    }

                    role.GiveBonus(item, mail.LogFrom, 0, seed);
                }
            }
        }

        /// <summary>
        /// Claims attachments for up to MaxBatchMailCount distinct ids. Ids whose mail is gone or
        /// unclaimable are still reported in result, while mails that fail a bag check are skipped
        /// and stay unclaimed.
        /// </summary>
        public static async ETTask<DData> CMD_MAIL_ATTACHEDALL(this MailComponent self, Role role, DData args)
        {
            var idList = args.QueryIntList("list", false);
            if (null == idList || idList.Count == 0)
                return ResponseUtil.CommonError("Data_Error");

            // Duplicates are removed first, so one mail can't be claimed twice in a single request
            // and the cap counts distinct ids.
            idList = idList.Distinct().ToList();
            if (idList.Count > MaxBatchMailCount)
            {
                // 很大概率客户端在请求领取全部的时候传参不对...
                return ResponseUtil.CommonError("Data_Error");
            }

            var bagFull = false;
            var result = new List<int>();
            // One batch read, with mails[i] lining up with idList[i].
            var mails = await self.MB.ReadMultiAsync(role.Guid, idList);
            for (int i = 0; i < idList.Count; ++i)
            {
                var mailText = mails[i];
                if (string.IsNullOrEmpty(mailText))
                {
                    result.Add(idList[i]);
                    continue;
                }

                var mail = MailData.Restore(idList[i], mailText);
                if (CheckAttach(mail) != null)
                {
                    result.Add(mail.IID);
                    continue;
                }

                var bonusInfos = BonusInfo.Restore(mail.Attach);
                var msg = role.CheckBonus(bonusInfos);
                if (msg != null)
                {
                    bagFull = true;
                    continue;
                }

                msg = role.CheckSpecialMailBonus(bonusInfos);
                if (msg != null)
                {
                    bagFull = true;
                    continue;
                }

                mail.SetAttachRead();
                // Each mail's rewards are granted before the next mail's bag checks run, so a
                // later mail can fail once earlier ones fill the bag.
                await self.UpdateAsync(role.Guid, mail);
                GiveBonus(role, mail, bonusInfos);
                result.Add(mail.IID);
            }

            // 有邮件还是发送失败，或者全部发送失败都返回错误，不能返回成功，不然会导致，邮件无法领取，无法删除
            if (bagFull && result.Count == 0)
            {
                if (bagFull)
                    return ResponseUtil.CommonError("Bag_Full");
                return ResponseUtil.CommonError("Mail_Attachs_Empty");
            }

            // result lists every handled id (claimed, missing or unclaimable), not only the ones
            // that paid out.
            return new DData("result", result);
        }

        /// <summary>
        /// Deletes up to MaxBatchMailCount distinct ids; with the all flag set, important mails are
        /// kept. Mails that fail CheckAttach are queued for one batch delete. Mails with a
        /// claimable attachment are deleted and paid out, unless a bag check fails, in which case
        /// they stay.
        /// </summary>
        public static async ETTask<DData> CMD_MAIL_DELETE(this MailComponent self, Role role, DData args)
        {
            var idList = args.QueryIntList("list", false);
            if (null == idList || idList.Count == 0)
                return ResponseUtil.CommonError("Data_Error");

            idList = idList.Distinct().ToList();
            if (idList.Count > MaxBatchMailCount)
            {
                // 很大概率客户端在请求领取全部的时候传参不对...
                return ResponseUtil.CommonError("Data_Error");
            }

            var onekey = args.QueryBoolean("all");
            var bagFull = false;
            List<MailData> expired = null;
            var removed = new List<string>();
            var result = new List<int>();
            var mails = await self.MB.ReadMultiAsync(role.Guid, idList);
            for (int i = 0; i < idList.Count; ++i)
            {
                var mailText = mails[i];
                if (string.IsNullOrEmpty(mailText))
                {
                    result.Add(idList[i]);
                    continue;
                }

                var mail = MailData.Restore(idList[i], mailText);
                if (onekey && mail.IsImportant)
                    continue;

                if (CheckAttach(mail) != null)
                {
                    removed.Add(mail.Index);
                    result.Add(mail.IID);
                    if (mail.IsTimeout)
                    {
                        if (expired == null)
                            expired = new List<MailData>();
                        expired.Add(mail);
                    }
                    continue;
                }

                var bonusInfos = BonusInfo.Restore(mail.Attach);
                var msg = role.CheckBonus(bonusInfos);
                if (msg != null)
                {
                    bagFull = true;
                    continue;
                }

                msg = role.CheckSpecialMailBonus(bonusInfos);
                if (msg != null)
                {
                    bagFull = true;
                    continue;
                }

                // Each claimable mail is deleted before its rewards are granted, and the rewards
                // go out only after the store delete has finished.
                await self.DeleteMailAsync(role.Guid, mail.Index);
                GiveBonus(role, mail, bonusInfos);
                result.Add(mail.IID);
            }

            if (removed.Count > 0)
            {
                // The queued deletes run unawaited, so the reply can be sent before they complete.
                self.DeleteMulti(role.Guid, removed);
            }

            // 有邮件还是发送失败，或者全部发送失败都返回错误，不能返回成功，不然会导致，邮件无法领取，无法删除
            if (result.Count == 0)
            {
                // When nothing was handled, Bag_Full is returned if any mail failed a bag check;
                // otherwise the reply is Mail_Deletes_Empty.
                if (bagFull)
                    return ResponseUtil.CommonError("Bag_Full");
                return ResponseUtil.CommonError("Mail_Deletes_Empty");
            }

            return new DData("result", result);
        }

        // 跨服发送单邮件
        public static async ETTask MSG_G2G_SEND_MAIL(this MailComponent self, DData args)
        {
            // Reads the receiver guid and the mail DData from the message and writes them with
            // notification; validation and the unawaited write proceed as in WriteMail.
            var guid = args.QueryString("role");
            var mail = args.QueryData("mail");
            self.WriteMail(guid, mail, true);
        }
    }
}
