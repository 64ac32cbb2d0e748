// Stand-in for VoxelBusters Native Plugins (namespaces VoxelBusters.NativePlugins,
// VoxelBusters.NativePlugins.Twitter, VoxelBusters.Utility). Not the real library: no native
// sharing or Twitter service is rebuilt. The share sheet prints what it would share and closes at
// once; Twitter is unavailable, not logged in, its login fails and its composer answers cancelled,
// unless the host says otherwise through NPBinding.Twitter.ServiceAvailable / NextLoginSucceeds /
// NextTweetSucceeds.
using System;
using UnityEngine;
using VoxelBusters.NativePlugins.Twitter;

namespace VoxelBusters.NativePlugins
{
    /// <summary>
    /// Access to the native services.
    /// </summary>
    public static class NPBinding
    {
        static readonly SharingService sharing = new SharingService();
        static readonly UIService ui = new UIService();
        static readonly TwitterService twitter = new TwitterService();

        public static SharingService Sharing { get { return sharing; } }
        public static UIService UI { get { return ui; } }
        public static TwitterService Twitter { get { return twitter; } }
    }

    /// <summary>
    /// The share sheet result.
    /// </summary>
    public enum eShareResult
    {
        CLOSED
    }

    /// <summary>
    /// What the share sheet shares.
    /// </summary>
    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }

        /// <summary>The attached image, if any.</summary>
        public Texture2D Image { get; private set; }

        public void AttachImage(Texture2D texture)
        {
            Image = texture;
        }
    }

    /// <summary>
    /// Native share sheet.
    /// </summary>
    public class SharingService
    {
        /// <summary>
        /// Whether the Twitter service can share (NPBinding.Twitter.ServiceAvailable, default false).
        /// </summary>
        public bool IsTwitterShareServiceAvailable()
        {
            return NPBinding.Twitter.ServiceAvailable;
        }

        /// <summary>
        /// Prints what the sheet would share to stderr; the sheet closes at once (callback CLOSED).
        /// </summary>
        public void ShowView(ShareSheet shareSheet, Action<eShareResult> onCompletion)
        {
            Console.Error.WriteLine("Share sheet: \"" + shareSheet.Text + "\" url=" + shareSheet.URL
                + (shareSheet.Image != null ? " with image" : ""));
            if (onCompletion != null)
            {
                onCompletion(eShareResult.CLOSED);
            }
        }
    }

    /// <summary>
    /// Native UI helpers.
    /// </summary>
    public class UIService
    {
        /// <summary>Where a popover points; nothing to do here.</summary>
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    /// <summary>
    /// Native Twitter service. Every answered call invokes its callback synchronously.
    /// </summary>
    public class TwitterService
    {
        /// <summary>Host-facing: the Twitter service is available (default false).</summary>
        public bool ServiceAvailable;

        /// <summary>Host-facing: the user is logged in (default false; a successful login sets it).</summary>
        public bool LoggedIn;

        /// <summary>Host-facing: the next login succeeds instead of failing with an error. Used up by that login.</summary>
        public bool NextLoginSucceeds;

        /// <summary>Host-facing: the next tweet composer answers DONE instead of CANCELLED. Used up by that tweet.</summary>
        public bool NextTweetSucceeds;

        /// <summary>
        /// Starts the service with NPSettings.SocialNetworkSettings.TwitterSettings; true when the service is available.
        /// </summary>
        public bool Initialise()
        {
            return ServiceAvailable;
        }

        public bool IsLoggedIn()
        {
            return LoggedIn;
        }

        /// <summary>
        /// Fails with an error, or logs in with a session when NextLoginSucceeds is set.
        /// </summary>
        public void Login(bool requestEmailAccess, Action<TwitterSession, string> onCompletion)
        {
            bool success = NextLoginSucceeds;
            NextLoginSucceeds = false;
            if (success)
            {
                LoggedIn = true;
            }
            if (onCompletion != null)
            {
                if (success)
                {
                    onCompletion(new TwitterSession(), null);
                }
                else
                {
                    onCompletion(null, "Twitter login is not available.");
                }
            }
        }

        /// <summary>
        /// Prints the tweet to stderr and answers CANCELLED, or DONE when NextTweetSucceeds is set.
        /// </summary>
        public void ShowTweetComposerWithLink(string message, string url, Action<eTwitterComposerResult> onCompletion)
        {
            bool success = NextTweetSucceeds;
            NextTweetSucceeds = false;
            Console.Error.WriteLine("Tweet: \"" + message + "\" url=" + url + (success ? " (sent)" : " (cancelled)"));
            if (onCompletion != null)
            {
                onCompletion(success ? eTwitterComposerResult.DONE : eTwitterComposerResult.CANCELLED);
            }
        }
    }

    /// <summary>
    /// Twitter app keys.
    /// </summary>
    public class TwitterSettings
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
    }

    /// <summary>
    /// Social network settings of the plugin.
    /// </summary>
    public class SocialNetworkSettings
    {
        public TwitterSettings TwitterSettings { get; set; }
    }

    /// <summary>
    /// The plugin's settings.
    /// </summary>
    public static class NPSettings
    {
        static readonly SocialNetworkSettings socialNetworkSettings = new SocialNetworkSettings();

        public static SocialNetworkSettings SocialNetworkSettings { get { return socialNetworkSettings; } }
    }
}

namespace VoxelBusters.NativePlugins.Twitter
{
    /// <summary>
    /// A logged-in Twitter session.
    /// </summary>
    public class TwitterSession
    {
    }

    /// <summary>
    /// The tweet composer result.
    /// </summary>
    public enum eTwitterComposerResult
    {
        CANCELLED,
        DONE
    }
}

namespace VoxelBusters.Utility
{
    // The game imports this namespace but uses nothing from it.
    internal class UtilityNamespace
    {
    }
}
