// Stand-in for the LitJson.Extensions add-on's JsonIgnore (the served LitJson package has no such
// attribute): marks a field as worked out at run time rather than read from or written to JSON.
using System;

namespace LitJson.Extensions
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
