/*
 * Describes one element tier of the merge mode. A row holds its score at three levels, the tier it
 * merges into, its radius and mass, and its asset with an offset and padding. Each getter calls
 * Initialize, which fills every field from its column on the first call only. GetScore reads its
 * score through those same getters.
 */
namespace ETHotfix
{
	public class MergeBigWatermelonElementConfig : ETModel.IConfig
	{
				protected int m_Tier;
				protected int m_NextTier;
				protected int m_Score1;
				protected int m_Score2;
				protected int m_Score3;
				protected int m_Radius;
				protected int m_Mass;
				protected string m_Asset;
				protected float[] m_Offset;
				protected float m_Padding;
				/// <summary>
				/// Maps level 1, 2 or 3 to Score1, Score2 or Score3; any other level, including 0
				/// or a negative one, scores 0.
				/// </summary>
				public int GetScore(int level)
        {
            switch (level)
            {
                case 1: return Score1;
                case 2: return Score2;
                case 3: return Score3;
                default: return 0;
            }
        }
		/// <summary>
		/// 层级
		/// </summary>
		public int Tier
		{
			get
			{
				Initialize();
				return m_Tier;
			}
            protected set
            {
				m_Tier = value;
			}
		}
				/// <summary>
		/// 下一级
		/// </summary>
		public int NextTier
		{
			get
			{
				Initialize();
				return m_NextTier;
			}
            protected set
            {
				m_NextTier = value;
			}
		}
				/// <summary>
		/// 等级1的得分
		/// </summary>
		public int Score1
		{
			get
			{
				Initialize();
				return m_Score1;
			}
            protected set
            {
				m_Score1 = value;
			}
		}
				/// <summary>
		/// 等级2的得分
		/// </summary>
		public int Score2
		{
			get
			{
				Initialize();
				return m_Score2;
			}
            protected set
            {
				m_Score2 = value;
			}
		}
				/// <summary>
		/// 等级3的得分
		/// </summary>
		public int Score3
		{
			get
			{
				Initialize();
				return m_Score3;
			}
            protected set
            {
				m_Score3 = value;
			}
		}
				/// <summary>
		/// 半径
		/// </summary>
		public int Radius
		{
			get
			{
				Initialize();
				return m_Radius;
			}
            protected set
            {
				m_Radius = value;
			}
		}
				/// <summary>
		/// 质量
		/// </summary>
		public int Mass
		{
			get
			{
				Initialize();
				return m_Mass;
			}
            protected set
            {
				m_Mass = value;
			}
		}
				/// <summary>
		/// 资源名
		/// </summary>
		public string Asset
		{
			get
			{
				Initialize();
				return m_Asset;
			}
            protected set
            {
				m_Asset = value;
			}
		}
				/// <summary>
		/// 缩放偏移
		/// </summary>
		public float[] Offset
		{
			get
			{
				Initialize();
				return m_Offset;
			}
            protected set
            {
				m_Offset = value;
			}
		}
				/// <summary>
		/// 间距
		/// </summary>
		public float Padding
		{
			get
			{
				Initialize();
				return m_Padding;
			}
            protected set
            {
				m_Padding = value;
			}
		}
				public MergeBigWatermelonElementConfig()
        {
			m_HasBonus = false;
		}

		public override bool Initialize()
        {
			// Returns false at once after the first load; the setters below assign the fields
			// directly, so loading never re-enters Initialize.
			if (m_Initialized)
			{
				return false;
			}
						Tier = QueryInt("Tier");
						NextTier = QueryInt("NextTier");
						Score1 = QueryInt("Score1");
						Score2 = QueryInt("Score2");
						Score3 = QueryInt("Score3");
						Radius = QueryInt("Radius");
						Mass = QueryInt("Mass");
						Asset = QueryString("Asset");
						// Offset is read as a float array and Padding as a single float; the other
						// numeric columns are ints.
						Offset = QueryFloatArrayS("Offset");
						Padding = QueryFloat("Padding");
			return base.Initialize();
		}


				}
}
