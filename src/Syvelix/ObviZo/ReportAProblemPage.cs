/*
 * Collects a problem report made of a category, an email and comments, and sends it as a request.
 * Show resets the page to the form before animating it in. SendProblem validates the fields, maps
 * the selected toggle to a failure category, and starts a coroutine. That coroutine swaps the form
 * for a sent message and then runs the request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class ReportAProblemPage : MonoBehaviour
    {
        public ToggleGroup _category;
        public InputField _email;
        public InputField _comments;
        public GameObject _pageContent;
        public GameObject _messageSentLabel;

        public void Show()
        {
            _pageContent.SetActive(true);
            _messageSentLabel.SetActive(false);

            PageAnim pa = GetComponent<PageAnim>();
            pa.Show();
        }

        public void SendProblem()
        {
            // The checks run in order and stop at the first failure: empty email, then empty
            // comments, then email format. Each failure has its own error dialog.
            if(string.IsNullOrEmpty(_email.text))
            {
                Logger.Log("ReportAProblem", "Email is missing. Returning.");
                Dialog.ShowError(StringDatabase.MustProvideEmail);
                return;
            }
            else if(string.IsNullOrEmpty(_comments.text))
            {
                Logger.Log("ReportAProblem", "Comments are missing. Returning.");
                Dialog.ShowError(StringDatabase.MustProvideComments);
                return;
            }
            else if (!Email.IsValid(_email.text))
            {
                Logger.Log("ReportAProblem", "Email is not valid. Returning.");
                Dialog.ShowError(StringDatabase.EmailIsNotValid);
                return;
            }

            string toggleName = null;
            // Takes only the first active toggle. If no toggle is active, toggleName stays null.
            foreach( Toggle t in _category.ActiveToggles() )
            {
                toggleName = t.gameObject.name;
                break;
            }

            TalsatecRequest.FailureCategory failureCategory;
            // Matching is by GameObject name, so renaming a toggle in the scene changes its
            // category. A null name, or any name other than Toggle1 to Toggle4, gives
            // ClosingUnexpectedly.
            if( toggleName == "Toggle1" )
            {
                failureCategory = TalsatecRequest.FailureCategory.CantEnterArea;
            }
            else if( toggleName == "Toggle2" )
            {
                failureCategory = TalsatecRequest.FailureCategory.UpdateFailure;
            }
            else if( toggleName == "Toggle3" )
            {
                failureCategory = TalsatecRequest.FailureCategory.DoesntWork;
            }
            else if( toggleName == "Toggle4" )
            {
                failureCategory = TalsatecRequest.FailureCategory.AppIsFreezing;
            }
            else
            {
                failureCategory = TalsatecRequest.FailureCategory.ClosingUnexpectedly;
            }

            StartCoroutine(SendTalsatecRequest(failureCategory, _email.text, _comments.text));
        }

        IEnumerator SendTalsatecRequest(TalsatecRequest.FailureCategory cat, string email, string comments)
        {
            TalsatecRequest request = new TalsatecRequest();

            // The sent message is shown before the request runs, so it appears whatever the
            // request's outcome.
            _pageContent.SetActive(false);
            _messageSentLabel.SetActive(true);

            // The first argument is false here, while SuggestionsPage passes true.
            yield return StartCoroutine(request.Execute(false, 
                                                        "com.talsatec.br.DranevioGogos", 
                                                        email,
                                                        comments,
                                                        cat));
        }
    }
}
