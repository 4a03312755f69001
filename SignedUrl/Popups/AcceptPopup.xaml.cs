/*
 * A licence popup that asks for yes or no and hands the answer to whoever awaits it. The
 * constructor points the web view at license.html under the platform base URL. Each button pops
 * the popup and then completes the TaskCompletionSource that GetResultAsync awaits.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignedUrl.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SignedUrl.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcceptPopup : PopupPage, IPopupResult<bool>
    {
        /// <summary>
        /// Created with the page, so one popup instance gives at most one answer.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

        public AcceptPopup()
        {
            InitializeComponent();
            var baseUrl = App.ServiceProvider.GetService<IBaseUrl>();
            licenseWebView.Source = new UrlWebViewSource { Url = Path.Combine(baseUrl.Get(), "license.html") };
        }

        private async void AcceptButton_Clicked(object sender, EventArgs e)
        {
            await ExitAsync(true);
        }

        private async void DeclineButton_Clicked(object sender, EventArgs e)
        {
            await ExitAsync(false);
        }

        /// <summary>
        /// Returning false keeps the popup open on outside taps, so only Accept or Decline answers.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async Task ExitAsync(bool isAccepted)
        {
            // Popping first means a caller resuming from GetResultAsync finds the popup already
            // gone from the stack.
            await PopupNavigation.Instance.PopAsync();
            _tcs.SetResult(isAccepted);
        }

        /// <summary>
        /// Completes with true on Accept and false on Decline.
        /// </summary>
        public async Task<bool> GetResultAsync()
        {
            return await _tcs.Task;
        }
    }
}
