/*
 * Builds the app's Shell root and exposes commands that push About, Support and License popups
 * onto the shared Rg.Plugins.Popup navigation stack.
 */
using System;
using System.Windows.Input;

using SignedUrl.Popups;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SignedUrl
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppShell : Xamarin.Forms.Shell
	{
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// Each read of these properties builds a new Command, and each execution pushes a fresh
		/// popup instance.
		/// </summary>
		public ICommand AboutCommand => new Command(async () => await PopupNavigation.Instance.PushAsync(new AboutPopup()));
		public ICommand SupportCommand => new Command(async () => await PopupNavigation.Instance.PushAsync(new SupportPopup()));
		public ICommand LicenseCommand => new Command(async () => await PopupNavigation.Instance.PushAsync(new LicensePopup()));

		public AppShell(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			InitializeComponent();
			// The shell binds to itself so its XAML can reach these command properties.
			BindingContext = this;
		}
	}
}
