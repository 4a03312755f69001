/*
 * Android's launcher activity for the shared Forms app. It starts Xamarin.Essentials, Forms and
 * the popup plugin, then loads App with the Android implementations of INfcManager and IBaseUrl
 * registered. Its resume, pause and new-intent callbacks are republished as static events after
 * the base call, so code without a reference to the activity can react to them.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Extensions.DependencyInjection;
using SignedUrl.Droid.Services;
using SignedUrl.Interfaces;
using Xamarin.Forms;

namespace SignedUrl.Droid
{
    /// <summary>
    /// SingleTop makes Android hand an intent for this activity to OnNewIntent, instead of creating
    /// a new instance, while the activity is already on top of the stack.
    /// </summary>
    [Activity(Label = "SignedUrl", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// NfcManager turns foreground dispatch on and off with these; the sender is the activity.
        /// </summary>
        public static event EventHandler ResumeEvent;
        public static event EventHandler PauseEvent;
        public static event EventHandler<IntentEventArgs> NewIntentEvent;

        public class IntentEventArgs : EventArgs
        {
            public IntentEventArgs(Intent intent)
            {
                Intent = intent;
            }

            public Intent Intent { get; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);

            // Both are singletons, so each resolve of either interface from this provider gets the
            // same instance.
            LoadApplication(App.Init(services =>
            {
                services.AddSingleton<INfcManager, NfcManager>();
                services.AddSingleton<IBaseUrl, BaseUrl>();
            }));

            // NfcManager must exist before the first resume, even while the licence popup is up.
            App.AfterUi();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ResumeEvent?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPause()
        {
            base.OnPause();
            PauseEvent?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            NewIntentEvent?.Invoke(this, new IntentEventArgs(intent));
        }
    }
}
