/*
 * Drives the collection album. It counts owned items in either the sticker or the gogo counter
 * table, chosen by the album's content type, and builds one prefab per image layout. The plus and
 * minus buttons on each item change that table, save the user data and refresh the stats. Sharing
 * builds lists of repeated and missing item names, posts a message through the Facebook
 * integration and polls until the share finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {

	public class CollectionController : AlbumController {

		public CollectionItem _singlePortrait;
		public CollectionItem _leftPortraitDouble;
		public CollectionItem _rightPortraitDouble;
		public CollectionItem _topLandscapeDouble;
		public CollectionItem _bottomLandscapeDouble;
		public CollectionItem _bottomLeftQuadPortrait;
		public CollectionItem _bottomRightQuadPortrait;
		public CollectionItem _leftTriplePortrait;
		public CollectionItem _middleTriplePortrait;
		public CollectionItem _rightTriplePortrait;
		public Image _progressBar;
		public Text _progressLabel;
		public Text _myItemsCounter;
		public Text _collectionTotal;
		public Text _repeatItemsCounter;

		public DialogBox _dialogBox;
		public int _maxItemCount;
		public float _shareDelay;
		public float _shareMessageResultSeconds;

		public override void Setup(UserData userData) {
			base.Setup(userData);

			UpdateStats(userData);
		}
		
		public void UpdateStats(UserData userData) {
			int totalItems;

			// Owned items are the keys present in the counter table, so duplicates of one item
			// still count once here.
			if (albumView._contentType == AlbumView.ContentType.Stickers) {
				totalItems = userData.StickerCounters.Count;
			}else{
				totalItems = userData.GogoCounters.Count;
			}

			_myItemsCounter.text = totalItems.ToString();
			_collectionTotal.text = albumView.AlbumImages.Count.ToString();
			_repeatItemsCounter.text = GetRepeatItemsCount(userData).ToString();

			// Integer percent, for example 7 owned of 30 images gives 700 / 30 = 23, which selects
			// the sprite "PercentBar/PercentBar_23".
			int progressPercent = totalItems * 100 / albumView.AlbumImages.Count;
			_progressLabel.text = progressPercent.ToString();

			StartCoroutine(UpdateProgressBar(progressPercent));
		}

		IEnumerator UpdateProgressBar(int progressPercent) {
			// The progress bar is one pre-made sprite per percent, loaded asynchronously from
			// Resources.
			ResourceRequest request = Resources.LoadAsync<Sprite>("PercentBar/PercentBar_" + progressPercent);
			yield return request;

			_progressBar.sprite = request.asset as Sprite;
			// A missing sprite leaves the bar empty and is only logged.
			if (_progressBar.sprite == null) {
				Logger.Log("CollectionController", "Failed to load progress bar for percent: " + progressPercent);
			}

			// Frees the previously shown bar sprite once nothing references it.
			Resources.UnloadUnusedAssets();
		}
		
		int GetRepeatItemsCount(UserData userData) {
			Dictionary<string, int> counters;
			
			if (albumView._contentType == AlbumView.ContentType.Stickers) {
				counters = userData.StickerCounters;
			}else{
				counters = userData.GogoCounters;
			}

			int repeatedItems = 0;
			foreach (var imageCounter in counters) {
				// Only items with a count above 1 count as repeated; a count of exactly 1 does
				// not.
				if (imageCounter.Value > 1) repeatedItems++;
			}

			return repeatedItems;
		}
		
		public override RectTransform CreateItem(ManagedImage image, UserData userData) {
			CollectionItem newItem = null;
			// Layouts without a matching case leave newItem null.
			switch(image.Config.layout) {
				case ImageDatabase.ImageConfig.Layout.SinglePortrait:
					newItem = Instantiate(_singlePortrait) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.LeftPortraitDouble:
					newItem = Instantiate(_leftPortraitDouble) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.RightPortraitDouble:
					newItem = Instantiate(_rightPortraitDouble) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.TopLandscapeDouble:
					newItem = Instantiate(_topLandscapeDouble) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.BottomLandscapeDouble:
					newItem = Instantiate(_bottomLandscapeDouble) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.BottomLeftQuadPortrait:
					newItem = Instantiate(_bottomLeftQuadPortrait) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.BottomRightQuadPortrait:
					newItem = Instantiate(_bottomRightQuadPortrait) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.LeftTriplePortrait:
					newItem = Instantiate(_leftTriplePortrait) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.MiddleTriplePortrait:
					newItem = Instantiate(_middleTriplePortrait) as CollectionItem;
					break;
				case ImageDatabase.ImageConfig.Layout.RightTriplePortrait:
					newItem = Instantiate(_rightTriplePortrait) as CollectionItem;
					break;
			}
			
			newItem.AddImage(image);
			newItem.SetCounter(userData.GetCounterForImage(image.ImageFileName));
			newItem.SetController(this);

			// Only gogo items show a name title; sticker items do not.
			if (albumView._contentType == AlbumView.ContentType.Gogos) {
				newItem.ActivateTitle();
			}
			
			return newItem.GetComponent<RectTransform>();
		}
		
		public void Share() {
			List<string> repeatedItems;
			List<string> missingItems;
			
			string neededGeneric, haveGeneric;
			if (albumView._contentType == AlbumView.ContentType.Stickers) {
				RetrieveSharingInfo(userData.StickerCounters, out repeatedItems, out missingItems);
				neededGeneric = "das figurinhas: ";
				haveGeneric = "figurinhas repetidas: ";
				FlurryIntegration.Log("Share: Stickers");
			}else{
				RetrieveSharingInfo(userData.GogoCounters, out repeatedItems, out missingItems);
				neededGeneric = "dos Gogos: ";
				haveGeneric = "Gogos repetidos: ";
				FlurryIntegration.Log("Share: Gogos");
			}

			var imagesIHaveString = ListItemsForMessage(repeatedItems);
			var imagesINeedString = ListItemsForMessage(missingItems);
			string message;

			// Picks the message by which lists have entries: only missing, only repeated, or both;
			// with neither list, nothing is shared.
			if (imagesIHaveString == null && imagesINeedString != null) {
				message = StringDatabase.ShareMsgINeed + neededGeneric + imagesINeedString;
			}else if(imagesIHaveString != null && imagesINeedString == null) {
				message = StringDatabase.ShareMsgIHave + haveGeneric + imagesIHaveString;
			}else if(imagesIHaveString != null && imagesINeedString != null) {
				message = StringDatabase.ShareMsgHave + haveGeneric + imagesIHaveString + StringDatabase.ShareMsgNeed + neededGeneric + imagesINeedString;
			}else{
				//still nothing to send
				return;
			}

			StartCoroutine(AsyncShare(message));
		}

		IEnumerator AsyncShare(string message) {
			// The wait dialog stays up through the delay and the share. If the result matches none
			// of the three cases, it keeps the wait text until it is hidden.
			_dialogBox.ShowBasic(StringDatabase.WaitForShare, true);
			yield return new WaitForSeconds(_shareDelay);

			FacebookIntegration.Share(message);

			// Polls every 0.1 seconds; the loop ends only when the integration reports that
			// sharing has finished.
			while (!FacebookIntegration.SharingFinished) {
				yield return new WaitForSeconds(0.1f);
			}

			switch (FacebookIntegration.ShareResult) {
				case FacebookIntegration.ShareResultState.Error:
					_dialogBox.UpdateBasic(StringDatabase.ShareError, false);
					break;
				case FacebookIntegration.ShareResultState.Canceled:
					_dialogBox.UpdateBasic(StringDatabase.ShareCancel, false);
					break;
				case FacebookIntegration.ShareResultState.Success:
					_dialogBox.UpdateBasic(StringDatabase.ShareSuccess, false);
					break;
			}

			yield return new WaitForSeconds(_shareMessageResultSeconds);
			_dialogBox.Hide();
		}

		string ListItemsForMessage(List<string> items) {
			// Returns null rather than an empty string, so Share can tell "nothing to list" apart
			// from a list.
			if (items.Count == 0) return null;
			
			StringBuilder builder = new StringBuilder(64);
			// Joins with ", ", for example ["12", "40", "7"] becomes "12, 40, 7".
			builder.Append(items[0]);

			for (int i = 1; i < items.Count; i++) {
				builder.Append(", ");
				builder.Append(items[i]);
			}

			return builder.ToString();
		}
		
		void RetrieveSharingInfo(Dictionary<string, int> counters, out List<string> repeated, out List<string> missing) {
			repeated = new List<string>();
			missing  = new List<string>();
			
			// An image absent from the table counts as missing, which holds because DecreaseItem
			// removes keys that reach zero.
			foreach (var images in albumView.AlbumImages) {
				var managedImage = images.Value;
				
				if (counters.ContainsKey(managedImage.ImageFileName)) {
					if (counters[managedImage.ImageFileName] > 1) {
						repeated.Add(ExtractImageName(managedImage.ImageFileName));
					}
				}else{
					missing.Add(ExtractImageName(managedImage.ImageFileName));
				}
			}
		}
		
		/// <summary>
		/// Keeps only the trailing run of letters and digits, for example "sticker_012" gives
		/// "012". If the last character is not a letter or digit, the result is empty.
		/// </summary>
		string ExtractImageName(string imageFileName) {
			Stack<char> invertedChararacters = new Stack<char>(imageFileName.Length);
			for (int i = imageFileName.Length - 1; i >= 0 && Char.IsLetterOrDigit(imageFileName[i]); i--) {
				// Characters are read backward, and the stack restores their forward order when
				// popped.
				invertedChararacters.Push(imageFileName[i]);
			}
			
			StringBuilder imageName = new StringBuilder(invertedChararacters.Count);
			while (invertedChararacters.Count > 0) {
				imageName.Append(invertedChararacters.Pop());
			}
			
			return imageName.ToString();
		}
		
		public void DecreaseItem(CollectionItem item) {
			Dictionary<string, int> counters = GetCounters();

			// Items not in the table are already at zero, so there is nothing to decrease.
			if (!counters.ContainsKey(item.ImageFileName)) return;
			
			int counter = counters[item.ImageFileName];
			counter--;
			if (counter == 0) {
				// A zero count is stored as a missing key so that the owned count and the missing
				// list stay consistent.
				counters.Remove(item.ImageFileName);
			}else{
				counters[item.ImageFileName] = counter;
			}
			
			// Saves before refreshing the item label and the stats.
			userData.Save();
			item.SetCounter(counter);
			UpdateStats(userData);
		}
		
		public void IncreaseItem(CollectionItem item) {
			Dictionary<string, int> counters = GetCounters();
			int counter = 0;

			if (counters.ContainsKey(item.ImageFileName))
				counter = counters[item.ImageFileName];

			// Caps the count, for example with _maxItemCount 99 a further press at 99 changes
			// nothing and saves nothing.
			if (counter == _maxItemCount) return;
			
			counter++;
			counters[item.ImageFileName] = counter;
			userData.Save();
			item.SetCounter(counter);
			UpdateStats(userData);
		}

		Dictionary<string, int> GetCounters() {
			if (albumView._contentType == AlbumView.ContentType.Stickers) {
				return userData.StickerCounters;
			}else{
				return userData.GogoCounters;
			}
		}

	}
}
