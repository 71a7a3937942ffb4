using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 表现层,仅客户端实现
	/// </summary>
	[HideInHierarchy]
	public class LogicUnit : BasicUnit
	{
		protected override void OnAwake()
		{
			base.OnAwake();
		}
		protected override void OnDisposed()
		{
			base.OnDisposed();
			// Cleared after the base teardown so the base dispose can still reach the unit.
			m_Unit = null;
		}
		/// <summary>
		/// 移除前准备处理
		/// </summary>
		public virtual void PreDispose()
		{
		}
        
		/// <summary>
		/// 清理模型
		/// </summary>
		public virtual void ClearModel()
		{
			// Only the bone component is removed; subclasses that load visuals add their own
			// cleanup.
			RemoveComponent<SpineBoneComponent>();
		}
        
		/// <summary>
		/// 加载模型
		/// </summary>
		public virtual void LoadGameObject(SpawnType spawnType)
		{
		}

		/// <summary>
		/// 刷新显示
		/// </summary>
		public virtual void RefreshScale()
		{
		}

		/// <summary>
		/// 设置单位的层级
		/// </summary>
		public virtual void SetUnitLayer(LayerType layerType)
		{
		}

		/// <summary>
		/// 设置单位的层级
		/// </summary>
		public virtual void SetUnitLayerByValue(int value)
		{
		}
	}
}
