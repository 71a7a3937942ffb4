/*
 * Handles message 1771, a paid relic draw repeated a requested number of times. After
 * RelicComponentSystem.CheckDraw approves, it charges item 1033 and runs one draw per time. The
 * outer DoDraw looks up the role's current guard relic and whether it is owned, and passes a flag
 * to the per-draw DoDraw. The per-draw DoDraw fills one slot of the result arrays and reports
 * whether the guard came up. Afterwards the lifetime draw record is raised by the batch size, the
 * batch is logged, and the item and amount arrays are returned.
 */
using ETModel;
using System.Linq;

namespace ETHotfix
{
    public class CMD_RELIC_DRAW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1771;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int count = args.QueryInt("times");
            string ret = RelicComponentSystem.CheckDraw(RelicComponent.Instance, role, count);
            if (ret != null)
            {
                return ResponseUtil.CommonError(ret);
            }
            // One unit of item 1033 per draw, charged before any draw is rolled.
            role.CostItem(1033, count, "至宝探宝");
            return DoDraw(role, count);
        }

        private DData DoDraw(Role role, int times)
        {
            int guard = RelicConfigCategory.Instance.GetDrawItem(role);
            // Guard 1034 is never counted as owned.
            bool available = guard != 1034 && role.HasRelic(guard);
            // Captured before the batch for the log, since each draw raises RelicDrawProg.
            int progress = role.Profile.RelicDrawProg;
            int[] list = new int[times];
            int[] amountList = new int[times];
            int drawCount = role.GetRecord(RecordType.RelicDrawCount);
            for (int i = 0; i < times; i++)
            {
                // The inner parameter gets the negation: true while the guard is unowned and has
                // not come up in this batch. After a guard hit, later draws pass false, which
                // zeroes entry 1's weight and skips the progress guarantee; announcements go out
                // for any guard except 1034.
                if (DoDraw(role, guard, list, amountList, i, drawCount, !available))
                {
                    available = true;
                    if (guard != 1034)
                    {
                        role.Player.ServerHorn(HornType.DrawRelic, role.Name, guard);
                    }
                }
                // drawCount is the lifetime index of the next draw; the record itself is only
                // updated after the loop.
                drawCount++;
            }
            role.AddTaskRecord(TaskRecordType.DoRelicDraw, times);
            role.AddRecord(RecordType.RelicDrawCount, times);
            DA.LogRelicDraw(role, guard, times, progress);
            return new DData("list", list, "amountList", amountList);
        }

        private bool DoDraw(Role role, int guard, int[] list, int[] amountList, int index, int drawCount,
            bool available)
        {
            int item = 0;
            int amount = 0;
            bool isGuard = false;
            // The role's very first draw always yields one item 6634, counted as a guard hit only
            // if 6634 is the current guard.
            if (drawCount == 0)
            {
                item = 6634;
                amount = 1;
                isGuard = item == guard;
            }
            else
            {
                bool reached = false;
                // Progress guarantee: while the parameter is true and the guard is not 1034,
                // reaching the guard relic's configured Guard value forces the guard item.
                if (available && guard != 1034)
                {
                    RelicConfig config = RelicConfigCategory.Instance.Get(guard);
                    if (role.Profile.RelicDrawProg >= config.Guard)
                    {
                        item = guard;
                        amount = 1;
                        isGuard = true;
                        reached = true;
                    }
                }

                if (!reached)
                {
                    // Weighted pick by SubWeight over all draw configs; entry Id 1 gets weight 0
                    // when the parameter is false.
                    RelicDrawConfig config2 = RandomX.I.Select(RelicDrawConfigCategory.Instance.Values.ToList(),
                        config => { return available || config.Id != 1 ? config.SubWeight : 0; });
                    isGuard = config2.Id == 1;
                    // Entry Id 1 yields the guard itself; for guard 1034 the amount comes from
                    // CommonConfig.RelicCoreDrawCount rather than the entry's Amount.
                    item = isGuard ? guard : config2.Item;
                    amount = isGuard && item == 1034 ? CommonConfig.RelicCoreDrawCount : config2.Amount;
                }
            }
            // Every draw, the first and guaranteed ones included, adds 10 progress before its
            // reward is given.
            role.AddRelicProg(10);
            role.GiveBonus(item, amount, "至宝探宝", 1);
            list[index] = item;
            amountList[index] = amount;
            return isGuard;
        }
    }
}
