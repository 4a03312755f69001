/*
 * NFC tag access contract: tap and iOS session-end events, iOS session control, and asynchronous
 * NDEF read and write.
 */
using NdefLibrary.Ndef;
using System;
using System.Threading.Tasks;

namespace SignedUrl.Interfaces
{
    public interface INfcManager
    {
        event EventHandler TagTappedEvent;

        event EventHandler IosSessionEndedEvent;

        void IosStartSession();

        void IosEndSession();

        Task<NdefMessage> ReadNdefAsync();

        Task<bool> WriteNdefAsync(NdefMessage ndefMessage);
    }
}
