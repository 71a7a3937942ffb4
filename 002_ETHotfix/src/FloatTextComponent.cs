namespace ETHotfix
{
    public class FloatTextComponent:ETModel.SingleComponent<FloatTextComponent>
    {
        /// <summary>
        /// 显示单元浮动文字
        /// </summary>
        /// <param name="content">内容</param>
        /// <param name="unit">目标对象</param>
        /// <param name="scale">缩放</param>
        public void ShowSpecial(string content, SubUnit unit, float delay = 0, float scale = 0)
        {
            
        }
    }
}
