/*
 * Replaces the text of the Text component on the same game object once, in Start, with
 * _iosString on iOS and _androidString elsewhere; both are set in the Inspector. A missing Text
 * component is reported through Logger.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	/// <summary>
	/// A class that should be attached to a game object with a Text Component so that the text of such game object can be changed
	/// at runtime according to the platform the game is running on.
	/// </summary>
	public class PlatformTextFieldSwapper : MonoBehaviour {
		public string _iosString;
		public string _androidString;
		
		/// <summary>
		/// Switch the text based on the platform
		/// </summary>
		void Start() {
			Text textComponent = GetComponent<Text>();
			if (textComponent == null) {
				Logger.Log("PlatformTextFieldSwapper", "There should be a Text component on Game Object " + gameObject.name);
				return;
			}

			textComponent.text = Application.platform == RuntimePlatform.IPhonePlayer ? _iosString : _androidString;
		}
	}
}
