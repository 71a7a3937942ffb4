/*
 * Loads animation durations for each Spine model from the "Other/SpineData" text config when the
 * singleton component awakes, and answers lookups from them. The data sit in a nested dictionary
 * keyed by model, then by animation name. The awake system only forwards to Awake, so m_Dict
 * exists only after awake has run.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    [ObjectSystem]
    public class SpineDataAwakeSystem : AwakeSystem<SpineDataComponent>
    {
        public override void Awake(SpineDataComponent self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// Spine数据组件
    /// </summary>
    [HideInHierarchy]
    public class SpineDataComponent : SingleComponent<SpineDataComponent>
    {
        /// <summary>
        /// 攻击动画类型表
        /// </summary>
        public static List<string> AtkAnimTypes = new List<string>
        {
            "Attack","Attack2","Attack3",
        };

        /// <summary>
        /// 技能动画类型表
        /// </summary>
        public static List<string> SkillAtkAnimTypes = new List<string>
        {
            "SkillAtk1","SkillAtk2","SkillAtk3",
        };
        /// <summary>
        /// Maps a model to its animation names, and each name to a duration read as a float.
        /// </summary>
        private Dictionary<string, Dictionary<string, float>> m_Dict;

        public void Awake()
        {
            string text = ConfigHelper.GetText("Other/SpineData", ".txt");
            var data = new DData();
            data.ImportJson(text, 0);
            m_Dict = new Dictionary<string, Dictionary<string, float>>();

            foreach (var key in data.Keys)
            {
                var tmp = new Dictionary<string, float>();
                var value = data.QueryData(key);
                foreach (var key2 in value.Keys)
                {
                    // QueryFloat is given 0 as its fallback value.
                    tmp[key2] = value.QueryFloat(key2, 0);
                }

                m_Dict[key] = tmp;
            }
        }

        /// <summary>
        /// 是否存在Model
        /// </summary>
        public bool ExistModel(string model)
        {
            return m_Dict.ContainsKey(model);
        }

        /// <summary>
        /// Returns 0 for an empty animation name, an unknown model or an unknown animation, so
        /// callers can read 0 as no such animation.
        /// </summary>
        public float GetAnimTime(string model, string anim)
        {
            if (string.IsNullOrEmpty(anim))
            {
                return 0;
            }

            if (!m_Dict.ContainsKey(model))
            {
                return 0;
            }

            if (!m_Dict[model].ContainsKey(anim))
            {
                return 0;
            }

            return m_Dict[model][anim];
        }
    }

}
