/*
 * Help menu page whose buttons open the FAQ, problem report, suggestion and about pages. Hiding it
 * closes this page and turns _cyteraLabel back on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo  {

	public class TalsatecHelp : MonoBehaviour	{

		public PageAnim _faqPage;
		public ReportAProblemPage _reportAProblemPage;
		public SuggestionsPage _suggestionsPage;
		public PageAnim _aboutPage;
		public GameObject _cyteraLabel;
		
		PageAnim talsatecPageAnim;

		void Start() {
			talsatecPageAnim = GetComponent<PageAnim>();
		}
		
		public void OnFAQBtnClick() {
			_faqPage.Show();
		}

		public void OnReportAProblemBtnClick() {
			_reportAProblemPage.Show();
		}
		
		public void OnSugestionBtnClick() {
			_suggestionsPage.Show();
		}

		public void OnAboutBtnClick() {
			_aboutPage.Show();
		}

		public void Hide() {
			talsatecPageAnim.Hide();
			// _cyteraLabel is reactivated each time this page is hidden.
			_cyteraLabel.SetActive(true);
		}
	}
}
