/*
 * Applies a named attribute value to an AttrGroup, either overwriting it through SetAttr or
 * accumulating it through AddAttr. Both methods look the name up first in the attribute table and
 * then in the extended attribute table. From the config they work out a debuff flag and a plus
 * factor, which is one or zero. They pass both to SetAttrModifier or AddAttrModifier. A name found
 * in neither table raises an exception.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static class AttrGroupExtensions
    {
        public static void SetAttr(this AttrGroup self, string attr, Fix64 value)
        {
            var attrConfig = AttrConfigCategory.Instance.GetConfig(attr);
            if (attrConfig != null)
            {
                // A base attribute uses its own Debuff flag, and IsPlus becomes a Fix64 factor:
                // one when set, zero otherwise.
                self.SetAttrModifier(attr, value, attrConfig.Debuff, attrConfig.IsPlus ? Fix64.one : Fix64.zero);
                return;
            }
            // The name is not a base attribute, so the extended table is tried; its KeyStr names
            // the base attribute it extends.
            var extAttrConfig = ExtAttrConfigCategory.Instance.GetConfig(attr);
            if (extAttrConfig != null)
            {
                // The null check below decides whether the base entry or the extended entry
                // supplies the flags.
                attrConfig = AttrConfigCategory.Instance.Get(extAttrConfig.KeyStr);
                if (attrConfig != null)
                {
                    var bindConfig = AttrConfigCategory.Instance.GetConfig(attrConfig.BindAttr);
                    // The debuff flag comes from the entry named by the base attribute's BindAttr.
                    // A missing bind entry counts as not a debuff, because a null compared with
                    // true is false. The modifier is still stored under the extended name, not the
                    // base name.
                    self.SetAttrModifier(attr, value, bindConfig?.Debuff == true, attrConfig.IsPlus ? Fix64.one : Fix64.zero);
                }
                else
                {
                    // With no base entry, the extended config's own Debuff is used and the plus
                    // factor is always zero.
                    self.SetAttrModifier(attr, value, extAttrConfig.Debuff, Fix64.zero);
                }
                return;
            }
            // The exception message carries the unknown attribute name.
            throw new Exception("不存在属性：" + attr);
        }

        /// <summary>
        /// The attribute under its name (UnitAttr.Atn is "Atn").
        /// </summary>
        public static void AddAttr(this AttrGroup self, UnitAttr attr, Fix64 value)
        {
            // All lookup and modifier logic lives in the string overload; this overload only
            // converts the enum to its name.
            self.AddAttr(attr.ToString(), value);
        }

        /// <summary>
        /// Follows the same lookup chain as SetAttr and differs only in calling AddAttrModifier
        /// instead of SetAttrModifier.
        /// </summary>
        public static void AddAttr(this AttrGroup self, string attr, Fix64 value)
        {
            var attrConfig = AttrConfigCategory.Instance.GetConfig(attr);
            if (attrConfig != null)
            {
                self.AddAttrModifier(attr, value, attrConfig.Debuff, attrConfig.IsPlus ? Fix64.one : Fix64.zero);
                return;
            }
            var extAttrConfig = ExtAttrConfigCategory.Instance.GetConfig(attr);
            if (extAttrConfig != null)
            {
                attrConfig = AttrConfigCategory.Instance.Get(extAttrConfig.KeyStr);
                if (attrConfig != null)
                {
                    var bindConfig = AttrConfigCategory.Instance.GetConfig(attrConfig.BindAttr);
                    self.AddAttrModifier(attr, value, bindConfig?.Debuff == true, attrConfig.IsPlus ? Fix64.one : Fix64.zero);
                }
                else
                {
                    self.AddAttrModifier(attr, value, extAttrConfig.Debuff, Fix64.zero);
                }
                return;
            }
            throw new Exception("不存在属性：" + attr);
        }
    }
}
