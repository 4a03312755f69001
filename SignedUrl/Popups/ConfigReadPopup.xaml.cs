/*
 * Shows a popup that reads a configuration over NFC through the message manager, shows the decoded
 * values, and passes the user's choice back to the caller through GetResultAsync. On iOS,
 * appearing or tapping Read only starts a session, while on other platforms the popup reads at
 * once when it appears. Each tag tap also triggers a read. The session-ended handler and the
 * cancel flag share state, so a session ended by the code itself is ignored, while any other
 * session end shows the retry buttons. Yes, No and Cancel all go through ExitAsync, which
 * unsubscribes from the NFC events, pops the popup and completes the result task once.
 */
using SignedUrl.Interfaces;
using SignedUrl.Messages.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace SignedUrl.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigReadPopup : PopupPage, IPopupResult<ConfigResponse>
    {
        private readonly INfcManager _nfcManager;
        private readonly IMessageManager _messageManager;

        /// <summary>
        /// Stays pending until ExitAsync runs; awaiting callers get the read config on Yes, or null
        /// on No or Cancel.
        /// </summary>
        private readonly TaskCompletionSource<ConfigResponse> _tcs = new TaskCompletionSource<ConfigResponse>();

        /// <summary>
        /// Holds the latest read result, or null after a failed read; Yes returns whatever is
        /// stored here at that moment.
        /// </summary>
        private ConfigResponse _configResponse;
        /// <summary>
        /// Set just before the code ends an iOS session itself, so the next session-ended event is
        /// skipped instead of being shown as a cancel.
        /// </summary>
        private bool _hasRequestedCancel;
        private bool _hasExited;

        public ConfigReadPopup()
        {
            _nfcManager = App.ServiceProvider.GetService<INfcManager>();
            _messageManager = App.ServiceProvider.GetService<IMessageManager>();
            // These subscriptions last until ExitAsync removes them; without that, the manager's
            // events would keep reaching this closed page.
            _nfcManager.TagTappedEvent += OnTagTapped;
            _nfcManager.IosSessionEndedEvent += OnIosSessionEndedEvent;
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // On iOS nothing is read here; only the session is opened and the status text is
            // updated.
            if (Device.RuntimePlatform == Device.iOS)
            {
                description.Text = "Session started...";
                _nfcManager.IosStartSession();
                return;
            }

            await ReadConfigAsync();
        }

        private async void OnTagTapped(object sender, System.EventArgs e)
        {
            await ReadConfigAsync();
        }

        private void OnIosSessionEndedEvent(object sender, System.EventArgs e)
        {
            // Clears the flag when it is used, so only the one session end that the code asked for
            // is skipped.
            if (_hasRequestedCancel)
            {
                _hasRequestedCancel = false;
                return;
            }

            title.Text = "Cancelled!";
            description.Text = "Session cancelled" + Environment.NewLine +
                "Hit Read to try again or Cancel";
            readButton.IsVisible = true;
            cancelButton.IsVisible = true;
        }

        private async void YesButton_Clicked(object sender, EventArgs e)
        {
            await ExitAsync(_configResponse);
        }

        private async void NoButton_Clicked(object sender, EventArgs e)
        {
            await ExitAsync(null);
        }

        private void ReadButton_Clicked(object sender, EventArgs e)
        {
            image.Source = null;
            title.Text = null;
            description.Text = "Session started...";
            readButton.IsVisible = false;
            cancelButton.IsVisible = false;
            _nfcManager.IosStartSession();
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await ExitAsync(null);
        }

        /// <summary>
        /// Returning false keeps the popup open when the background is tapped, so it closes only
        /// through its buttons.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async Task ReadConfigAsync()
        {
            _configResponse = await _messageManager.ReadConfigAsync();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // The flag is set before IosEndSession so that the session-ended event this call
                // leads to is skipped.
                _hasRequestedCancel = true;
                _nfcManager.IosEndSession();
            }

            if (_configResponse == null)
            {
                // Error
                var tryAgain = Device.RuntimePlatform switch
                {
                    Device.Android => "Please tap again or hit Cancel",
                    Device.iOS => "Hit Read to try again or Cancel",
                    _ => "Please tap again or hit Cancel",
                };
                image.Source = "Error.png";
                title.Text = "Failed!";
                config.Text = null;
                description.Text = "Reading configuration failed" + Environment.NewLine +
                    $"{tryAgain}";
                yesButton.IsVisible = false;
                noButton.IsVisible = false;

                if (Device.RuntimePlatform == Device.iOS)
                    readButton.IsVisible = true;

                cancelButton.IsVisible = true;
            }
            else
            {
                // Success
                var resolutions = new string[] 
                    {
                        "7 bits, 4ms conversion time",
                        "8 bits, 7ms conversion time",
                        "9 bits, 14ms conversion time",
                        "10 bits, 26ms conversion time",
                        "11 bits, 50ms conversion time",
                        "12 bits, 100ms conversion time",
                    };

                // Resolution 2 maps to the first entry and 7 maps to the last. For example,
                // Resolution 4 gives index 2, which is "9 bits, 14ms". Values outside 2 to 7 fall
                // back to index 0.
                var index = _configResponse.Resolution - 2;
                if (index < 0 || index >= resolutions.Length)
                {
                    index = 0;
                }

                image.Source = "Ok.png";
                title.Text = "Success";
                // Id bytes are shown as colon-separated hex, so {0x04, 0xA1} becomes "04:A1". Only
                // the first UrlLen bytes of Url are decoded as UTF-8. Temperature is in tenths
                // with a 40 offset, so 650 shows as 25, and an Offset of 15 shows as 1.5.
                config.Text = "Id: " + BitConverter.ToString(_configResponse.Id).Replace("-", ":") + Environment.NewLine +
                    $"Count: {_configResponse.Count}{Environment.NewLine}" +
                    "URL: " + Encoding.UTF8.GetString(_configResponse.Url.Take(_configResponse.UrlLen).ToArray()) + Environment.NewLine +
                    $"Unit: {_configResponse.Unit}{Environment.NewLine}" +
                    $"Temperature: {_configResponse.Temperature / 10.0 - 40.0}{Environment.NewLine}" +
                    $"Offset: {_configResponse.Offset / 10.0}{Environment.NewLine}" +
                    $"Resolution: {resolutions[index]}{Environment.NewLine}" +
                    $"Lock: {_configResponse.Lock}{Environment.NewLine}";
                description.Text = "Would you like to update screen parameters with these values?";
                yesButton.IsVisible = true;
                noButton.IsVisible = true;
                readButton.IsVisible = false;
                cancelButton.IsVisible = false;
            }
        }

        private async Task ExitAsync(ConfigResponse configResponse)
        {
            // A second tap on Yes, No or Cancel while the popup closes leaves it to the first one,
            // so no other page is popped.
            if (_hasExited)
            {
                return;
            }
            // Set before awaiting PopAsync, so a tap that arrives during the pop returns early.
            _hasExited = true;

            _nfcManager.IosSessionEndedEvent -= OnIosSessionEndedEvent;
            _nfcManager.TagTappedEvent -= OnTagTapped;
            await PopupNavigation.Instance.PopAsync();
            // SetResult throws if called twice; the flag above makes ExitAsync run once per popup.
            _tcs.SetResult(configResponse);
        }

        public async Task<ConfigResponse> GetResultAsync()
        {
            // Can be awaited before or after the popup closes; it finishes when ExitAsync sets the
            // result.
            return await _tcs.Task;
        }
    }
}
