/*
 * Shows the instantaneous frame rate in debug builds only; e.g. a 0.02 s frame shows "FPS:50".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
	public class FPSViewer : MonoBehaviour {
	
		private Text fps;
		
		void Start () {
			fps = GetComponent<Text>();

			if( !Debug.isDebugBuild )
				gameObject.SetActive( false );
		}
		
		void Update () {
			fps.text = "FPS:" + ( 1.0f / Time.deltaTime).ToString();
		}
	}
}
