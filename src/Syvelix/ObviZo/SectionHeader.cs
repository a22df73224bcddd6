/*
 * Sets the text of a section heading label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	public class SectionHeader : MonoBehaviour {

		public Text _label;

		public void UpdateLabel(string message) {
			_label.text = message;
		}
	}
}
