namespace ETHotfix
{
    public enum EffectType
    {
        /// <summary>
        /// Values below 500 are good effects and values from 500 upward are bad, so the sign of an
        /// effect can be read from its range.
        /// </summary>
        None = 0,
        
        //好评
        Good = 100,
        AttrUp = 101,       //属性提升
        /// <summary>
        /// Shield points are temporary life; when the buff ends they turn into a real loss of life.
        /// </summary>
        Shield = 102,       //临时生命,buff结束会变成真实生命扣除 (护盾效果 治疗盾会转化到真实生命上)
        LastCure = 103,     //持续治疗,
        RyePVPBuff = 104,   // RaceTowerBattleField's camp attack bonus (number guessed)

        //差评
        Bad = 500,
        AttrDown = 501,         //属性下降
        Control = 502,          //角色控制
        LastDamage = 503,     //持续伤害,
        TeamPVPQuadrantCorrect = 504, // RallyMatchBattleField's weakening of the enemy camp (number guessed)
    }
}
