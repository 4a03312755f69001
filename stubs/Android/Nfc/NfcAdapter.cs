// Stand-in for android.nfc.NfcAdapter: the phone's NFC radio. While an activity has foreground
// dispatch on, a tag held to the phone reaches it through OnNewIntent, as NDEF_DISCOVERED or
// TAG_DISCOVERED after its filters; without it, nothing comes.
using System;
using System.Linq;
using System.Text;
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
            if (_activity == null)
            {
                return;
            }

            // As on a phone: a tag whose first NDEF record has a MIME type that an NDEF_DISCOVERED
            // filter takes comes as NDEF_DISCOVERED; any other tag as TAG_DISCOVERED, where a filter
            // takes that.
            var mimeType = MimeType(tag);
            var action = mimeType != null && _filters != null
                && _filters.Any(f => f.Action == ActionNdefDiscovered && f.TakesDataType(mimeType))
                ? ActionNdefDiscovered : ActionTagDiscovered;
            if (action == ActionTagDiscovered && _filters != null && !_filters.Any(f => f.Action == ActionTagDiscovered))
            {
                return;
            }

            var intent = new Intent(_pendingIntent.Context, _activity.GetType()) { Action = action };
            intent.PutExtra(ExtraTag, tag);
            _activity.NewIntent(intent);
        }

        /// <summary>
        /// The MIME type of the tag's first NDEF record, in lower case; null when it has none.
        /// </summary>
        private static string MimeType(Tag tag)
        {
            try
            {
                var record = tag.NdefMemory == null ? null : NdefLibrary.Ndef.NdefMessage.FromByteArray(tag.NdefMemory.Read()).FirstOrDefault();
                return record?.TypeNameFormat == NdefLibrary.Ndef.NdefRecord.TypeNameFormatType.Mime
                    ? Encoding.ASCII.GetString(record.Type ?? new byte[0]).ToLowerInvariant()
                    : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
