// Stand-in for the billing plug-in (Subscription, SubscriptionManager): the billing service answers unpaid. Answers go, the next
// frame or after a timeout, to the SubscriptionManager object whose name each call gives, which raises its static events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Subscription
{
    public enum CarrierCode { TALSATEC_Brazil }

    public static HashSet<string> ActiveSubscriptions = new HashSet<string>();

    public static void Init() { }
    public static void UpdateAllSubscriptions() { }
    public static string TryToGetPhoneNumber() { return null; }
    public static bool CheckActiveStoreSubscription(string subscriptionId) { return ActiveSubscriptions.Contains(subscriptionId); }
    public static bool CheckActiveCarrierBillingSubscription(string subscriptionId) { return ActiveSubscriptions.Contains(subscriptionId); }

    // A line number: the country code 55, then 10 or 11 digits.
    static bool IsLineNumber(string number)
    {
        return Regex.IsMatch(number, @"^55\d{10,11}$");
    }

    public static void VerifyNumber(string number, CarrierCode carrier, string subscriptionId, string managerName)
    {
        SubscriptionManager.Answer(managerName, 0f, IsLineNumber(number) ? "verifyNumberSucceeded" : "verifyNumberFailed");
    }

    // The carrier refuses at once a number that is not a line number; for one that is, the PIN by SMS never comes.
    public static void CarrierSubscriptionCompleteFlow(string number, CarrierCode carrier, string subscriptionId, string managerName)
    {
        if (IsLineNumber(number))
        {
            SubscriptionManager.Answer(managerName, 3f, "carrierBillingSubscriptionTimeout");
        }
        else
        {
            SubscriptionManager.Answer(managerName, 0f, "carrierBillingSubscriptionFailed");
        }
    }

    public static void CarrierSubscription(string pin, string number, CarrierCode carrier, string subscriptionId, string managerName)
    {
        SubscriptionManager.Answer(managerName, 0f, "carrierBillingSubscriptionFailed");
    }

    public static void RestoreCarrierSubscriptionCompleteFlow(string subscriptionId, string managerName)
    {
        SubscriptionManager.Answer(managerName, 3f, "restoreCarrierTimeout");
    }

    public static void RestoreCarrierSubscription(string pin, string subscriptionId, string managerName)
    {
        SubscriptionManager.Answer(managerName, 0f, "restoreCarrierFailed");
    }

    public static void RestoreStoreSubscription(string subscriptionId, string managerName)
    {
        SubscriptionManager.Answer(managerName, 0f, "restoreAppStoreSucceeded");
    }
}

public class SubscriptionManager : MonoBehaviour
{
    public static event Action verifyNumberSucceededEvent;
    public static event Action<string> verifyNumberFailedEvent;
    public static event Action<int, int> restoreCarrierSucceededEvent;
    public static event Action<string> restoreCarrierFailedEvent;
    public static event Action restoreCarrierTimeoutEvent;
    public static event Action carrierBillingSubscriptionSucceededEvent;
    public static event Action<string> carrierBillingSubscriptionFailedEvent;
    public static event Action carrierBillingSubscriptionTimeoutEvent;
    public static event Action purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<string[]> restoreAppStoreSucceededEvent;
    public static event Action<string> restoreAppStoreFailedEvent;

    internal static void Answer(string managerName, float delay, string answer)
    {
        GameObject.Find(managerName).GetComponent<SubscriptionManager>().StartCoroutine(Reply(delay, answer));
    }

    static IEnumerator Reply(float delay, string answer)
    {
        yield return delay > 0f ? new WaitForSeconds(delay) : null;
        Debug.Log("Billing: " + answer);
        switch (answer)
        {
            case "verifyNumberSucceeded": verifyNumberSucceededEvent?.Invoke(); break;
            case "verifyNumberFailed": verifyNumberFailedEvent?.Invoke("INVALID_NUMBER"); break;
            case "carrierBillingSubscriptionTimeout": carrierBillingSubscriptionTimeoutEvent?.Invoke(); break;
            case "carrierBillingSubscriptionFailed": carrierBillingSubscriptionFailedEvent?.Invoke("NOT_BILLED"); break;
            case "restoreCarrierTimeout": restoreCarrierTimeoutEvent?.Invoke(); break;
            case "restoreCarrierFailed": restoreCarrierFailedEvent?.Invoke("NOT_SUBSCRIBED"); break;
            default: restoreAppStoreSucceededEvent?.Invoke(null); break;
        }
    }
}
