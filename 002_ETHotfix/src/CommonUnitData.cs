/*
 * Minimal unit data used for mirroring: it reports an unknown data type, is never a team unit,
 * returns only its assigned team data and subscribes to no events.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 用于镜像
	/// </summary>
	public class CommonUnitData : UnitData
	{
		public override TeamData TeamData => this.m_TeamData ?? (IsDomain ? null : null);
		public override int DataType => (int)UnitDataType.Unknown;
		public override bool IsTeamUnit => false;

		#region Awake
		protected override void Initialize()
		{
			base.Initialize();
		}

		protected override void OnDisposed()
		{
			base.OnDisposed();
		}

		protected override void DoRefresh(bool team = false)
		{
			base.DoRefresh(team);
		}
		#endregion

		protected override void RegisterEvents()
		{
		}
	}
}
