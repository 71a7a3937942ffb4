/*
 * Runs a single or ten-pull shape draw and only accepts num values 1 and 10. The cost is covered
 * by a free daily draw (single only), then by item 1081, then by diamonds within a daily cap.
 * After that it applies the draw, achievement progress, theme progress and bonus item 1080, and
 * returns the collected rewards.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_DRAWSHAPE: RoleCommand {
        public override ushort GetMsgID() {
            return 7555;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args) {
            
            int type = args.QueryInt ("num");
            switch (type) {
                case 1:
                case 10: {
                    // real is the number of paid draws. It drops to 0 when a single draw uses a
                    // free daily draw, while type still sets how many shapes are drawn.
                    int real = type;
                    
                    //檢查免費抽卡
                    if (type == 1 && role.Daily.FreeShapeDrawTimes < role.GetTotalDailyShapeFreeDraw()) {
                        real = 0;
                        role.Daily.FreeShapeDrawTimes += 1;
                    }
                    bool useDiamond = false;
                    if (real > 0) {
                        // Item 1081 is used only if it covers the whole count. There is no mix
                        // with diamonds, so a ten-pull with 9 items is paid fully in diamonds.
                        if (role.GetItemNum (1081) >= real) {
                            role.CostItem (1081, real, "形态抽卡");
                        } else {
                            //檢查每日鑽石抽卡額度
                            int cost = role.GetDailyRecord (1015);
                            int maxCost = role.GetShapeDrawMaxDaimondTimes ();
                            // Example: 8 diamond draws recorded today, a cap of 10 and a ten-pull
                            // give 8 + 10 > 10, so the request is refused before any diamond is
                            // spent.
                            if (cost + real > maxCost) {
                                return ResponseUtil.CommonError("Draw_NotEnough_RaceToken");
                            }

                            int diamond = role.GetShapeDrawDiamondCost (real);
                            if (!role.CheckDiamond (diamond)) {
                                return ResponseUtil.CommonError ("NotEnough_Diamond");
                            }

                            useDiamond = true;
                            role.UseDiamond (diamond, "形态抽卡");
                            role.AddDailyRecord (1015, type);
                        }

                    }

                    bool isTutorial = args.QueryBoolean ("isTutorial");
                    if (isTutorial) {
                        // The tutorial draw is honoured only while record 11 is not yet set.
                        isTutorial = !role.HasRecord (11);
                    }

                    List<DData> rewards = role.TryDrawShape (type, isTutorial, useDiamond, "形态抽卡");

                    //成就进度
                    role.AddTaskRecord (1081, type);
                    //记录神器服主题活动进度
                    role.AddThemeProg (101, type);
                    role.GiveBonus (1080, type, "形态抽卡");
                    // The bonus export gathered during this command is appended as the last
                    // element of rewards.
                    DData bonusInfos = role.Rewards.Export ();
                    rewards.Add (bonusInfos);
                    DData response = new DData ();
                    if (rewards != null) {
                        response.Add ("rewards", rewards);
                    }

                    return response;
                }
                default: {
                    return ResponseUtil.CommonError("Data_Error");
                }
            }
        }
    }
}
