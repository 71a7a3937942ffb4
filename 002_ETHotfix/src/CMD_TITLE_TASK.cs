/*
 * Claims title task rewards. The requested id only gates the request. After that, every task in
 * the same group whose progress reaches its Cond and is still unclaimed pays out.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TITLE_TASK : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.CMD_TITLE_TASK;

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int id = args.QueryInt("id");
            // Only the requested id is checked here. The other tasks in the group are checked
            // inside the loop.
            if (role.Profile.CheckTitleTaskBonused(id))
                return ResponseUtil.CommonError("Activity_Bonused");
            var levelConf = TitleLevelTaskConfigCategory.Instance.Get(id) as TitleLevelTaskConfig;
            var group = TitleLevelTaskConfigCategory.Instance.GetGroup(levelConf.Group);
            // One request can claim several tasks, while unfinished ones stay claimable later.
            foreach (IntGroupConfig conf in group.Configs)
            {
                var lvConf = conf as TitleLevelTaskConfig;
                var prog = role.GetTaskProg(lvConf.TaskType, lvConf.Args);
                if (prog >= lvConf.Cond 
                    && !role.Profile.CheckTitleTaskBonused(conf.Id)
                    )
                {
                    // The task is marked as claimed before its reward is given, so it cannot pay
                    // out twice.
                    role.Profile.SetTitleTaskBonused(conf.Id, true);
                    role.GiveBonus(conf.GetBonusInfos(), "头衔任务");
                }
            }
            return ResponseUtil.Success;
        }
    }
}
