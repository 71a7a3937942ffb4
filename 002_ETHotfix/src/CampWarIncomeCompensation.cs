/*
 * Push handler that mails a role its camp war honor compensation as an item attachment. When the
 * pushed season version matches the role's current one, it also adds the honor to the role's
 * running HonorGained total.
 */
#nullable enable

namespace ETHotfix
{
    public class CampWarIncomeCompensation : ETModel.IPushHandler
    {
        private const string Mail_CampWarIncomeCompensationTitle = "Mail_CampWarIncomeCompensationTitle";
        private const string Mail_CampWarIncomeCompensationContent = "Mail_CampWarIncomeCompensationContent";

        /// <summary>
        /// Static readonly fields are localized once when the type is initialized, so every mail
        /// this handler builds reuses the same title and content text.
        /// </summary>
        private static readonly string MailTitle = ETModel.Mail.Localize(Mail_CampWarIncomeCompensationTitle);
        private static readonly string MailContent = ETModel.Mail.Localize(Mail_CampWarIncomeCompensationContent);

        public override string Name => "CampWarIncomeCompensation";

        public override async ETModel.ETTask Run(ETModel.Role role, ETModel.DData args)
        {
            var honor = args.QueryInt("honor");
            // Zero or negative honor sends no mail and changes no totals.
            if (honor <= 0)
            {
                await ETModel.ETTask.CompletedTask;
                return;
            }
            var version = args.QueryLong("version");
            // The send time comes from the push's time field, not the local clock. The mail is
            // posted before the version check, so the player gets the item even when versions
            // differ.
            var mail = ETModel.Mail.Personal.Create(MailTitle, MailContent)
                .SetAttach(ETModel.BonusInfo.Build(7060, honor), "余烬纷争", true)
                .SetSendTime(args.QueryLong("time"));
            MailComponentSystem.Post(mail, role.Guid);
            // Only the HonorGained counter depends on the version match. A mismatch is logged with
            // both versions and the item is still delivered.
            if (role.CampWarInfo.Version == version)
            {
                role.CampWarInfo.HonorGained += honor;
            }
            else
            {
                ETModel.Log.Warning($"余烬纷争未领取收益补发赛季不匹配，仅跳过荣誉累计，玩家:{role.Guid}，当前:{role.CampWarInfo.Version}，补发:{version}");
            }
            await ETModel.ETTask.CompletedTask;
        }
    }
}
