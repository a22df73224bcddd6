/*
 * Builds a panel item for each album image and, on a tap, opens the gogo detail page if either
 * subscription check passes, or otherwise shows the subscribe dialog.
 */
using UnityEngine;

namespace Syvelix.ObviZo {

	public class PanelController : AlbumController {
		
		public PanelItem _panelItem;
		public GogoDetailsController _gogoDetailsController;
		public DialogBox _dialogBox;

		public override RectTransform CreateItem(ManagedImage image, UserData userData) {
			PanelItem panelItem = Instantiate(_panelItem) as PanelItem;
			panelItem.AddImage(image);
			// Links the item back so that its click can reach OnItemClick.
			panelItem.SetController(this);

			return panelItem.GetComponent<RectTransform>();
		}

		public void OnItemClick(PanelItem panelItem) {
			if (Subscription.CheckActiveStoreSubscription("WAITING_TALSATEC_DEFINITION") ||
               Subscription.CheckActiveCarrierBillingSubscription("com.talsatec.br.DranevioGogos.semanal.1")) {
				_gogoDetailsController.Show(panelItem.ImageFileName, panelItem.TheImage);
			}else{
				_dialogBox.ShowSubscribe();
			}
		}
	}
}
