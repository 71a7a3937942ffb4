/*
 * Serializable list of FeatureData entries, edited and stored as one field.
 */
using System;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    public class FeatureDataList : SerializedFieldList<FeatureData>
    {
    }
}
