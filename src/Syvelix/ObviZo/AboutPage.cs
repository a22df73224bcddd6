/*
 * Shows the app version in a label when the page starts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo  
{
	public class AboutPage : MonoBehaviour
	{
		public Text _versionNumberLabel;

		void Start() {
			_versionNumberLabel.text = AppInfo.Version;
		}
	}
}
