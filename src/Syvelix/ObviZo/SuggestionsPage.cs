/*
 * Collects a suggestion made of an email and comments, and sends it as a request. A field that
 * fails validation turns its label red and shows an error dialog; a field that passes gets its
 * original label colour back. Show resets the page to the form before animating it in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class SuggestionsPage : MonoBehaviour
    {
        public InputField _emailField;
        public InputField _commentsField;
        public GameObject _pageContent;
        public GameObject _messageSentLabel;
        public Text _emailLabel;
        public Text _commentsLabel;

        /// <summary>
        /// Captured from the email label in Awake and reused for both labels, so the two labels are
        /// assumed to share one colour.
        /// </summary>
        private Color labelOriginalColor;

        public void Awake()
        {
            labelOriginalColor = _emailLabel.color;
        }

        public void Show()
        {
            _pageContent.SetActive(true);
            _messageSentLabel.SetActive(false);

            PageAnim pa = GetComponent<PageAnim>();
            pa.Show();
        }

        public void SendSuggestion()
        {
            // The email is checked first, for emptiness and then for format. The comments check is
            // only reached with a valid email, so until then an empty comment field keeps its
            // previous label colour.
            if(string.IsNullOrEmpty(_emailField.text))
            {
                _emailLabel.color = Color.red;

                Logger.Log("SuggestionsPage", "Email is empty. Returning.");
                Dialog.ShowError(StringDatabase.MustProvideEmail);
                return;
            }
            else if(!Email.IsValid(_emailField.text))
            {
                _emailLabel.color = Color.red;

                Logger.Log("SuggestionsPage", "Email is not valid. Returning.");
                Dialog.ShowError(StringDatabase.EmailIsNotValid);
                return;
            }
            else
            {
                _emailLabel.color = labelOriginalColor;
            }

            if(string.IsNullOrEmpty(_commentsField.text))
            {
                _commentsLabel.color = Color.red;

                Logger.Log("SuggestionsPage", "Comments are empty. Returning.");
                Dialog.ShowError(StringDatabase.MustProvideComments);
                return;
            }
            else
            {
                _commentsLabel.color = labelOriginalColor;
            }

            StartCoroutine(SendTalsatecRequest(_emailField.text, _commentsField.text));
        }

        IEnumerator SendTalsatecRequest(string email, string comments)
        {
            TalsatecRequest request = new TalsatecRequest();

            _pageContent.SetActive(false);
            _messageSentLabel.SetActive(true);
            // Enables the label's Text component as well as activating its GameObject.
            _messageSentLabel.GetComponent<Text>().enabled = true;

            // Sent with true as the first argument and the None category, unlike the problem
            // report.
            yield return StartCoroutine(request.Execute(true, 
                                                        "com.talsatec.br.DranevioGogos", 
                                                        email,
                                                        comments,
                                                        TalsatecRequest.FailureCategory.None));
        }
    }
}
