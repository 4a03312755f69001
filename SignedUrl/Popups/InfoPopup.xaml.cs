/*
 * A modal popup that shows the image, title and description passed to its constructor and closes
 * only through its button.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SignedUrl.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public InfoPopup( string image, string title, string description)
        {
            InitializeComponent();

            this.image.Source = image;
            this.title.Text = title;
            this.description.Text = description;
        }
        async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Returning false keeps the popup open when the area around it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
