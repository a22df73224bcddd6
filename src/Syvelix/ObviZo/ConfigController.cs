/*
 * Controls the subscription side of the settings page. It shows the subscriber or non-subscriber
 * panel, opens the SMS subscribe and restore flows, and runs store restores behind a progress
 * dialog. Start hooks store events that set two shared flags, asks for a refresh of all
 * subscriptions, and starts a loop that re-checks the subscription state every 5 seconds. A store
 * restore clears the finished flag, sends the request, and starts a coroutine that waits on that
 * flag, then shows a failure message or closes the dialog.
 */
using UnityEngine;

namespace Syvelix.ObviZo
{
    public class ConfigController : MonoBehaviour 
    {
        //iOS UI
        public GameObject _nonSubscriberUIiOS;    
        
        //Android UI
        public GameObject _nonSubscriberUIAndroid;    
        
        //Common UI
        public GameObject _subscriberUI;

        public SubscriptionManager _subscriptionManager;
        public PageAnim _termsOfUse;
        public iOSRestoreBySMSController _iOSRestoreBySMS;
        public AndroidRestoreBySMSController _androidRestoreBySMS;
        public AndroidSubscribeBySMSController _androidSubscribeBySMS;
        public DialogBox _dialogBox;
        public float _resultMessageSeconds;
        public GameObject _cyteraLabel;

        private PageAnim configPageAnim;
        /// <summary>
        /// Written by the store event handlers and read by ManageStoreDialogBox. The finished flag
        /// must be cleared before a new operation starts, or the dialog would close at once.
        /// </summary>
        private bool storeOperationFinished;
        private bool storeOperationSuccess;

        void Start()
        {
            Logger.Log("ConfigController", "Starting");
            configPageAnim = GetComponent<PageAnim>();

            // A successful purchase refreshes the panels straight away rather than waiting up to 5
            // seconds for the polling loop.
            SubscriptionManager.purchaseSucceededEvent += () => 
            {
                Logger.Log("ConfigController", "Subscribe Succeeded");
                UpdateSubscriptionUI();
                storeOperationFinished = true;
                storeOperationSuccess = true;
            };

            SubscriptionManager.purchaseFailedEvent += (errorCode) => 
            {
                Logger.Log("ConfigController", "Subscribe Failed: " + errorCode);
                storeOperationFinished = true;
                storeOperationSuccess = false;
            };

            SubscriptionManager.restoreAppStoreSucceededEvent += (subscriptions) => 
            {
                // A restore that reports success but returns a null list is treated as a failure,
                // so the dialog shows the failure message.
                if(subscriptions == null)
                {
                    Logger.Log("ConfigController", "Restore success but no subscriptions");
                    storeOperationSuccess = false;
                }
                else
                {
                    Logger.Log("ConfigController", "Restore success: " + string.Join(",", subscriptions));
                    UpdateSubscriptionUI();
                    storeOperationSuccess = true;
                }

                storeOperationFinished = true;
            };

            SubscriptionManager.restoreAppStoreFailedEvent += (errorCode) =>
            {
                Logger.Log("ConfigController", "Restore failed: " + errorCode);
                storeOperationFinished = true;
                storeOperationSuccess = false;
            };

            Subscription.UpdateAllSubscriptions();

            StartCoroutine(VerifySubscriptionState());
        }

        public System.Collections.IEnumerator VerifySubscriptionState()
        {
            // Runs until the coroutine is stopped, for example when the GameObject is deactivated.
            // Changes from outside this page's handlers therefore show within about 5 seconds.
            while(true)
            {
                UpdateSubscriptionUI();
                yield return new WaitForSeconds(5.0f);
            }
        }

        public void UpdateSubscriptionUI()
        {
            Logger.Log("ConfigController", "Checking Subscription State");

            // Either an active store subscription or an active carrier-billing subscription
            // counts. GamesController gates its games with the same pair of checks.
            if(Subscription.CheckActiveStoreSubscription("WAITING_TALSATEC_DEFINITION") ||
               Subscription.CheckActiveCarrierBillingSubscription("com.talsatec.br.DranevioGogos.semanal.1"))
            {
                Logger.Log("ConfigController", "Show subscriber UI");
                _subscriberUI.SetActive(true);
                _nonSubscriberUIAndroid.SetActive(false);
            }
            else    
            {
                Logger.Log("ConfigController", "Hide subscriber UI");
                _subscriberUI.SetActive(false);
                _nonSubscriberUIAndroid.SetActive(true);
            }
        }

        public void OnSubscribeBtnClick()
        {
            Logger.Log("ConfigController", "Subscribing");

            //Android
            _androidSubscribeBySMS.Show();
        }

        public void OnRestoreByStoreBtnClick()
        {
            Logger.Log("ConfigController", "Restoring by Store");
            // Cleared before the request, so a result left over from an earlier operation cannot
            // end the new dialog immediately.
            storeOperationFinished = false;
            Subscription.RestoreStoreSubscription("WAITING_TALSATEC_DEFINITION", _subscriptionManager.name);
            StartCoroutine(ManageStoreDialogBox(StringDatabase.PreparingRestore, StringDatabase.RestoreFailed));            
        }

        System.Collections.IEnumerator ManageStoreDialogBox(string prepareMessage, string failMessage)
        {
            _dialogBox.ShowBasic(prepareMessage, true);
            // Checks the flag every 0.1 s with no time limit, so the dialog stays open until one
            // of the store events arrives.
            while(!storeOperationFinished)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // On success the dialog closes right away. On failure the text becomes failMessage,
            // the activity icon goes off through UpdateBasic's default, and the dialog waits
            // _resultMessageSeconds before closing.
            if(!storeOperationSuccess)
            {
                _dialogBox.UpdateBasic(failMessage);
                yield return new WaitForSeconds(_resultMessageSeconds);
            }

            _dialogBox.Hide();
            yield break;
        }

        public void OnRestoreBySMSBtnClick()
        {
            Logger.Log("ConfigController", "Restoring by SMS");

            //Android
            _androidRestoreBySMS.Show();
        }

        public void OnTermsOfUseBtnClick()
        {
            _termsOfUse.Show();
        }

        public void Hide()
        {
            configPageAnim.Hide();
            // Shows again the label that NewsstandController hides when it opens this page.
            _cyteraLabel.SetActive(true);
        }
    }
}
