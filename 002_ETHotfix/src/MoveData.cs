using System;

namespace ETHotfix
{
    /// <summary>
    /// What a moving magic does to the units it passes (NPMoveMagic): the check box it sweeps and
    /// how often, the damage, knock-back and buffs on the way out and (Back...) on the way back,
    /// and its effects.
    /// </summary>
    [Serializable]
    public class MoveData
    {
        public float Area;
        public float CheckInteval;
        public float CheckHeight;
        public float CheckWeight;
        public float DamagePercent;
        public float BackDamagePercent;
        public float HitBack;
        public SingleBuffDataList BuffList = new SingleBuffDataList();
        public SingleBuffDataList BackBuffList = new SingleBuffDataList();
        public string Effect;
        public string HitEffect;
        public StringList Skins = new StringList();
    }
}
