using System;

namespace ETHotfix
{
    /// <summary>
    /// What an updating area does (NPAreaUpdate): its size and lifetime, how often it hits the
    /// units inside, the damage (first hit, later hits, growing with time), the pull, knock-back and
    /// buffs, the delays per wave, and its effects.
    /// </summary>
    [Serializable]
    public class AreaUpdateData
    {
        public float Area;
        public float LastTime;
        public float CheckInteval;
        public FloatList DelayTime = new FloatList();
        public float DamagePercent;
        public float LastDamagePercent;
        public float TimeDamagePercent;
        public float Adsorb;
        public float HitBack;
        public SingleBuffDataList BuffList = new SingleBuffDataList();
        public string Effect;
        public string HitEffect;
    }
}
