/*
 * A share button that unlocks a book by posting to Facebook or Twitter, as set by its serialized
 * platform. OnClick sends the user to the parental gate when parental lock is on; otherwise it
 * logs in if needed and then posts. A later parentalGateEvent picks up the same login-or-post
 * step, but only when its event type matches this instance's platform, so a Facebook and a Twitter
 * button can exist together. A successful post or tweet sets the purchase option to Manual and
 * calls Purchase on books[0], which records the book as owned without a store transaction. Each
 * failure shows a pop-up and logs a Firebase analytics event.
 */
using Facebook.Unity;
using Firebase.Analytics;
using IAP;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Twitter;

namespace Evmerex.Share
{
    public class ShareUnlock : MonoBehaviour
    {
        /// <summary>
        /// Used as the tweet body and as the Facebook link description.
        /// </summary>
        [SerializeField, TextArea(2, 5)]
        string text;
        [SerializeField]
        Sprite image;
        /// <summary>
        /// The link shared on both platforms; it must be an absolute URI, because Share builds a
        /// Uri from it and that constructor throws otherwise.
        /// </summary>
        [SerializeField]
        string googleUrl;
        [SerializeField]
        string iosUrl;
        /// <summary>
        /// Chooses the branch that OnClick runs and which parental gate answers this instance acts
        /// on.
        /// </summary>
        [SerializeField]
        SharePlatform platform;

        private void OnEnable()
        {
            EventManager.parentalGateEvent.AddListener(OnParentalEvent);
        }

        private void OnDisable()
        {
            EventManager.parentalGateEvent.RemoveListener(OnParentalEvent);
        }

        /// <summary>
        /// Both the gate's event type and this instance's platform must match, so a Facebook gate
        /// answer never triggers a Twitter button. It repeats the login check that OnClick skipped
        /// when it opened the gate.
        /// </summary>
        private void OnParentalEvent(bool isAnswer, ParentalEventType eventType)
        {
            if (isAnswer)
            {
                if(eventType == ParentalEventType.Facebook && platform == SharePlatform.Facebook)
                {
                    if (FB.IsLoggedIn)
                    {
                        Share();
                    }
                    else
                    {
                        // After login, AuthCallback goes on to Share only if FB.IsLoggedIn is
                        // true.
                        var _permissions = new List<string>();
                        _permissions.Add("publish_actions");
                        FB.LogInWithPublishPermissions(_permissions, AuthCallback);
                    }
                }
                else if(eventType == ParentalEventType.Twitter && platform == SharePlatform.Twitter)
                {
                    if (NPBinding.Twitter.IsLoggedIn())
                    {
                        Twitter();
                    }
                    else
                    {
                        // Login to twitter
                        NPBinding.Twitter.Login(false, OnTwitterLoginComplete);
                    }
                }
            }
        }

        /// <summary>
        /// On Facebook the gate or login runs at once. On Twitter the service check comes first, so
        /// a user without it sees a pop-up instead of the gate.
        /// </summary>
        public void OnClick()
        {
            switch (platform)
            {
                case SharePlatform.Facebook:
                    if (Settings.parentalLock)
                    {
                        ParentalGateManager.SetActive(true, ParentalEventType.Facebook);
                    }
                    else
                    {
                        if (FB.IsLoggedIn)
                        {
                            Share();
                        }
                        else
                        {
                            var _permissions = new List<string>();
                            _permissions.Add("publish_actions");
                            FB.LogInWithPublishPermissions(_permissions, AuthCallback);
                        }
                    }
                    break;
                case SharePlatform.Twitter:
                    // Checked before the parental gate, so an unavailable service never asks the
                    // user to answer the gate for nothing.
                    if (NPBinding.Sharing.IsTwitterShareServiceAvailable())
                    {
                        if (Settings.parentalLock)
                        {
                            ParentalGateManager.SetActive(true, ParentalEventType.Twitter);
                        }
                        else
                        {
                            if (NPBinding.Twitter.IsLoggedIn())
                            {
                                Twitter();
                            }
                            else
                            {
                                // Login to twitter
                                NPBinding.Twitter.Login(false, OnTwitterLoginComplete);
                            }
                        }
                    }
                    else
                    {
                        // Same pop-up arguments as elsewhere: message, no callback, long-text
                        // layout and a single button label.
                        EventManager.popUpEvent.Invoke("You must have Twitter app installed in order to share.", null, PopUpType.LongText, "OK");
                    }
                    break;
            }
        }

        /// <summary>
        /// A null or empty error counts as a successful login, and the tweet composer opens
        /// straight away.
        /// </summary>
        private void OnTwitterLoginComplete(TwitterSession _session, string _error)
        {
            //IF TWITTER LOGIN COMPLETED WITHOUT ANY ERROR
            if (string.IsNullOrEmpty(_error))
            {
                Twitter();
            }
            //IF TWITTER LOGIN FAILED WITH SOME ERROR
            else
            {
                EventManager.popUpEvent.Invoke("Login failed. Please try again later", null, PopUpType.LongText, "Ok");
                FirebaseAnalytics.LogEvent("Share_Event", "Twitter", "Login Error: " + _error);
            }
        }

