/*
 * Runs the photo camera page. On show it asks for camera permission, picks a front-facing camera
 * or else the first device, and plays it into a scaled, rotated preview. A snapshot copies the
 * live frame, turns it, blends the selected frame overlay into it and hands the result to the
 * photo check page. The webcam texture is created once and reused; Hide stops coroutines and the
 * camera.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	
	public class GogoCameraController : MonoBehaviour {

		public RawImage _photo;
		public CheckPhotoController _checkPhotoController;
		public Texture2D[] _frames;
		public RawImage _cover;
		public Image _frame;
		public DialogBox _dialogBox;
		public int _baseLayoutWidth;

		string cameraName;
		WebCamTexture webCamTexture;
		PageAnim pageAnim;
		int selectedFrame;

		void Start() {
			pageAnim = GetComponent<PageAnim>();
			selectedFrame = 0;
			_cover.texture = _frames[selectedFrame];
		}

		public void Show() {
			pageAnim.Show();
			StartCoroutine(StartCamera());
		}

		void ResizePhotoElementsFromBaseLayout() {
			// Scales the preview from a reference width, for example a 1080-pixel screen with a
			// base of 720 gives 1.5.
			float factor = (float)Screen.width / _baseLayoutWidth;
			_photo.transform.localScale = new Vector3(factor, factor);
			_cover.transform.localScale = new Vector3(factor, factor);
			_frame.transform.localScale = new Vector3(factor, factor);
		}

		IEnumerator CreateWebCamTexture() {
			int rotationZAxis = 90;

			yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);

			if (Application.HasUserAuthorization(UserAuthorization.WebCam)) {
				Logger.Log("GogoCamera", "User authorized use of camera");

				//search for a front facing camera
				WebCamDevice[] devices = WebCamTexture.devices;
				// WebCamDevice is a struct, so when no device faces front Find returns a default
				// whose name is null, which the next check catches.
				cameraName = Array.Find<WebCamDevice>(devices, (device)=>device.isFrontFacing).name;

				if (String.IsNullOrEmpty(cameraName)) {
					Logger.Log("GogoCamera", "No front facing camera found. Getting the fist one on devices list.");
					if (devices.Length == 0) {
						cameraName = null;
					}else{
						cameraName = devices[0].name;
					}
				}

				if (cameraName != null) {
					Logger.Log("GogoCamera", "Using camera: " + cameraName);
					webCamTexture = new WebCamTexture(cameraName);
					_photo.texture = webCamTexture;
					ResizePhotoElementsFromBaseLayout();
					// The preview is turned 90 degrees about z once, when the texture is created.
					_photo.transform.Rotate(new Vector3(0, 0, rotationZAxis));
				}else{
					Logger.Log("GogoCamera", "No camera found");
				}
			}else{
				Logger.Log("GogoCamera", "User did not authorize use of camera");
			}
		}

		IEnumerator StartCamera() {
			// Creates the texture only on the first show; later shows reuse it and just play it
			// again.
			if (webCamTexture == null) {
				yield return StartCoroutine(CreateWebCamTexture());
			}

			if (webCamTexture != null) {
				yield return new WaitForSeconds(0.5f);
				Logger.Log("GogoCamera", "Starting camera");
				webCamTexture.Play();
			}
		}

		public void Hide() {
			pageAnim.Hide();
			StopAllCoroutines();
			Logger.Log("GogoCamera", "Stopping Camera");
			// A null cameraName means no texture was made, so there is nothing to stop.
			if (cameraName != null) {
				webCamTexture.Stop();
			}
		}
		
		public void OnFrameClick(int frame) {
			selectedFrame = frame;
			_cover.texture = _frames[selectedFrame];
		}

		Texture2D CloneCoverTexture(Texture2D baseTexture) {
			Texture2D cloneTexture = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.ARGB32, false);
			cloneTexture.SetPixels(baseTexture.GetPixels());
			return cloneTexture;
		}

		void ApplyCover(Texture2D snapshotTex, Texture2D coverTex) {
			for (int x = 0; x < coverTex.width; x++) {
				for (int y = 0; y < coverTex.height; y++) {
					Color coverPixel = coverTex.GetPixel(x, y);
					Color colorPixel = snapshotTex.GetPixel(x, y);

					if (coverPixel.a > 0) {
						// Alpha blending, for example cover alpha 0.5 over a photo channel of 1.0
						// with a cover channel of 0.0 gives 0.5. Pixels whose cover alpha is 0 are
						// left untouched.
						snapshotTex.SetPixel(x, y, colorPixel * (1 - coverPixel.a) + coverPixel * coverPixel.a);
					}
				}
			}
		}

		void MirrorTexture(Texture2D snapshotTex) {
			int width = snapshotTex.width;
			// Swaps column x with column width-1-x. For a width of 5 it swaps 0↔4 and 1↔3 and
			// leaves column 2 in place.
			for (int x = 0; x < width / 2; x++) {
				for (int y = 0; y < snapshotTex.height; y++) {
					Color aux = snapshotTex.GetPixel(x, y);
					snapshotTex.SetPixel(x, y, snapshotTex.GetPixel((width - 1) - x, y));
					snapshotTex.SetPixel((width - 1) - x, y, aux);
				}
			}
		}

		Texture2D RotateTexture90Degrees(Texture2D snapshotTex) {
			int baseWidth = snapshotTex.width;
			int baseHeight = snapshotTex.height;
			Texture2D rotatedTexture = new Texture2D(baseHeight, baseWidth);

			for (int x = 0; x < baseWidth; x++) {
				for (int y = 0; y < baseHeight; y++) {
					// Pixel (x, y) moves to (y, x), so a 640×480 snapshot becomes 480×640.
					rotatedTexture.SetPixel(y, x, snapshotTex.GetPixel(x, y));
				}
			}

			return rotatedTexture;
		}
		
		void ShowRotatedSnapShot(Texture2D snapshotTex, Texture2D coverTex) {
			Texture2D rotatedSnapshotTex = RotateTexture90Degrees(snapshotTex);

			// The cover clone is scaled to the turned snapshot's size. If the sizes still differ,
			// the photo is only logged and not shown.
			TextureScale.Bilinear(coverTex, rotatedSnapshotTex.width, rotatedSnapshotTex.height);
			
			if (coverTex.width != rotatedSnapshotTex.width || coverTex.height != rotatedSnapshotTex.height) {
				Logger.Log("GogoCamera", "Cover texture dimensions different from Web Cam texture dimensions. " +
				                         "cover: " + coverTex.width + "," + coverTex.height + ". " +
				                         "webcam: " + rotatedSnapshotTex.width + "," + rotatedSnapshotTex.height);
			}else{
				ApplyCover(rotatedSnapshotTex, coverTex);
				rotatedSnapshotTex.Apply();
				// CheckPhotoController takes ownership of this new texture and destroys it on its
				// next Show.
				_checkPhotoController.Show(rotatedSnapshotTex);
			}
		}

		void ShowSnapShot(Texture2D snapshotTex, Texture2D coverTex) {
			TextureScale.Bilinear(coverTex, webCamTexture.width, webCamTexture.height);
			
			if (coverTex.width != webCamTexture.width || coverTex.height != webCamTexture.height) {
				Logger.Log("GogoCamera", "Cover texture dimensions different from Web Cam texture dimensions. " +
				           "cover: " + coverTex.width + "," + coverTex.height + ". " +
				           "webcam: " + webCamTexture.width + "," + webCamTexture.height);
			}else{
				ApplyCover(snapshotTex, coverTex);
				MirrorTexture(snapshotTex);
				snapshotTex.Apply();
				_checkPhotoController.Show(snapshotTex);
			}
		}

		public void VerifySubscribe() {
			// Either an active store subscription or an active carrier-billing subscription allows
			// the snapshot; otherwise the subscribe dialog opens.
			if (Subscription.CheckActiveStoreSubscription("WAITING_TALSATEC_DEFINITION") ||
				Subscription.CheckActiveCarrierBillingSubscription("com.talsatec.br.DranevioGogos.semanal.1")) {
				OnTakeSnapshot();
			} else {
				_dialogBox.ShowSubscribe();
			}
		}
		
		public void OnTakeSnapshot() {
			// Nothing happens without a chosen camera or while it is not playing.
			if (cameraName == null)
				return;
			
			if (!webCamTexture.isPlaying)
				return;

			Texture2D snapshotTex = new Texture2D(webCamTexture.width, webCamTexture.height, TextureFormat.RGB24, false);
			
			//clone texture to preserve its original state and avoid resizing it everytime the player accepts the image
			Texture2D coverTex = CloneCoverTexture(_frames[selectedFrame]);

			snapshotTex.SetPixels(webCamTexture.GetPixels());
			ShowRotatedSnapShot(snapshotTex, coverTex);
			// Only the unturned copy and the cover clone are freed here; the turned texture lives
			// on in the check page.
			Destroy(snapshotTex);
			Destroy(coverTex);
		}
	}
}
