/*
 * Sends user feedback as JSON over an HTTP POST. The request URL path depends on whether the
 * feedback is a suggestion or a failure report, and the body holds the email, device and version
 * info, and the message, prefixed with a code when a failure category is set. Errors are only
 * logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

namespace Syvelix.ObviZo {

	public class TalsatecRequest {
		/// <summary>
		/// Maps to message prefixes in GetMessage; None adds no prefix.
		/// </summary>
		public enum FailureCategory {
			None,
			CantEnterArea,
			UpdateFailure,
			DoesntWork,
			AppIsFreezing,
			ClosingUnexpectedly
		}

		string BaseUrl = "https://feedback.example:8090/appFeedback/service/feedback/application/";

		/// <summary>
		/// Runs only when iterated, for example by StartCoroutine. The path is the base URL, then
		/// "improvement" or "failure", then "/br/", then appID.
		/// </summary>
		public IEnumerator Execute(bool isSuggestion, string appID, string email, string message, FailureCategory failCategory = FailureCategory.None) {
			string commentType;
			if (isSuggestion) {
				commentType = "improvement";
			}else{
				commentType = "failure";
			}
			
			var urlPath = BaseUrl + commentType + "/br/" + appID;
			var jsonMessage = CreateJson(email, message, failCategory);
			var headers = new Dictionary<string, string>();
			headers.Add("accept", "application/json");
			headers.Add("content-Type", "application/json");
			// ASCII encoding turns any non-ASCII character in the JSON, such as accented letters,
			// into '?'.
			var postData = Encoding.ASCII.GetBytes(jsonMessage.ToCharArray());
			WWW www = new WWW(urlPath, postData, headers);
			yield return www;
			
			// A failed request is logged and nothing is returned to the caller.
			if (!string.IsNullOrEmpty(www.error)) {
				Logger.Log("TalsatecRequest", "request error:" + www.error);
			}
		}
		
		string CreateJson(string email, string message, FailureCategory failCategory) {
			var jsonMessage = new Dictionary<string, object>();
			jsonMessage["userMail"] = email;
			// The email is sent twice, as userMail and again as userId inside info.
			jsonMessage["info"] = GetInfo(email);
			jsonMessage["message"] = GetMessage(message, failCategory);

			return MiniJSON.Json.Serialize(jsonMessage);
		}
		
		Dictionary<string, string> GetInfo(string email) {
			Dictionary<string, string> info = new Dictionary<string, string>();
			
			var platform = "Android";

			// Produces, for example, Android:"42", with the code in literal quotes.
			info["versionCode"] = platform + ":\"" + AppInfo.VersionCode + "\"";
			info["versionName"] = AppInfo.Version;
			info["soVersion"] = platform + "." + ExtractSOVersion(UnityEngine.SystemInfo.operatingSystem);
			info["userAgent"] = UnityEngine.SystemInfo.deviceModel;
			info["userId"] = email;

			return info;
		}
		
		string ExtractSOVersion(string operatingSystem) {
			// Strips the "Android OS " prefix, so "Android OS 9" gives "9" and soVersion becomes
			// "Android.9".
			return operatingSystem.Replace("Android OS ", "");
		}
		
		string GetMessage(string message, FailureCategory failCategory) {
			string categoryCode;
			switch (failCategory) {
				case FailureCategory.None:
					return message;
				case FailureCategory.CantEnterArea:
					categoryCode = "C01*";
					break;
				case FailureCategory.UpdateFailure:
					categoryCode = "C02*";
					break;
				case FailureCategory.DoesntWork:
					categoryCode = "C03*";
					break;
				case FailureCategory.AppIsFreezing:
					categoryCode = "C04*";
					break;
				// ClosingUnexpectedly has no case of its own and gets "C05*" here.
				default:
					categoryCode = "C05*";
					break;
			}
			
			return categoryCode + message;
		}
	}
}
