/*
 * Wraps one panel image: it reparents the managed image to fill this item and passes clicks to the
 * panel controller set through SetController.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	
	public class PanelItem : MonoBehaviour {

		ManagedImage image;
		PanelController controller;

		public void AddImage(ManagedImage image) {
			RectTransform panelRectTransform = GetComponent<RectTransform>();

			RectTransform newImageRect = image.GetComponent<RectTransform>();
			newImageRect.SetParent(panelRectTransform);
			// Zero offsets stretch the image across the item's rectangle.
			newImageRect.offsetMax = new Vector2(0, 0);
			newImageRect.offsetMin = new Vector2(0, 0);

			this.image = image;
		}

		public string ImageFileName { get { return image.ImageFileName; } }
		public Image TheImage { get { return image.TheImage; } }

		public void OnClick() {
			// SetController must run before any click, since the controller is never assigned
			// elsewhere.
			controller.OnItemClick(this);
		}

		public void SetController(PanelController panelController) {
			controller = panelController;
		}
	}
}
