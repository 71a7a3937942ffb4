using System;

namespace ETModel
{
    /// <summary>
    /// Which attribute ids a rule of a character applies to.
    /// </summary>
    public interface IAttrRule : IDisposable
    {
        int Value { get; }

        bool IsMatchRule(int value);
    }
}
