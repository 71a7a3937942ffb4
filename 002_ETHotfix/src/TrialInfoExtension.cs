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

        private static int[] Fill(int count, int value)
        {
            int[] array = new int[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = value;
            }
            return array;
        }
    }
}
