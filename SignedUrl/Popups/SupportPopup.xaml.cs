/*
 * Shows a contact page in a web view, loaded from contact.html under the base URL that the
 * registered IBaseUrl service supplies.
 */
using Rg.Plugins.Popup.Services;
using SignedUrl.Interfaces;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SignedUrl.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SupportPopup()
        {
            InitializeComponent();

            var baseUrl = App.ServiceProvider.GetService<IBaseUrl>();
            this.supportWebView.Source = new UrlWebViewSource { Url = Path.Combine(baseUrl.Get(), "contact.html") };
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Mailto links go to the system launcher, and any exception from starting it is
            // ignored. The web view's own navigation is cancelled either way, so it never tries to
            // load the link.
            if(e.Url.StartsWith("mailto"))
            {
                try
                {
                   Launcher.OpenAsync(new Uri(e.Url));
                }
                catch { }
                e.Cancel = true;
            }
        }
    }
}
