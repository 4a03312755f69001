/*
 * Connects Android NFC to the shared INfcManager interface through the main activity's resume,
 * pause and new-intent events. Resume turns on foreground dispatch so tag taps reach the running
 * activity, and pause turns it off. Each tag or NDEF discovery stores the tag and raises
 * TagTappedEvent, after which callers read or write NDEF messages against that stored tag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Nfc.Tech;
using NdefLibrary.Ndef;
using NdefMessage = NdefLibrary.Ndef.NdefMessage;
using SignedUrl.Interfaces;

namespace SignedUrl.Droid.Services
{
    public class NfcManager : INfcManager
    {
        private Tag _tag;

        public NfcManager()
        {
            // The handlers cast each sender to MainActivity, so these events must be raised with
            // the activity itself as sender.
            MainActivity.ResumeEvent += MainActivity_ResumeEvent;
            MainActivity.PauseEvent += MainActivity_PauseEvent;
            MainActivity.NewIntentEvent += MainActivity_NewIntentEvent;
        }

        public event EventHandler TagTappedEvent;
        public event EventHandler IosSessionEndedEvent;

        private void MainActivity_ResumeEvent(object sender, EventArgs e)
        {
            MainActivity activity = (MainActivity)sender;

            NfcAdapter adapter = NfcAdapter.GetDefaultAdapter(activity);
            if (adapter != null)
            {
                // SingleTop delivers a tap as a new intent to the existing activity rather than
                // starting another instance, and that intent arrives through NewIntentEvent.
                PendingIntent pendingIntent = PendingIntent.GetActivity(
                    activity, 0, new Intent(activity, activity.GetType()).AddFlags(ActivityFlags.SingleTop), 0);

                IntentFilter ndefDetected = new IntentFilter(NfcAdapter.ActionNdefDiscovered);
                // The wildcard MIME type matches NDEF tags of any media type.
                ndefDetected.AddDataType("*/*");

                IntentFilter tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);
                tagDetected.AddCategory(Intent.CategoryDefault);

                adapter.EnableForegroundDispatch(activity, pendingIntent, new[] { ndefDetected, tagDetected }, null);
            }
        }

        private void MainActivity_PauseEvent(object sender, EventArgs e)
        {
            MainActivity activity = (MainActivity)sender;
            NfcAdapter adapter = NfcAdapter.GetDefaultAdapter(activity);
            if (adapter != null)
            {
                // Dispatch has to be disabled before the activity pauses, and resume enables it
                // again.
                adapter.DisableForegroundDispatch(activity);
            }
        }

        private void MainActivity_NewIntentEvent(object sender, MainActivity.IntentEventArgs e)
        {
            Intent intent = e.Intent;

            var action = intent.Action;
            // Tag- and NDEF-discovered intents (a tag holding a MIME record comes as the latter)
            // replace the stored tag; other actions leave the previous one in place.
            if (action == NfcAdapter.ActionTagDiscovered || action == NfcAdapter.ActionNdefDiscovered)
            {
                // Later reads and writes use this tag, so it must be set before TagTappedEvent
                // fires.
                _tag = intent.GetParcelableExtra(NfcAdapter.ExtraTag) as Tag;

                TagTappedEvent?.Invoke(this, null);
            }
        }

        public async Task<NdefMessage> ReadNdefAsync()
        {
            Ndef ndefTagTech = null;

            try
            {
                NdefMessage ndefMessage = null;

                ndefTagTech = Ndef.Get(_tag);
                ndefTagTech.Connect();

                // Serializing the Android message to bytes and parsing them converts it into the
                // NdefLibrary message type returned to callers.
                ndefMessage = NdefMessage.FromByteArray(ndefTagTech.NdefMessage.ToByteArray());

                ndefTagTech.Close();
                // Clearing the reference after a normal close keeps the finally block from closing
                // it a second time.
                ndefTagTech = null;
                return ndefMessage;
            }
            catch (Exception)
            {
                // Any failure, such as a tag without NDEF support, yields null instead of an
                // exception.
                return null;
            }
            finally
            {
                if (ndefTagTech != null && ndefTagTech.IsConnected)
                {
                    ndefTagTech.Close();
                }
            }
        }

        public async Task<bool> WriteNdefAsync(NdefMessage ndefMessage)
        {
            Ndef ndef = null;

            try
            {
                List<Android.Nfc.NdefRecord> list = new List<Android.Nfc.NdefRecord>();

                for (int i = 0; i < ndefMessage.Count; i++)
                {
                    // Each record is rebuilt with the well-known type name format and its own
                    // type, id and payload.
                    list.Add(new Android.Nfc.NdefRecord(Android.Nfc.NdefRecord.TnfWellKnown,
                                   ndefMessage[i].Type, ndefMessage[i].Id, ndefMessage[i].Payload));
                }

                Android.Nfc.NdefMessage message = new Android.Nfc.NdefMessage(list.ToArray());

                ndef = Ndef.Get(_tag);
                ndef.Connect();
                await ndef.WriteNdefMessageAsync(message);

                ndef.Close();
                ndef = null;
                return true;
            }
            catch (Exception)
            {
                // Any exception, including a failed write, is reported as false.
                return false;
            }
            finally
            {
                if (ndef != null && ndef.IsConnected)
                {
                    ndef.Close();
                }
            }
        }

        /// <summary>
        /// iOS reader sessions have no Android counterpart, so both session calls are empty and
        /// IosSessionEndedEvent is never raised here.
        /// </summary>
        public void IosStartSession() { }

        public void IosEndSession() { }
    }
}
