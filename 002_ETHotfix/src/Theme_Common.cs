/*
 * Plain theme handler that keeps all default AThemeHandler behaviour.
 */
namespace ETHotfix
{
	public class Theme_Common : AThemeHandler
	{
	}
}
