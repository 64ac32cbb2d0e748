// Stand-in for the Facebook SDK for the engine (namespace Facebook.Unity). Not the real library:
// no sign-in service is rebuilt. The user is not logged in, and login and share answer "cancelled",
// unless the host sets FB.NextLoginSucceeds / FB.NextShareSucceeds before the call.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// The answer to a login.
    /// </summary>
    public interface ILoginResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    /// <summary>
    /// The answer to a share.
    /// </summary>
    public interface IShareResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    /// <summary>
    /// Entry point of the SDK. Every answered call invokes its callback synchronously.
    /// </summary>
    public static class FB
    {
        /// <summary>True once Init has run.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// False until a login succeeds. Host-facing: a test may set it (e.g. back to false).
        /// </summary>
        public static bool IsLoggedIn { get; set; }

        /// <summary>
        /// Host-facing: the next login succeeds (and logs the user in) instead of answering cancelled.
        /// Used up by that login.
        /// </summary>
        public static bool NextLoginSucceeds;

        /// <summary>
        /// Host-facing: the next share succeeds instead of answering cancelled. Used up by that share.
        /// </summary>
        public static bool NextShareSucceeds;

        /// <summary>
        /// Marks the SDK initialized and calls back.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// App activation event; nothing is sent.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// Answers cancelled, or logs the user in when NextLoginSucceeds is set.
        /// </summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            bool success = NextLoginSucceeds;
            NextLoginSucceeds = false;
            if (success)
            {
                IsLoggedIn = true;
            }
            if (callback != null)
            {
                callback(new Result(!success));
            }
        }

        /// <summary>
        /// Prints what it would share and answers cancelled, or success when NextShareSucceeds is set.
        /// </summary>
        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<IShareResult> callback)
        {
            bool success = NextShareSucceeds;
            NextShareSucceeds = false;
            Console.Error.WriteLine("Facebook share: " + contentURL + " \"" + contentTitle + "\" " + contentDescription
                + (success ? " (shared)" : " (cancelled)"));
            if (callback != null)
            {
                callback(new Result(!success));
            }
        }

        class Result : ILoginResult, IShareResult
        {
            public bool Cancelled { get; private set; }
            public string Error { get { return null; } }

            public Result(bool cancelled)
            {
                Cancelled = cancelled;
            }
        }
    }
}
