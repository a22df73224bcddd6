/*
 * Prefixes each message with its system name in square brackets and sends it to the Unity console,
 * in debug builds only; e.g. Log("ImageManager", "Removing image") prints "[ImageManager] Removing
 * image".
 */
using System.Text;
using UnityEngine;

namespace Syvelix.ObviZo
{
	/**
	 * Logs class, only emits logging in debug mode
	 */ 
	public static class Logger
	{
		private const int LogMessageMemUsed = 64;

		/**
		 * Utility function to log messagens for a specific system (class)
		 */
		public static void Log( string system, string message )
		{
			DoLog( system, message, Debug.Log );
		}

		/**
		 * Utility function to log errors to the Unity console
		 */ 
		public static void Error( string system, string message)
		{
			DoLog( system, message, Debug.LogError );
		}

		private static void DoLog( string system, string message, LogCallback callback )
		{
			if ( Debug.isDebugBuild )
			{
				// 64 is only the starting capacity; longer messages grow the builder.
				StringBuilder sb = new StringBuilder( LogMessageMemUsed );
				sb.Append( '[' );
				sb.Append( system );
				sb.Append( "] " );
				sb.Append( message );
				callback( sb );
			}
		}

		/// <summary>
		/// Takes object to match Debug.Log and Debug.LogError, which render the builder through
		/// ToString.
		/// </summary>
		private delegate void LogCallback( object message );
	}

}
