/*
 * Setup stores the user data and passes it, with this controller, to the AlbumView on the same
 * object; subclasses build the items, and Show plays the PageAnim.
 */
using UnityEngine;

namespace Syvelix.ObviZo {

	public abstract class AlbumController : MonoBehaviour {

		protected AlbumView albumView;
		protected UserData userData;

		public virtual void Setup(UserData userData) {
			this.userData = userData;
			albumView = GetComponent<AlbumView>();
			albumView.Setup(userData, this);
		}

		public abstract RectTransform CreateItem(ManagedImage image, UserData userData);

		public void Show() {
			GetComponent<PageAnim>().Show();
		}
	}
}
