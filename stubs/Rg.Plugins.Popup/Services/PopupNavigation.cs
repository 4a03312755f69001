// Stand-in for Rg.Plugins.Popup's PopupNavigation, which NuGet does not serve here: the stack of
// open popups, changed on the main thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => _popupStack;

        /// <summary>
        /// The animate argument is ignored here, unlike Rg.Plugins.Popup, which animates the page
        /// when it is true.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                _popupStack.Add(page);
                page.SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                if (_popupStack.Count == 0)
                {
                    throw new InvalidOperationException("No popup is open");
                }
                var page = _popupStack[_popupStack.Count - 1];
                _popupStack.RemoveAt(_popupStack.Count - 1);
                page.SendDisappearing();
            });
        }
    }
}
