/*
 * Thin wrappers that start a Flurry session with the app's key and log named events, echoing each
 * one to the debug log.
 */
namespace Syvelix.ObviZo
{
	public class FlurryIntegration
	{
		public static void StartSession()
		{
			Syvelix.PlayKids.FlurryAgent.StartSession( AppInfo.FlurryAPIKey );
		}

		public static void Log( string eventName )
		{
			Syvelix.PlayKids.FlurryAgent.LogEvent( eventName, false );
			Logger.Log( "FlurryIntegration", "Logging event:" + eventName );
		}

	}
}
