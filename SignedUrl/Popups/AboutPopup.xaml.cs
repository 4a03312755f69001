/*
 * Shows a popup page whose web view loads about.html from the location returned by the registered
 * IBaseUrl service. Its button pops it off the popup stack, and tapping the background does not
 * close it.
 */
using System;
using System.IO;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignedUrl.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SignedUrl.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPopup : PopupPage
    {
        public AboutPopup()
        {
            InitializeComponent();
            var baseUrl = App.ServiceProvider.GetService<IBaseUrl>();
            aboutWebView.Source = new UrlWebViewSource { Url = Path.Combine(baseUrl.Get(), "about.html") };
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open on a background tap, so only the button closes
            // it.
            return false;
        }
    }
}
