// Stand-in for android.nfc.NfcAdapter: the phone's NFC radio. While an activity has foreground
// dispatch on, a tag held to the phone reaches it through OnNewIntent; without it, nothing comes.
using System;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Nfc
{
    public sealed class NfcAdapter
    {
        public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";

        private static readonly NfcAdapter _default = new NfcAdapter();

        private Activity _activity;
        private PendingIntent _pendingIntent;
        private IntentFilter[] _filters;

        public static NfcAdapter GetDefaultAdapter(Context context) => _default;

        public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists)
        {
            _activity = activity;
            _pendingIntent = intent;
            _filters = filters;
        }

        public void DisableForegroundDispatch(Activity activity)
        {
            if (_activity == activity)
            {
                _activity = null;
                _pendingIntent = null;
                _filters = null;
            }
        }

        /// <summary>
        /// A tag held to the phone, on the main thread.
        /// </summary>
        public void Discover(Tag tag)
        {
            if (_activity == null || (_filters != null && !_filters.Any(f => f.Action == ActionTagDiscovered)))
            {
                return;
            }

            var intent = new Intent(_pendingIntent.Context, _activity.GetType()) { Action = ActionTagDiscovered };
            intent.PutExtra(ExtraTag, tag);
            _activity.NewIntent(intent);
        }
    }
}
