/*
 * Class attribute that records one EThemeType, exposed through the read-only Type property.
 */
using System;

namespace ETModel
{
	/// <summary>
	/// 标记主题活动处理者所属的活动类型（见 EThemeType）
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ThemeAttribute : Attribute
	{
		public EThemeType Type { get; }

		public ThemeAttribute(EThemeType type)
		{
			this.Type = type;
		}
	}
}
