using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class WordFilterSystem
    {
        /// <summary>
        /// The web admin's filter words (RegexFraud, RegexWords or RegexNames, HttpAuditServer): posted to the
        /// gate servers as AdminOper.SetFilterWord, whose AdminApi.SetFilterWord reads them as key and value.
        /// </summary>
        public static async ETTask<DData> SetFilterWordAsync(this WordFilterComponent self, string type, string content)
        {
            await WebAdminApi.Post(App.Config.ManagerServer.GetServers(AppType.Gate), AdminOper.SetFilterWord, new DData("key", type, "value", content));
            return AdminResult.Success();
        }

        /// <summary>
        /// On a gate: the posted words take the place of one set of WordFilter's (RegexFraud its FraudWords,
        /// RegexWords its Words, RegexNames its NameWords). The content is read as the alternation of a regex,
        /// one word between each '|' (guessed from its name regContent; lines are taken as separators too).
        /// </summary>
        public static void SetFilterWord(this WordFilterComponent self, string key, string value)
        {
            HashSet<string> words;
            switch (key)
            {
                case "RegexFraud":
                    words = WordFilter.I.FraudWords;
                    break;
                case "RegexWords":
                    words = WordFilter.I.Words;
                    break;
                case "RegexNames":
                    words = WordFilter.I.NameWords;
                    break;
                default:
                    Log.Warning($"SetFilterWord: unknown type {key}");
                    return;
            }

            words.Clear();
            foreach (string word in (value ?? "").Split(new[] { '|', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string trimmed = word.Trim();
                if (trimmed.Length > 0)
                {
                    words.Add(trimmed);
                }
            }
        }
    }
}
