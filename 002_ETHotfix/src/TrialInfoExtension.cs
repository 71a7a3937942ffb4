using ETModel;

namespace ETHotfix
{
    public static class TrialInfoExtension
    {
        public static void Awake(this TrialInfo self)
        {
            // Nothing to set up: the trial's values are read from its data as they are.
        }

        /// <summary>
        /// The node of the run's storey, made of that type the first time it is reached. A battle
        /// node starts with its enemies whole: full HP (100) and no skill or holy charge (-1) in
        /// every trial slot, as a unit without trial state counts (PlayerExtension's trial team).
        /// </summary>
        public static TrialNodeEns CheckFirstExecution(this TrialInfo self, Player player, int nodeId, int type)
        {
            int storey = self.InStorey;
            string index = RadixHelper.UID(TrialNodeEns.GetIID(nodeId, storey));
            TrialNodeContainer nodes = player.TrialNodeContainer;
            TrialNodeEns node = nodes.Query<TrialNodeEns>(index);
            if (node != null)
            {
                return node;
            }

            node = (TrialNodeEns)nodes.New(index, new DData("Ni", nodeId, "Sy", storey, "Te", type));
            if (node is TrialBattleNodeEns battle)
            {
                int count = GlobalConstant.AllTrialSlot.Length;
                battle.HpP = Fill(count, 100);
                battle.CdP = Fill(count, -1);
                battle.HolyP = Fill(count, -1);
            }
            return node;
        }

        /// <summary>
        /// The enemy of the run's battle node: a robot made from the role's own trial team, as other plays
        /// make theirs (TeamData.CreateRefRobotTeam, seeded by the node's ActorId, kept on the node so the
        /// node always meets the same robot), with a robot icon, the trial team type and the level row
        /// (TrialLevelConfig) of the run's storey (guessed: the storey numbers the rows). What the event type
        /// changes no file shows: it is taken and not used.
        /// </summary>
        public static DData GetRandomRobote(this TrialInfo self, int nodeId, TrialEventType eventType)
        {
            Role role = self.Domain;
            string index = RadixHelper.UID(TrialNodeEns.GetIID(nodeId, self.InStorey));
            TrialBattleNodeEns node = role.TrialNodeContainer.Query<TrialBattleNodeEns>(index);
            long actorId = node?.ActorId ?? 0;
            if (actorId == 0)
            {
                actorId = IdGenerater.GenerateId();
                if (node != null)
                {
                    node.ActorId = actorId;
                }
            }

            DData full = TeamData.CreateRefRobotTeam(actorId, role.Player.GetTeamDb(TeamType.Trial));
            DData team = full?.QueryData("team") ?? new DData();
            team.SetInt("TeamType", (int)TeamType.Trial);
            team.SetInt("ConfigId", self.InStorey);
            team.SetInt("Icon", BattleHelper.GetRobotIcon(actorId));
            return team;
        }

        /// <summary>
        /// Whether the reward of the storey (from 0) was taken.
        /// </summary>
        public static bool GetBonusFlags(this TrialInfo self, int storey)
        {
            return TrialInfo.s_BonusFlags.Check(self, storey);
        }

        public static void SetBonusFlags(this TrialInfo self, int storey)
        {
            TrialInfo.s_BonusFlags.Set(self, storey);
        }

        /// <summary>
        /// The reward of the run's storey: the bonus of its level row (TrialLevelConfig, the storey numbering
        /// the rows as in GetRandomRobote; a guess).
        /// </summary>
        public static System.Collections.Generic.List<BonusInfo> GetStoreyReward(this TrialInfo self)
        {
            return TrialLevelConfigCategory.Instance.Get(self.InStorey)?.GetBonusInfos() ?? new System.Collections.Generic.List<BonusInfo>();
        }

        /// <summary>
        /// A new run, as a new role starts it: the trial's storey, node, rewards taken, team state,
        /// equipment and remains cleared and the run's nodes dropped.
        /// </summary>
        public static void RefreshData(this TrialInfo self, Player player)
        {
            self.Clear();
            player.TrialNodeContainer.Clear();
        }

        private static int[] Fill(int count, int value)
        {
            int[] array = new int[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = value;
            }
            return array;
        }

        /// <summary>
        /// Gives the run the remain of that id (once), as the maze keeps its remains.
        /// </summary>
        public static void GetRemains(this TrialInfo self, int id)
        {
            System.Collections.Generic.List<int> remains = self.Remains;
            if (!remains.Contains(id))
            {
                remains.Add(id);
                self.Remains = remains;
            }
        }
    }
}
