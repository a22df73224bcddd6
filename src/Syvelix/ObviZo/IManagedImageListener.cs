/*
 * Callbacks a listener receives when a ManagedImage is fetched or released.
 */
namespace Syvelix.ObviZo {
	public interface IManagedImageListener
	{
		void OnImageFetch(ManagedImage image);
		void OnImageRelease(ManagedImage image);
	}
}
