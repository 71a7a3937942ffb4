/*
 * Two request handlers for the valentine question theme. The first settles it through
 * ThemeExtension.TryBalance and returns a finish flag plus the exported bonus. The second buys
 * extra attempts by charging diamonds per unit and adding them to BuyTimes. Both run their Check
 * helper first and return its error string as a common error.
 */
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// 通关情人问答活动（自动）
        /// </summary>
        public static async ETTask<DData> CMD_VALENTINE_QUESTION_BALANCE(this ThemeComponent self,
            Role role, DData args)
        {
            int id = args.QueryInt("id");
            var question = role.GetTheme<ValentineQuestion>(id);
            //检查活动状态
            var error = CheckValentineQuestionBalance(self, role, question);
            if (error != null)
                return ResponseUtil.CommonError(error);

            // If TryBalance returns false, an empty DData without the finish key is returned
            // rather than an error.
            DData response = new DData();

            //请求结算
            if (ThemeExtension.TryBalance(question, false))
            {
                response.Set("finish", true);
                response.Set("bonus", role.ExportBonus());
            }

            return response;
        }

        #region Other

        /// <summary>
        /// 情人问答购买次数
        /// </summary>
        public static async ETTask<DData> CMD_VALENTINE_QUESTION_BUY_TIMES(this ThemeComponent self,
            Role role, DData args)
        {
            int id = args.QueryInt("id");
            int num = args.QueryInt("num");
            
            var question = role.GetTheme<ValentineQuestion>(id);

            //检查活动状态
            var error = CheckValentineQuestionBuy(self, role, question, num);
            if (error != null)
                return ResponseUtil.CommonError(error);
            
            var ex = question.GetConfig();

            // The price is a flat 50 diamonds per attempt, so num 3 costs 150. num comes straight
            // from the request and is limited only by CheckValentineQuestionBuy.
            int diamond = num * 50;
            //扣除钻石
            role.UseDiamond(diamond, ex.Name);

            //记录
            question.BuyTimes += num;
            
            return ResponseUtil.Success;
        }

        #endregion
    }
}
