/*
 * Restores a carrier subscription by phone number using manual steps only: the user types the
 * number and, once it is verified, types the PIN. Screens switch through ShowScreen.Show on an
 * array built on the first Show. Results arrive through static SubscriptionManager events, and the
 * handlers are stored so OnDestroy can remove them. A restore result with status 1 refreshes the
 * config UI and closes the controller; any other status, or a failure, shows the PIN error screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class iOSRestoreBySMSController : MonoBehaviour
    {
        public SubscriptionManager _subscriptionManager;

        public GameObject _enterNumber;
        public PhoneFormatter _phone;

        public GameObject _verifyNumber;

        public GameObject _enterPINCode;
        public InputField _pinCode;

        public GameObject _verifyPINCode;

        public GameObject _verifyNumberError;
        public GameObject _verifyPINError;

        public ConfigController _configController;

        GameObject[] screens;

        Action onVerifyNumberSucceeded;
        Action<string> onVerifyNumberFailed, onRestoreCarrierFailed;
        Action<int, int> onRestoreCarrierSucceeded;

        void Start()
        {
            Debug.Log("Start from iOS Restore Controller");

            SubscriptionManager.verifyNumberSucceededEvent += onVerifyNumberSucceeded = () => 
            {
                Logger.Log("RestoreBySMS", "Verify Number Succeeded"); 
                // A verified number leads straight to the manual PIN screen, because this
                // controller has no automatic PIN step.
                ShowScreen.Show(_enterPINCode, screens);
            };

            SubscriptionManager.verifyNumberFailedEvent += onVerifyNumberFailed = (errorCode) => 
            {
                Logger.Log("RestoreBySMS", "Verify Number Failed");
                ShowScreen.Show(_verifyNumberError, screens);
            };

            SubscriptionManager.restoreCarrierSucceededEvent += onRestoreCarrierSucceeded = (restoreStatus, subscriptionStatus) => 
            {
                // Only status 1 counts as success here. Other values arrive on this event but show
                // the PIN error screen, with both statuses logged.
                if(restoreStatus == 1)
                {
                    Logger.Log("RestoreBySMS", "Restore succeeded event");
                    _configController.UpdateSubscriptionUI();

                    // Only the typed-PIN progress screen can be open at this point, so it is the
                    // one switched off.
                    _verifyPINCode.SetActive(false);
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

        }

        void OnDestroy()
        {
            SubscriptionManager.verifyNumberSucceededEvent -= onVerifyNumberSucceeded;
            SubscriptionManager.verifyNumberFailedEvent -= onVerifyNumberFailed;
            SubscriptionManager.restoreCarrierSucceededEvent -= onRestoreCarrierSucceeded;
            SubscriptionManager.restoreCarrierFailedEvent -= onRestoreCarrierFailed;
        }

        void CreateScreens()
        {
            if(screens == null)
                screens = new GameObject[]{_enterNumber,
                _verifyNumber,
                _enterPINCode,
                _verifyPINCode,
                _verifyNumberError,
                _verifyPINError};
        }

        public void Show()
        {
            CreateScreens();
            gameObject.SetActive(true);
            // Activated directly rather than through ShowScreen.Show, so the other screens keep
            // whatever active state they had.
            _enterNumber.SetActive(true);
        }

        public void HideEnterNumber()
        {
            gameObject.SetActive(false);
            _enterNumber.SetActive(false);
        }

        public void OnCloseBtnClick()
        {
            // Only the root is deactivated; the active child screen keeps its state for the next
            // Show.
            gameObject.SetActive(false);
        }

        public void OnSendNumberBtnClick()
        {
            ShowScreen.Show(_verifyNumber, screens);

            Logger.Log("RestoreBySMS", "Sending number:55" + _phone.PhoneNumber);
            // The typed number gets the fixed "55" prefix, so a PhoneNumber of "1234" is sent as
            // "551234". The result comes back on the verify events.
            Subscription.VerifyNumber("55" + _phone.PhoneNumber, Subscription.CarrierCode.TALSATEC_Brazil, "com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
        }

        public void OnSendPINNumberBtnClick()
        {
            ShowScreen.Show(_verifyPINCode, screens);

            Logger.Log("RestoreBySMS", "Sending PIN");
            // The typed PIN is sent unchecked, and the restore events decide the next screen.
            Subscription.RestoreCarrierSubscription(_pinCode.text, "com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
        }

        public void OnTryAgainAddNumber()
        {
            ShowScreen.Show(_enterNumber, screens);
        }

        public void OnGiveUpRestore()
        {
            // Hides at most one error screen, with the number error taking precedence, and then
            // closes the controller.
            if(_verifyNumberError.activeSelf)
            {
                _verifyNumberError.SetActive(false);
            }
            else if(_verifyPINError.activeSelf)
            {
                _verifyPINError.SetActive(false);
            }

            gameObject.SetActive(false);
        }
    }
}
