/*
 * Previews a captured photo and, when it is accepted, writes it as a PNG file, passes it to the
 * device gallery, shows a notice for two seconds and closes the page.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	
	public class CheckPhotoController : MonoBehaviour {

		public RawImage _snapshotImage;
		public DialogBox _dialogBox;

		PageAnim pageAnim;
		Texture2D snapshot;

		void Start() {
			pageAnim = GetComponent<PageAnim>();
		}

		public void Show(Texture2D snapshot) {
			// The page owns the shown texture, so the previous photo's texture is freed before the
			// new one replaces it.
			Destroy(this.snapshot);
			this.snapshot = snapshot;
			_snapshotImage.texture = snapshot;
			pageAnim.Show();
		}

		public void Hide() {
			pageAnim.Hide();
		}
		
		IEnumerator AsyncShowDialogAndHide() {
			_dialogBox.ShowBasic(StringDatabase.PhotoWasSaved, false);
			yield return new WaitForSeconds(2f);
			_dialogBox.Hide();
			Hide();
		}

		public void OnAcceptPhoto() {
			// The date text follows the current culture and only slashes are removed, so spaces or
			// colons it contains stay in the file name.
			string d = System.DateTime.Now.ToString().Replace("/",string.Empty);
			string filePath = Application.persistentDataPath + "/gogophoto" + d;
			
			Logger.Log("CheckPhoto", "Saving image:" + filePath);
			
			File.WriteAllBytes(filePath, snapshot.EncodeToPNG());
			EtceteraAndroid.saveImageToGallery(filePath, "Foto Gogo " + d);
			
			// The dialog and the page close only after this coroutine has waited two seconds.
			StartCoroutine(AsyncShowDialogAndHide());
		}
	}
}
