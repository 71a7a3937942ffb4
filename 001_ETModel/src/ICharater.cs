using System;

namespace ETModel
{
    /// <summary>
    /// A set of attributes (Charater) that gives its pooled parts back on Dispose.
    /// </summary>
    public interface ICharater : IDisposable
    {
    }
}
