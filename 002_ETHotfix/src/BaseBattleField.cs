/*
 * Runs one battle on the frame timer: it holds both camps' teams, the per-battle components and
 * the state flow from creation through Ready and Fighting to the end result. Create builds the
 * instance and OnAwake adds components; EnterBattle creates missing teams and applies entry buffs,
 * DoReadyBattleTask spawns castles, sets field limits and restores cached unit state, and the
 * frame callbacks advance time and settle the outcome. Teams are kept in step across BattleTeams
 * (order), BattleTeamDict (by instance id), the per-camp FightCamp objects and BattleTeamSideDict
 * (side number to team id). Unit state leaves through GetTeamCache and returns through
 * FillOtherData and the RefreshTeamCache methods.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;
using NPBehave;
using Action = System.Action;

namespace ETHotfix
{
    /// <summary>
    /// Base battlefield registered for BattleType.None; Create can build a subclass from a Type,
    /// and subclasses change behaviour through the virtual flags, hooks and layout methods while
    /// the team bookkeeping here stays shared.
    /// </summary>
    [BattleFieldType(BattleType.None)]
    public class BaseBattleField : BattleComponent
    {
        /// <summary>
        /// 管理器
        /// </summary>
        public BattleMgr BattleMgr { get; private set; }
        /// <summary>
        /// 战场ID
        /// </summary>
        public long BattleId { get; private set; }

        /// <summary>
        /// 战斗数据
        /// </summary>
        public BattleInfo BattleInfo;
        /// <summary>
        ///是否本地
        /// </summary>
        public bool IsLogic { get; private set; }
        /// <summary>
        /// 战斗组件
        /// </summary>
        public FightComponent FightComponent;
        /// <summary>
        /// 战斗单位组件
        /// </summary>
        public BattleUnitComponent BattleUnit;
        /// <summary>
        /// 战斗Tick组件
        /// </summary>
        public BattleFrameTimerComponent FrameTimer;
        /// <summary>
        /// 动作组件
        /// </summary>
        public BattleTweenComponent TweenComponent;
        /// <summary>
        /// 节点冷却组件
        /// </summary>
        public BattleCoolDownComponent BattleCoolDown;
        /// <summary>
        /// 伤害统计组件
        /// </summary>
        public DamageCountComponent DamageCount;
        /// <summary>
        /// 多队任务组件
        /// </summary>
        public BattleMultipleTaskComponent MultiTask;
        /// <summary>
        /// 战场阵营
        /// </summary>
        public Dictionary<BattleCamp, FightCamp> BattleCampDict;
        /// <summary>
        ///阵营列表
        /// </summary>
        public List<BattleCamp> BattleCamps;
        /// <summary>
        /// 战场队伍字典
        /// </summary>
        public Dictionary<long, TeamData> BattleTeamDict;
        /// <summary>
        /// 战局队伍位置
        /// </summary>
        public Dictionary<int, long> BattleTeamSideDict;
        /// <summary>
        /// 波次队伍配置
        /// </summary>
        public List<DData> WaveTeamDbDict;
        /// <summary>
        /// 战场队伍列表
        /// </summary>
        public List<long> BattleTeams;
        /// <summary>
        /// 取消战斗异步
        /// </summary>
        public BattleCancellationTokenSource LoadToken;
        /// <summary>
        /// ID生成器
        /// </summary>
        public IDGeneraterComponent IDGenerater;
        /// <summary>
        /// 消息管理器
        /// </summary>
        public MsgManager MsgManager;
        /// <summary>
        /// 技能释放
        /// </summary>
        public SkillRelease SkillRelease;

        /// <summary>
        /// npb时钟
        /// </summary>
        public Clock Clock;
        /// <summary>
        /// 创建时间戳
        /// </summary>
        public int CreateTime;
        /// <summary>
        /// 开始战斗： 开始秒数
        /// </summary>
        public int BeginTime;
        /// <summary>
        /// 战斗耗时
        /// </summary>
        public int CostTime;
        /// <summary>
        /// 战斗时间
        /// </summary>
        public int BattleTime;

        /// <summary>
        /// 形态技能队伍 排序队伍
        /// </summary>
        public List<long> ShapeTeamList;
        /// <summary>
        /// 玩家队伍
        /// </summary>
        public BattleTeamData PlayerTeam;
        /// <summary>
        /// 敌方队伍
        /// </summary>
        public BattleTeamData EnemyTeam;
        /// <summary>
        /// 伤害最高的单位
        /// </summary>
        public long DamageUnit;

        /// <summary>
        /// Boss单位
        /// </summary>
        public SubUnit Boss;
        /// <summary>
        /// 预加载单位 Id 集合
        /// </summary>
        protected HashSet<int> m_PreloadUnitIdSet;

        /// <summary>
        /// 10个子树池
        /// </summary>
        public ArrayX<ETRuntimeTree> RuntimeTrees;
        /// <summary>
        /// 子树池缓存
        /// </summary>
        public Dictionary<string, ArrayX<ETRuntimeTree>> RuntimeTreePools;
        /// <summary>
        /// 战场类型
        /// </summary>
        public BattleType TempBattleType;

        /// <summary>
        /// 获取阵营
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public FightCamp GetFightCamp(BattleCamp camp)
        {
            // Camps are created lazily on first request, so any getter that takes a camp can add
            // one; BattleCamps records camps in first-use order, which is the order SortCampTeam
            // and ClearCampTeam walk.
            if (!this.BattleCampDict.ContainsKey(camp))
            {
                FightCamp fightCamp = FightCamp.Create(this, this, camp);
                this.BattleCampDict[camp] = fightCamp;
                this.BattleCamps.Add(camp);
            }
            return this.BattleCampDict[camp];
        }
        /// <summary>
        /// 获取阵营队伍
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public List<TeamData> GetCampTeams(BattleCamp camp)
        {
            FightCamp fightCamp = this.GetFightCamp(camp);
            return fightCamp.GetTeamList();
        }
        /// <summary>
        /// 获取指定攻击目标队伍
        /// </summary>
        /// <param name="camp"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public List<TeamData> GetCampTeamsByUnit(BattleCamp camp, SubUnit unit)
        {
            // When the unit belongs to the asked camp, its own team's TeamList is returned instead
            // of the whole camp, so targeting prefers the unit's own group; a null unit or one
            // from the other camp falls back to all teams of the camp.
            if (unit == null || unit.BattleCamp != camp)
            {
                return this.GetCampTeams(camp);
            }
            return unit.TeamData.TeamList;
        }
        /// <summary>
        /// 获取指定攻击目标队伍
        /// </summary>
        /// <param name="camp"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public List<TeamData> GetCampTeamsByUnit(bool isEnemy, SubUnit unit)
        {
            // isEnemy is relative to the unit: true looks up the unit's EnemyCamp, false returns
            // the unit's own TeamList. Both branches read the unit, so unlike the camp overload it
            // must not be null.
            if (isEnemy)
            {
                return this.GetCampTeams(unit.EnemyCamp);
            }
            return unit.TeamData.TeamList;
        }
        /// <summary>
        /// 获取阵营队伍数量
        /// </summary>
        /// <param name="camp"></param>
        /// <returns></returns>
        public int GetCampTeamCount(BattleCamp camp)
        {
            // Goes through GetFightCamp, so asking for an unused camp creates it.
            FightCamp fightCamp = this.GetFightCamp(camp);
            return fightCamp.TeamCount;
        }
        /// <summary>
        /// 阵营主堡是否死亡
        /// </summary>
        /// <param name="camp"></param>
        /// <returns></returns>
        public bool CheckCampOver(BattleCamp camp)
        {
            // Starts true, so a camp with no teams counts as over; it turns false once any team
            // still has a castle unit that is alive. Teams without a castle SubUnit never keep the
            // camp alive. Example: teams [no castle, castle dead] give true; [castle dead, castle
            // alive] give false.
            bool result = true;
            List<TeamData> campTeams = this.GetCampTeams(camp);
            for (int i = 0; i < campTeams.Count; i++)
            {
                TeamData teamData = campTeams[i];
                if (teamData?.Castle?.SubUnit != null && !teamData.Castle.SubUnit.IsDie)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        protected void SortCampTeam()
        {
            // After OnAwake the list exists; ClearAllTeam empties it but keeps the instance.
            if (this.BattleCamps == null)
            {
                return;
            }
            for (int i = 0; i < this.BattleCamps.Count; i++)
            {
                BattleCamp key = this.BattleCamps[i];
                FightCamp fightCamp;
                // TryGetValue skips a camp listed in BattleCamps but missing from the dictionary.
                if (this.BattleCampDict.TryGetValue(key, out fightCamp))
                {
                    fightCamp.SortTeam();
                }
            }
        }
        protected void ClearCampTeam()
        {
            if (this.BattleCamps == null)
            {
                return;
            }
            for (int i = 0; i < this.BattleCamps.Count; i++)
            {
                BattleCamp key = this.BattleCamps[i];
                FightCamp fightCamp;
                if (this.BattleCampDict.TryGetValue(key, out fightCamp))
                {
                    fightCamp.ClearTeams();
                }
            }
        }
        /// <summary>
        /// 判断阵营是否全部失败
        /// </summary>
        /// <returns></returns>
        public bool IsCampLose(BattleCamp battleCamp)
        {
            // Same empty-means-true rule as CheckCampOver, but judged by TeamData.IsLose instead
            // of the castle; null entries are ignored.
            bool result = true;
            List<TeamData> campTeams = this.GetCampTeams(battleCamp);
            for (int i = 0; i < campTeams.Count; i++)
            {
                TeamData teamData = campTeams[i];
                if (teamData != null && !teamData.IsLose())
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取队伍配置
        /// </summary>
        public virtual DData GetTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            // Wave 1 of the enemy camp is not read from stored configs: a fresh Cemetery team is
            // built, which is what EnterBattle uses when no enemy team was assigned. Later waves
            // come from the camp's stored wave data, unwrapped from its "team" entry; a missing
            // wave gives null.
            if (wave == 1 && battleCamp == BattleCamp.Enemy)
            {
                return new DData("team", new DData("TeamType", TeamType.Cemetery));
            }
            return this.GetFightCamp(battleCamp)
                .GetTeamDb(wave)?.QueryData("team");
        }
        /// <summary>
        /// 获取完全队伍数据
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public virtual DData GetFullTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            // Returns the wrapped form {team: {...}} that CreateFullTeam reads, unlike GetTeamDb
            // which returns the inner team. For wave 1 the enemy gets a double-wrapped Cemetery
            // team and the player gets the current PlayerTeam data, or null when there is no
            // player team yet.
            if (wave == 1)
            {
                if (battleCamp == BattleCamp.Enemy)
                {
                    return new DData("team", new DData("team", new DData("TeamType", TeamType.Cemetery)));
                }

                DData team = this.BattleField.PlayerTeam?.Data;
                if (team == null)
                {
                    return null;
                }
                return new DData("team", team);
            }

            // Later waves are returned as stored, without the unwrapping GetTeamDb does.
            return this.GetFightCamp(battleCamp).GetTeamDb(wave);
        }
        /// <summary>
        /// 添加队伍配置
        /// </summary>
        /// <param name="data"></param>
        public virtual void AddTeamDb(BattleCamp battleCamp, DData data)
        {
            this.GetFightCamp(battleCamp).AddTeamDb(data);
        }
        /// <summary>
        ///刷新队伍
        /// </summary>
        /// <param name="team"></param>
        public void RemoveTeam(TeamData team)
        {
            // Null is accepted so CreateTeam can pass whatever GetTeam found in the slot,
            // including nothing.
            if (team == null)
            {
                return;
            }
            // The instance id is the key used in both BattleTeams and BattleTeamDict below.
            long teamId = team.InstanceId;
            // Arrows are cleared for the whole battle, not only this team, before the team's units
            // are removed.
            this.BattleUnit.ClearArrows();
            List<SubUnit> children = this.BattleUnit.GetAll();
            if (children != null)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    SubUnit subUnit = children[i];
                    // Only this team's ordinary units are removed here: the castle is cleared
                    // separately below and child-army units are left in place. Each removed unit's
                    // id is read before Clear and then dropped from the dead-unit record.
                    if (subUnit != null && subUnit.UnitData != null && subUnit.TeamData == team && !subUnit.IsCastle && !subUnit.UnitData.IsChildArmy)
                    {
                        long id = subUnit.Id;
                        subUnit.Clear(true);
                        this.BattleUnit.RemoveDieUnits(id);
                    }
                }
            }
            team.Castle?.SubUnit?.Clear(true);
            // The team leaves its camp before the id lists are updated and the team is disposed.
            team.RemoveFightCamp();

            // Searches from the end and stops at the first match, so one entry is removed.
            for (int j = this.BattleTeams.Count - 1; j >= 0; j--)
            {
                if (teamId == BattleTeams[j])
                {
                    this.BattleTeams.RemoveAt(j);
                    break;
                }
            }
            this.BattleTeamDict.Remove(teamId);
            team.Dispose();
        }
        /// <summary>
        /// 创建队伍信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public virtual TeamData CreateTeam(DData data, bool isEnemy)
        {
            // Anything not enemy goes to the Player camp.
            var battleCamp = isEnemy ? BattleCamp.Enemy : BattleCamp.Player;
            return CreateTeam(data, battleCamp);
        }

        /// <summary>
        /// 创建完全队伍信息
        /// </summary>
        public virtual void CreateFullTeam(DData data, bool isEnemy = false)
        {
            var battleCamp = isEnemy ? BattleCamp.Enemy : BattleCamp.Player;
            // The full record nests the main team under "team" and keeps the extra-team keys
            // (maxteam, team2, ...) beside it, so the main team is created from the inner entry
            // and ReadFullTeamData then adds teams 2 and up.
            DData teamDData = new DData(data.QueryData("team"));
            CreateTeam(teamDData, battleCamp);
            ReadFullTeamData(data, battleCamp);
        }

        /// <summary>
        /// 创建队伍信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public TeamData CreateTeam(DData data, BattleCamp battleCamp)
        {
            // Null or empty data creates nothing and returns null, leaving any existing team in
            // place.
            if (data == null || data.Count <= 0)
            {
                return null;
            }
            // campNo is the team's slot within its camp; missing or values below 1 become slot 1,
            // the main team. Example: campNo absent or 0 → 1; campNo 3 → slot 3.
            int campNo = Math.Max(1, data.QueryInt("campNo"));
            FightCamp fightCamp = this.GetFightCamp(battleCamp);
            // Any team already in this camp slot is removed and disposed first, so creating a team
            // twice for one slot replaces it instead of adding a second.
            TeamData newTeam = this.GetTeam(battleCamp, campNo);
            this.RemoveTeam(newTeam);
            newTeam = TeamData.Create<BattleTeamData>(this, this, battleCamp);
            newTeam.SetFightCamp(fightCamp, campNo);
            newTeam.SetData(data);
            // Data is set before Refresh so the team builds from the new data; the damage counter
            // is told about the team afterwards.
            newTeam.Refresh();
            this.DamageCount?.RefreshTeam(newTeam);
            long teamId = newTeam.InstanceId;
            this.BattleTeams.Add(teamId);
            this.BattleTeamDict[teamId] = newTeam;
            // Only slot 1 teams become PlayerTeam or EnemyTeam, the references used by the
            // single-team getters, caching, limits and export.
            if (campNo == 1)
            {
                if (battleCamp == BattleCamp.Enemy)
                {
                    this.EnemyTeam = newTeam as BattleTeamData;
                }
                else if (battleCamp == BattleCamp.Player)
                {
                    this.PlayerTeam = newTeam as BattleTeamData;
                }
            }
            // BattleTeamSideDict is only filled by SideAllTeam inside AfterTeamReady, so a
            // non-empty one means teams were already arranged; a team created later re-runs
            // sorting and side numbering so it gets a side too.
            if (this.BattleTeamSideDict != null && this.BattleTeamSideDict.Count > 0)
            {
                this.AfterTeamReady();
            }
            return newTeam;
        }

        /// <summary>
        /// 策划配置为准是否创建队伍
        /// </summary>
        protected long CreateTeamByConfig(TeamConfig teamConfig, int level)
        {
            // Builds a Cemetery team whose slots come from the config at the given level and
            // creates it in the enemy camp.
            DData teamData = new DData();
            teamData.Set("TeamType", TeamType.Cemetery);
            teamData.Set("SlotInfos", BattleHelper.ExchangeDb(teamConfig, level));

            TeamData data = CreateTeam(new DData("team", teamData), true);
            UnitData castle = data.Castle;
            // The castle goes to the map's enemy position, or to the wall position when its race
            // is Wall.
            Vector3 wallPos = SingleComponent<MapComponent>.Instance.GetEnemyPosition(BattleType);
            if (castle.Race == UnitRace.Wall)
            {
                wallPos = SingleComponent<MapComponent>.Instance.GetWallPosition(BattleType);
            }

            SubUnit castleUnit = UnitFactory.Create<SubUnit>(this, castle, UnitType.Castle, wallPos);
            // Wall and AbyssTotems battles announce the castle as a monster appearance with its
            // unit id and level.
            if (BattleKind == BattleKind.Wall || BattleKind == BattleKind.AbyssTotems)
            {
                this.MsgManager.Publish<int, int>("MonsterAppear", castleUnit.UnitId, castleUnit.Level);
            }

            if (castle.Race == UnitRace.AbyssTotems)
            {
                // A totem castle is stored in BattleInfo.Other under "Totem" and becomes the Boss
                // unit.
                BattleInfo.Other.SetInt("Totem", castle.UnitId);
                this.Boss = castleUnit;
            }

            // Limits depend on the enemy castle's position, so they are recomputed once it exists.
            // The returned castle HP is what LoadLevel uses as its floor HP for team entries.
            this.UpdateLimit();
            return castle.Hp;
        }

        /// <summary>
        /// 获取队伍波数
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public int GetTeamWave(bool isEnemy)
        {
            TeamData teamData = isEnemy ? this.EnemyTeam : this.PlayerTeam;
            // Reads "wave" from the team's data and clamps to at least 1, so a missing team,
            // missing key or 0 all give wave 1.
            return Math.Max(teamData?.Data?.QueryInt("wave") ?? 1, 1);
        }
        /// <summary>
        /// 获取队伍
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public TeamData GetTeam(bool isEnemy)
        {
            if (!isEnemy)
            {
                return this.PlayerTeam;
            }
            return this.EnemyTeam;
        }
        /// <summary>
        /// 获取队伍
        /// </summary>
        /// <param name="instId"></param>
        /// <returns></returns>
        public TeamData GetTeam(long instId)
        {
            TeamData teamData;
            if (this.BattleTeamDict.TryGetValue(instId, out teamData))
            {
                return teamData;
            }
            return null;
        }
        /// <summary>
        /// 获取阵营指定队
        /// </summary>
        /// <param name="battleCamp"></param>
        /// <param name="campNo"></param>
        /// <returns></returns>
        public TeamData GetTeam(BattleCamp battleCamp, int campNo)
        {
            FightCamp fightCamp = this.GetFightCamp(battleCamp);
            return fightCamp.GetTeam(campNo);
        }
        /// <summary>
        /// 获取指定队
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <param name="campNo"></param>
        /// <returns></returns>
        public TeamData GetTeam(bool isEnemy, int campNo)
        {
            BattleCamp battleCamp = isEnemy ? BattleCamp.Enemy : BattleCamp.Player;
            FightCamp fightCamp = this.GetFightCamp(battleCamp);
            return fightCamp.GetTeam(campNo);
        }
        /// <summary>
        /// 获取第一个能出战的队伍
        /// </summary>
        /// <param name="battleCamp"></param>
        /// <returns></returns>
        public TeamData GetFirstTeam(BattleCamp battleCamp)
        {
            // Walks the camp's teams in order and stops at the first one still able to fight:
            // castle teams by the current HP from GetHp, others by BattleHp. teamData is
            // overwritten on every step, so when no team qualifies the last entry is returned
            // (null if it is not a BattleTeamData), and an empty camp gives null. Example: [A
            // castle hp 0, B castle hp 500] → B; [A hp 0, B hp 0] → B.
            TeamData teamData = null;
            List<TeamData> campTeams = this.GetCampTeams(battleCamp);
            for (int i = 0; i < campTeams.Count; i++)
            {
                var sbTeam = campTeams[i] as BattleTeamData;
                teamData = sbTeam;
                if (sbTeam != null)
                {
                    if (sbTeam.IsCastle)
                    {
                        (long hp, long _) = sbTeam.GetHp();
                        if (hp <= 0)
                        {
                            continue;
                        }
                        break;
                    }
                    if (sbTeam.BattleHp > 0)
                    {
                        break;
                    }
                }
            }
            return teamData;
        }
        /// <summary>
        /// 获取第一个能出战的队伍
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public TeamData GetFirstTeam(bool isEnemy)
        {
            var battleCamp = isEnemy ? BattleCamp.Enemy : BattleCamp.Player;
            return GetFirstTeam(battleCamp);
        }
        /// <summary>
        /// 获取攻击目标队伍（优先本队）
        /// </summary>
        /// <param name="battleCamp"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public TeamData GetFirstTeamByUnit(BattleCamp battleCamp, SubUnit unit)
        {
            // A unit in the asked camp gets its own team; otherwise the first team still able to
            // fight is used.
            if (unit != null && unit.BattleCamp == battleCamp)
            {
                return unit.TeamData;
            }
            TeamData team = GetFirstTeam(battleCamp);
            return team;
        }
        /// <summary>
        /// 获取攻击目标队伍（优先本队）
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public TeamData GetFirstTeamByUnit(bool isEnemy, SubUnit unit)
        {
            // unit.GetBattleCamp turns the relative isEnemy flag into an absolute camp, so a null
            // unit cannot be resolved and gives null.
            if (unit == null)
            {
                return null;
            }
            var battleCamp = unit.GetBattleCamp(isEnemy);
            return GetFirstTeamByUnit(battleCamp, unit);
        }
        /// <summary>
        /// 获取左方队伍
        /// </summary>
        /// <returns></returns>
        public TeamData GetLeftTeam(int campNo = 1)
        {
            // Left side keys are 100 + position and right side keys 200 + position, as written by
            // SideAllTeam. Example: campNo 1 → key 101, the first player team in camp order.
            // Before sides are assigned this returns null.
            int ss = 100 + campNo;
            if (this.BattleTeamSideDict.TryGetValue(ss, out var vn))
            {
                return GetTeam(vn);
            }
            return null;
        }
        /// <summary>
        /// 获取右方队伍
        /// </summary>
        /// <returns></returns>
        public TeamData GetRightTeam(int campNo = 1)
        {
            // Example: campNo 2 → key 202, the second enemy team in camp order.
            int ss = 200 + campNo;
            if (this.BattleTeamSideDict.TryGetValue(ss, out var vn))
            {
                return GetTeam(vn);
            }
            return null;
        }
        /// <summary>
        /// 获取侧路队伍
        /// </summary>
        /// <param name="isRight"></param>
        /// <returns></returns>
        public TeamData GetSideTeam(bool isRight, int campNo = 1)
        {
            // isRight false picks the left side, i.e. the player teams numbered by SideAllTeam.
            if (!isRight)
            {
                return this.GetLeftTeam(campNo);
            }
            return this.GetRightTeam(campNo);
        }

        /// <summary>
        /// 刷新队伍血条
        /// </summary>
        public void RefreshTeamHp(TeamData teamData, int value = 0, bool isInit = false)
        {
            // Only publishes; listeners of "RefreshTeamHp" redraw the bar. isInit marks a full
            // reset instead of a change by value.
            this.MsgManager.Publish<TeamData, int, bool>("RefreshTeamHp", teamData, value, isInit);
        }

        public void RecordTeamData(DData data)
        {
            // Saves the main teams under "team" and "eteam", so both PlayerTeam and EnemyTeam must
            // exist; extra teams and waves follow in the layout ReadMultiTeamData reads back.
            data.SetData("team", this.PlayerTeam.Data);
            data.SetData("eteam", this.EnemyTeam.Data);
            this.RecordMultiTeamData(data);
        }

        public void RecordMultiTeamData(DData data)
        {
            BattleCamp battleCamp = BattleCamp.Player;
            List<DData> waveDataList = this.GetFightCamp(battleCamp).GetWaveTeamDbList();

            // Wave 1 is the live team, so stored wave data is numbered from 2. Example: two stored
            // waves → maxwave 3 with wteam2 and wteam3 taken from list indices 0 and 1. With no
            // stored waves maxwave stays 1 and nothing is written.
            int maxWave = 1 + (waveDataList?.Count ?? 0);
            if (maxWave > 1)
            {
                data.SetInt("maxwave", maxWave);
                for (int i = 2; i <= maxWave; i++)
                {
                    var index = i - 2;
                    DData wableTeam = waveDataList[index];
                    data.SetData($"wteam{i}", wableTeam);
                }
            }

            List<TeamData> campTeams = this.GetCampTeams(battleCamp);
            // Extra teams are written only when the camp has more than one, skipping the main team
            // already saved as "team". Keys use each team's CampNo, so slots 2 and 3 give team2
            // and team3, and maxteam holds the team count.
            if (campTeams != null && campTeams.Count > 1)
            {
                for (int i = 0; i < campTeams.Count; i++)
                {
                    TeamData teamData = campTeams[i];
                    if (teamData != null && teamData != this.PlayerTeam)
                    {
                        data.SetData($"team{teamData.CampNo}", teamData.Data);
                    }
                }
                data.SetInt("maxteam", campTeams.Count);
            }

            // Enemy
            battleCamp = BattleCamp.Enemy;
            // The enemy side repeats the wave step with "maxewave" and "weteam{i}".
            waveDataList = this.GetFightCamp(battleCamp).GetWaveTeamDbList();
            maxWave = 1 + (waveDataList?.Count ?? 0);
            if (maxWave > 1)
            {
                data.SetInt("maxewave", maxWave);
                for (int i = 2; i <= maxWave; i++)
                {
                    var index = i - 2;
                    DData wableTeam = waveDataList[index];
                    data.SetData($"weteam{i}", wableTeam);
                }
            }

            // Enemy extras use "eteam{CampNo}" and "maxeteam", leaving out EnemyTeam.
            campTeams = this.GetCampTeams(battleCamp);
            if (campTeams != null && campTeams.Count > 1)
            {
                for (int i = 0; i < campTeams.Count; i++)
                {
                    TeamData teamData = campTeams[i];
                    if (teamData != null && teamData != this.EnemyTeam)
                    {
                        data.SetData($"eteam{teamData.CampNo}", teamData.Data);
                    }
                }
                data.SetInt("maxeteam", campTeams.Count);
            }
        }
        public void ReadMultiTeamData(DData data, int playerWave = 1, int enemyWave = 1)
        {
            // 己方队伍
            BattleCamp battleCamp = BattleCamp.Player;
            // Extra teams are rebuilt only when the battle starts at wave 1. Each team{i} entry is
            // copied, stamped with campNo i so CreateTeam puts it in slot i (replacing any team
            // there), and created in the player camp.
            int maxTeam = data.QueryInt("maxteam");
            if (playerWave == 1 && maxTeam > 1)
            {
                for (int i = 2; i <= maxTeam; i++)
                {
                    DData teamData = new DData(data.QueryData($"team{i}"));
                    teamData.SetInt("campNo", i);
                    CreateTeam(teamData, battleCamp);
                }
            }

            // Stored waves 2..maxwave are added back to the camp in order, restoring the layout
            // RecordMultiTeamData wrote.
            int maxWave = data.QueryInt("maxwave");
            if (maxWave > 1)
            {
                for (int i = 2; i <= maxWave; i++)
                {
                    DData teamData = new DData(data.QueryData($"wteam{i}"));
                    this.AddTeamDb(battleCamp, teamData);
                }
            }

            // Enmey
            battleCamp = BattleCamp.Enemy;
            // Enemy teams and waves mirror the player steps with the "e" keys and enemyWave.
            maxTeam = data.QueryInt("maxeteam");
            if (enemyWave == 1 && maxTeam > 1)
            {
                for (int i = 2; i <= maxTeam; i++)
                {
                    DData teamData = new DData(data.QueryData($"eteam{i}"));
                    teamData.SetInt("campNo", i);
                    CreateTeam(teamData, battleCamp);
                }
            }

            maxWave = data.QueryInt("maxewave");
            if (maxWave > 1)
            {
                for (int i = 2; i <= maxWave; i++)
                {
                    DData teamData = new DData(data.QueryData($"weteam{i}"));
                    this.AddTeamDb(battleCamp, teamData);
                }
            }
        }
        public void ReadFullTeamData(DData data, BattleCamp camp)
        {
            // Only team2..teamN are read here; the caller creates the main team. maxteam 0 or 1
            // means a single team and nothing happens.
            int maxTeam = data.QueryInt("maxteam");
            if (maxTeam <= 1)
            {
                return;
            }
            // A battlefield that is not multi-team logs the data and ignores the extra teams.
            if (!IsMultiple)
            {
                Log.Error($"非多队伍的尝试读取多队数据: {BattleType}  {maxTeam}\n{data}");
                return;
            }

            for (int i = 2; i <= maxTeam; i++)
            {
                DData teamData = new DData(data.QueryData($"team{i}"));
                teamData.SetInt("campNo", i);
                CreateTeam(teamData, camp);
            }
        }

        /// <summary>
        /// 排序队伍
        /// </summary>
        protected virtual void SortAllTeam()
        {
            // IsEnemyFirst is decided before sorting because TeamScoreSort reads it.
            RefreshIsEnemyFirst();
            // BattleTeams is reordered in place by the key from TeamScoreSort.
            SortHelper.SortQ(BattleTeams, TeamScoreSort, false);
        }
        protected virtual ulong TeamScoreSort(long teamId)
        {
            // An id with no team sorts with key 0.
            if (!BattleTeamDict.TryGetValue(teamId, out var team))
            {
                return 0;
            }
            // Packs three fields into one key (start bit, bit count): campNo in bits 0-7, team
            // power shortened by MathUtil.ShortLong in bits 10-34, and bit 35 set for teams on the
            // side that moves first. Compared as one number, the first-mover bit outweighs power,
            // and power outweighs campNo.
            var ret = 0ul;
            // 阵营
            SortHelper.SetSortValueBits(ref ret, 0, 8, team.CampNo, true);
            SortHelper.SetSortValueBits(ref ret, 10, 25, MathUtil.ShortLong(team.TotalPower));
            SortHelper.SetSortValueBits(ref ret, 35, this.IsEnemyFirst == team.IsEnemy);
            return ret;
        }
        /// <summary>
        /// 侧路队伍
        /// </summary>
        protected virtual void SideAllTeam()
        {
            // Side numbers follow each camp's current team order, so SortCampTeam runs first:
            // player teams get 101, 102, ..., enemy teams 201, 202, .... Each number is stored on
            // the team and in BattleTeamSideDict, which GetLeftTeam and GetRightTeam read;
            // existing keys are overwritten.
            List<TeamData> teams = this.GetCampTeams(BattleCamp.Player);
            for (int i = 0; i < teams.Count; i++)
            {
                var side = 101 + i;
                teams[i].SideNo = side;
                this.BattleTeamSideDict[side] = teams[i].InstanceId;
            }
            var eteams = this.GetCampTeams(BattleCamp.Enemy);
            for (int i = 0; i < eteams.Count; i++)
            {
                var side = 201 + i;
                eteams[i].SideNo = side;
                this.BattleTeamSideDict[side] = eteams[i].InstanceId;
            }
        }

        protected void ReadyAllTeam()
        {
            // Calls OnReadyBattle on each BattleTeamData in BattleTeams order; ids without a team
            // and teams of other types are skipped.
            for (int i = 0; i < this.BattleTeams.Count; i++)
            {
                long team = this.BattleTeams[i];
                TeamData teamData;
                if (this.BattleTeamDict.TryGetValue(team, out teamData))
                {
                    BattleTeamData btd = teamData as BattleTeamData;
                    btd?.OnReadyBattle();
                }
            }
        }

        protected void ClearAllTeam()
        {
            // Camps release their teams first, then every team collection and cached team
            // reference is reset; ShapeTeamList goes back to null so RefreshShapeSkill rebuilds it
            // for the next teams.
            this.ClearCampTeam();
            this.BattleCamps.Clear();
            this.BattleCampDict.Clear();
            this.BattleTeams.Clear();
            this.BattleTeamDict.Clear();
            this.BattleTeamSideDict.Clear();
            this.ShapeTeamList = null;
            this.PlayerTeam = null;
            this.EnemyTeam = null;
        }

        public SubUnit GetUnit(long id, bool assert = true)
        {
            // Ids of 0 or below are not looked up and give null; assert is passed on to
            // BattleUnit.Get.
            if (id > 0 && this.BattleUnit != null)
            {
                return this.BattleUnit.Get(id, assert);
            }
            return null;
        }

        public virtual int GetFirstEnemy()
        {
            // The base battlefield reports 0; subclasses override.
            return 0;
        }

        /// <summary>
        /// 创建基地
        /// </summary>
        protected virtual void CreateCastles()
        {
            // One castle per team in BattleTeams order; teams without castle data are skipped
            // inside CreateCastle.
            for (int i = 0; i < this.BattleTeams.Count; i++)
            {
                long team = this.BattleTeams[i];
                TeamData teamData;
                if (this.BattleTeamDict.TryGetValue(team, out teamData))
                {
                    this.CreateCastle(teamData);
                }
            }
        }
        /// <summary>
        /// 创建队基地
        /// </summary>
        /// <param name="teamData"></param>
        protected virtual void CreateCastle(TeamData teamData)
        {
            UnitData unitData = teamData?.Castle;
            if (unitData == null)
            {
                return;
            }
            // Direction is set on the data before UnitFactory builds the unit, so the unit is
            // created facing the right way.
            unitData.Direct = this.GetCastleDirect(teamData);
            Vector3 sitePos = this.GetCastlePos(teamData);
            UnitFactory.Create<SubUnit>(this, unitData, UnitType.Castle, sitePos);
        }
        /// <summary>
        /// 获取基地
        /// </summary>
        /// <returns></returns>
        public SubUnit GetCastle(BattleCamp camp)
        {
            // Uses the first team still able to fight, so once the main castle falls this can
            // return the next team's castle.
            return GetFirstTeam(camp)?.Castle?.SubUnit;
        }
        /// <summary>
        /// 获取基地
        /// </summary>
        /// <returns></returns>
        public SubUnit GetCastle(bool isEnemy)
        {
            return GetFirstTeam(isEnemy)?.Castle?.SubUnit;
        }
        /// <summary>
        /// 获取基地
        /// </summary>
        /// <returns></returns>
        public SubUnit GetCastle(BattleCamp camp, int campNo)
        {
            return GetTeam(camp, campNo)?.Castle?.SubUnit;
        }
        /// <summary>
        /// 获取基地
        /// </summary>
        /// <returns></returns>
        public SubUnit GetCastle(bool isEnemy, int campNo)
        {
            return GetTeam(isEnemy, campNo)?.Castle?.SubUnit;
        }
        /// <summary>
        /// 基地朝向(1为向右，-1为向左)
        /// </summary>
        /// <returns></returns>
        public virtual int GetCastleDirect(TeamData teamData)
        {
            // Player castles face right (1), enemy castles left (-1).
            return teamData.IsEnemy ? -1 : 1;
        }
        /// <summary>
        /// 基地位置
        /// </summary>
        /// <returns></returns>
        protected virtual Vector3 GetCastlePos(TeamData teamData)
        {
            // Enemy castles use the map's enemy position and player castles its castle position,
            // both for the current BattleType.
            Vector3 pos;
            if (teamData.IsEnemy)
            {
                pos = SingleComponent<MapComponent>.Instance.GetEnemyPosition(BattleType);
            }
            else
            {
                pos = SingleComponent<MapComponent>.Instance.GetCastlePosition(BattleType);
            }
            return pos;
        }

        /// <summary>
        /// Walks every spawn group in levelDict and returns the total enemy HP of the level, also
        /// giving its spawn time in totalTime. Within a group the latest spawn time of any unit is
        /// kept in createT, and totalTime adds one such value per group. The random stream is
        /// seeded from the chapter and level, so the same level yields the same timings; randomTime
        /// keeps the chosen offsets per config for the caller.
        /// </summary>
        protected virtual long LoadLevel(int extMonsterLv, Dictionary<int, List<LevelDetailConfig>> levelDict, Dictionary<LevelDetailConfig, IntArray> randomTime, out Fix64 totalTime)
        {
            totalTime = 0;
            long floorHp = 0;
            // With the fallback below, random offsets are multiples of 200.
            int rangeOffset = 41; // 8200 / 200
            RandomX rh1 = new RandomX(SingleComponent<LevelHelper>.Instance.GetLevelKey(BattleInfo.Chapter, BattleInfo.Level));
            foreach (var item in levelDict.Values)
            {
                Fix64 createT = 0;
                for (int i = 0; i < item.Count; i++)
                {
                    var conf = item[i];
                    long createId = -1;
                    int createCount = 0;
                    for (int j = 0; j < conf.Num; j++)
                    {
                        long hp = 0;
                        // Team entries build a whole enemy team from its config; floorHp is set to
                        // that castle's HP, not added.
                        if (conf.IsTeam)
                        {
                            floorHp = this.CreateTeamByConfig(TeamConfigCategory.Instance.Get(conf.UnitID), conf.Level);
                        }
                        else
                        {
                            Fix64 timeThis = 0;
                            // Random offsets apply only to configs with at most one delay and
                            // BirthType 0. The first unit of a config gets offset 0; later ones
                            // use a random value below RandomLength passed through
                            // FixHelper.MicroSec, or without RandomLength rh1.Next(1, 41) * 200.
                            // Offsets are stored per config and divided by 1000, so 2400 becomes
                            // 2.4.
                            if (conf.Delay.Length <= 1 && conf.BirthType == 0)
                            {
                                if (!randomTime.ContainsKey(conf))
                                {
                                    randomTime[conf] = IntArray.Create(conf.Num);
                                }
                                int r = 0;
                                if (j == 0)
                                {
                                    r = 0;
                                }
                                else if (conf.RandomLength > 0)
                                {
                                    r = FixHelper.MicroSec(rh1.Next(0, conf.RandomLength));
                                }
                                else
                                {
                                    r = rh1.Next(1, rangeOffset) * 200;
                                }

                                randomTime[conf].Add(r);
                                timeThis = Fix64.New(randomTime[conf][j]) / 1000;
                            }
                            // Delays cycle through the Delay array by unit index. Example: Delay
                            // [1, 3] and Num 3 → delays 1, 3, 1 for units 0, 1, 2.
                            if (conf.Delay.Length > 0)
                            {
                                timeThis += conf.Delay[j % conf.Delay.Length];
                            }
                            // Keeps the latest time in this group, which is what totalTime adds.
                            if (createT < timeThis)
                            {
                                createT = timeThis;
                            }

                            this.DamageCount.SaveShowLv(conf.UnitID, conf.ShowLv);
                            // Unit data is only built for BattleKind None; other kinds add no HP
                            // for these units here.
                            if (this.BattleKind == BattleKind.None)
                            {
                                int unitLevel = conf.Level + extMonsterLv;
                                bool isPreload = IsPreLoadUnit(conf.UnitID);
                                // After the first non-preloaded unit of a config is built, the
                                // others reuse its HP instead of building again. The ID generator
                                // is still advanced by the number of ids the first build took, so
                                // ids handed out later match what building every unit would have
                                // produced.
                                if (!isPreload && createId >= 0)
                                {
                                    for (int i2 = 0; i2 < createCount; i2++)
                                    {
                                        this.IDGenerater.Get();
                                    }
                                    hp = createId;
                                    floorHp += hp;
                                    continue;
                                }

                                // Recorded so the ids consumed by CreateEnemyUnitData can be
                                // counted below.
                                long startId = this.IDGenerater.Current;

                                BattleUnitData unitData = this.BattleUnit.CreateEnemyUnitData(conf.UnitID, unitLevel);

                                if (unitData != null)
                                {
                                    // Special values from the config's Other data are applied
                                    // before the HP is read, so they count toward it.
                                    unitData.SetSpecialValue(conf.Other, true);
                                    hp = unitData.Hp;

                                    // Preloaded units (see IsPreLoadUnit) are placed now in the
                                    // middle row of their site with the configured X offset; a
                                    // boss becomes Boss, and the unit is announced and stored as
                                    // BossUnit. Any other unit is only measured: its HP and id
                                    // count are kept and its data is disposed.
                                    if (isPreload)
                                    {
                                        // Integer division: a max row of 5 gives row 2.
                                        int row = SingleComponent<MapComponent>.Instance.GetMaxRow(unitData.Site) / 2;
                                        Fix64 offestX = conf.Other.QueryFix64("BirthOffsetX");
                                        SubUnit enemy = this.BattleUnit.LoadEnemy(row, unitData, LevelBirthDirect.None, offestX);
                                        if (enemy.IsBoss)
                                        {
                                            this.Boss = enemy;
                                        }

                                        this.MsgManager.Publish<int, int>("MonsterAppear", unitData.UnitId, unitLevel);
                                        this.BattleInfo.Other.Set("BossUnit", enemy);
                                    }
                                    else
                                    {
                                        createId = hp;
                                        createCount = (int)(this.IDGenerater.Current - startId);
                                        unitData.Dispose();
                                    }
                                }

                                floorHp += hp;
                            }
                        }
                    }
                }

                totalTime += createT;
            }
            return floorHp;
        }

        protected virtual bool IsPreLoadUnit(int unitId)
        {
            UnitConfig unitConfig = UnitConfigCategory.Instance.Get(unitId);
            // Preloading applies to AbyssTotems units and to any unit whose config has a non-empty
            // Motion_Appear entry.
            return unitConfig.UnitRace == UnitRace.AbyssTotems ||
                !string.IsNullOrEmpty(unitConfig.Other.QueryString("Motion_Appear"));
        }

        protected virtual int GetRow(RandomX randomHelper, int index, LevelDetailConfig config)
        {
            int row;
            // Order of choice: an explicit BirthPos for this index; row 0 for a lone unit on site
            // 2; the middle row for any other lone unit; otherwise a random row from 0 up to the
            // site's max row. Example: max row 6, Num 1, no BirthPos → row 3.
            if (config.BirthPos.Length > index)
            {
                row = config.BirthPos[index];
            }
            else if (config.Site == 2 && config.Num == 1)
            {
                row = 0;
            }
            else
            {
                int maxRow = SingleComponent<MapComponent>.Instance.GetMaxRow(config.Site);
                if (config.Num == 1)
                {
                    row = maxRow / 2;
                }
                else
                {
                    // 如果是自由列, 那么就随机
                    row = randomHelper.Next(0, maxRow);
                }
            }
            return row;
        }

        protected virtual ulong BattleLoadSort(BattleLoadInfo info)
        {
            var ret = 0ul;
            // Combines the load order fields into one key; Time is written at the highest offset,
            // so it weighs most when keys are compared.
            SortHelper.SetSortValueBits(ref ret, 0, 10, info.Index);
            SortHelper.SetSortValueBits(ref ret, 10, 20, info.DetailIndex);
            SortHelper.SetSortValueBits(ref ret, 20, 51, info.Time);
            return ret;
        }

        public virtual int GetPriorityTeamNo(LevelBirthDirect direct)
        {
            // Left and MiddleRight map to team slot 2, Right and MiddleLeft to slot 1, and any
            // other direction to 0.
            switch (direct)
            {
                case LevelBirthDirect.Left:
                case LevelBirthDirect.MiddleRight:
                    return 2;
                case LevelBirthDirect.Right:
                case LevelBirthDirect.MiddleLeft:
                    return 1;
                default:
                    return 0;
            }
        }

        protected void RefreshTeamCache()
        {
            this.RefreshTeamCache(BattleCamp.Player);
            this.RefreshTeamCache(BattleCamp.Enemy);
        }
        private void RefreshTeamCache(BattleCamp camp)
        {
            // Cache keys are "teamcache" or "eteamcache" for the main team and the same key with
            // the slot number appended for slots 2 and up. Example: three player teams →
            // teamcache, teamcache2, teamcache3.
            var key = camp == BattleCamp.Player ? "teamcache" : "eteamcache";
            int campCount = this.GetCampTeamCount(camp);

            var cacheData = FillLogDb.QueryData(key);
            // The first key is always offered; null or empty entries are ignored inside
            // OnRefreshTeamCache.
            this.OnRefreshTeamCache(cacheData, camp);
            if (campCount > 1)
            {
                for (int i = 2; i <= campCount; i++)
                {
                    var cacheData2 = FillLogDb.QueryData(key + i);
                    this.OnRefreshTeamCache(cacheData2, camp);
                }
            }
        }

        protected virtual void OnRefreshTeamCache(DData data, BattleCamp battleCamp)
        {
            if (data == null || data.Count <= 0)
            {
                return;
            }

            // The team is found by the entry's own campNo (default 1), not by the key it was
            // stored under.
            int campNo = Math.Max(1, data.QueryInt("campNo"));
            TeamData teamData = this.GetTeam(battleCamp, campNo);
            if (teamData == null)
            {
                return;
            }

            bool isEnemy = battleCamp == BattleCamp.Enemy;
            // inGame gates the HP bar redraw and the reinforcement restore; whether HP itself is
            // written is decided in OnRefreshTeamUnitCache.
            bool inGame = this.State == BattleState.Fighting;

            // Heroes are matched to entries by GetCacheUnitKey; heroes without a live unit or
            // without an entry are left as they are. The returned list is disposed after use.
            var heros = teamData.GetBattleHeros(true);
            if (heros != null)
            {
                bool isDie = false;
                for (int i = 0; i < heros.Count; i++)
                {
                    SubUnit unit = this.GetUnit(heros[i]);
                    if (unit == null)
                    {
                        continue;
                    }
                    DData unitData = data.QueryData(this.GetCacheUnitKey(unit.UnitData));
                    if (unitData != null && unitData.Count > 0)
                    {
                        isDie |= this.OnRefreshTeamUnitCache(unit, unitData);
                    }
                }
                heros.Dispose();

                // 援军
                var arm = teamData.GetUnitBySlot(304);
                if (arm?.SubUnit != null)
                {
                    SubUnit unit = arm?.SubUnit;
                    DData unitData = data.QueryData(this.GetCacheUnitKey(unit.UnitData));
                    if (unitData != null && unitData.Count > 0)
                    {
                        isDie |= this.OnRefreshTeamUnitCache(unit, unitData);
                    }
                }
                // fix 之前死亡的单位，hp发生变化，这里要刷新下血条
                if (isDie && inGame)
                {
                    // isDie is true once any unit had its HP written, so the team's HP bar is
                    // rebuilt with isInit.
                    this.RefreshTeamHp(teamData, isInit: true);
                }
            }

            // 形态技能
            DData shapeData = data.QueryData("ShapeSkillRecord");
            // Shape and engram forge caches go to the skill component of the team's castle when
            // present; empty entries are skipped.
            if (shapeData != null && shapeData.Count > 0)
            {
                teamData.Castle?.SubUnit?.SkillComponent?.SetShapeSkillCache(shapeData);
                BattleInfo.AddLog($"读取形态技能缓存: {shapeData}", isEnemy, isConsole: false);
            }
            // 刻印技能
            DData forgeData = data.QueryData("EngramForgeSkillRecord");
            if (forgeData != null && forgeData.Count > 0)
            {
                teamData.Castle?.SubUnit?.SkillComponent?.SetEngramForgeSkillCache(forgeData);
                BattleInfo.AddLog($"读取刻印技能缓存: {forgeData}", isEnemy, isConsole: false);
            }

            // 友军缓存
            if (inGame)
            {
                // Reinforcements are restored only while fighting.
                this.OnRefreshReinforcements(teamData, data);
            }
        }

        /// <summary>
        /// 援军缓存
        /// </summary>
        protected void OnRefreshReinforcements(TeamData teamData, DData data)
        {
            // Slot 501 holds the friend unit; nothing happens if the team has no unit data there
            // or the cache has no entry for it.
            int friendSlot = 501;
            UnitData unitData = teamData.GetUnitBySlot(friendSlot);
            if (unitData == null)
            {
                return;
            }
            // 没有缓存之前就没激活，这里更新不了单位
            var unitData2 = data.QueryData(this.GetCacheUnitKey(unitData));
            if (unitData2 == null)
            {
                return;
            }

            // The friend's cache entry holds the slot it fills; if that slot has no unit or its
            // unit is dead, a reinforcement is started for it as a coroutine that is not awaited.
            // The call goes through BattleTeamData, so the team must be one.
            int mSlot = unitData2.QueryInt("Slot");
            var mTheirSlot = teamData.GetUnitBySlot(mSlot);
            SubUnit frinedSub = mTheirSlot?.SubUnit;
            if (frinedSub == null || frinedSub.IsDie)
            {
                (teamData as BattleTeamData).TryReinforcements(mSlot, frinedSub, true).Coroutine();
            }
        }

        /// <summary>
        /// 缓存部分状态
        /// </summary>
        /// <param name="unit"></param>
        public virtual void RefreshUnitCache(SubUnit unit)
        {
            if (unit == null)
            {
                return;
            }

            // Restores one unit outside the ready step: the key gets the slot number when the
            // team's campNo is above 1, matching RefreshTeamCache. Example: an enemy unit in team
            // 2 reads eteamcache2.
            bool isEnemy = unit.IsEnemy;
            var key = isEnemy ? "eteamcache" : "teamcache";
            int campNo = unit.TeamData.Data.QueryInt("campNo");
            if (campNo > 1)
            {
                key += campNo.ToString();
            }

            var cacheData = FillLogDb.QueryData(key);
            if (cacheData == null || cacheData.Count <= 0)
            {
                return;
            }

            var isDie = false;
            DData unitData = cacheData.QueryData(this.GetCacheUnitKey(unit.UnitData));
            if (unitData != null && unitData.Count > 0)
            {
                // isRefresh is true, so HP and cooldowns are applied whatever the state.
                isDie = this.OnRefreshTeamUnitCache(unit, unitData, true);
            }
            // The HP bar is redrawn by value only while fighting.
            if (isDie && this.State == BattleState.Fighting)
            {
                this.RefreshTeamHp(unit.TeamData);
            }
        }
        /// <summary>
        /// 记录一个单位缓存
        /// </summary>
        protected virtual bool OnRefreshTeamUnitCache(SubUnit unit, DData data, bool isRefresh = false)
        {
            bool isDie = false;
            // The per-unit log buffer is cleared, filled by the steps below and written once at
            // the end under the unit's name.
            this.BattleInfo.BLog_Clear();
            // 死亡不能复活 或者 战斗开始初始化 才检查死亡
            if (isRefresh || this.State == BattleState.Ready)
            {
                // HP comes from the cache only when refreshing or at the Ready step; a team cache
                // load while fighting leaves HP alone. The value is resolved by QueryTeamCacheHp.
                if (data.ContainsKey("Hp"))
                {
                    int hp = QueryTeamCacheHp(unit, data);
                    // When refreshing to 0 HP, CantRelive is raised around FixHp and lowered right
                    // after, so the flag only covers this one HP change.
                    if (isRefresh && hp == 0)
                    {
                        // 检查在刷新缓存血量时不让死亡及死亡回调
                        unit.BattleData?.SetBoolean("CantRelive", true);
                    }
                    unit.LifeComponent?.FixHp(hp, false, false, true);
                    if (isRefresh && hp == 0)
                    {
                        unit.BattleData?.SetBoolean("CantRelive", false);
                    }
                    // Reported as true whenever HP was written, dead or not; callers use it to
                    // redraw HP bars.
                    isDie = true;
                    this.BattleInfo.BLog_Add($" 固定血量|{hp}");
                }
            }
            // 战斗中才记录
            if (isRefresh || this.State == BattleState.Fighting)
            {
                // Cooldown progress is restored only when refreshing or fighting. SkillP is the
                // percent MainSkill.GetPercent gave at save time.
                if (data.ContainsKey("SkillP"))
                {
                    int skillP = data.QueryInt("SkillP");
                    unit.SkillComponent?.MainSkill?.ResetTimePercent(skillP);
                    this.BattleInfo.BLog_Add($" 技能冷却|{skillP}%");
                }

                // The holy item cooldown is restored only if the unit has a holy item level other
                // than -1, its holy cooldown is not 0 and the saved percent is not -1.
                if (data.ContainsKey("HolyP") && unit.TeamData.GetHolyItemLevel(unit.UnitId) != -1)
                {
                    int holyCoolTime = unit.SkillComponent?.GetHolyCoolTime().int_value ?? 0;
                    int holyP = data.QueryInt("HolyP");
                    if (holyCoolTime != 0 && holyP != -1)
                    {
                        unit.SkillComponent?.HolyItemSkill?.ResetTimePercent(holyP);
                        this.BattleInfo.BLog_Add($" 圣物技能冷却|{holyP}%");
                    }
                }
            }
            this.BattleInfo.AddBLog($"{unit.GetName()} 缓存: ");
            return isDie;
        }

        protected virtual int QueryTeamCacheHp(SubUnit unit, DData data)
        {
            // Negative saved HP counts as 0. The unit's max HP is used, else the saved MaxHp; with
            // neither, the saved HP is returned unclamped. A zero HP is rebuilt from a positive
            // HpP, at least 1, and the result never exceeds max. Example: Hp 0, max 1000, HpP 0.25
            // → 250; Hp 1500, max 1200 → 1200; Hp 0 and HpP 0 → 0.
            int hp = data.QueryInt("Hp");
            if (hp < 0)
            {
                hp = 0;
            }
            int maxHp = Math.Max(0, unit?.MaxHp ?? 0);
            if (maxHp <= 0)
            {
                maxHp = data.QueryInt("MaxHp");
            }
            if (maxHp <= 0)
            {
                return hp;
            }
            if (hp <= 0)
            {
                Fix64 hpP = data.QueryFix64("HpP");
                if (hpP > 0)
                {
                    hp = (maxHp * hpP).int_value;
                    if (hp <= 0)
                    {
                        hp = 1;
                    }
                }
            }
            if (hp > maxHp)
            {
                hp = maxHp;
            }
            return hp;
        }
        /// <summary>
        /// 获取战场缓存
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public virtual DData GetTeamCache(bool isFoe)
        {
            // Shorthand for the main team (slot 1) of the enemy or player camp.
            var battleCamp = isFoe ? BattleCamp.Enemy : BattleCamp.Player;
            return this.GetTeamCache(battleCamp, 1);
        }
        /// <summary>
        /// 获取战场缓存
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public virtual DData GetTeamCache(BattleCamp battleCamp, int campNo)
        {
            // Returns null when the camp has no team in that slot; otherwise a new DData keyed by
            // GetCacheUnitKey, in the layout OnRefreshTeamCache reads.
            TeamData team = this.GetTeam(battleCamp, campNo);
            if (team == null)
            {
                return null;
            }

            DData data = new DData();

            bool isEnemy = battleCamp == BattleCamp.Enemy;
            // Units come from the damage counter's list for that side and are kept only if they
            // belong to this team; a null unit fails the team check and is skipped.
            List<long> units = this.DamageCount?.GetUnitList(isEnemy);
            if (units != null && units.Count > 0)
            {
                // 记录英雄缓存
                for (int i = 0; i < units.Count; i++)
                {
                    SubUnit unit = this.GetUnit(units[i], false);
                    if (team != unit?.TeamData)
                    {
                        continue;
                    }
                    DData unitData = this.GetTeamUnitCache(unit);
                    if (unitData != null)
                    {
                        string uKey = this.GetCacheUnitKey(unit.UnitData);
                        data.Add(uKey, unitData);
                    }
                }
            }

            // 援军
            int slot = 501;
            // The value stored for slot 501 in the team's other data is written as "Slot", which
            // OnRefreshReinforcements reads back as the slot to refill. An entry already present
            // under the same key is kept.
            int friendId = team.OtherData?.QueryInt(SingleComponent<BattleValueComponent>.Instance.Int2Str(slot)) ?? 0;
            if (friendId > 0)
            {
                UnitData unitData = team.GetUnitBySlot(slot);
                if (unitData != null)
                {
                    // 这里友军数据不需要，直接改死用
                    DData battleData = new DData("Slot", friendId);
                    string uKey = this.GetCacheUnitKey(unitData);
                    if (!data.ContainsKey(uKey))
                    {
                        data.Add(uKey, battleData);
                    }
                }
            }

            // 小怪
            var castle = team.GetUnitBySlot(304);
            // The slot 304 unit gets a normal unit entry when it has a SubUnit.
            if (castle?.SubUnit != null)
            {
                SubUnit sub = castle.SubUnit;
                DData unitData = this.GetTeamUnitCache(sub);
                if (unitData != null)
                {
                    string uKey = this.GetCacheUnitKey(sub.UnitData);
                    data.Add(uKey, unitData);
                }
            }
            // 形态技能
            var shapeData = team.Castle?.SubUnit?.SkillComponent?.GetShapeSkillCache();
            // Shape and engram forge caches are stored only when non-empty.
            if (shapeData != null && shapeData.Count > 0)
            {
                data.Set("ShapeSkillRecord", shapeData);
            }
            // 刻印技能
            var forgeData = team.Castle?.SubUnit?.SkillComponent?.GetEngramForgeSkillCache();
            if (forgeData != null && forgeData.Count > 0)
            {
                data.Set("EngramForgeSkillRecord", forgeData);
            }
            return data;
        }
        /// <summary>
        /// 获取单位缓存
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected virtual DData GetTeamUnitCache(SubUnit unit)
        {
            if (unit == null)
            {
                return null;
            }

            var data = new DData();

            // HP is clamped to 0..max (no upper clamp when max is 0) and saved with its ratio; HpP
            // stays 0 when either value is 0. Example: Hp 750, max 1000 → Hp 750, HpP 0.75, MaxHp
            // 1000.
            int maxHp = Math.Max(0, unit.MaxHp);
            int hp = unit.Hp;
            if (hp < 0)
            {
                hp = 0;
            }
            if (maxHp > 0 && hp > maxHp)
            {
                hp = maxHp;
            }
            Fix64 pHp = 0;
            if (maxHp > 0 && hp > 0)
            {
                pHp = Fix64.New(hp) / maxHp;
            }

            data.SetInt("Hp", hp);
            data.SetFix64("HpP", pHp);
            data.SetInt("MaxHp", maxHp);
            // Reinforcement units also save their slot.
            if (unit.UnitData.IsReinforcements)
            {
                data.SetInt("Slot", unit.UnitData.Slot);
            }

            // -1 means the skill is absent; such percents are not saved, so the restore leaves
            // that cooldown as it is.
            int skillP = unit.SkillComponent?.MainSkill?.GetPercent() ?? -1;
            int holyP = unit.SkillComponent?.HolyItemSkill?.GetPercent() ?? -1;
            if (skillP >= 0)
            {
                data.SetInt("SkillP", skillP);
            }
            if (holyP >= 0)
            {
                data.SetInt("HolyP", holyP);
            }
            return data;
        }
        protected virtual string GetCacheUnitKey(UnitData unitData)
        {
            // Units are keyed by UnitId as text, so entries follow the unit type rather than the
            // instance.
            return SingleComponent<BattleValueComponent>.Instance.Int2Str(unitData.UnitId);
        }

        #region  攻击掠夺
        /// <summary>
        /// 设置对面最大血量
        /// </summary>
        /// <param name="value"></param>
        public void SetEnemyMaxHp(long value)
        {
            BattleTeamData enemyTeam = this.EnemyTeam;
            // Max HP and cost HP only apply to a non-castle enemy main team; with a castle team or
            // no enemy team the setters do nothing and the getters return 0.
            if (enemyTeam == null || enemyTeam.IsCastle)
            {
                return;
            }
            enemyTeam.BattleMaxHp = value;
        }
        /// <summary>
        /// 增加对面最大血量
        /// </summary>
        /// <param name="data"></param>
        public void AddEnemyMaxHp(long value)
        {
            BattleTeamData enemyTeam = this.EnemyTeam;
            if (enemyTeam == null || enemyTeam.IsCastle)
            {
                return;
            }
            enemyTeam.BattleMaxHp += value;
        }
        /// <summary>
        /// 获取对面最大血量
        /// </summary>
        /// <returns></returns>
        public long GetEnemyMaxHp()
        {
            BattleTeamData enemyTeam = this.EnemyTeam;
            if (enemyTeam == null || enemyTeam.IsCastle)
            {
                return 0;
            }
            return enemyTeam.BattleMaxHp;
        }
        /// <summary>
        /// 尝试触发强制死亡的救援
        /// </summary>
        /// <returns></returns>
        public virtual bool TryRefillOnForceDead(SubUnit unit)
        {
            // The base battlefield never refills.
            return false;
        }

        /// <summary>
        /// 获取UI显示的血量
        /// </summary>
        public virtual (long hp, long maxHp) GetShowHp(SubUnit unit)
        {
            // A null unit shows (0, 0); otherwise its current HP and max HP.
            if (unit == null)
            {
                return (0, 0);
            }
            return (unit.Hp, unit.MaxHp);
        }

        #endregion

        #region 攻击掠夺

        /// <summary>
        /// 设置对面同耗
        /// </summary>
        /// <param name="value"></param>
        public void SetEnemyCostHp(long value)
        {
            // Same castle rule as the max HP methods.
            BattleTeamData enemyTeam = this.EnemyTeam;
            if (enemyTeam == null || enemyTeam.IsCastle)
            {
                return;
            }
            enemyTeam.BattleCostHp = value;
        }
        /// <summary>
        /// 获取对面同耗
        /// </summary>
        /// <returns></returns>
        public long GetEnemyCostHp()
        {
            BattleTeamData enemyTeam = this.EnemyTeam;
            if (enemyTeam == null || enemyTeam.IsCastle)
            {
                return 0;
            }
            return enemyTeam.BattleCostHp;
        }
        #endregion

        /// <summary>
        /// 刷新形态技能
        /// </summary>
        private void RefreshShapeSkill()
        {
            // The order is built once from BattleTeams and then kept; teams created later are not
            // added until ClearAllTeam resets the list to null.
            if (this.ShapeTeamList == null)
            {
                this.ShapeTeamList = new List<long>();
                this.ShapeTeamList.AddRange(this.BattleTeams);
                SortHelper.SortQ(ShapeTeamList, ShapeTeamSort, true);
            }

            // 构造和先知战斗不处理
            if (BattleTime == 0 && BattleType < BattleType.ConstructTest)
            {
                return;
            }

            for (int i = 0; i < ShapeTeamList.Count; i++)
            {
                // Checked for each team so that no further skills are checked once the battle is
                // over.
                if (IsOver)
                {
                    return;
                }
                if (BattleTeamDict.TryGetValue(this.ShapeTeamList[i], out TeamData data))
                {
                    // Only castle teams with a skill component take part. Shape skill times are
                    // refreshed, then checked; engram forge skills follow the same two steps
                    // except in Explore battles.
                    if (data == null || !data.IsCastle)
                    {
                        continue;
                    }

                    var skillCmp = data.Castle?.SubUnit?.SkillComponent;
                    if (skillCmp == null)
                    {
                        continue;
                    }
                    skillCmp.RefreshShapeSkillTime();
                    skillCmp.CheckShapeSkill(true);

                    if (BattleType != BattleType.Explore)
                    {
                        skillCmp.RefreshEngramForgeSkillTime();
                        skillCmp.CheckEngramForgeSkill(true);
                    }
                }
            }
        }

        protected virtual ulong ShapeTeamSort(long teamId)
        {
            // Unknown or non-castle teams get 0. Shape level sits in bits 25-34 and power in bits
            // 0-24, so shape level decides the order and power breaks ties.
            if (!BattleTeamDict.TryGetValue(teamId, out var fighter))
            {
                return 0;
            }
            var team = fighter as BattleTeamData;
            if (team == null || !team.IsCastle)
            {
                return 0;
            }
            ulong sortValue = 0;
            SortHelper.SetSortValueBits(ref sortValue, 0, 25, MathUtil.ShortLong(fighter.TotalPower));
            SortHelper.SetSortValueBits(ref sortValue, 25, 10, team.GetShapeLevel());
            return sortValue;
        }

        /// <summary>
        /// 势力压制
        /// </summary>
        protected virtual void CampPowerSuppress()
        {
            // Both powers come from the camps; the bonus only applies when each is at least
            // 50,000.
            long power = this.GetFightCamp(BattleCamp.Player)
                .GetPower();
            long ePower = this.GetFightCamp(BattleCamp.Enemy)
                .GetPower();
            // 差值
            var subP = power - ePower;
            if (power > 0 && power >= 5_0000 && ePower >= 5_0000)
            {
                // finalD is the gap as a fraction of the player power, times 10 then divided by
                // 100. Example: power 100,000 and enemy 60,000 → gap 0.4 → finalD 0.04 → final
                // 0.04 / 50.04 ≈ 0.0008, so the stronger camp gets FinalDamagePlus ≈ 1.0008. Equal
                // power gives 0 and no change.
                Fix64 finalD = Fix64.New(1f * Mathf.Abs(subP) / power / 0.1f / 100);
                // (势力差距/己方势力/10)*0.01
                // 40% 时 finall = 0.04
                // T = (x/(50+x))
                Fix64 final = finalD / (50 + finalD);
                if (final != 0)
                {
                    final = 1 + final;
                    // A gap of 0 or more favours the player, so the sign of subP picks the camp;
                    // the value is written as the CampPowerSuppress group of every team in it.
                    var campP = subP >= 0 ? BattleCamp.Player : BattleCamp.Enemy;
                    this.RefreshCampAttrGroup(campP, (long)AttribGroupType.CampPowerSuppress, "FinalDamagePlus", final);
                }
            }
        }
        /// <summary>
        /// 刷新队伍属性
        /// </summary>
        public void RefreshCampAttr(BattleCamp battleCamp, string key, Fix64 value, long attribType)
        {
            // Applies the attribute to each team's BattleData through GlobalAttrHelper under the
            // given attribute type; null teams are skipped.
            List<TeamData> camps = this.GetCampTeams(battleCamp);
            if (camps == null)
            {
                return;
            }
            for (int i = 0; i < camps.Count; i++)
            {
                TeamData team = camps[i];
                if (team != null)
                {
                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, key, value, attribType);
                }
            }
        }
        /// <summary>
        /// 刷新队伍里所有人属性
        /// </summary>
        public void RefreshCampUnitAttr(BattleCamp battleCamp, string key, Fix64 value, long attribType)
        {
            List<TeamData> camps = this.GetCampTeams(battleCamp);
            if (camps == null)
            {
                return;
            }
            for (int i = 0; i < camps.Count; i++)
            {
                TeamData team = camps[i];
                if (team != null)
                {
                    // Same, applied to every unit data of each team rather than the team.
                    List<UnitData> unitDatas = team.GetUnitDatas();
                    if (unitDatas != null)
                    {
                        for (int j = 0; j < unitDatas.Count; j++)
                        {
                            SingleComponent<GlobalAttrHelper>.Instance.Invoke(unitDatas[j].BattleData, key, value, attribType);
                        }
                    }
                }
            }
        }

        public void RefreshCampBasePlus(BattleCamp battleCamp, Fix64 value, long attribType)
        {
            List<TeamData> camps = this.GetCampTeams(battleCamp);
            if (camps == null)
            {
                return;
            }
            for (int i = 0; i < camps.Count; i++)
            {
                TeamData team = camps[i];
                if (team != null)
                {
                    // Adds the base bonus to each team's BattleData under the attribute type.
                    SingleComponent<GlobalAttrHelper>.Instance.BasePlus(team.BattleData, value, attribType);
                }
            }
        }
        /// <summary>
        /// 刷新队伍的属性组
        /// </summary>
        /// <param name="battleCamp"></param>
        /// <param name="type"></param>
        /// <param name="attr"></param>
        /// <param name="value"></param>
        public void RefreshCampAttrGroup(BattleCamp battleCamp, long type, string attr, Fix64 value)
        {
            List<TeamData> camps = this.GetCampTeams(battleCamp);
            if (camps == null)
            {
                return;
            }
            for (int i = 0; i < camps.Count; i++)
            {
                TeamData team = camps[i];
                if (team != null)
                {
                    // Refreshes the named attribute of the given group on each team;
                    // ClearCampAttrGroup removes the whole group.
                    team.Groups.Refresh(type, attr, value);
                }
            }
        }
        /// <summary>
        /// 清理队伍的属性组
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <param name="attribType"></param>
        public void ClearCampAttrGroup(BattleCamp battleCamp, long attribType)
        {
            List<TeamData> camps = this.GetCampTeams(battleCamp);
            if (camps == null)
            {
                return;
            }
            for (int i = 0; i < camps.Count; i++)
            {
                TeamData team = camps[i];
                if (team != null)
                {
                    team.Groups.Clear(attribType);
                }
            }
        }
        /// <summary>
        /// 全局buff
        /// </summary>
        /// <param name="battleCamp"></param>
        /// <param name="value"></param>
        /// <param name="isTemp"></param>
        /// <param name="buffId"></param>
        public void AddCampBuff(BattleCamp battleCamp, Fix64 value, bool isTemp, int buffId)
        {
            List<TeamData> camps = this.GetCampTeams(battleCamp);
            if (camps == null)
            {
                return;
            }
            for (int i = 0; i < camps.Count; i++)
            {
                TeamData team = camps[i];
                if (team != null)
                {
                    // Same camp walk, adding the buff to each team's BattleData.
                    SingleComponent<GlobalAttrHelper>.Instance.AddAllBuff(team.BattleData, value, isTemp, buffId);
                }
            }
        }

        /// <summary>
        /// 战场类型
        /// </summary>
        public virtual BattleType BattleType
        {
            get
            {
                // Comes from TempBattleType unless a subclass overrides the property; map
                // positions and many checks go through it.
                return this.TempBattleType;
            }
        }
        /// <summary>
        /// 队伍类型
        /// </summary>
        public virtual TeamType TeamType => TeamType.None;
        /// <summary>
        /// 关卡类型
        /// </summary>
        public virtual LevelType LevelType => LevelType.Other;

        /// <summary>
        /// 自动部署己方信息
        /// </summary>
        public virtual bool AutoPlayerTeam => true;
        /// <summary>
        /// 切线条出场
        /// </summary>
        public virtual bool IsMoveEnter => false;
        /// <summary>
        /// 基地是否会移动
        /// </summary>
        public virtual bool IsCastleMove => false;

        /// <summary>
        /// 关闭战术设置
        /// </summary>
        public virtual bool CloseTacticsSet => false;

        /// <summary>
        /// 锁定技能动作时间
        /// </summary>
        public virtual bool LockSkillAnim => false;

        /// <summary>
        /// 退出时跳转
        /// </summary>
        public virtual bool ExitJump => false;
        /// <summary>
        /// 战斗中可跳过log
        /// </summary>
        public virtual bool EnableLog => true;

        /// <summary>
        /// 永远胜利
        /// </summary>
        public virtual bool AlwaysWin => false;
        /// <summary>
        /// 玩家战斗
        /// </summary>
        /// <returns></returns>
        public virtual bool IsPvP => MapComponent.IsPlayerBattle(this.BattleType);
        /// <summary>
        /// 提供自定义继续功能
        /// 继续战斗时，启用OnCustomContinue方法
        /// </summary>
        public virtual bool EnableCustomContinue => MapComponent.IsPlayerBattle(this.BattleType);

        /// <summary>
        /// 开启调试功能
        /// </summary>
        public virtual bool OpenDebug => this.BattleType != BattleType.None;

        /// <summary>
        /// 玩家战
        /// </summary>
        /// <returns></returns>
        public virtual bool IsRealPvp => false;
        /// <summary>
        /// 多队伍战斗模式
        /// </summary>
        /// <returns></returns>
        public virtual bool IsMultiple => false;
        /// <summary>
        /// 独立继续作战
        /// </summary>
        public virtual bool IsIndependentContinue => false;

        /// <summary>
        /// 多队伍公用血量
        /// </summary>
        public virtual bool IsMultiTeamDamage => false;

        /// <summary>
        /// 任意一队失败，战斗结束
        /// </summary>
        public virtual bool OverIfAnyFail => false;
        /// <summary>
        /// 战斗前结果
        /// </summary>
        public virtual bool BeforeBattleResult => false;
        /// <summary>
        /// 显示跳过按钮
        /// </summary>
        public virtual bool ShowJump => true;

        /// <summary>
        ///战斗门准备跳到战斗门需要跳转
        /// </summary>
        public virtual bool PreJumpOnReady => false;

        /// <summary>
        ///战斗前跳到战斗门需要跳转
        /// </summary>
        public virtual bool PreJumpBeforeFight => false;
        /// <summary>
        /// 战斗门等待跳跃
        /// </summary>
        public virtual bool IsWaitJump => false;

        /// <summary>
        /// Boss血量
        /// </summary>
        public virtual bool IsBossDamage => false;
        /// <summary>
        /// 战场退出锁定
        /// </summary>
        /// <returns></returns>
        public virtual bool CantExit => false;
        /// <summary>
        /// 是否禁用外源性功能
        /// </summary>
        public virtual bool NoOuterAttrs => false;
        /// <summary>
        /// 不走正常战斗平局处理结果
        /// </summary>
        protected virtual bool IsCustomTimeBalance => false;

        /// <summary>
        /// 是否仅在大地图展示
        /// </summary>
        public virtual bool IgnoreDistance => this.BattleKind != BattleKind.None;

        /// <summary>
        /// 是否主战场
        /// </summary>
        public bool IsMainBattle
        {
            get
            {
                BattleType bt = this.BattleType;
                // Only Normal and Test count as the main battle.
                if (bt == BattleType.Normal || bt == BattleType.Test)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 是否禁用显示渲染
        /// </summary>
        public bool DisableDisplay
        {
            get
            {
                // Logic battles always report display disabled. Client battles follow InSpeedUp in
                // BattleInfo.Other, and without that data display counts as disabled too.
                if (this.IsLogic)
                {
                    return true;
                }
                if (this.BattleInfo?.Other != null)
                {
                    return this.BattleInfo.Other.QueryBoolean("InSpeedUp");
                }
                return true;
            }
        }

        /// <summary>
        /// 是否禁用显示渲染(强)
        /// </summary>
        public bool DisableDisplayEx
        {
            get
            {
                // Same rules, read from InSpeedUpEx.
                if (this.IsLogic)
                {
                    return true;
                }
                if (this.BattleInfo?.Other != null)
                {
                    return this.BattleInfo.Other.QueryBoolean("InSpeedUpEx");
                }
                return true;
            }
        }

        /// <summary>
        /// 处于展示页
        /// </summary>
        public bool InUIView => UIViewScale < 1;
        /// <summary>
        /// 展示页系数
        /// </summary>
        public float UIViewScale
        {
            get
            {
                // Scale 1 is the full battle view; InUIView is true only below 1, which logic
                // battles and battles without BattleInfo.Other never report.
                if (this.IsLogic)
                {
                    return 1;
                }
                if (this.BattleInfo?.Other != null)
                {
                    return this.BattleInfo.Other.QueryFloat("UIViewScale", 1);
                }
                return 1;
            }
        }

        /// <summary>
        /// 是否可战斗中
        /// </summary>
        public bool InBattle => this.State > BattleState.Ready && this.State < BattleState.WinOver;
        /// <summary>
        /// 是否结束
        /// </summary>
        public bool IsOver => this.State >= BattleState.WinOver;
        /// <summary>
        /// 是否结束(包含结束中)
        /// </summary>
        public bool IsOverEx => IsOver || (BattleInfo != null && BattleInfo.FinalState == BattleState.Finish);
        /// <summary>
        /// 是否胜利
        /// </summary>
        public bool IsWin => this.State == BattleState.WinOver;
        /// <summary>
        /// Boss关卡
        /// </summary>
        public virtual bool IsBossLv => false;
        /// <summary>
        /// 是否最后关卡
        /// </summary>
        public virtual bool IsLastLv => false;

        /// <summary>
        /// 转播场
        /// </summary>
        public virtual bool IsReplay => false;
        /// <summary>
        /// 先手,非实时PVP时
        /// </summary>
        public bool IsEnemyFirst { get; protected set; }

        /// <summary>
        /// 战斗状态
        /// </summary>
        public BattleState State { get; private set; }
        /// <summary>
        /// 关卡类型
        /// </summary>
        public BattleKind BattleKind { get; set; }
        /// <summary>
        /// 关卡配置
        /// </summary>
        public LevelConfig LevelConfig { get; protected set; }
        /// <summary>
        /// 进度
        /// </summary>
        public Fix64 Progress { get; protected set; }
        /// <summary>
        /// 当前波次
        /// </summary>
        public int CurWave { get; protected set; }
        /// <summary>
        /// 设置目标预设值
        /// </summary>
        public bool IsGoPower { get; set; }

        /// <summary>
        /// 等待主线加载完成
        /// </summary>
        public bool IsLoadDone { get; private set; }

        /// <summary>
        /// 战斗回调
        /// </summary>
        public Action FinishAction { get; set; }
        /// <summary>
        /// 加载时间比例
        /// </summary>
        public float TimeScale { get; private set; }

        /// <summary>
        /// 战斗记录时间比例
        /// </summary>
        public float RecordTimeScale { get; set; }

        /// <summary>
        /// X偏移
        /// </summary>
        public Fix64 MoveX { get; set; }

        /// <summary>
        /// 减速的引用计数器
        /// </summary>
        public RefCounter SlowRefCounter { get; private set; }

        public void SetChapter(int chapter)
        {
            // Writes straight into BattleInfo, which must exist.
            this.BattleInfo.Chapter = chapter;
        }

        public void SetLevel(int level)
        {
            this.BattleInfo.Level = level;
        }

        public void SetBattleInfo(long uuid, long seed, object args = null)
        {
            // The seed is set before OnConfig so subclass configuration can use it.
            this.BattleId = uuid;
            this.BattleInfo.SetSeed(seed);
            this.OnConfig(args);
        }
        /// <summary>
        /// 刷新敌我先手
        /// </summary>
        protected virtual void RefreshIsEnemyFirst()
        {
            // Reset first, so only real PvP with valid powers can end up enemy first.
            this.IsEnemyFirst = false;
            if (!this.IsRealPvp)
            {
                return;
            }
            long playerPower = this.PlayerTeam.TotalPower;
            long enemyPower = this.EnemyTeam.TotalPower;
            long minPower = Math.Min(playerPower, enemyPower);
            // A zero or negative power on either side is logged and leaves the player first.
            if (minPower <= 0)
            {
                Log.Error($"判断先手时，最小战力为: {minPower}   {playerPower} | {enemyPower}");
                return;
            }

            long maxPercent = 0;
            // maxPercent takes the Percent of the last config whose Power * 10000 is below the
            // weaker side's power; the loop stops at the first threshold that is not, so it relies
            // on configs coming in rising power order. Percent is scaled by 1000 to match p.
            foreach (var conf in BattleFirstConfigCategory.Instance.GetAll())
            {
                if (minPower <= conf.Power * 10000)
                {
                    break;
                }
                maxPercent = (conf.Percent * 1000).int_value;
            }
            // 实际百分比
            long dv = Math.Abs(playerPower - enemyPower);
            // p is the gap relative to the weaker side, scaled by 1000. Example: 120,000 vs
            // 100,000 → gap 20,000 → p 200. With maxPercent 300 the powers count as close and
            // FightRandom picks a side with even odds; above it the stronger side moves first.
            long p = (dv * 1000) / minPower;
            if (p <= maxPercent)
            {
                this.IsEnemyFirst = BattleInfo.FightRandom.Next(2) == 0;
            }
            else
            {
                this.IsEnemyFirst = enemyPower > playerPower;
            }
            this.BattleInfo.AddLog($"{(this.IsEnemyFirst ? "敌方" : "己方")}先手:  己方战力|{playerPower} 敌方战力|{enemyPower} 相近比例|{maxPercent / 1000f}% 当前比例|{p / 1000f}%");
        }
        /// <summary>
        /// 刷新难度Buff
        /// </summary>
        /// <param name="buffConfig"></param>
        protected void RefreshBattleBuff(LevelBuffConfig buffConfig)
        {
            // Nothing happens for a missing or disabled config or one with no buffs.
            if (buffConfig == null || buffConfig.Disable || buffConfig.Buff.Length == 0)
            {
                return;
            }
            TeamData team = EnemyTeam;
            // The enemy team's Difficulty group is cleared first, so each call replaces earlier
            // difficulty values instead of adding to them.
            team.Groups.Clear((long)AttribGroupType.Difficulty);
            for (int i = 0; i < buffConfig.Buff.Length; i++)
            {
                // Buff ids and values are paired by index; buff ids without a value are ignored.
                // Values are percents, so 150 → 1.5, and the LevelBuffType name is the attribute
                // key.
                if (buffConfig.Value.Length <= i)
                {
                    break;
                }
                LevelBuffType bt = (LevelBuffType)buffConfig.Buff[i];
                Fix64 value = Fix64.New(buffConfig.Value[i] / 100f);
                string key = bt.ToString();
                SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, key, value, (long)AttribGroupType.Difficulty);
            }
        }

        #region 战场模型
        public virtual Fix3 GetDoorPos(LevelBirthDirect direct)
        {
            // The same point for every direction: x 6.4, and y 3.6 below the battle height of the
            // current type.
            float height = SingleComponent<MapComponent>.Instance.GetBattleHeight((int)this.BattleType);
            float y = (height - 3.6f);
            Fix3 vector3 = Fix3.New(6.4f, y, 0f);
            return vector3;
        }

        /// <summary>
        /// 获取战场距离,{i}v{j}时判断可以战斗的距离
        /// </summary>
        /// <returns></returns>
        protected virtual Fix64 GetBattleFieldDist()
        {
            return CommonConfig.BattleFieldDist;
        }
        /// <summary>
        /// 左方边界战力单位
        /// </summary>
        /// <returns></returns>
        protected virtual SubUnit GetLeftLimitUnit()
        {
            // The player's main castle bounds the left side and the enemy's main castle the right
            // side in UpdateLimit.
            return this.PlayerTeam?.SubCastle;
        }
        /// <summary>
        /// 右方边界战力单位
        /// </summary>
        /// <returns></returns>
        protected virtual SubUnit GetRightLimitUnit()
        {
            return this.EnemyTeam?.SubCastle;
        }
        /// <summary>
        /// 刷新边界线
        /// </summary>
        public virtual void UpdateLimit()
        {
            BattleInfo battleInfo = this.BattleInfo;
            MapComponent mc = SingleComponent<MapComponent>.Instance;
            // Ground and air bands come from the map's load rows, the top padded by
            // RandomBirthOffsetY; the middle band runs from the top of the ground band to the
            // bottom of the air band.
            battleInfo.LandLimit = Fix3.New(mc.GetLoadY(LevelSite.Ground, true, this),
                mc.GetLoadY(9, true, this) + GlobalConstant.RandomBirthOffsetY);

            battleInfo.AirLimit = Fix3.New(mc.GetLoadY(LevelSite.Ground, false, this),
                mc.GetLoadY(7, false, this) + GlobalConstant.RandomBirthOffsetY);
            battleInfo.MiddleLimit = Fix3.New(battleInfo.LandLimit.y, battleInfo.AirLimit.x);

            // Without castles both sides sit at ±BattleFieldLimit shifted by MoveX, and origin,
            // field and move limits coincide.
            battleInfo.OriginLeftLimit = battleInfo.LeftFieldLimit =
                battleInfo.LeftLimit = -CommonConfig.BattleFieldLimit + this.MoveX;
            battleInfo.OriginRightLimit = battleInfo.RightFieldLimit =
                battleInfo.RightLimit = CommonConfig.BattleFieldLimit + this.MoveX;

            SubUnit leftLimitUnit = this.GetLeftLimitUnit();
            SubUnit rightLimitUnit = this.GetRightLimitUnit();
            bool leftHaveUnit = leftLimitUnit?.UnitData != null;
            bool rightHaveUnit = rightLimitUnit?.UnitData != null;
            // A left castle moves all three left limits to its X plus body width; the origin limit
            // is pulled back by the armor width, and the right field limit becomes that origin
            // plus the field distance, keeping the fight within that distance of the left castle.
            if (leftHaveUnit)
            {
                Fix64 x = leftLimitUnit.Position.x + leftLimitUnit.UnitData.DisplayCfg.BodyWidth;
                battleInfo.OriginLeftLimit = battleInfo.LeftFieldLimit = battleInfo.LeftLimit = x;

                // 缺失盾的宽度
                battleInfo.OriginLeftLimit -= leftLimitUnit.UnitData.DisplayCfg.ArmorWidth;
                battleInfo.RightFieldLimit = battleInfo.OriginLeftLimit + GetBattleFieldDist();
            }

            // A right castle sets the right limits the same way and, when a left castle exists
            // too, overrides the right field limit set above. Wall castles measure from the map's
            // wall position minus the X offset of castle node 96 instead of their own position.
            if (rightHaveUnit)
            {
                Fix64 x;
                if (rightLimitUnit.UnitData.Race == UnitRace.Wall)
                {
                    x = SingleComponent<MapComponent>.Instance.GetWallPosition(BattleType).x;
                    // 墙客户端是贴图，服务器也用贴图
                    Fix64 offset = SingleComponent<CastleHelper>.Instance.GetCastleNodeOffset(rightLimitUnit.UnitData.CastleModel,
                        96).x;
                    x -= offset;
                }
                else
                {
                    x = rightLimitUnit.Position.x + rightLimitUnit.UnitData.DisplayCfg.BodyWidth;
                }
                battleInfo.OriginRightLimit = battleInfo.RightFieldLimit = battleInfo.RightLimit = x;
                // 缺失盾的宽度
                battleInfo.OriginRightLimit -= rightLimitUnit.UnitData.DisplayCfg.ArmorWidth;
                // With only a right castle, the left field edge goes one field distance before its
                // origin limit.
                if (!leftHaveUnit)
                {
                    battleInfo.LeftFieldLimit = battleInfo.OriginRightLimit - GetBattleFieldDist();
                }
            }

        }
        /// <summary>
        /// 判断位置超出战场
        /// </summary>
        /// <returns></returns>
        public bool OutBattleField(Fix3 pos, Fix64 bodyWidth)
        {
            // True when X is within bodyWidth of either field edge or beyond it.
            return pos.x < this.BattleInfo.LeftFieldLimit + bodyWidth ||
                pos.x > this.BattleInfo.RightFieldLimit - bodyWidth;
        }

        /// <summary>
        /// 检查战场
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="unitConfig"></param>
        /// <returns></returns>
        public Fix3 CheckBattleFieldPos(Fix3 pos, UnitConfig unitConfig)
        {
            // Positions left of X 0 are clamped against the left limit, others against the right.
            // The width is padded by DefaultBody, and only ground melee units get the per-row
            // offset in GetBattleLimit.
            bool isLeft = pos.x < 0;
            Fix64 bodyWidth = unitConfig.BodyWidth + GlobalConstant.DefaultBody; // 走出战场加点
            bool isClose = unitConfig.IsClose && unitConfig.UnitSite == 1; // 地面近战，战场边界前多一点距离
            Fix64 limit = this.GetBattleLimit(isLeft, true, pos.y, bodyWidth, isClose);
            if (isLeft)
            {
                if (pos.x < limit)
                {
                    pos.x = limit;
                }
            }
            else if (pos.x > limit)
            {
                pos.x = limit;
            }
            return pos;
        }
        public Fix64 GetBattleLimit(bool isLeft, bool isBattleField, Fix64 posY, Fix64 bodyWidth = default, bool isClose = true)
        {
            Fix64 limit;
            Fix64 offsetWidth = 0;
            int level = 0;

            // Y is taken relative to the battle height, and player battles are shifted down by
            // PlayerBattleOffsetY, before picking the band: air (level 2), middle (level 1) or
            // land (level 0).
            Fix64 realY = posY - SingleComponent<MapComponent>.Instance.GetBattleHeight((int)this.BattleType);
            // 竞技场逻辑战场提高y
            if (MapComponent.IsPlayerBattle(this.BattleType))
            {
                realY -= GlobalConstant.PlayerBattleOffsetY;
            }

            if (realY >= GlobalConstant.AirStart.flt_value)
            {
                limit = -GlobalConstant.AirStart;
                level = 2;
            }
            else if (realY >= GlobalConstant.MiddleStart.flt_value)
            {
                limit = -GlobalConstant.MiddleStart;
                level = 1;
            }
            else
            {
                limit = -GlobalConstant.LandStart;
            }

            // 计算战场边界偏移
            TeamData teamData = this.GetSideTeam(!isLeft);
            if (teamData == null)
            {
                teamData = isLeft ? this.PlayerTeam : this.EnemyTeam;
            }
            if (isClose)
            {
                // limit holds the negated band start here, so row counts rows above the start of
                // the band, never below 0. Each row moves the edge by castle node 2's X offset, or
                // ColInteval without a config. Example: 3 rows with offset 0.5 → 1.5.
                int row = ((limit + realY) / GlobalConstant.RowInteval).int_value;
                if (row < 0)
                {
                    row = 0;
                }
                CastleNodeConfig castleConfig = SingleComponent<CastleHelper>.Instance.GetCastleConfig(teamData.CastleModel, 2);
                Fix64 colInteval = castleConfig?.Offset.x ?? GlobalConstant.ColInteval;
                offsetWidth = colInteval * row;
            }
            // From here limit is rebuilt from the body width; the band start above only served the
            // row count.
            limit = bodyWidth;
            UnitData sub = teamData.Castle;
            if (isLeft)
            {
                limit = (isBattleField ? this.BattleInfo.LeftFieldLimit : this.BattleInfo.LeftLimit) + limit;
            }
            else
            {
                // On the right the edge moves inward by subtraction, so the row offset is negated
                // too.
                limit = (isBattleField ? this.BattleInfo.RightFieldLimit : this.BattleInfo.RightLimit) - limit;
                offsetWidth = -offsetWidth;
            }
            if (sub != null)
            {
                // TempWidth records the offset plus the castle width used for this band.
                this.BattleInfo.TempWidth = offsetWidth;
                Fix64 width = 0;
                switch (level)
                {
                    case 0:
                        width = sub.DisplayCfg.BodyWidth;
                        break;
                    case 1:
                        width = sub.DisplayCfg.MiddleWidth;
                        break;
                    case 2:
                        width = sub.DisplayCfg.HeadWidth;
                        break;
                }

                // Middle and air bands use the castle's middle or head width only when wider than
                // its body; the extra width is added to the offset, otherwise the body width is
                // kept. Example: body 2, head 3 → offset +1 in the air band.
                if (level != 0)
                {
                    if (Fix64.Abs(width) > Fix64.Abs(sub.DisplayCfg.BodyWidth))
                    {
                        offsetWidth += width - sub.DisplayCfg.BodyWidth;
                    }
                    else
                    {
                        width = sub.DisplayCfg.BodyWidth;
                    }
                }
                this.BattleInfo.TempWidth += width;

                limit += offsetWidth;
            }

            return limit;
        }
        #endregion

        /// <summary>
        /// 设置特殊属性
        /// </summary>
        protected void SetSpecialAttr()
        {
            // Runs for every team in BattleTeams order.
            for (int i = 0; i < this.BattleTeams.Count; i++)
            {
                long team = this.BattleTeams[i];
                TeamData teamData;
                if (this.BattleTeamDict.TryGetValue(team, out teamData))
                {
                    this.SetSpecialAttr(teamData);
                }
            }
        }

        private void SetSpecialAttr(TeamData teamData)
        {
            if (teamData == null)
            {
                return;
            }
            // Bottom and castle units get the heroes' average attack (physical or magic), HP, Def
            // and Res; turret and army units get the average attack only, the army's average
            // taking its Num.
            UnitData bottomData = teamData.GetUnit(teamData.BottomIID);
            if (bottomData != null)
            {
                if (bottomData.AtkType == AtkType.Physical)
                {
                    bottomData.BattleData.SetSpecialAttr("Atn", teamData.GetHeroAverageData(UnitAttribute.Atn));
                }
                else if (bottomData.AtkType == AtkType.Magic)
                {
                    bottomData.BattleData.SetSpecialAttr("Int", teamData.GetHeroAverageData(UnitAttribute.Int));
                }
                bottomData.BattleData.SetSpecialAttr("Hp", teamData.GetHeroAverageData(UnitAttribute.Hp));
                bottomData.BattleData.SetSpecialAttr("Def", teamData.GetHeroAverageData(UnitAttribute.Def));
                bottomData.BattleData.SetSpecialAttr("Res", teamData.GetHeroAverageData(UnitAttribute.Res));
            }

            UnitData turretData = teamData.GetUnit(teamData.TurretIID);
            if (turretData != null)
            {
                if (turretData.AtkType == AtkType.Physical)
                {
                    turretData.BattleData.SetSpecialAttr("Atn", teamData.GetHeroAverageData(UnitAttribute.Atn));
                }
                else if (turretData.AtkType == AtkType.Magic)
                {
                    turretData.BattleData.SetSpecialAttr("Int", teamData.GetHeroAverageData(UnitAttribute.Int));
                }
            }

            BattleUnitData friendData = teamData.GetUnit(teamData.ArmyIID) as BattleUnitData;
            if (friendData != null)
            {
                if (friendData.AtkType == AtkType.Physical)
                {
                    friendData.BattleData.SetSpecialAttr("Atn", teamData.GetHeroAverageData(UnitAttribute.Atn, friendData.Num));
                }
                else if (friendData.AtkType == AtkType.Magic)
                {
                    friendData.BattleData.SetSpecialAttr("Int", teamData.GetHeroAverageData(UnitAttribute.Int, friendData.Num));
                }
            }

            UnitData castleData = teamData.Castle;
            if (castleData != null)
            {
                if (castleData.AtkType == AtkType.Physical)
                {
                    castleData.BattleData.SetSpecialAttr("Atn", teamData.GetHeroAverageData(UnitAttribute.Atn));
                }
                else if (castleData.AtkType == AtkType.Magic)
                {
                    castleData.BattleData.SetSpecialAttr("Int", teamData.GetHeroAverageData(UnitAttribute.Int));
                }
                castleData.BattleData.SetSpecialAttr("Hp", teamData.GetHeroAverageData(UnitAttribute.Hp));
                castleData.BattleData.SetSpecialAttr("Def", teamData.GetHeroAverageData(UnitAttribute.Def));
                castleData.BattleData.SetSpecialAttr("Res", teamData.GetHeroAverageData(UnitAttribute.Res));
            }
        }

        /// <summary>
        /// 读取蓄力值
        /// </summary>
        protected void RefreshChargeBuff()
        {
            if (this.PlayerTeam != null)
            {
                // A positive charge value is added to the player team's Damage in the Difficulty
                // group.
                Fix64 charge = this.PlayerTeam.GetChargeValue();
                if (charge > 0)
                {
                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(PlayerTeam.BattleData, "Damage", charge, (long)AttribGroupType.Difficulty);
                }
            }
        }

        /// <summary>
        /// 读取蓄力值2
        /// </summary>
        protected void RefreshChargeBuff2()
        {
            if (this.PlayerTeam != null)
            {
                // The second charge value goes to FinalDamageEx of every player team.
                Fix64 charge = this.PlayerTeam.GetChargeValue2();
                if (charge > 0)
                {
                    RefreshCampAttr(BattleCamp.Player, "FinalDamageEx", charge, (long)AttribGroupType.Difficulty);
                }
            }
        }
        /// <summary>
        /// 刷新缓存衰减
        /// </summary>
        protected void RefreshCacheWeak()
        {
            // 衰减检查
            int lastDay = this.FillLogDb.QueryInt("cacheDay");
            // cacheDay is copied in by FillOtherData; 0 or missing means no decay.
            if (lastDay <= 0)
            {
                return;
            }

            // The day count is clamped to the table length and used 1-based. Example: 5 days and a
            // 3-entry table → the last entry.
            int dayLength = Math.Min(lastDay, CommonConfig.BattleLevelWeakHpPercent.Length);
            Fix64 hpP = CommonConfig.BattleLevelWeakHpPercent[dayLength - 1];
            if (hpP > 0)
            {
                TeamData enemyTeam = this.EnemyTeam;
                // The percent goes to the enemy team's HpPercentPlus, so EnemyTeam must exist;
                // outside PvP BossHpPercentPlus gets 100 * 100 / hpP, e.g. hpP 80 → 125.
                SingleComponent<GlobalAttrHelper>.Instance.Invoke(enemyTeam.BattleData, "HpPercentPlus", hpP, (long)AttribGroupType.Difficulty);
                if (!this.IsPvP)
                {
                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(enemyTeam.BattleData, "BossHpPercentPlus",
                        Fix64.hundred * Fix64.hundred / hpP, (long)AttribGroupType.Difficulty);
                }
            }
            this.BattleInfo.AddLog($"关卡停留{lastDay}天： 血量衰减|{hpP}%,");
        }
        /// <summary>
        /// 读取觉醒英雄Buff： 入场前，
        /// </summary>
        protected void RefreshAwakenBuff()
        {
            for (int i = 0; i < this.BattleTeams.Count; i++)
            {
                long team = this.BattleTeams[i];
                TeamData teamData;
                if (this.BattleTeamDict.TryGetValue(team, out teamData))
                {
                    this.SetAwakenBuff(teamData);
                }
            }
        }

        private void SetAwakenBuff(TeamData teamData)
        {
            if (teamData == null)
            {
                return;
            }
            var units = teamData.GetUnitDatas();
            foreach (var heroUnitData in units)
            {
                // Only heroes with awaken data get buffs, chosen by their awaken level.
                if (!heroUnitData.IsHero || !UnitAwakenHeroConfigCategory.Instance.HaveAwakenData(heroUnitData.UnitId))
                {
                    continue;
                }

                List<UnitAwakenHeroConfig> confs = UnitAwakenHeroConfigCategory.Instance.GetAwakenBuffs(heroUnitData.UnitId, heroUnitData.Awaken);
                for (int j = 0; j < confs.Count; j++)
                {
                    SingleComponent<BuffHelper>.Instance.InvokeAwaken(confs[j], heroUnitData);
                }
            }
        }

        #region 关卡验证
        /// <summary>
        /// 是否大座战
        /// </summary>
        /// <param name="battleKind"></param>
        /// <returns></returns>
        public bool IsLoopType(BattleKind battleKind)
        {
            return battleKind == BattleKind.Wall;
        }
        /// <summary>
        /// 战场类型
        /// </summary>
        /// <returns></returns>
        public BattleKind GetBattleKind(UnitConfig castleConfig)
        {
            BattleKind battleKind;
            // AbyssTotems, Warcraft and Wall castles map to their own kinds; every other race is
            // Against.
            switch (castleConfig.UnitRace)
            {
                case UnitRace.AbyssTotems:
                    {
                        battleKind = BattleKind.AbyssTotems;
                        break;
                    }
                case UnitRace.Warcraft:
                    {
                        battleKind = BattleKind.Boss;
                        break;
                    }
                case UnitRace.Wall:
                    {
                        battleKind = BattleKind.Wall;
                        break;
                    }
                default:
                    {
                        battleKind = BattleKind.Against;
                        break;
                    }
            }
            return battleKind;
        }
        #endregion
        /// <summary>
        /// 是否能使用技能
        /// </summary>
        /// <param name="releaseID"></param>
        /// <returns></returns>
        public bool UnAvailableSkill(long releaseID)
        {
            // 这样战场准备阶段不允许使用
            return SkillRelease == null || SkillRelease.UnAvailable(releaseID, true);
        }
        /// <summary>
        /// 释放子树
        /// </summary>
        public void ClearRuntimeTrees()
        {
            // Disposes each pooled tree and clears the array; the array itself stays, and
            // OnDisposed disposes it afterwards.
            if (this.RuntimeTrees != null)
            {
                for (int i = 0; i < RuntimeTrees.Length; i++)
                {
                    this.RuntimeTrees[i]?.Dispose();
                }
                this.RuntimeTrees.Clear();
            }
        }
        /// <summary>
        /// 战场减速
        /// </summary>
        /// <param name="isSlow"></param>
        public void SlowTimeScale(bool isSlow)
        {
            // Slowdowns are reference counted, so every true call needs a matching false. The
            // counter is created on first use and calls RefreshTimeScale when the count goes from
            // 0 to 1 and back to 0.
            if (this.SlowRefCounter == null)
            {
                this.SlowRefCounter = new RefCounter();
                this.SlowRefCounter.SetFistAddAction(this.RefreshTimeScale);
                this.SlowRefCounter.SetZeroAction(this.RefreshTimeScale);
            }
            if (isSlow)
            {
                this.SlowRefCounter.Retain(1);
            }
            else
            {
                this.SlowRefCounter.Release(1);
            }
        }
        /// <summary>
        /// 加速实现
        /// </summary>
        public void RefreshTimeScale()
        {
            this.RefreshTimeScale(TimeScale, true);
        }
        public void RefreshTimeScale(float timeScale, bool isSend = false)
        {
            // The unscaled value stays in TimeScale so lifting the slowdown restores it; only
            // FrameTimer sees the slowed value. Example: 2.0 while slowed → 0.6. Without a frame
            // timer only TimeScale is stored.
            TimeScale = timeScale;
            if (FrameTimer == null)
            {
                return;
            }
            if (this.SlowRefCounter != null)
            {
                if (this.SlowRefCounter.RefCount > 0)
                {
                    timeScale *= 0.3f;
                }
            }
            FrameTimer.TimeScale = timeScale;
        }

        /// <summary>
        /// 添加预加载单位
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public void AddPreloadUnit(int unitId)
        {
            // Logic battles keep no preload set.
            if (IsLogic)
            {
                return;
            }
            if (m_PreloadUnitIdSet == null)
            {
                m_PreloadUnitIdSet = new HashSet<int>();
            }
            m_PreloadUnitIdSet.Add(unitId);
        }

        #region 初始化及释放
        protected override void OnAwake()
        {
            // IsLogic must already be set, which Create does, because only logic battles add
            // ServerBattleInfo. BattleCoolDown is added after FrameTimer since it is awakened with
            // it, and frame events are subscribed last.
            this.MsgManager = new MsgManager();
            this.BattleCampDict = new Dictionary<BattleCamp, FightCamp>();
            this.BattleCamps = new List<BattleCamp>();
            this.BattleTeamDict = new Dictionary<long, TeamData>();
            this.BattleTeamSideDict = new Dictionary<int, long>();
            this.BattleTeams = new List<long>();
            this.FightComponent = this.AddComponent<FightComponent>();
            this.BattleUnit = this.AddComponent<BattleUnitComponent>();
            this.FrameTimer = this.AddComponent<BattleFrameTimerComponent>();
            this.TweenComponent = this.AddComponent<BattleTweenComponent>();
            this.DamageCount = this.AddComponent<DamageCountComponent>();
            this.MultiTask = this.AddComponent<BattleMultipleTaskComponent>();
            this.SkillRelease = this.AddComponent<SkillRelease>();

            // The behaviour tree clock gets a time source of 0 and is advanced by OnBattleUpdate.
            this.Clock = new Clock(() => 0f);

            // Ten pooled subtree slots.
            this.RuntimeTrees = ArrayX<ETRuntimeTree>.Create(10, false);
            this.RuntimeTreePools = new Dictionary<string, ArrayX<ETRuntimeTree>>();

            // 仅本地需要
            if (IsLogic)
            {
                // 本地
                this.BattleInfo = this.AddComponent<ServerBattleInfo>();
            }

            this.BattleCoolDown = this.AddComponent<BattleCoolDownComponent>();
            BattleCoolDown.Awake(FrameTimer);

            this.FrameTimer.BattleFrameUpdate += this.OnBattleUpdate;
            this.FrameTimer.FixedBattleFrameUpdate += this.OnFixedBattleFrameUpdate;
        }

        protected override void OnDisposed()
        {
            // Analytics are finalized while BattleInfo still exists, and frame events are
            // unsubscribed before components are cleared.
            this.BattleInfo?.FinalizeAnalytics();
            this.FrameTimer.BattleFrameUpdate -= this.OnBattleUpdate;
            this.FrameTimer.FixedBattleFrameUpdate -= this.OnFixedBattleFrameUpdate;
            this.ClearRuntimeTrees();
            this.RuntimeTrees?.Dispose();
            this.RuntimeTrees = null;
            if (this.RuntimeTreePools != null)
            {
                // Every pooled subtree and each pool array is disposed.
                this.RuntimeTreePools.Foreach((key, value) =>
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i]?.Dispose();
                    }
                    value.Dispose();
                });
                this.RuntimeTreePools = null;
            }

            // The ClearComponents override below is empty, so components are only cleared through
            // this explicit base call.
            base.ClearComponents();
            this.BattleMgr = null;
            this.BattleId = 0;
            this.BattleTime = 0;
            this.BeginTime = 0;
            this.IsGoPower = false;
            this.BattleKind = BattleKind.None;
            this.IsLoadDone = false;
            this.FillLogDb = null;
            this.DamageUnit = 0;
            this.Boss = null;
            this.MultiTask = null;
            this.FightComponent = null;
            this.BattleUnit = null;
            this.BattleInfo = null;
            this.DamageCount = null;
            this.FrameTimer = null;
            this.TweenComponent = null;
            this.SkillRelease = null;
            this.MoveX = 0;
            this.LoadToken?.Dispose();
            this.LoadToken = null;
            this.SkillRelease = null;
            this.MsgManager.Dispose();
            this.MsgManager = null;
            this.IDGenerater.Dispose();
            this.IDGenerater = null;
        }

        protected override void ClearComponents()
        {

        }
        #endregion

        #region 开始/等待/结束
        /// <summary>
        /// 进入战斗,没指定队伍时，从配置中获取
        /// </summary>
        public async ETTask EnterBattle(int level, bool isAuto = false)
        {
            // Sets the level, then runs the normal entry.
            this.BattleInfo.Level = level;
            await EnterBattle(isAuto);
        }
        /// <summary>
        /// 进入战斗,没指定队伍时，从配置中获取
        /// </summary>
        public async ETTask EnterBattle(bool isAuto = false)
        {
            this.CreateTime = DateMgr.Game.Now;

            // 没指定队伍时，从配置中获取
            if (this.EnemyTeam == null)
            {
                // Without an assigned enemy the wave-1 config is used, which GetTeamDb builds as a
                // Cemetery team.
                DData data = this.GetTeamDb(BattleCamp.Enemy);
                this.CreateTeam(data, true);
            }
            // Entry runs in order: BattleInfo's before step, OnEnterBattle (BaseEnterBattle by
            // default), BattleInfo's after step, and with isAuto the ready step right away.
            await this.BattleInfo.BeforeEnterBattle();
            this.OnEnterBattle();
            await this.BattleInfo.AfterEnterBattle();

            // 自动战斗
            if (isAuto)
            {
                await this.DoReadyBattleTask();
            }
        }

        public virtual async ETTask OnCustomContinue()
        {
            await ETTask.CompletedTask;
        }
        /// <summary>
        /// 战场准备
        /// </summary>
        public void ReadyBattle()
        {
            // Starts the ready step without awaiting it.
            this.DoReadyBattleTask().Coroutine();
        }

        protected async ETTask DoReadyBattleTask()
        {
            // Skips a disposed field or a battle already set to finish.
            if (IsDisposed || this.BattleInfo.FinalState == BattleState.Finish)
            {
                return;
            }

            // Castles must exist before UpdateLimit reads their positions. Ready is set before
            // OnReadyBattle so the cache restore writes HP.
            this.CreateCastles();
            this.UpdateLimit();
            this.MsgManager.Publish("BeforeReadyBattle");
            this.BeforeReadyBattle();

            this.SetBattleState(BattleState.Ready);
            this.OnReadyBattle();

            await this.BattleInfo.AfterReadyBattle();

            // 当进入下一个战场时，会强行挂断下面的加载
            this.LoadToken = BattleComponent.Create<BattleCancellationTokenSource>(this, null);
            // A new cancellation source exists before OnLoad; StopLoad cancels it.
            this.OnLoad();
        }
        /// <summary>
        /// 战斗结束
        /// </summary>
        public virtual void OverBattle()
        {
            // Cost time is measured from BeginTime on the game clock, and the frame timer is
            // closed.
            this.CostTime = DateMgr.Game.Now - this.BeginTime;
            this.FrameTimer.Close();
            this.BattleInfo.OnOverBattle();
        }
        /// <summary>
        /// 战斗结束清理/结算
        /// </summary>
        public virtual void FinishBattle()
        {
            // Units go first, then teams and skill releases, before BattleInfo and the finish
            // callback.
            this.BattleUnit.ClearUnits();
            this.ClearAllTeam();
            this.SkillRelease.Clear();
            this.BattleInfo.OnFinishBattle();
            this.FinishAction?.Invoke();
        }

        public virtual void CloseBattle()
        {
            // Closing an unfinished battle sets it lost; a state at or past WinOver is kept.
            if (this.State < BattleState.WinOver)
            {
                this.SetBattleState(BattleState.LoseOver);
            }

            this.OverBattle();
            this.GetParent<BattleMgr>()?.FinishBattle(BattleId, null, true);
        }
        /// <summary>
        /// 设置战场状态
        /// </summary>
        /// <param name="state"></param>
        public void SetBattleState(BattleState state)
        {
            // Setting the same state twice at or before Fighting is logged but still applied. When
            // BattleInfo already holds a final state from Fighting to LoseOver, any other state is
            // ignored, so the preset outcome wins.
            if (state == State && State <= BattleState.Fighting)
            {
                Log.Error($"重复设置状态: {state}");
            }
            else if (this.BattleInfo.FinalState >= BattleState.Fighting && this.BattleInfo.FinalState <= BattleState.LoseOver && state != this.BattleInfo.FinalState)
            {
                // 提前指定结束状态
                return;
            }

            BattleState oldState = State;
            this.State = state;
            // BattleInfo reacts to the change, given the old state, as a coroutine.
            this.BattleInfo?.OnStateChange(oldState).Coroutine();
        }
        #endregion

        #region 逻辑
        protected virtual void OnBattleUpdate()
        {
            // Runs only between Ready and WinOver.
            if (!this.InBattle)
            {
                return;
            }

            this.BattleInfo.ExecuteInputs();

            // 其他公共模块
            this.Clock.Update(0.2f);
            // The clock advanced by 0.2 above, subtrees and shape skills are stepped; the battle
            // may be over after these, in which case time is not advanced.
            this.RuntimeTrees.Refresh();

            this.RefreshShapeSkill();

            if (this.IsOver)
            {
                return;
            }
            // BattleTime 0 means no time limit; Test and PlayerTest still publish time updates.
            if (this.BattleTime == 0)
            {
                if (BattleType == BattleType.Test || BattleType == BattleType.PlayerTest)
                {
                    this.MsgManager.Publish("BattleTimeUpdate");
                }
                return;
            }

            OnUpdateTime();
        }

        protected void OnFixedBattleFrameUpdate()
        {
            // Fixed frames let BattleInfo step, then apply a pending final state.
            this.BattleInfo?.OnFixedBattleFrameUpdate();
            this.RefreshBattleOver();
        }

        /// <summary>
        /// 战斗时间
        /// </summary>
        protected virtual void OnUpdateTime()
        {
            // Remaining time is BattleTime minus the timer's fixed time. Example: BattleTime 90,
            // fixed time 91 → -1: BattleTime becomes 0, stopping further checks, and either the
            // custom balance runs or a loss is published.
            Fix64 time = this.BattleTime - this.FrameTimer.FixedTime;
            if (time <= 0)
            {
                this.BattleTime = 0;
                if (this.IsCustomTimeBalance)
                {
                    this.DoCustomTimeBalance();
                }
                else
                {
                    this.MsgManager.Publish<bool, bool>("BattleOverEvent", false, false);
                }
            }
            else
            {
                this.MsgManager.Publish("BattleTimeUpdate");
            }
        }

        protected virtual void DoCustomTimeBalance()
        {
            // 总生命平局比总战力，战力大者胜
            FightCamp pCamp = GetFightCamp(BattleCamp.Player);
            (long pH, long pMH) = pCamp.GetHp();
            long pP = pCamp.GetPower();

            FightCamp eCamp = GetFightCamp(BattleCamp.Enemy);
            (long eH, long eMH) = eCamp.GetHp();
            long eP = eCamp.GetPower();

            // Higher total HP wins; with equal HP higher power wins, and equal power too counts as
            // a loss for the player.
            if (pH == eH)
            {
                MsgManager.Publish<bool, bool>("BattleOverEvent", pP > eP, false);
                return;
            }
            MsgManager.Publish<bool, bool>("BattleOverEvent", pH > eH, false);
        }
        /// <summary>
        /// 刷新战斗结束状态
        /// </summary>
        public void RefreshBattleOver()
        {
            // Nothing to apply until BattleInfo holds a final state other than Finish, and only
            // outside the frame update while the timer runs.
            if (this.BattleInfo == null || this.BattleInfo.FinalState == BattleState.None || this.BattleInfo.FinalState == BattleState.Finish)
            {
                return;
            }
            if (FrameTimer == null || FrameTimer.InBattleUpdate || !FrameTimer.IsRunning)
            {
                return;
            }

            BattleState oldState = State;
            // An unfinished battle takes the final state; a finished one only goes on if its state
            // matches. In both cases OverBattle then runs.
            if (oldState < BattleState.WinOver)
            {
                this.SetBattleState(this.BattleInfo.FinalState);
            }
            else if (this.BattleInfo.FinalState != oldState)
            {
                return;
            }
            this.OverBattle();
        }
        #endregion

        #region 数据处理
        protected virtual void OnConfig(object args)
        {
        }

        public virtual void PreFillOtherData(DData data)
        {

        }

        public void FillOtherData(DData data)
        {
            if (data == null)
            {
                return;
            }

            // 数据衰减
            string key = "cacheDay";
            // Only a positive day count and present caches are copied into FillLogDb, and only the
            // main teams' cache keys.
            int day = data.QueryInt(key);
            if (day > 0)
            {
                this.FillLogDb.SetInt(key, day);
            }

            // 己方缓存
            key = "teamcache";
            DData dataCache = data.QueryData(key);
            if (dataCache != null)
            {
                this.FillLogDb.SetData(key, dataCache);
            }

            // 敌方缓存
            key = "eteamcache";
            DData dataCache2 = data.QueryData(key);
            if (dataCache2 != null)
            {
                this.FillLogDb.SetData(key, dataCache2);
            }

            // FillData is the subclass hook for the rest of the data.
            this.FillData(data);
        }

        public virtual void FillData(DData data)
        {
        }
        /// <summary>
        /// 导出战斗数据
        /// </summary>
        /// <param name="isFull"> true: 要记录效果和结算的统计/false: 只记录效果信息</param>
        /// <returns></returns>
        public virtual DData ExportQuickData(bool isFull = true)
        {
            DData data = new DData();
            // state and damage counts are always exported; the full export adds frame count, final
            // seed, enemy deaths, player power and, past wave 1, the final wave, so it needs
            // PlayerTeam.
            data.SetInt("state", (int)this.State);
            data.SetData("damageCount", DamageCount.Export());

            if (isFull)
            {
                data.SetInt("frame", FrameTimer.FrameCount);
                data.SetLong("fseed", this.BattleInfo.FinalSeed);
                data.SetInt("enemyDieNum", this.BattleInfo.EnemyDieNum);
                data.SetLong("power", this.PlayerTeam.TotalPower);

                if (this.BattleInfo.Wave > 1)
                {
                    data.SetInt("fwave", this.BattleInfo.Wave);
                }
            }

            return data;
        }

        public virtual void CopyBattleResult(DData db)
        {
            if (db == null)
            {
                return;
            }
            // Frame count, damage counts and BattleInfo's fields come from the exported data;
            // damage counts are skipped when absent.
            this.FrameTimer.FrameCount = db.QueryInt("frame");
            var damageData = db.QueryData("damageCount");
            if (this.DamageCount != null && damageData != null)
            {
                this.DamageCount.Import(damageData);
            }
            this.BattleInfo.CopyBattleResult(db);
        }
        #endregion

        #region 步骤流程
        /// <summary>
        /// 基础处理流程
        /// </summary>
        protected void BaseEnterBattle()
        {
            // Entry order: special attributes, charge buffs, cache decay and awaken buffs, then
            // AfterTeamReady sorts teams and assigns sides.
            this.SetSpecialAttr();
            // 蓄力buff
            this.RefreshChargeBuff();
            this.RefreshChargeBuff2();
            // 读上次数据时，衰减
            this.RefreshCacheWeak();
            // 刷新英雄
            this.RefreshAwakenBuff();

            this.AfterTeamReady();
        }
        public void AfterTeamReady()
        {
            // Order matters: SortAllTeam sets IsEnemyFirst and orders BattleTeams, SortCampTeam
            // orders each camp, and SideAllTeam numbers sides from that camp order.
            this.SortAllTeam();
            this.SortCampTeam();
            this.SideAllTeam();
            this.MsgManager.Publish("AfterTeamReady");
        }
        /// <summary>
        /// 进入战斗
        /// </summary>
        protected virtual void OnEnterBattle()
        {
            this.BaseEnterBattle();
        }

        /// <summary>
        /// 进入战斗之前
        /// </summary>
        /// <returns></returns>
        public virtual async ETTask LoadAfterEnterBattle()
        {
            await ETTask.CompletedTask;
        }

        public virtual async ETTask LoadBeforeStartBattle()
        {
            await ETTask.CompletedTask;
        }
        /// <summary>
        /// 准备战斗前
        /// </summary>
        protected virtual void BeforeReadyBattle()
        {
             // Each team's ready step runs after castles exist.
             this.ReadyAllTeam();
        }
        /// <summary>
        /// 战场准备
        /// </summary>
        protected virtual void OnReadyBattle()
        {
            // At Ready the cache restores HP and skill state of saved units.
            this.RefreshTeamCache();
        }
        /// <summary>
        /// 加载调度
        /// </summary>
        protected virtual void OnLoad()
        {

        }
        /// <summary>
        /// 正式战场
        /// </summary>
        public virtual void OnStartBattle()
        {
            // Runs the cache restore again; which parts apply depends on State at that moment (HP
            // at Ready, cooldowns and reinforcements while Fighting).
            this.RefreshTeamCache();
        }
        protected void RefreshLoadState()
        {
            // Marks loading done and has the unit component check enemies.
            this.IsLoadDone = true;
            this.BattleUnit.CheckEnemy(true);
        }
        #endregion

        protected void StopLoad()
        {
            if (this.LoadToken != null)
            {
                // The field is cleared before Cancel so code reacting to the cancel sees no active
                // token.
                BattleCancellationTokenSource token = this.LoadToken;
                this.LoadToken = null;
                token.Cancel();
            }
            this.IsLoadDone = true;
        }

        public static BaseBattleField Create(BattleMgr battleMgr = null, bool isLogic = false, Type type = null)
        {
            // A given type is created through its parameterless constructor; if it is not a
            // BaseBattleField the result is null.
            BaseBattleField player = type == null ? new BaseBattleField() : Activator.CreateInstance(type) as BaseBattleField;
            if (player == null)
            {
                return null;
            }
            player.SetBattle(player);
            player.BattleMgr = battleMgr;
            // The ID generator exists before OnInit, and IsLogic is set before OnAwake, which
            // depends on it.
            player.IDGenerater = new IDGeneraterComponent();
            player.IDGenerater.InitStart(int.MaxValue);
            player.OnInit();

            player.Parent = battleMgr;
            player.IsLogic = isLogic;
            player.OnAwake();
            return player;
        }


        /// <summary>
        /// Holds the cache data copied in by FillOtherData (cacheDay, teamcache, eteamcache) and
        /// read by the cache restore and decay methods.
        /// </summary>
        public DData FillLogDb = new DData();
    }
}
