using ETModel;
using System;
using numType = System.Int64;
// ReSharper disable All

namespace ETHotfix
{
	/// <summary>
	/// 装备精炼
	/// </summary>
	[Config((int)ETModel.ConfigType.GameData)]
	public partial class EquipRefineConfigCategory : ACategory<EquipRefineConfig>
	{
		//---data-start---
		//---data-end---

		// 构造函数
		public EquipRefineConfigCategory()
		{
			//---init-start---
			//---init-end---
		}

		//---func-start---
		/// <summary>
		/// 全局静态获取配置类,用来直接访问类的静态实例
		/// </summary>
		public static EquipRefineConfigCategory Instance;

		/// <summary>
		/// Fixed at 5 rather than read from the table.
		/// </summary>
		public int MaxSLevel => 5;

		public EquipRefineConfig GetConfig(EquipType equipType, int level)
		{
			// Row id is type*100 + level + 1, e.g. type 2 at level 0 gives 201.
			int id = (int)equipType * 100 + level + 1;
			return Get(id);
		}
		//---func-end---










        ///通过ConfigLoader加载配置文件的方式,直接构造出类对象,并保存到Instance
        public override Type ConfigType => typeof(EquipRefineConfig);
        public override string ConfigFile => "Equip/EquipRefineConfig";

        /// <summary>
        /// 初始化完成时调用
        /// </summary>
        public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
