/*
 * Holds a character's abilities keyed by AbilityTag and offers add, set, subtract and query
 * operations on them. Three kinds are created here: plain abilities through Ability.Create,
 * single-value ValueAbility and keyed MultAbility. A change to an existing ability applies only
 * while it is active and of the matching kind. Add and set create a missing tag with the given
 * value, while subtract and query on a missing tag do nothing or return zero. Dispose calls
 * OnDispose on every ability and then drops the dictionary.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CharacterAbility : Charater
    {
        /// <summary>
        /// Each tag holds at most one ability, and no add or set call replaces an existing entry.
        /// </summary>
        public Dictionary<AbilityTag, IAbility> Abilities;

        public CharacterAbility(UnitData unitData)
        {
            Abilities = new Dictionary<AbilityTag, IAbility>();
        }

        public override void Init(bool isPool = false)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            Abilities.Foreach((key, val) =>
            {
                val.OnDispose();
            });
            // After Dispose the dictionary is null, so no other member may be called on this
            // instance.
            Abilities = null;
        }

        public bool CheckAbility(AbilityTag tag)
        {
            if (!Abilities.TryGetValue(tag, out var ability))
            {
                return false;
            }

            // An ability that is present but inactive counts as absent.
            return ability.IsActive;
        }

        /// <summary>
        /// 更新技能
        /// </summary>
        public void RefreshAbility(AbilityTag tag, bool isAdd)
        {
            // isAdd true creates a plain ability if the tag is missing; isAdd false disposes and
            // removes it.
            if (isAdd)
            {
                AddAbility(tag);
                return;
            }

            RemoveAbility(tag);
        }

        /// <summary>
        /// 删除技能
        /// </summary>
        public void RemoveAbility(AbilityTag tag)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                // OnDispose is called while the entry is still in the dictionary, then the entry
                // is removed.
                ability.OnDispose();
                Abilities.Remove(tag);
            }
        }

        /// <summary>
        /// 添加技能
        /// </summary>
        public void AddAbility(AbilityTag tag)
        {
            if (!Abilities.ContainsKey(tag))
            {
                // An existing tag is left unchanged, whatever kind of ability it holds.
                Abilities.Add(tag, Ability.Create(tag));
            }
        }

        /// <summary>
        /// 添加技能
        /// </summary>
        public void AddAbility(AbilityTag tag, Fix64 value)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                // An inactive ability, or one of another kind, ignores the value and is not
                // replaced.
                if (ability.IsActive && ability is ValueAbility valueAbility)
                {
                    valueAbility.AddValue(value);
                }
            }
            else
            {
                // A missing tag starts as a ValueAbility holding this value.
                Abilities.Add(tag, ValueAbility.Create(tag, value));
            }
        }

        /// <summary>
        /// 添加技能
        /// </summary>
        public void AddAbility(AbilityTag tag, int key, Fix64 value)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                // key selects the sub-value inside the MultAbility; as above, the change is
                // ignored unless the ability is active and keyed.
                if (ability.IsActive && ability is MultAbility multAbility)
                {
                    multAbility.AddValue(key, value);
                }
            }
            else
            {
                // A missing tag starts as a MultAbility with this key and value.
                Abilities.Add(tag, MultAbility.Create(tag, key, value));
            }
        }

        /// <summary>
        /// 覆盖属性值
        /// </summary>
        public void SetAbility(AbilityTag tag, Fix64 value)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                if (ability.IsActive && ability is ValueAbility valueAbility)
                {
                    valueAbility.SetValue(value);
                }
            }
            else
            {
                // Setting a missing tag creates it with the value, exactly as adding would.
                Abilities.Add(tag, ValueAbility.Create(tag, value));
            }
        }

        /// <summary>
        /// 覆盖属性值
        /// </summary>
        public void SetAbility(AbilityTag tag, int key, Fix64 value)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                if (ability.IsActive && ability is MultAbility multAbility)
                {
                    multAbility.SetValue(key,value);
                }
            }
            else
            {
                // Likewise, a missing keyed tag is created rather than ignored.
                Abilities.Add(tag, MultAbility.Create(tag, key, value));
            }
        }

        /// <summary>
        /// 减属性值
        /// </summary>
        public void SubAbility(AbilityTag tag, Fix64 value)
        {
            // Subtracting from a missing tag creates nothing.
            if (Abilities.TryGetValue(tag, out var ability))
            {
                if (ability.IsActive && ability is ValueAbility valueAbility)
                {
                    valueAbility.SubValue(value);
                }
            }
        }

        /// <summary>
        /// 减属性值
        /// </summary>
        public void SubAbility(AbilityTag tag, int key, Fix64 value)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                if (ability.IsActive && ability is MultAbility multAbility)
                {
                    multAbility.SubValue(key, value);
                }
            }
        }

        public IAbility GetAbility(AbilityTag tag)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                return ability;
            }

            return null;
        }

        public Fix64 GetAbilityValue(AbilityTag tag)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                // Inactive abilities and abilities that are not ValueAbility read as zero.
                if (ability is ValueAbility valueAbility)
                {
                    if (!ability.IsActive)
                        return Fix64.zero;
                    return valueAbility.Value;
                }
            }

            return Fix64.zero;
        }

        public Fix64 GetAbilityValue(AbilityTag tag, int rule)
        {
            if (Abilities.TryGetValue(tag, out var ability))
            {
                if (!ability.IsActive)
                    return Fix64.zero;
                // rule is passed on to MultAbility.GetAbilityValue; a tag holding another kind of
                // ability yields zero through the null-conditional.
                return (ability as MultAbility)?.GetAbilityValue(rule) ?? Fix64.zero;
            }
            return Fix64.zero;
        }
    }
}
