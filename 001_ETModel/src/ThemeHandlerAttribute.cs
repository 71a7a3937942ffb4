/*
 * Class attribute with a settable integer CType that stores the handler's subtype number.
 */
using System;

namespace ETModel
{
	/// <summary>
	/// 标记主题活动处理者及其处理的主题子类型（CType，见 ThemeSubType）
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ThemeHandlerAttribute : Attribute
	{
		public int CType { get; set; }
	}
}
