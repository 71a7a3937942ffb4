using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 军团: the saved whole of a legion under its guid, built from the legion's data (each
    /// object under its DataKey).
    /// </summary>
    public class Legion : DDomain
    {
        private readonly Dictionary<string, long> logRecordVersions = new Dictionary<string, long>();

        public string Guid => base.Name;

        public new string Name => this.Profile.Name;

        /// <summary>
        /// Whether this is the legion itself, kept by its home server (not a copy of it).
        /// </summary>
        public virtual bool IsMaster => true;

        public long ActorId => this.Guid.UID();

        public LegionProfile Profile { get; private set; }

        public LegionMembers Members { get; private set; }

        public LegionPoints Points { get; private set; }

        public LegionRedPackets RedPackets { get; private set; }

        public LegionBoss Boss { get; private set; }

        public LegionCupInfo CupInfo { get; private set; }

        public LegionDailyData Daily { get; private set; }

        public LegionBargainInfo BargainInfo { get; private set; }

        public LegionApplicants Applicants { get; private set; }

        public LegionWarInfo LegionWar { get; private set; }

        public LegionWildRoarInfo LegionWildRoarInfo { get; private set; }

        public LegionAids Aids { get; private set; }

        /// <summary>
        /// Whether the legion changed since its last save began.
        /// </summary>
        public bool WaitForSave { get; set; }

        /// <summary>
        /// Every caller builds it unchanged (isDirty false): its objects start clean, and what
        /// changes after marks them.
        /// </summary>
        public Legion(string guid, DData data, bool isDirty) : base(guid)
        {
            this.Load(data);
        }

        protected override void Import(DData data)
        {
            this.Profile = this.AddDObject(new LegionProfile(this, data));
            this.Members = this.AddDContainer(new LegionMembers(this, data, false));
            this.Points = this.AddDContainer(new LegionPoints(this, data, false));
            this.RedPackets = this.AddDContainer(new LegionRedPackets(this, data, false));
            this.Boss = this.AddDObject(new LegionBoss(this, data));
            this.CupInfo = this.AddDObject(new LegionCupInfo(this, data));
            this.Daily = this.AddDObject(new LegionDailyData(this, data));
            this.BargainInfo = this.AddDObject(new LegionBargainInfo(this, data));
            this.Applicants = this.AddDContainer(new LegionApplicants(this, data, false));
            this.LegionWar = this.AddDObject(new LegionWarInfo(this, data));
            this.LegionWildRoarInfo = this.AddDObject(new LegionWildRoarInfo(this, data));
            this.Aids = this.AddDContainer(new LegionAids(this, data, false));
        }

        /// <summary>
        /// A change of the legion itself (not of a copy) is saved and sent on by the legions' late update.
        /// </summary>
        public override void SetDirty(DObject value)
        {
            base.SetDirty(value);
            if (!this.IsMaster) return;

            this.WaitForSave = true;
            LegionComponent legions = SingleComponent<LegionComponent>.Instance;
            if (legions != null) legions.Dirties[this.Guid] = this;
        }

        /// <summary>
        /// Takes what the legion's home server sent: its objects' data by DataKey (their changes when
        /// incremental).
        /// </summary>
        public void Refresh(DData data, bool incremental)
        {
            if (data == null) return;

            foreach (var pair in data)
            {
                this.GetDObject<DObject>(pair.Key)?.Refresh(pair.Value as DData, incremental);
            }
        }

        /// <summary>
        /// What a copy of the legion on another server is built or refreshed from: the whole legion,
        /// or only what changed since the last export (null when nothing changed).
        /// </summary>
        public DData ExportToReplica(bool incremental)
        {
            if (!incremental) return this.ExportToDbase();

            return this.IsDirty ? this.ExportToUpdate() : null;
        }

        public int Icon => this.Profile.Icon;

        public int ApplicantCount => this.Applicants.Count;

        public bool IsApplicant(string guid)
        {
            return this.Applicants.Contains(guid);
        }

        public void Apply(Role role)
        {
            this.Apply(role.Guid, null);
        }

        /// <summary>
        /// A new application replaces the role's earlier one; the time is kept under "time" (key guessed).
        /// </summary>
        public void Apply(string guid, DData profile)
        {
            DData data = profile == null ? new DData() : new DData(profile);
            data.Set("time", DateMgr.Game.Now);
            this.Applicants.New(guid, data);
        }

        /// <summary>
        /// The role becomes a member with the profile it sent, joined at the time given, in the post.
        /// </summary>
        public LegionMember Join(string guid, long time, DData profile, int post)
        {
            LegionMember member = (LegionMember) this.Members.New(guid, profile == null ? new DData() : new DData(profile));
            member.JoinTime = time;
            this.SetMemberPost(member, post);
            return member;
        }

        /// <summary>
        /// Whether the member (a Role or its guid) may do what the privilege names; acting on a
        /// member (targetPost given) needs a higher post than the target's. The master may do all;
        /// the vice master all but renaming, setting the icon and appointing vice masters (which
        /// privileges the vice master has is guessed); other members nothing.
        /// </summary>
        public bool IsPermit(object role, Privilege privilege, int targetPost = 0)
        {
            int post = this.GetPost(role is Role r ? r.Guid : role as string);
            if (targetPost != 0 && post <= targetPost) return false;

            switch (post)
            {
                case Post.Master:
                    return true;
                case Post.ViceMaster:
                    return privilege != Privilege.Rename && privilege != Privilege.SetIcon && privilege != Privilege.AppointVice;
                default:
                    return false;
            }
        }

        public int MemberCount => this.Members.Count;

        public bool IsEmpty => this.Members.IsEmpty;

        public bool IsMember(string guid)
        {
            return this.Members.Contains(guid);
        }

        public LegionMember GetMember(string guid)
        {
            return this.Members.Query<LegionMember>(guid);
        }

        /// <summary>
        /// The member's post, 0 for one who is no member.
        /// </summary>
        public int GetPost(string guid)
        {
            return this.GetMember(guid)?.Post ?? 0;
        }

        public bool IsLeader(string guid)
        {
            return this.GetPost(guid) == Post.Master;
        }

        /// <summary>
        /// The member the profile names as leader.
        /// </summary>
        public LegionMember GetLeader()
        {
            return this.GetMember(this.Profile.Leader);
        }

        /// <summary>
        /// How many members hold the post.
        /// </summary>
        public int GetMemberCount(int post)
        {
            int count = 0;
            foreach (LegionMember member in this.Members.Values)
            {
                if (member.Post == post) ++count;
            }

            return count;
        }

        public void SetMemberPost(string guid, int post)
        {
            this.SetMemberPost(this.GetMember(guid), post);
        }

        /// <summary>
        /// A new master becomes the leader the profile names.
        /// </summary>
        public void SetMemberPost(LegionMember member, int post)
        {
            if (member == null) return;

            member.Post = post;
            if (post == Post.Master) this.Profile.SetString("leader", member.Guid);
        }

        /// <summary>
        /// A legion whose profile holds nothing: never created, or its data dropped.
        /// </summary>
        public bool IsNull => this.Profile.Count == 0;

        public int Level => this.Profile.Level;

        public long Exp => this.Profile.Exp;

        /// <summary>
        /// The server the legion was created on (its profile's "dist").
        /// </summary>
        public int Dist => this.Profile.GetInt("dist");

        /// <summary>
        /// The members' power together.
        /// </summary>
        public long GetMemberPower()
        {
            long power = 0;
            foreach (LegionMember member in this.Members.Values)
            {
                power += member.Power;
            }

            return power;
        }

        /// <summary>
        /// Who leads when the leader leaves: the member of the highest post below the master, the
        /// stronger of two of the same post (guessed: the callers only name it).
        /// </summary>
        public LegionMember GetLeaderCandidate()
        {
            LegionMember candidate = null;
            foreach (LegionMember member in this.Members.Values)
            {
                if (member.Post == Post.Master) continue;
                if (candidate == null || member.Post > candidate.Post || member.Post == candidate.Post && member.Power > candidate.Power)
                {
                    candidate = member;
                }
            }

            return candidate;
        }

        /// <summary>
        /// Whether the member defends one of the legion's strongholds (the points are kept under
        /// their defenders' guids).
        /// </summary>
        public bool IsPoint(string guid)
        {
            return this.Points.Contains(guid);
        }

        /// <summary>
        /// How many strongholds players defend (robots left out).
        /// </summary>
        public int GetPointPlayerCount()
        {
            int count = 0;
            foreach (LegionPoint point in this.Points.Values)
            {
                if (!point.IsRobot) ++count;
            }

            return count;
        }

        public LegionPoint GetPoint(string guid)
        {
            return this.Points.GetPoint(guid);
        }

        /// <summary>
        /// A stronghold of the legion war: a member's under the member's guid, a robot's under a new
        /// guid (its robot team is drawn from it).
        /// </summary>
        public LegionPoint CreateNewPoint(int id, string guid, long time, long power, bool isRobot)
        {
            if (string.IsNullOrEmpty(guid)) guid = RadixHelper.UID(IdGenerater.GenerateId());

            LegionPoint point = (LegionPoint) this.Points.New(guid, new DData());
            point.PointId = id;
            point.Power = power;
            point.IsRobot = isRobot;
            point.UpdateTime = time;
            return point;
        }

        public LegionAid GetAid(string guid)
        {
            return string.IsNullOrEmpty(guid) ? null : this.Aids.Query<LegionAid>(guid);
        }

        /// <summary>
        /// Whether the member has a call for help of the type open.
        /// </summary>
        public bool HasAid(string role, int type)
        {
            foreach (LegionAid aid in this.Aids.Values)
            {
                if (aid.PlayerGuid == role && aid.AidType == type) return true;
            }

            return false;
        }

        public string CreateNewAid(int id, int type, string role, long time, string name)
        {
            string guid = RadixHelper.UID(IdGenerater.GenerateId());
            LegionAid aid = (LegionAid) this.Aids.New(guid, new DData());
            aid.AidID = id;
            aid.AidType = type;
            aid.PlayerGuid = role;
            aid.Name = name;
            aid.CreateTime = time;
            return guid;
        }

        /// <summary>
        /// A joining member brings the calls for help it had open in its former legion (what OnQuit
        /// gave it, by guid).
        /// </summary>
        public void JoinAids(DData aids)
        {
            if (aids == null) return;

            foreach (var pair in aids)
            {
                if (pair.Value is DData data && !this.Aids.Contains(pair.Key)) this.Aids.New(pair.Key, new DData(data));
            }
        }

        /// <summary>
        /// After the member joined: what its server sent with it (its calls for help under "aid").
        /// </summary>
        public void OnJoin(string guid, DData payload)
        {
            this.JoinAids(payload?.QueryData("aid"));
        }

        /// <summary>
        /// After the member left: its calls for help leave with it, given back under "aid" for the
        /// role to take to its next legion.
        /// </summary>
        public DData OnQuit(string guid, Notice notice)
        {
            DData aids = new DData();
            foreach (LegionAid aid in new List<DEntity>(this.Aids.Values))
            {
                if (aid.PlayerGuid != guid) continue;

                aids.Set(aid.Guid, aid.Export());
                this.Aids.Remove(aid.Guid);
            }

            return new DData { { "aid", aids } };
        }

        public LegionRedPacket GetRedPacket(string guid)
        {
            return string.IsNullOrEmpty(guid) ? null : this.RedPackets.Query<LegionRedPacket>(guid);
        }

        public string CreateNewRedPacket(string role, string name, int taskId, int randomId, long time)
        {
            string guid = RadixHelper.UID(IdGenerater.GenerateId());
            LegionRedPacket packet = (LegionRedPacket) this.RedPackets.New(guid, new DData());
            packet.PlayerGuid = role;
            packet.PlayerName = name;
            packet.TaskId = taskId;
            packet.RandomId = randomId;
            packet.CreateTime = (int) time;
            packet.PlayerData = new DData();
            return guid;
        }

        /// <summary>
        /// The members' activity: today's adds to the total; the legion war weighs the last three days'.
        /// </summary>
        public void AddActive(string role, int value)
        {
            if (value <= 0 || !this.IsMember(role)) return;

            this.Profile.TodayActive += value;
            this.Profile.TotalActive += value;
        }

        public long GetTotalActive()
        {
            return this.Profile.TotalActive;
        }

        public int GetThreeDayActive()
        {
            return this.Profile.TodayActive + this.Profile.YesterdayActive + this.Profile.BeforeYesterdayActive;
        }

        // The cool-downs are guessed: a day between renames, an hour between slogans.
        private const int RenameCooling = 86400;
        private const int SloganCooling = 3600;

        public bool IsRenameCooling()
        {
            return DateMgr.Game.Now < this.Profile.RenameTime + RenameCooling;
        }

        public bool IsSloganCooling()
        {
            return DateMgr.Game.Now < this.Profile.SloganTime + SloganCooling;
        }

        /// <summary>
        /// A new name; timed when the members renamed it (not when the server set it).
        /// </summary>
        public void SetName(string name, bool timed)
        {
            this.Profile.SetString("name", name);
            if (timed) this.Profile.RenameTime = DateMgr.Game.Now;
        }

        /// <summary>
        /// Whether the legion was given the figure item (an icon its members may use) as a bonus; the
        /// given ones are kept in the profile under "bi" (guessed).
        /// </summary>
        public bool CheckBonusIcon(int id)
        {
            return this.Profile.GetIntList("bi")?.Contains(id) ?? false;
        }

        /// <summary>
        /// The version of the legion's log of the type that this server last saw (0 for none).
        /// </summary>
        public long GetLogRecordVersion(string type)
        {
            return this.logRecordVersions.TryGetValue(type, out long version) ? version : 0;
        }

        public void SetLogRecordVersion(string type, long version)
        {
            this.logRecordVersions[type] = version;
        }
    }
}
