using System;

namespace ETHotfix
{
    /// <summary>
    /// Changes the unit's idle animation: only what the client shows, so on the server the node
    /// does nothing and passes.
    /// </summary>
    [Serializable]
    public class NPChangeAnim : NPImpactData
    {
        public string IdleAnim;
    }
}
