/*
 * Formats a phone number in an InputField as the user types, choosing by the field's length when
 * to add parentheses around the first two digits and a hyphen. PhoneChanged must be wired to the
 * field's change event and relies on the field that Start found. PhoneNumber gives back the digits
 * only.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	/// <summary>
	/// A class that should be attached to a game object with an input field to format a user's phone number.
	/// </summary>
	public class PhoneFormatter : MonoBehaviour {
		private InputField phoneField;

		void Start() {
			phoneField = GetComponent<InputField>();
			if (phoneField == null) {
				Logger.Error("PhoneFormatter", "This component should be attached to a game object with a InputField");
			}
		}

		/// <summary>
		/// A public method to let the inputfield to call on its Phone changed event
		/// </summary>
		public void PhoneChanged() {
			int length = phoneField.text.Length;
			
			//(2
			if (length == 2) {
				// Typing "21" gives "(21)". The caret is moved to the end so that typing continues
				// after the closing parenthesis.
				phoneField.text = "(" + phoneField.text + ")";
				phoneField.MoveTextEnd(false);
			}
			//(21)
			else if (length == 3) {
				// Deleting the closing parenthesis leaves "(21", which becomes "2", because
				// Substring(1, 1) keeps one character after the opening parenthesis.
				phoneField.text = phoneField.text.Substring(1, length-2);
			}
				//(21)8
			else if (length > 4){
				//9 digits
				if (phoneField.text[4] == '9') {
					if (length == 10) {
						// If index 9 is already the hyphen, the user has just deleted the digit
						// after it, so the hyphen is dropped as well. Otherwise "(21)987654"
						// becomes "(21)98765-4".
						if (phoneField.text[9] == '-') {
							phoneField.text = phoneField.text.Substring(0, length - 1);
						}
						else {
							phoneField.text = phoneField.text.Substring(0, length-1) + "-" + phoneField.text[9];
							phoneField.MoveTextEnd(false);
						}
					}
				}
				//8 digits
				else if (phoneField.text[4] == '8') {
					if (length == 9) {
						if (phoneField.text[8] == '-') {
							phoneField.text = phoneField.text.Substring(0, length - 1);
						}
						else {
							phoneField.text = phoneField.text.Substring(0, length-1) + "-" + phoneField.text[8];
							phoneField.MoveTextEnd(false);
						}
					}
					else if (length == 14) {
						// Caps the eight-digit form at 13 characters, as in "(21)8765-4321".
						phoneField.text = phoneField.text.Substring(0, length-1);
					}
				}
			}
		}

		/// <summary>
		/// The phone number without any formatting
		/// </summary>
		/// <value>The phone number.</value>
		public string PhoneNumber {
			get {
				// For example, "(21)98765-4321" gives "21987654321".
				return phoneField.text.Replace("(", string.Empty)
									  .Replace(")", string.Empty)
									  .Replace("-", string.Empty);
			}
		}
	}
}
