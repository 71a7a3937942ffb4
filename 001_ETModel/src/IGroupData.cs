using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A group of rows kept under one id (FishRateGroup: a fish pool's reward entries).
    /// </summary>
    public interface IGroupData<T>
    {
        int Id { get; }

        List<T> Datas { get; }
    }
}
