/*
 * Displays one collection entry: it holds a managed image, shows its count as "x<n>", tints the
 * image when the count is zero, forwards plus and minus button presses to the controller, and can
 * show a name title.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	public class CollectionItem : MonoBehaviour {

		public RectTransform _imageRect;
		
		public GameObject _counter;
		public Text _counterLabel;
		public Button _decreaseButton;
		public Button _increaseButton;
		public Color _missingItemColor;

		public GameObject _title;
		public Text _name;
		
		public bool _shouldUpdateUIComponentsForOptimization;

		protected ManagedImage image;
		public bool ShouldUpdateUIComponentsForOptimization {
			get { return _shouldUpdateUIComponentsForOptimization; }
		}

		/// <summary>
		/// Toggles both the GameObjects and their Image components, plus the name text, so hidden
		/// parts are neither shown nor drawn.
		/// </summary>
		public void UpdateUIComponentsForOptimization(bool enabled) {
			_counter.SetActive(enabled);
			_decreaseButton.gameObject.SetActive(enabled);
			_increaseButton.gameObject.SetActive(enabled);

			Image counterImage = _counter.GetComponent<Image>();
			Image decreaseButtonImage = _decreaseButton.gameObject.GetComponent<Image>();
			Image increaseButtonImage = _increaseButton.gameObject.GetComponent<Image>();
			
			counterImage.enabled = enabled;
			decreaseButtonImage.enabled = enabled;
			increaseButtonImage.enabled = enabled;
			_name.enabled = enabled;
		}

		public void AddImage(ManagedImage image) {
			this.image = image;

			RectTransform newImageRect = image.GetComponent<RectTransform>();
			newImageRect.SetParent(_imageRect);
			// Zero offsets stretch the reparented image to fill the _imageRect anchors.
			newImageRect.offsetMax = new Vector2(0, 0);
			newImageRect.offsetMin = new Vector2(0, 0);
		}

		public void ActivateTitle() {
			_title.SetActive(true);
			// Needs AddImage to have run first, since the name is looked up by the stored image's
			// file name.
			_name.text = AppInfo.Instance.FindGogo(image.ImageFileName)._name;
		}

		public string ImageFileName { get { return image.ImageFileName; } }
		
		public void SetCounter(int counter) {
			_counterLabel.text = "x" + counter;
			
			// A count of zero tints the image with the missing colour; any other count restores
			// plain white.
			if (counter == 0) {
				image.TheImage.color = _missingItemColor;
			}else{
				image.TheImage.color = new Color(1f, 1f, 1f); 
			}
		}
		
		public void SetController(CollectionController collectionController) {
			// Each call adds another pair of listeners, so it should run once per item or each
			// press acts more than once.
			_decreaseButton.onClick.AddListener(()=>collectionController.DecreaseItem(this));
			_increaseButton.onClick.AddListener(()=>collectionController.IncreaseItem(this));
		}
	}
}
