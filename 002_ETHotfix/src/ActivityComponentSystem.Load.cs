/*
 * Registers Activity subclasses by type name for ActivityContainer to build, and releases the
 * activity handlers.
 */
using System;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
	public static partial class ActivityComponentSystem
	{
		/// <summary>
		/// 活动实体的构造器（ActivityContainer 按配置的 Entity 构造）
		/// </summary>
		private static void LoadConstructors(this ActivityComponent self)
		{
			// Cleared first so a reload keeps only the types found now.
			self.Constructors.Clear();
			Type[] argTypes = { typeof(DContainer), typeof(string), typeof(DData) };
			foreach (Type type in Game.EventSystem.GetSubclass(typeof(Activity)))
			{
				// Subclasses without a (DContainer, string, DData) constructor are skipped and
				// cannot be built.
				ConstructorInfo constructor = type.GetConstructor(argTypes);
				if (constructor != null)
				{
					self.Constructors[type.Name] = constructor;
				}
			}
			// The static creator captures this component, so containers build through its table.
			ActivityContainer.Creator = (container, index, entityDB) => self.Construct(container, index, entityDB);
		}

		/// <summary>
		/// 释放全部处理者
		/// </summary>
		public static void Unload(this ActivityComponent self)
		{
			foreach (IActivityHandler handler in self.Handlers.Values)
			{
				handler.Dispose();
			}
			self.Handlers.Clear();
			self.Opening.Clear();
		}
	}
}
