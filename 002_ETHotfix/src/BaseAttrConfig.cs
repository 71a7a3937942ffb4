/*
 * Base attribute row with a starting Value that grows linearly by Grow per level.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 基础属性配置
    /// </summary>
    public class BaseAttrConfig : IConfig
    {
        public virtual string Attr
        {
            get;
            protected set;
        }

        public virtual Fix64 Value
        {
            get;
            protected set;
        }

        public virtual Fix64 Grow
        {
            get;
            protected set;
        }

        public virtual int Item
        {
            get;
            protected set;
        }

        public virtual Fix64 GetValue(int level = 0)
        {
            // Level 0 gives Value alone; e.g. Value 10, Grow 2, level 3 gives 10 + 2 × 3 = 16.
            return Value + Grow * level;
        }
    }
}
