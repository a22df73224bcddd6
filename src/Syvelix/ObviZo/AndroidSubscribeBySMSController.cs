/*
 * Takes out a carrier-billing subscription through a chain of phone-number and PIN screens. Show
 * reads a number from the device or asks for one, then sends it for verification, and static
 * SubscriptionManager events move the flow on. The verified number is kept in verifiedNumber and
 * passed again to both the automatic subscription flow and the manual PIN call. A success event
 * refreshes the config UI and closes the controller, a failure shows the PIN error screen, and a
 * timeout opens manual PIN entry. The handlers are stored so OnDestroy can detach them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class AndroidSubscribeBySMSController : MonoBehaviour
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
        /// Created once by CreateScreens on the first Show. Every handler hands it to
        /// ShowScreen.Show, so Show must run before the events fire.
        /// </summary>
        GameObject[] screens;
        /// <summary>
        /// Set by Show for a number read from the device, or by OnSendNumberBtnClick for a typed
        /// one. If neither has run it stays null, and that null is what the subscription calls
        /// would receive.
        /// </summary>
        string verifiedNumber;

        /// <summary>
        /// Kept as fields so OnDestroy can remove the same delegates that Start added.
        /// </summary>
        Action onVerifyNumberSucceeded, onCarrierBillingSubscriptionSucceeded, onCarrierBillingSubscriptionTimeout;
        Action<string> onVerifyNumberFailed, onCarrierBillingSubscriptionFailed;

        void Start()
        {
            Logger.Log("SubscribeBySMS", "Started RestoreBySMS Controller");

            SubscriptionManager.verifyNumberSucceededEvent += onVerifyNumberSucceeded = () => 
            {
                Logger.Log("SubscribeBySMS", "Verify Number Succeeded"); 
                StartAutoVerifyPINCode();
            };

            SubscriptionManager.verifyNumberFailedEvent += onVerifyNumberFailed = (errorCode) => 
            {
                Logger.Log("SubscribeBySMS", "Verify Number Failed");
                ShowScreen.Show(_verifyNumberError, screens);
            };

            // This success event carries no status, so every time it fires the flow closes as
            // subscribed.
            SubscriptionManager.carrierBillingSubscriptionSucceededEvent += onCarrierBillingSubscriptionSucceeded = () => 
            {
                Logger.Log("SubscribeBySMS", "Subscription succeeded event");
                _configController.UpdateSubscriptionUI();

                // Either PIN screen may be open, depending on whether the automatic flow or a
                // typed PIN led here.
                if(_autoVerifyPINCode.activeSelf) _autoVerifyPINCode.SetActive(false);
                if(_verifyPINCode.activeSelf) _verifyPINCode.SetActive(false);
                gameObject.SetActive(false);
            };

            SubscriptionManager.carrierBillingSubscriptionFailedEvent += onCarrierBillingSubscriptionFailed = (errorCode) => 
            {
                Logger.Log("SubscribeBySMS", "Subscription failed event");
                ShowScreen.Show(_verifyPINError, screens);
            };

            SubscriptionManager.carrierBillingSubscriptionTimeoutEvent += onCarrierBillingSubscriptionTimeout = () => 
            {
                Logger.Log("SubscribeBySMS", "Subscription timeout event");
                // When the automatic flow times out, the user falls back to typing the PIN into
                // _pinCode.
                ShowScreen.Show(_enterPINCode, screens);
            };
        }

        void OnDestroy()
        {
            SubscriptionManager.verifyNumberSucceededEvent -= onVerifyNumberSucceeded;
            SubscriptionManager.verifyNumberFailedEvent -= onVerifyNumberFailed;
            SubscriptionManager.carrierBillingSubscriptionSucceededEvent -= onCarrierBillingSubscriptionSucceeded;
            SubscriptionManager.carrierBillingSubscriptionFailedEvent -= onCarrierBillingSubscriptionFailed;
            SubscriptionManager.carrierBillingSubscriptionTimeoutEvent -= onCarrierBillingSubscriptionTimeout;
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

            Logger.Log("SubscribeBySMS", "Going to try to get number");
            // A null result means no number was read, so the user is sent to manual entry.
            string number = Subscription.TryToGetPhoneNumber();

            if(number != null)
            {
                Logger.Log("SubscribeBySMS", "Retrieve number success:" + number);

                _autoVerifiedNumber.text = number;
                // Stored before verification starts, so StartAutoVerifyPINCode has the number when
                // the verify-success handler calls it.
                verifiedNumber = number;

                ShowScreen.Show(_autoVerifyNumber, screens);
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

            // Stored with the "55" prefix, exactly as sent for verification. For example, a
            // PhoneNumber of "1234" becomes "551234".
            verifiedNumber = "55" + _phone.PhoneNumber;
            Logger.Log("SubscribeBySMS", "Sending number:55" + _phone.PhoneNumber);
            Subscription.VerifyNumber("55" + _phone.PhoneNumber, Subscription.CarrierCode.TALSATEC_Brazil, "com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
        }

        void StartAutoVerifyPINCode()
        {
            ShowScreen.Show(_autoVerifyPINCode, screens);

            Logger.Log("SubscribeBySMS", "Going to start subscription complete flow");
            // The automatic flow receives the stored number and no PIN. Its outcome arrives on the
            // subscription success, failure or timeout event.
            Subscription.CarrierSubscriptionCompleteFlow(verifiedNumber, Subscription.CarrierCode.TALSATEC_Brazil, "com.talsatec.br.DranevioGogos.semanal.1", _subscriptionManager.name);
        }

        public void OnSendPINNumberBtnClick()
        {
            ShowScreen.Show(_verifyPINCode, screens);

            Logger.Log("SubscribeBySMS", "Sending PIN");
            // Manual fallback: the typed PIN is sent unchecked, together with the same stored
            // number.
            Subscription.CarrierSubscription(_pinCode.text, 
                                             verifiedNumber, 
                                             Subscription.CarrierCode.TALSATEC_Brazil, 
                                             "com.talsatec.br.DranevioGogos.semanal.1", 
                                             _subscriptionManager.name);
        }

        public void OnTryAgainAddNumber()
        {
            ShowScreen.Show(_enterNumber, screens);
        }

        public void OnGiveUpSubscribe()
        {
            DisableErrorDialog();
            gameObject.SetActive(false);
        }

        void DisableErrorDialog()
        {
            // Hides only the first active error screen, checking the number error first.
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
