/*
 * Turns each page's back button into an invisible Escape-key handler. A shared stack tracks which
 * pages are showing, only the most recently shown page reacts to Escape, and Escape quits the app
 * when the stack is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Syvelix.ObviZo
{
	public class BackButton : MonoBehaviour {

		public PageAnim _pageAnim;

		private Button button;
		private bool isVisible;

		private static Stack<BackButton> visibleButtons = new Stack<BackButton>();

		void Start () {
			button = GetComponent<Button> ();
			button.interactable = false;
			Image image = GetComponent<Image> ();
			image.color = new Color (0, 0, 0, 0);
		}

		void OnDestroy () {
			// The stack outlives the scene: a page left shown when its scene unloads must not stay on it.
			visibleButtons.Clear();
		}

		void Update () {

			if(!isVisible && _pageAnim.IsOnShowAnimation)
			{
				isVisible = true;
				visibleButtons.Push( this );
			}

			// Only the top of the stack may pop itself or fire, so nested pages unwind in reverse
			// order of showing.
			if(isVisible && visibleButtons.Peek() == this)
			{
				if(_pageAnim.IsOnHideAnimation)
				{
					isVisible = false;
					visibleButtons.Pop();
				}
				else if( Input.GetKeyDown( KeyCode.Escape ))
					button.onClick.Invoke();
			}

			if(visibleButtons.Count == 0)
			{
				if( Input.GetKeyDown( KeyCode.Escape ))
					Application.Quit();
			}
		}
	}
}
