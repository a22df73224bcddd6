/*
 * Holds a shared string constant so callers reference one definition.
 */
namespace Syvelix.ObviZo
{
	public class AppTags
	{
		public const string ManagedImage = "ManagedImage";
	}
}
