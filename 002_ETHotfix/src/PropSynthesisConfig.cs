/*
 * Declares the category for item synthesis rows and the row type. Each row names the produced item
 * and its count, plus two integer arrays of cost ids and cost numbers, read lazily once like the
 * other configs.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PropSynthesisConfigCategory: ACategory<PropSynthesisConfig>
	{
		/// <summary>
		/// Null until EndInit has run, and a later instance replaces it.
		/// </summary>
		public static PropSynthesisConfigCategory Instance;
		public override System.Type ConfigType => typeof(PropSynthesisConfig);
		public override string ConfigFile => "PropSynthesisConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class PropSynthesisConfig: IConfig
	{
		protected int m_ItemId;
		public int ItemId
		{
			get
			{
				Initialize();
				return m_ItemId;
			}
			protected set
			{
				m_ItemId = value;
			}
		}
		protected int m_ItemNum;
		public int ItemNum
		{
			get
			{
				Initialize();
				return m_ItemNum;
			}
			protected set
			{
				m_ItemNum = value;
			}
		}
		protected int[] m_CostId;
		public int[] CostId
		{
			get
			{
				Initialize();
				return m_CostId;
			}
			protected set
			{
				m_CostId = value;
			}
		}
		protected int[] m_CostNum;
		public int[] CostNum
		{
			get
			{
				Initialize();
				return m_CostNum;
			}
			protected set
			{
				m_CostNum = value;
			}
		}
		public PropSynthesisConfig(): base()
		{
			m_HasBonus = false;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			ItemId = QueryInt("ItemId");
			ItemNum = QueryInt("ItemNum");
			// CostId and CostNum are separate columns, and their lengths are not checked against
			// each other here. Both getters return the stored arrays, not copies.
			CostId = QueryIntArrayS("CostId");
			CostNum = QueryIntArrayS("CostNum");
			return base.Initialize();
		}
	}
}
