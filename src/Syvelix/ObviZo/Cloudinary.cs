/*
 * Uploads a texture as PNG to the Cloudinary image API with a signed form, and keeps the returned
 * URL for the caller to read once the coroutine finishes.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace Syvelix.ObviZo
{
	public class Cloudinary : MonoBehaviour {

		public string _cloudName;
		public string _apiKey;
		public string _apiSecret;

		private string imageUrl;

		public string ImageURL { get { return imageUrl; } }

		public IEnumerator UploadImage( Texture2D image ) {

			byte[] bytes = image.EncodeToPNG();
			// Whole seconds since the Unix epoch, as text; e.g. 1500000000.5 s elapsed becomes
			// "1500000000".
			string timestamp = ((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString();

			WWWForm form = new WWWForm();
			form.AddBinaryData("file", bytes, "share.png", "image/png");
			form.AddField("api_key", _apiKey);
			form.AddField("timestamp", timestamp);
			form.AddField("signature", GenerateSignature( timestamp ) );

			Logger.Log( "Cloudinary", "Uploading image");

			WWW www = new WWW("https://api.cloudinary.com/v1_1/" + _cloudName + "/image/upload", form);

			yield return www;

			if(www.error != null) {
				Logger.Log( "Cloudinary", "error:" + www.error );
				imageUrl = null;
			}
			else {
				Logger.Log( "Cloudinary", "reply:" + www.text );
				Dictionary<string, object> reply = Json.Deserialize( www.text ) as Dictionary<string, object>;
				// The reply's "url" field becomes ImageURL, so callers must wait for the coroutine
				// to finish before reading it.
				imageUrl = reply["url"] as string;
			}

			www.Dispose();
		}

		string GenerateSignature( string timestamp )
		{
			// The signed string is "timestamp=" and the value, followed directly by the secret; it
			// must use the same timestamp sent in the form.
			string signatureParams = "timestamp=" + timestamp + _apiSecret;
			return SHA1Util.SHA1HashStringForUTF8String( signatureParams );
		}
	}
}
