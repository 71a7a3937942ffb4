/*
 * Groups mail configs with a positive UnlockType by that type and sorts each group by a key built
 * from UnlockValue. When an unlock event reports a type and value, CheckMails walks that group in
 * sorted order, posts every mail whose value matches to the player, and stops at the first mail
 * whose value is higher. Mails with UnlockType 0 or below are never posted from here. Instance is
 * set only when EndInit runs.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config(4095)]
    public class MailConfigCategory : ACategory<MailConfig>
    {
        private Dictionary<int, List<MailConfig>> m_UnlockMails;

        public static MailConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_UnlockMails = new Dictionary<int, List<MailConfig>>();
            foreach (var c in dict.Values)
            {
                if (c.UnlockType > 0)
                {
                    int type = c.UnlockType;
                    if (!m_UnlockMails.ContainsKey(type))
                        m_UnlockMails[type] = new List<MailConfig>();
                    m_UnlockMails[type].Add(c);
                }
            }
            foreach (var list in m_UnlockMails.Values)
            {
                list.SortQ(this.UnlockSort);
            }
        }

        private ulong UnlockSort(MailConfig config)
        {
            ulong sortValue = 0;
            // The key is built from UnlockValue alone, so mails sharing a value have no defined
            // order relative to each other.
            sortValue.SetSortValueBits(0, 30, config.UnlockValue);
            return sortValue;
        }

        public List<MailConfig> GetUnlockMails(int unlockType)
        {
            if(m_UnlockMails.TryGetValue(unlockType, out List<MailConfig> list))
            {
                // Returns the cached list itself, so a caller that changes it changes the group
                // CheckMails reads; unknown types give null.
                return list;
            }
            return null;
        }

        public void CheckMails(int unlockType, int unlockValue, string guid)
        {
            if(!m_UnlockMails.TryGetValue(unlockType, out List<MailConfig> list))
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                MailConfig c = list[i];
                // Example: values 1, 3, 3, 5 and a reported 3 post both mails with value 3 and
                // stop at 5; smaller values are passed over.
                if (c.UnlockValue == unlockValue)
                {
                    MailComponentSystem.Post(Mail.Personal.Import(c.Export()), guid);
                }
                else if(c.UnlockValue > unlockValue)
                {
                    break;
                }
            }
        }

        public override System.Type ConfigType => typeof(MailConfig);

        public override string ConfigFile => "Cluster/Config/MailConfig";

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
