/*
 * Holds two overlay dialogs on one root object. One is a basic message with an optional activity
 * icon, used for progress and failures. The other is a subscribe prompt whose button closes
 * everything and opens the configurations page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class DialogBox : MonoBehaviour 
    {
        public GameObject _basicDialog;
        public GameObject _subscribeDialog;
        public Text _content;
        public Image _activityIcon;
        public PageAnim _configurations;

        public void ShowBasic(string content, bool showActivityIcon = false)
        {
            _basicDialog.SetActive(true);
            _content.text = content;
            _activityIcon.enabled = showActivityIcon;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Changes only the text and the icon, so ShowBasic must already have made the dialog
        /// visible.
        /// </summary>
        public void UpdateBasic(string content, bool showActivityIcon = false)
        {
            _content.text = content;
            _activityIcon.enabled = showActivityIcon;
        }

        public void Hide()
        {
            // Clears both sub-dialogs, so the next show call starts with only its own dialog
            // active.
            _basicDialog.SetActive(false);
            _subscribeDialog.SetActive(false);
            gameObject.SetActive(false);
        }

        public void ShowSubscribe()
        {
            _subscribeDialog.SetActive(true);
            gameObject.SetActive(true);
        }

        public void OnSubscribe()
        {
            Hide();
            _configurations.Show();
            FlurryIntegration.Log("Entry: Configurations");
        }
    }
}
