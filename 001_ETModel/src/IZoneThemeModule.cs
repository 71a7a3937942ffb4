namespace ETModel
{
	/// <summary>
	/// 天域主题模块（ZoneThemeComponent 为每个实现类建一个实例）
	/// </summary>
	public interface IZoneThemeModule
	{
	}
}
