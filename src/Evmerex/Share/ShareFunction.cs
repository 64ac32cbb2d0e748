/*
 * Takes share requests from EventManager.shareEvent, stores the text, sprite, URL and platform in
 * fields, and then either opens the native share sheet at once or waits behind the parental gate.
 * When parental lock is on, the stored request is sent only after parentalGateEvent reports a
 * successful answer of type Share, so the fields must already hold the request when the gate
 * resolves. Only the All platform opens a sheet. Closing that sheet logs an analytics event and
 * raises OnShareFinish.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using IAP;
using Firebase.Analytics;

namespace Evmerex.Share
{
    public class ShareFunction : MonoBehaviour
    {
        /// <summary>
        /// These fields carry the latest request from OnShareEvent to a Share call that may be
        /// deferred; a new request overwrites one still waiting at the gate.
        /// </summary>
        private string text;
        private Sprite image;
        private string url;
        private SharePlatform sharePlatform;

        private void OnEnable()
        {
            EventManager.parentalGateEvent.AddListener(OnParentalEvent);
            EventManager.shareEvent.AddListener(OnShareEvent);
        }

        private void OnDisable()
        {
            EventManager.parentalGateEvent.RemoveListener(OnParentalEvent);
            EventManager.shareEvent.RemoveListener(OnShareEvent);
        }

        /// <summary>
        /// Only a successful Share answer sends anything; failed answers and gate events of other
        /// types are ignored.
        /// </summary>
        void OnParentalEvent(bool success, ParentalEventType eventType)
        {
            if (success)
            {
                if (eventType == ParentalEventType.Share)
                {
                    Share();
                }
            }
        }

        private void OnShareEvent(string text, Sprite image, string url, SharePlatform platform)
        {
            this.text = text;
            this.image = image;
            this.url = url;
            this.sharePlatform = platform;

            if (Settings.parentalLock)
            {
                ParentalGateManager.SetActive(true, ParentalEventType.Share);
            }
            else
            {
                Share();
            }

        }

        private void Share()
        {
            // Any platform other than All falls through, so nothing is shown.
            switch (sharePlatform)
            {
                case SharePlatform.All:
                    ShareAll();
                    break;
            }

        }

        /// <summary>
        /// If user selects "All" on BookShare menu, this will be triggered.
        /// </summary>
        private void ShareAll()
        {
            ShareSheet _shareSheet = new ShareSheet();

            // Set text
            _shareSheet.Text = text;

            // With no sprite the sheet carries only text and an optional link; otherwise the
            // sprite's texture is attached.
            if(image != null)
            {
                _shareSheet.AttachImage(image.texture);
            }
           
            // Set link
            if (!string.IsNullOrEmpty(url))
            {
                _shareSheet.URL = url;
            }

            // Set popover
            NPBinding.UI.SetPopoverPointAtLastTouchPosition();

            // OnShareFinish runs when the sheet is dismissed, whether the user shared or
            // cancelled.
            NPBinding.Sharing.ShowView(_shareSheet, OnShareFinish);
        }

        /// <summary>
        /// Triggered automatically when share sheet is closed (successfully or canceled)
        /// </summary>
        /// <param name="_result"></param>
        private void OnShareFinish(eShareResult _result)
        {
            // Only the CLOSED result is logged and broadcast; any other result is dropped without
            // an event.
            if(_result == eShareResult.CLOSED)
            {
                FirebaseAnalytics.LogEvent("Share_Event", "Share_All", "Closed");
                EventManager.TriggerEvent("OnShareFinish");
            }
        }
    }
}
