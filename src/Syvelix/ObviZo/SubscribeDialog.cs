/*
 * Fills the subscribe prompt's info text and button text from StringDatabase once, when the
 * component starts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class SubscribeDialog : MonoBehaviour
    {
        public Text _subscriptionInfo;
        public Text _subscribeButtonText;

        void Start()
        {
            _subscriptionInfo.text = StringDatabase.SubscriptionInfo;
            _subscribeButtonText.text = StringDatabase.SubscribeButtonText;
        }
    }
}
