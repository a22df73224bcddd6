/*
 * Spins this object's RectTransform about its z axis by a fixed angle each frame.
 */
using UnityEngine;

namespace Syvelix.ObviZo
{
	public class SpinnerAnim : MonoBehaviour
	{
		private RectTransform rectTransform;	
		public float _rotationSpeed = 5f;	
		void Start()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		void Update()
		{
			// The angle is in degrees per frame, so the spin speed follows the frame rate.
			rectTransform.Rotate(0f, 0f, _rotationSpeed);
		}
	}
}
