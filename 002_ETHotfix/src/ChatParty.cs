/*
 * Legion channel: only legion members can speak, and each legion's history lives in a box named by
 * its guid. A chat is stored on the legion's master server; a non-master server forwards it there.
 * Send with an explicit target compares the guid's app id with this app to choose between the
 * local box and a zone post. Update broadcasts the box to the legion's members.
 */
using ETModel;
using System.Security.Cryptography;

namespace ETHotfix
{
    public class ChatParty : AChat
    {
        public override int Channel => ChatChannel.Party;

        public override async ETTask<string> Check(Role role, Chat chat)
        {
            if (!role.Legion.IsJoin)
            {
                return $"Legion_NotJoin";
            }
            var errMsg = await base.Check(role, chat);
            if (errMsg is not null)
            {
                return errMsg;
            }
            return null;
        }

        public override void Send(Chat chat, string target)
        {
            // A matching app id means this app holds the legion, so the chat is stored locally.
            if (RadixHelper.AppId(target) == App.AppId)
            {
                SingleComponent<ChatComponent>.Instance.SendToBox(Channel, target, chat);
            }
            else
            {
                Api.Legion.PostZoneDist(target, (ushort)ZoneMessage.Legion_Chat,
                    new DData { ["legion"] = target, ["chat"] = chat });
            }
        }

        protected override void DoSend(Role role, Chat chat)
        {
            // When no zone legion is found, the chat is dropped.
            var legion = LegionSystem.GetZoneLegion(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (legion is not null)
            {
                if (legion.IsMaster)
                {
                    SingleComponent<ChatComponent>.Instance.SendToBox(Channel, legion.Guid, chat);
                }
                else
                {
                    legion.PostMaster((ushort)ZoneMessage.Legion_Chat,
                        new DData { ["legion"] = legion.Guid, ["chat"] = chat });
                }
            }
        }

        protected override void OnBuild(Role role, Chat chat)
        {
            // TargetGuid and TargetName stay unset when no zone legion is found.
            var legion = LegionSystem.GetZoneLegion(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (legion is not null)
            {
                chat.TargetGuid = legion.Guid;
                chat.TargetName = legion.Name;
            }
        }

        public override void Sync(Role role)
        {
            var guid = role.Legion.Guid;
            // A player outside a legion has a null guid and gets no history.
            if (guid is not null)
            {
                SingleComponent<ChatComponent>.Instance.Sync(role, guid);
            }
        }
    }
}
