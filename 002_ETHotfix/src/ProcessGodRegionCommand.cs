/*
 * Routes nine cross-server god-region client requests to CastlePeakSystem, with one RoleCommand
 * subclass per request. Each class reports a fixed message ID through GetMsgID. In ProcessCommand
 * it hands the calling role and its raw args to a matching static CastlePeakSystem method,
 * together with the shared CastlePeakComponent singleton, and returns that method's DData
 * unchanged. None of the classes holds state of its own, so all god-region state is reached
 * through the one singleton component.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    //设置跨服神域
    public class GODREGION_HOST_REQUEST_SETTING : RoleCommand
    {
        public override ushort GetMsgID()
        {
            // The IDs in this file run from 8017 to 8026 but are not declared in order: this class
            // uses 8021, while the approve and reject handlers below use 8017 to 8019.
            return 8021;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // No checks happen here: validation, the reply payload and any failure result all come
            // from the CastlePeakSystem method.
            return await CastlePeakSystem.CMD_GODREGION_HOST_REQUEST_SETTING(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }

    //跨服神域申请同意
    public class GODREGION_REQUEST_GRAYER_ARGEE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8017;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await CastlePeakSystem.CMD_GODREGION_REQUEST_GRAYER_ARGEE(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    //跨服神域申请拒绝
    public class GODREGION_REQUEST_GRAYER_REFUES : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8018;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await CastlePeakSystem.CMD_GODREGION_REQUEST_GRAYER_REFUES(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    //跨服神域申请全部同意/全部拒绝
    public class GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8019;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Accept-all and reject-all share this single ID, so which of the two applies has to
            // travel in args rather than be picked by a separate class.
            return await CastlePeakSystem.CMD_GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    //跨服神域天神祝福
    public class GODREGION_OVER_BLESSING : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8022;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // The target here is GODREGION_OVER_BLESSING, whose name lacks the CMD_ prefix that
            // the other handlers' targets carry.
            return await CastlePeakSystem.GODREGION_OVER_BLESSING(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    //查询跨服神域数据
    public class CMD_GODREGION_GET_SHOW_DATA : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8023;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await CastlePeakSystem.CMD_GODREGION_GET_SHOW_DATA(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    //取消跨服神域申请
    public class CMD_GODREGION_REQUEST_GRAYER_CANCEL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8024;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await CastlePeakSystem.CMD_GODREGION_REQUEST_GRAYER_CANCEL(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    //查看勇者霸主奖励
    public class CMD_GODREGION_SHOW_HOST_REWARD : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8025;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Viewing (8025) and claiming (8026) the host reward are separate requests routed to
            // separate CastlePeakSystem methods.
            return await CastlePeakSystem.CMD_GODREGION_SHOW_HOST_REWARD(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }

    //领取勇者霸主奖励
    public class CMD_GODREGION_GET_HOST_REWARD : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8026;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await CastlePeakSystem.CMD_GODREGION_GET_HOST_REWARD(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
}
