/*
 * Creates a team of the requested type for the role if the role does not already have one.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary> 创建战队 </summary>
    public class CMD_TEAM_CREATE : RoleCommand
    {
        public override ushort GetMsgID() => 3004;

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            TeamType type = args.QueryEnum<TeamType>("teamType");
            // Team types ordered below Guard are rejected.
            if (type < TeamType.Guard)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // An existing team is not an error: success is returned without change, so a repeated
            // request also succeeds.
            if (role.ExistTeam(type))
            {
                return ResponseUtil.Success;
            }
            role.Teams.Create(type);
            DData result = await ResponseUtil.SuccessTask();
            return result;
        }
    }
}
