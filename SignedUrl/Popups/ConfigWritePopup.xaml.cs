/*
 * Shows a modal popup that writes a ConfigCommand to an NFC tag and reports the outcome. On iOS it
 * starts a reader session when it opens and again after each Write press. It ends that session
 * itself after each write attempt, and treats any other session end as a cancel. Other platforms
 * just wait for the NFC manager's tag-tapped event, and each tap runs WriteConfigAsync. OK and
 * Cancel both go through ExitAsync, which unsubscribes, pops the popup and completes the task that
 * GetResultAsync returns.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignedUrl.Interfaces;
using SignedUrl.Messages.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SignedUrl.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigWritePopup : PopupPage, IPopupResult<object>
    {
        private readonly INfcManager _nfcManager;
        private readonly IMessageManager _messageManager;

        private readonly ConfigCommand _configCommand;
        /// <summary>
        /// Only ExitAsync completes this, with null, so anyone awaiting GetResultAsync resumes
        /// after the popup is popped.
        /// </summary>
        private TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();
        /// <summary>
        /// Set right before WriteConfigAsync ends the iOS session itself, so the session-ended
        /// event that follows is ignored once instead of showing "Cancelled!".
        /// </summary>
        private bool _hasRequestedCancel;
        private bool _hasExited;

        public ConfigWritePopup(ConfigCommand configCommand)
        {
            _configCommand = configCommand;
            _nfcManager = App.ServiceProvider.GetService<INfcManager>();
            _messageManager = App.ServiceProvider.GetService<IMessageManager>();

            _nfcManager.TagTappedEvent += OnTagTapped;
            _nfcManager.IosSessionEndedEvent += OnIosSessionEndedEvent;

            // The named controls used below are set up only after InitializeComponent.
            InitializeComponent();

            image.Source = null;
            title.Text = null;
            // Only iOS needs an explicit session, so one starts at once; elsewhere the popup waits
            // for a tag tap.
            if (Device.RuntimePlatform == Device.iOS)
            {
                description.Text = "Session started...";
                _nfcManager.IosStartSession();
            }
            else
            {
                description.Text = "Tap the tag to write configuration...";
            }

            okButton.IsVisible = false;
            writeButton.IsVisible = false;
            // On iOS, Cancel stays hidden while a session runs; it comes back when the session
            // ends or a write fails.
            if (Device.RuntimePlatform == Device.iOS)
                cancelButton.IsVisible = false;
            else
                cancelButton.IsVisible = true;
        }

        private async void OnTagTapped(object sender, EventArgs e)
        {
            await WriteConfigAsync();
        }
        /// <summary>
        /// Reached on a session end the popup did not request itself; it offers Write to start a
        /// new session, or Cancel.
        /// </summary>
        private void OnIosSessionEndedEvent(object sender, EventArgs e)
        {
            if (_hasRequestedCancel)
            {
                _hasRequestedCancel = false;
                return;
            }

            title.Text = "Cancelled!";
            description.Text = $"Session cancelled{Environment.NewLine}Hit Write to try again or Cancel";
            writeButton.IsVisible = true;
            cancelButton.IsVisible = true;
        }

        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            await ExitAsync();
        }
        /// <summary>
        /// This button is shown only on iOS. It repeats the constructor's iOS start-up and hides
        /// the buttons until the next outcome.
        /// </summary>
        private void WriteButton_Clicked(object sender, EventArgs e)
        {
            image.Source = null;
            title.Text = null;
            description.Text = "Session started...";
            writeButton.IsVisible = false;
            cancelButton.IsVisible = false;
            _nfcManager.IosStartSession();
        }
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await ExitAsync();
        }

        protected override bool OnBackgroundClicked()
        {
            // Prevent close when clicking out of popup
            return false;
        }

        /// <summary>
        /// The manager's boolean picks the success or failure screen. On iOS the session is ended
        /// first, with the flag set beforehand.
        /// </summary>
        private async Task WriteConfigAsync()
        {
            var ok = await _messageManager.WriteConfigAsync(_configCommand);

            if (Device.RuntimePlatform == Device.iOS)
            {
                _hasRequestedCancel = true;
                _nfcManager.IosEndSession();
            }

            if (ok)
            {
                image.Source = "Ok.png";
                title.Text = "Success";
                description.Text = $"Tag has been successfully configured";

                okButton.IsVisible = true;
                writeButton.IsVisible = false;
                cancelButton.IsVisible = false;
            }
            else
            {
                string error;
                // Android and the default give the same text because another tap retries, while
                // iOS needs a new session through Write.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        error = $"Please tap again or hit Cancel";
                        break;
                    case Device.iOS:
                        error = $"Hit Write to try again or Cancel";
                        break;
                    default:
                        error = $"Please tap again or hit Cancel";
                        break;
                }

                image.Source = "Error.png";
                title.Text = "Failed!";
                description.Text = $"Writing configuration failed{Environment.NewLine}{error}";

                okButton.IsVisible = false;
                if (Device.RuntimePlatform == Device.iOS)
                    writeButton.IsVisible = true;
                cancelButton.IsVisible = true;
            }
        }

        private async Task ExitAsync()
        {
            // A second tap on OK or Cancel while the popup closes leaves it to the first one, so
            // no other page is popped and SetResult runs once.
            if (_hasExited)
            {
                return;
            }
            _hasExited = true;

            // Unsubscribing before the pop keeps later taps or session ends from touching a
            // closing popup.
            _nfcManager.IosSessionEndedEvent -= OnIosSessionEndedEvent;
            _nfcManager.TagTappedEvent -= OnTagTapped;

            await PopupNavigation.Instance.PopAsync();
            // The result is set only after PopAsync, so the awaiting caller finds the popup
            // already gone.
            _tcs.SetResult(null);
        }

        /// <summary>
        /// Yields null whether or not the write succeeded; it only signals that the popup has
        /// closed.
        /// </summary>
        public async Task<object> GetResultAsync()
        {
            return await _tcs.Task;
        }
    }
}
