/*
 * Restores a carrier subscription by phone number through a chain of screens, with only one screen
 * active at a time via ShowScreen.Show. Show builds the screen array, then either uses a number
 * read from the device or asks the user to type one, and sends that number for verification.
 * Results arrive later through static SubscriptionManager events. A verified number starts the
 * automatic PIN flow, and restore results either close the controller or switch to an error or
 * manual PIN screen. The handlers are kept in fields so OnDestroy can remove the exact delegates
 * that Start added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class AndroidRestoreBySMSController : MonoBehaviour
    {
        public SubscriptionManager _subscriptionManager;

        public GameObject _autoVerifyNumber;
        public Text _autoVerifiedNumber;

        public GameObject _enterNumber;
        public PhoneFormatter _phone;

        public GameObject _verifyNumber;

        public GameObject _autoVerifyPINCode;

        public GameObject _enterPINCode;
        public InputField _pinCode;

        public GameObject _verifyPINCode;

        public GameObject _verifyNumberError;
        public GameObject _verifyPINError;

        public ConfigController _configController;

        /// <summary>
        /// Built by CreateScreens on the first Show. Every event handler passes it to
        /// ShowScreen.Show, so Show must have run before those events arrive.
        /// </summary>
        GameObject[] screens;

        /// <summary>
        /// Kept as fields because unsubscribing needs the same delegate instances that were
        /// subscribed.
        /// </summary>
        Action onVerifyNumberSucceeded, onRestoreCarrierTimeout;
        Action<string> onVerifyNumberFailed, onRestoreCarrierFailed;
        Action<int, int> onRestoreCarrierSucceeded;

        void Start()
        {
            Logger.Log("RestoreBySMS", "Started RestoreBySMS Controller");

            // The assignment inside += both stores the lambda in its field and subscribes it.
            SubscriptionManager.verifyNumberSucceededEvent += onVerifyNumberSucceeded = () => 
            {
                Logger.Log("RestoreBySMS", "Verify Number Succeeded"); 
                StartAutoVerifyPINCode();
            };

            SubscriptionManager.verifyNumberFailedEvent += onVerifyNumberFailed = (errorCode) => 
            {
                Logger.Log("RestoreBySMS", "Verify Number Failed");
                ShowScreen.Show(_verifyNumberError, screens);
            };

            SubscriptionManager.restoreCarrierSucceededEvent += onRestoreCarrierSucceeded = (restoreStatus, subscriptionStatus) => 
            {
                // Only a restore status of 0 counts as success. Any other value shows the PIN
                // error screen, even though it arrives on the success event, and both statuses are
                // logged.
                if(restoreStatus == 0)
                {
                    Logger.Log("RestoreBySMS", "Restore succeeded event");
                    _configController.UpdateSubscriptionUI();

                    // Both PIN screens are checked because success can follow either the automatic
                    // flow or a typed PIN.
                    if(_autoVerifyPINCode.activeSelf) _autoVerifyPINCode.SetActive(false);
                    if(_verifyPINCode.activeSelf) _verifyPINCode.SetActive(false);
                    gameObject.SetActive(false);
                }
                else
                {
                    Logger.Log("RestoreBySMS", "Restore success with error event. Restore status: " + restoreStatus + " Subscription status:" + subscriptionStatus);
                    ShowScreen.Show(_verifyPINError, screens);
                }
            };

            SubscriptionManager.restoreCarrierFailedEvent += onRestoreCarrierFailed = (errorCode) => 
            {
                Logger.Log("RestoreBySMS", "Restore failed event");
                ShowScreen.Show(_verifyPINError, screens);
            };

            SubscriptionManager.restoreCarrierTimeoutEvent += onRestoreCarrierTimeout = () => 
            {
                Logger.Log("RestoreBySMS", "Restore timeout event");
                // When the automatic flow times out, the user is sent to the screen where a PIN is
                // typed into _pinCode.
                ShowScreen.Show(_enterPINCode, screens);
            };
        }

        void OnDestroy()
        {
            SubscriptionManager.verifyNumberSucceededEvent -= onVerifyNumberSucceeded;
            SubscriptionManager.verifyNumberFailedEvent -= onVerifyNumberFailed;
            SubscriptionManager.restoreCarrierSucceededEvent -= onRestoreCarrierSucceeded;
            SubscriptionManager.restoreCarrierFailedEvent -= onRestoreCarrierFailed;
            SubscriptionManager.restoreCarrierTimeoutEvent -= onRestoreCarrierTimeout;
        }

        void CreateScreens()
        {
            if(screens == null)
                screens = new GameObject[]{
                _autoVerifyNumber,
                _enterNumber,
                _verifyNumber,
                _autoVerifyPINCode,
                _enterPINCode,
                _verifyPINCode,
                _verifyNumberError,
                _verifyPINError};
        }

        public void Show()
        {
            CreateScreens();
            gameObject.SetActive(true);

            Logger.Log("RestoreBySMS", "Going to try to get number");
            // A null result sends the user to manual number entry. Any non-null string, even an
            // empty one, is treated as a found number.
            string number = Subscription.TryToGetPhoneNumber();

            if(number != null)
            {
                Logger.Log("RestoreBySMS", "Retrieve number success:" + number);

                _autoVerifiedNumber.text = number;

                ShowScreen.Show(_autoVerifyNumber, screens);
                // No result is returned here; it comes back through verifyNumberSucceededEvent or
                // verifyNumberFailedEvent, which Start handles.
                Subscription.VerifyNumber(number, Subscription.CarrierCode.TALSATEC_Brazil, "com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
            }
            else
            {
                ShowScreen.Show(_enterNumber, screens);
            }
        }

        public void OnCloseBtnClick()
        {
            gameObject.SetActive(false);
            _enterNumber.SetActive(false);
        }

        public void OnSendNumberBtnClick()
        {
            ShowScreen.Show(_verifyNumber, screens);

            Logger.Log("RestoreBySMS", "Sending number:55" + _phone.PhoneNumber);
            // The typed number is sent with a fixed "55" prefix. For example, a PhoneNumber of
            // "1234" is sent as "551234".
            Subscription.VerifyNumber("55" + _phone.PhoneNumber, Subscription.CarrierCode.TALSATEC_Brazil, "com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
        }

        void StartAutoVerifyPINCode()
        {
            ShowScreen.Show(_autoVerifyPINCode, screens);

            Logger.Log("RestoreBySMS", "Going to start restore complete flow");
            // This call takes no PIN. Its outcome reaches the restore success, failure or timeout
            // handler, and the timeout handler opens manual PIN entry.
            Subscription.RestoreCarrierSubscriptionCompleteFlow("com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
        }

        public void OnSendPINNumberBtnClick()
        {
            ShowScreen.Show(_verifyPINCode, screens);

            Logger.Log("RestoreBySMS", "Sending PIN");
            // Manual path: the PIN text is sent exactly as typed, with no format check, and the
            // same restore events decide the next screen.
            Subscription.RestoreCarrierSubscription(_pinCode.text, "com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
        }

        public void OnTryAgainAddNumber()
        {
            ShowScreen.Show(_enterNumber, screens);
        }

        public void OnGiveUpRestore()
        {
            DisableErrorDialog();
            gameObject.SetActive(false);
        }

        void DisableErrorDialog()
        {
            // Hides only the first active error screen it finds, checking the number error first.
            // ShowScreen.Show activates a single screen, so at most one of them is normally
            // active.
            if(_verifyNumberError.activeSelf)
            {
                _verifyNumberError.SetActive(false);
                return;
            }

            if(_verifyPINError.activeSelf)
            {
                _verifyPINError.SetActive(false);
                return;
            }
        }
    }
}
