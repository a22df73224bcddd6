/*
 * Shares a rendered message to Facebook. Share starts a coroutine that renders the message to a
 * texture, uploads it through the sibling Cloudinary component and opens a feed dialog with the
 * returned URL. Results arrive through plugin events, which set the static SharingFinished and
 * ShareResult that callers poll. Only one share runs at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

namespace Syvelix.ObviZo
{
	public class FacebookIntegration : MonoBehaviour {

		public TextureRenderer _textureRenderer;

		public enum ShareResultState {
			Error,
			Success,
			Canceled
		};

		private static FacebookIntegration instance;
		/// <summary>
		/// Starts true so the first Share may run. It stays false from Share until a plugin event
		/// or an upload failure sets it back.
		/// </summary>
		private static bool sharingFinished = true;
		private static ShareResultState shareResultState;

		private System.Action<string> onDialogCompletedWithUrl, onLoginFailed, onDialogFailed;

		public static FacebookIntegration Instance { get { return instance; } }
		public static bool SharingFinished { get { return sharingFinished; } }
		public static ShareResultState ShareResult { get { return shareResultState; } }

		// Use this for initialization
		void Start () {

			// Share goes through this instance, so it must not be called before Start has run.
			instance = this;

			FacebookManager.dialogCompletedWithUrlEvent += onDialogCompletedWithUrl = (url) => {
				Logger.Log( "FacebookIntegration", "Sharing success:" + url );
				sharingFinished = true;
				shareResultState = ShareResultState.Success;
			};
			
			// A failed login also counts as Canceled, not Error.
			FacebookManager.loginFailedEvent += onLoginFailed = (error) => {
				Logger.Log( "FacebookIntegration", "Login failed:" + error );
				sharingFinished = true;
				shareResultState = ShareResultState.Canceled;
			};

			FacebookManager.dialogFailedEvent += onDialogFailed = (error) => {
				Logger.Log( "FacebookIntegration", "Sharing canceled:" + error );
				sharingFinished = true;
				shareResultState = ShareResultState.Canceled;
			};

			Logger.Log( "FacebookIntegration", "Initializing Facebook" );
			FacebookAndroid.init( true );
		}

		void OnDestroy () {
			FacebookManager.dialogCompletedWithUrlEvent -= onDialogCompletedWithUrl;
			FacebookManager.loginFailedEvent -= onLoginFailed;
			FacebookManager.dialogFailedEvent -= onDialogFailed;
		}


		public static void Share( string message )
		{
			// Calls made while a share is pending are ignored, as are calls in the macOS editor.
			if(!sharingFinished || Application.platform == RuntimePlatform.OSXEditor)
				return;
			
			sharingFinished = false;
			instance.StartCoroutine( instance.RunAsyncShare( message ) );
		}

		IEnumerator RunAsyncShare( string message )
		{
			Cloudinary cloudinary = GetComponent<Cloudinary>();
			yield return StartCoroutine( cloudinary.UploadImage( _textureRenderer.CreateTexture( message ) ) );
			
			if(cloudinary.ImageURL == null)
			{
				// A failed upload ends the share here, without opening the dialog.
				sharingFinished = true;
				shareResultState = ShareResultState.Error;
				yield break;
			}
			
			Logger.Log( "FacebookIntegration", "Image URL:" + cloudinary.ImageURL );
			
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add( "link", "promo.example/lp/gogos/default" );
			parameters.Add( "name", "Talsatec Cytera Gogos" );
			parameters.Add( "picture", cloudinary.ImageURL );
			parameters.Add( "caption", "Baixe agora na App Store e Google Play" );
			parameters.Add( "description", "Organize suas figurinhas e Gogos!" );

			FacebookAndroid.showDialog( "stream.publish", parameters );
		}
	}
}
