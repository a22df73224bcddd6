/*
 * Fills a detail page with a gogo's name, four attribute values and the tapped portrait sprite,
 * then animates the page in or out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	
	public class GogoDetailsController : MonoBehaviour {

		public AppInfo _appInfo;
		public Text _title;
		public Text _courageAmount;
		public Text _humourAmount;
		public Text _teamSpiritAmount;
		public Text _friendshipAmount;
		public Image _portrait;

		PageAnim pageAnim;

		void Start() {
			pageAnim = GetComponent<PageAnim>();
		}

		public void Show(string imageFileName, Image image) {
			// Looks the gogo up by the image file name; the portrait reuses the tapped item's
			// sprite rather than loading its own.
			Gogo gogo = _appInfo.FindGogo(imageFileName);

			_title.text = gogo._name;
			_courageAmount.text = gogo._courage.ToString();
			_humourAmount.text = gogo._humour.ToString();
			_teamSpiritAmount.text = gogo._teamSpirit.ToString();
			_friendshipAmount.text = gogo._friendship.ToString();
			_portrait.sprite = image.sprite;

			pageAnim.Show();
		}

		public void Hide() {
			pageAnim.Hide();
		}
	}
}
