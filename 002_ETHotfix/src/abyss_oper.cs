/*
 * GM command that grants abyss attributes or spells to a player by appending config IDs to the
 * lists in player.AbyssInfo. The type argument picks abyss_attr or abyss_spell. A positive id adds
 * one entry, and an id of zero or less adds every eligible config instead. Any other type does
 * nothing, and every path reports success, including the one that logs a bad job.
 */
using System;
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    [GM(GMType.ROLE, Op.OP)]
    public class abyss_oper : IGMCommand
    {
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            var type = args.QueryString("type");
            if (type == "abyss_attr")
            {
                var targetId = args.QueryInt("id");
                // The id packs two fields: the last digit is the config index and the rest is the
                // job, so id 23 means job 2, index 3. Only the index is looked up in
                // AbyssAttrConfig, while the full id is what gets stored.
                var targetIndex = targetId % 10;
                var targetJob = targetId / 10;
                // Jobs 0 to 5 are accepted. C# integer division truncates toward zero, so id -15
                // gives job -1 and is rejected, while -5 gives job 0 and falls through to the
                // add-all branch.
                if(targetJob < 0 || targetJob >= 6)
                {
                    Log.Error($"设置了错误的职业: {targetJob}");
                    return await ResponseUtil.SuccessTask();
                }
                var config = AbyssAttrConfigCategory.Instance.Get(targetIndex);
                // The missing-config error applies only to positive ids; a zero or negative id
                // skips this check and adds every config flagged IsAll.
                if (targetId > 0 && config == null)
                {
                    Log.Error($"不存在AbyssAttrConfig配置: {targetIndex}");
                }
                else
                {
                    // The list is created on first use. Entries are appended without checking for
                    // duplicates, so repeating the command adds the same id again.
                    if (player.AbyssInfo.AttrList == null) { player.AbyssInfo.AttrList = new List<int>(); }
                    if (targetId > 0)
                    {
                        player.AbyssInfo.AttrList.Add(targetId);
                    }
                    else
                    {
                        foreach(var item in AbyssAttrConfigCategory.Instance.GetAll())
                        {
                            config = (AbyssAttrConfig)item;
                            if (config.IsAll)
                            {
                                player.AbyssInfo.AttrList.Add(config.Id);
                            }
                        }
                    }
                    player.AbyssInfo.AttrList = player.AbyssInfo.AttrList;
                }
            }
            else if (type == "abyss_spell")
            {
                var targetId = args.QueryInt("id");
                var config = AbyssSpellConfigCategory.Instance.Get(targetId);
                if (targetId > 0 && config == null)
                {
                    Log.Error($"不存在AbyssSpellConfig配置: {targetId}");
                }
                else
                {
                    if (player.AbyssInfo.SpellList == null) { player.AbyssInfo.SpellList = new List<int>(); }
                    if (targetId > 0)
                    {
                        // Spells are stored offset by 104300, so id 5 is recorded as 104305; the
                        // add-all branch applies the same offset to every config not marked
                        // IsDisable.
                        player.AbyssInfo.SpellList.Add(104300 + targetId);
                    }
                    else
                    {
                        foreach (var item in AbyssSpellConfigCategory.Instance.GetAll())
                        {
                            config = (AbyssSpellConfig)item;
                            if (!config.IsDisable)
                            {
                                player.AbyssInfo.SpellList.Add(104300 + config.Id);
                            }
                        }
                    }
                    player.AbyssInfo.SpellList = player.AbyssInfo.SpellList;
                }
            }

            return await ResponseUtil.SuccessTask();
        }
    }
}
