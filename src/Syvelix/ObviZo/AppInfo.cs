/*
 * Holds the app's build-wide constants and a scene-level list of rewarded Gogos, reachable through
 * a static Instance that is set when the component wakes.
 */
using UnityEngine;

namespace Syvelix.ObviZo
{
	/// <summary>
	/// ExecuteInEditMode makes Awake run in the editor as well, so Instance is set outside play
	/// mode too.
	/// </summary>
	[ExecuteInEditMode]
	public class AppInfo : MonoBehaviour {
	
		public const string Version			= "1.3";
		public const int VersionCode		= 1300000;
		public const string AppID			= "com.talsatec.br.DiisneyGogos";
		public const string KiwiAppID		= "YOUR_KIWI_APP_ID";
		public const string FlurryAPIKey	= "YOUR_FLURRY_API_KEY";
		public const string StoreSubscriptionID = "WAITING_TALSATEC_DEFINITION";
		public const string CarrierBillingSubscriptionID = "com.talsatec.br.DiisneyGogos.semanal.1";
		public const string HermesID		= "YOUR_HERMES_ID";
		public const string SenderID		= "YOUR_SENDER_ID";

		public Gogo[] _gogos;	// The rewarded Gogos

		/// <summary>
		/// The last AppInfo to wake wins, and Instance stays null until some Awake has run.
		/// </summary>
		private static AppInfo instance;

		void Awake()
		{
			instance = this;
		}

		public static AppInfo Instance
		{
			get { return instance; }
		}
	
		
		void Update () {

		}
		
		/**
		 * Find gogo using the image file name as key
		 */ 
		public Gogo FindGogo( string imageFileName )
		{
			// Linear search comparing _imageFileName exactly, case included; Array.Find yields the
			// type's default when nothing matches.
			return System.Array.Find<Gogo>( _gogos, (Gogo gogo) => { return gogo._imageFileName == imageFileName; } );
		}
	}
}
