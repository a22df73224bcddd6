/*
 * Drives a page's enter and leave animations on animator layer 0. It turns the page's
 * PageOptimizer rendering on before showing and off after the leave state ends. BackButton reads
 * the two state checks to track which pages are visible.
 */
using UnityEngine;
using System.Collections;

namespace Syvelix.ObviZo
{
	public class PageAnim : MonoBehaviour {

		private Animator animator;
		private PageOptimizer pageOptimizer;

		/// <summary>
		/// Trigger hashes are computed once per instance rather than on every call.
		/// </summary>
		private int enterAnimHash = Animator.StringToHash("Enter");
		private int leaveAnimHash = Animator.StringToHash("Leave");

		// Use this for initialization
		void Start () {

			animator = GetComponent<Animator>();

			if(animator == null)
				Logger.Log( "PageAnim", "Page anim should have animator component attached" );

			pageOptimizer = GetComponent<PageOptimizer>();
		}

		/**
		 * Check if the page is on the enter animation
		 */ 
		public bool IsOnShowAnimation { 
			get {
				if(animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "PageEnter" )) {
					return true;
				}

				return false;
			}
		}

		public void Show() {
			// The rendering components come back on with the Enter trigger, 0.1 s later: by then
			// this page's Start and its optimizer's have run, even when Show comes first.
			StartCoroutine( StartShowAnim() );
		}

		IEnumerator StartShowAnim() {
			yield return new WaitForSeconds(0.1f);
			if(pageOptimizer != null)
				pageOptimizer.EnableRenderingComponents();

			animator.SetTrigger( enterAnimHash );
		}

		/**
		 * Check if the page is on the leave animation
		 */ 
		public bool IsOnHideAnimation { 
			get {
				if(animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "PageLeave" )) {
					return true;
				}
				
				return false;
			}
		}

		public void Hide() {
			animator.SetTrigger( leaveAnimHash );
			StartCoroutine( WaitForHideToComplete() );
		}

		IEnumerator WaitForHideToComplete() {

			// Waiting first gives the animator time to enter PageLeave. Checking at once could see
			// the old state and disable rendering while the page is still visible.
			yield return new WaitForSeconds(0.1f);

			while(IsOnHideAnimation) {
				yield return new WaitForSeconds(0.1f);
			}

			if(pageOptimizer != null)
				pageOptimizer.DisableRenderingComponents();
		}
	}
}