        private void Twitter()
        {
            // The tweet uses the same googleUrl as the Facebook share; OnTwitterComplete receives
            // the composer's result.
            NPBinding.Twitter.ShowTweetComposerWithLink(text, googleUrl, OnTwitterComplete);
        }

        private void OnTwitterComplete(eTwitterComposerResult _result)
        {
            switch (_result)
            {
                //IF TWEET COMPLETED
                case eTwitterComposerResult.DONE:
                    // Reward path: the pop-up and analytics come first, then the unlock.
                    EventManager.popUpEvent.Invoke("Share successful!", null, PopUpType.LongText, "Ok");
                    FirebaseAnalytics.LogEvent("Share_Event", "Twitter", "Share Success");
                    // Setting Manual before Purchase makes IAPBook.Purchase raise
                    // OnPurchaseSuccessful, play a sound and show its own pop-up. Because books[0]
                    // is always the book granted, the order of the books array in
                    // IAPProductManager decides which book sharing unlocks.
                    IAPManager.instance.purchaseOption = InitiatedPurchaseOption.Manual;
                    IAPManager.instance.productManager.books[0].Purchase();
                    break;
                //IF TWEET CANCELLED
                case eTwitterComposerResult.CANCELLED:
                    EventManager.popUpEvent.Invoke("Share failed. Please try again later.", null, PopUpType.LongText, "Ok");
                    FirebaseAnalytics.LogEvent("Share_Event", "Twitter", "User cancelled");
                    break;
                //ERROR
                default:
                    // Any composer result other than DONE or CANCELLED lands here and is reported
                    // as unknown.
                    EventManager.popUpEvent.Invoke("Share failed. Please try again later. Reason: UNKNOWN", null, PopUpType.LongText, "Ok");
                    FirebaseAnalytics.LogEvent("Share_Event", "Twitter", "Error: UNKNOWN");
                    break;
            }
        }

        /// <summary>
        /// If user wants to share to Facebook
        /// </summary>
        private void AuthCallback(ILoginResult result)
        {
            // The checks run in order: cancelled, then error text, then logged in. A result that
            // passes none of them is logged as unknown, and no pop-up is shown.
            if (result.Cancelled)
            {
                EventManager.popUpEvent.Invoke("Login failed. Please try again later.", null, PopUpType.LongText, "Ok");
                FirebaseAnalytics.LogEvent("Share_Event", "Facebook", "User cancelled login");
            }
            else if (!String.IsNullOrEmpty(result.Error))
            {
                EventManager.popUpEvent.Invoke("Login Error. " + result.Error, null, PopUpType.LongText, "Ok");
                FirebaseAnalytics.LogEvent("Share_Event", "Facebook", "Error: " + result.Error);
            }
            else if (FB.IsLoggedIn)
            {
                Share();
            }
            else
            {
                FirebaseAnalytics.LogEvent("Share_Event", "Facebook", "Error: UNKNOWN");
            }
        }

        /// <summary>
        /// Share to Facebook
        /// </summary>
        private void Share()
        {
            // The title is fixed and no photo URL is passed; OnFacebookShare handles the outcome.
            FB.ShareLink(new Uri(googleUrl), "Twisted Tales; Red Riding Hood", text, null, OnFacebookShare);
        }

        /// <summary>
        /// Call back for Facebook
        /// </summary>
        /// <param name="result"></param>
        private void OnFacebookShare(IShareResult result)
        {
            // Cancellation is tested before the error text, so a cancelled share that also carries
            // an error is reported only as a cancellation.
            if (result.Cancelled)
            {
                EventManager.popUpEvent.Invoke("Share failed. Please try again later.", null, PopUpType.LongText, "Ok");
                FirebaseAnalytics.LogEvent("Share_Event", "Facebook", "User cancelled share");
            }
            else if (!String.IsNullOrEmpty(result.Error))
            {
                EventManager.popUpEvent.Invoke("Share error: " + result.Error, null, PopUpType.LongText, "Ok");
                Debug.Log("Share error: " + result.Error);
                FirebaseAnalytics.LogEvent("Share_Event", "Facebook", "Error: " + result.Error);
            }
            else
            {
                EventManager.popUpEvent.Invoke("Share successful!", null, PopUpType.LongText, "Ok");
                FirebaseAnalytics.LogEvent("Share_Event", "Facebook", "Share Success!");               
                // Same unlock as the Twitter success path: Manual first, so the purchase gives
                // user feedback.
                IAPManager.instance.purchaseOption = InitiatedPurchaseOption.Manual;
                IAPManager.instance.productManager.books[0].Purchase();
            }
        }
    }
}
