using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// A row that carries attributes, by name.
	/// </summary>
	public interface IMultiAttrConfig
	{
		IReadOnlyDictionary<string, Fix64> GetAttrs();
	}
}
