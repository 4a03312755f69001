// Stand-in for Rg.Plugins.Popup's PopupPage, which NuGet does not serve here: a page shown over the
// main page by PopupNavigation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// A tap outside the popup: it closes only when OnBackgroundClicked returns true.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            if (OnBackgroundClicked())
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }

        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }
    }
}
