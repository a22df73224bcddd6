/*
 * Switches every UI Image and Text under a page on or off, so that hidden pages cost no rendering.
 * Start turns them off at once. Other code calls EnableRenderingComponents and
 * DisableRenderingComponents when the page is shown or hidden. When _optimizerToUse is set, every
 * call is forwarded to that optimizer, so the components toggled are the ones under its game
 * object, not this one.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	/// <summary>
	/// A class that should be attached to a game object on a page.  This class
	/// optimizes the page for rendering, which greatly improves performance if there
	/// is more than one page in the scene.  If _optimizerToUse is set, this component
	/// will simply get the rendering components from _optimizerToUse instead of its children.
	/// </summary>
	public class PageOptimizer : MonoBehaviour {
		/// <summary>
		/// Optional target. When it is set, this component only forwards, and its own children are
		/// never toggled.
		/// </summary>
		public PageOptimizer _optimizerToUse;

		/// <summary>
		/// Throw the optimizer into place right away.  This disables render components
		/// on the page.
		/// </summary>
		void Start() {
			if (_optimizerToUse != null) {
				_optimizerToUse.DisableRenderingComponents();
			}
			else {
				DisableRenderingComponents();
			}	
		}

		/// <summary>
		/// Disables Render components (Text, Image) on this page
		/// </summary>
		public void DisableRenderingComponents() {
			if (_optimizerToUse != null) {
				_optimizerToUse.UpdateRenderComponents(false);
			}
			else {
				UpdateRenderComponents(false);
			}
		}

		/// <summary>
		/// Enables Render components (Text, Image) on this page
		/// </summary>
		public void EnableRenderingComponents() {
			if (_optimizerToUse != null) {
				_optimizerToUse.UpdateRenderComponents(true);
			}
			else {
				UpdateRenderComponents(true);
			}
		}

		/// <summary>
		/// Updates the render components located on this game object or its children.  It enables or disables
		/// Images and Texts.
		/// </summary>
		/// <param name="enabled">If set to <c>true</c> enabled.</param>
		private void UpdateRenderComponents(bool enabled) {
			// GetComponentsInChildren includes this object itself and, by default, skips inactive
			// children, so components under inactive objects keep their enabled state.
			Image[] images = GetComponentsInChildren<Image>();
			Array.ForEach(images, delegate(Image img) {
				img.enabled = enabled;
			});
			
			Text[] texts = GetComponentsInChildren<Text>();
			Array.ForEach(texts, delegate(Text text) {
				text.enabled = enabled;
			});
		}
	}
}
