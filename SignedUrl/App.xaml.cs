/*
 * Builds a dependency-injection host from a JSON settings file copied into the cache directory,
 * keeps its service provider in a static property, and resolves the App from it. When a saved
 * license flag is present, the constructor shows the shell at once. Otherwise it shows an empty
 * page and asks for acceptance in a popup on a background task.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SignedUrl.Helpers;
using SignedUrl.Interfaces;
using SignedUrl.Popups;
using SignedUrl.Services;
using SignedUrl.ViewModels;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SignedUrl
{
    public partial class App : Application
    {
        private bool _isLicenseAccepted;

        public static IServiceProvider ServiceProvider { get; private set; }

        public static App Init(Action<IServiceCollection> platformConfigureServices)
        {
            string cacheDirectory = FileSystem.CacheDirectory;

            // The embedded settings are copied to disk because AddJsonFile below reads from a file
            // path.
            Utils.ExtractSaveResource("SignedUrl.appsettings.json", cacheDirectory);

            string fullConfig = Path.Combine(cacheDirectory, "SignedUrl.appsettings.json");

            var host = new HostBuilder()
                .ConfigureHostConfiguration(builder =>
                {
                    builder.AddCommandLine(new string[] { $"ContentRoot={FileSystem.AppDataDirectory}" });
                    builder.AddJsonFile(fullConfig);
                })
                .ConfigureServices((context, services) =>
                {
                    // Services
                    services.AddSingleton<ITagConfigurationViewModel, TagConfigurationViewModel>();


                    // Framework abstraction
                    services.AddSingleton<IMessageManager, MessageManager>();

                    // MainPage dependencies
                    services.AddSingleton<AppShell>();

                    // Application
                    services.AddSingleton<App>();

                    // Platform registrations run last, so for a service registered twice,
                    // GetService returns the platform's registration.
                    platformConfigureServices(services);
                })
                .ConfigureLogging((context, builder) =>
                {
                    builder.AddConsole();
                })
                .Build();

            // This must be set before the next line, because resolving App runs its constructor,
            // which can read ServiceProvider through StartShell.
            ServiceProvider = host.Services;

            return ServiceProvider.GetService<App>();
        }

        public static void AfterUi()
        {
            // The result is discarded; the call only forces the platform's INfcManager
            // registration to be created.
            ServiceProvider.GetService<INfcManager>();
        }
        public App()
        {
            InitializeComponent();

            // The preference key is the field name string, the same key written in
            // HandleLicenseAccept.
            _isLicenseAccepted = Preferences.Get(nameof(_isLicenseAccepted), false);

            if (_isLicenseAccepted)
            {
                StartShell(true);
            }
            else
            {
                MainPage = new ContentPage();
                // The popup flow runs off the UI thread, which is why it calls StartShell(false).
                Task.Run(async () => await HandleLicenseAccept());
            }
        }

        private void StartShell(bool isFromUiThread = true)
        {
            if (isFromUiThread)
            {
                MainPage = ServiceProvider.GetService<AppShell>();
            }
            else
            {
                // Setting MainPage is marshalled to the main thread because the caller is on a
                // background task.
                Device.BeginInvokeOnMainThread(() => MainPage = ServiceProvider.GetService<AppShell>());
            }

        }
        async Task HandleLicenseAccept()
        {
            AcceptPopup popup = new AcceptPopup();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
            bool isAccepted = await popup.GetResultAsync();
            if (isAccepted)
            {
                Preferences.Set(nameof(_isLicenseAccepted), true);
                StartShell(false);
            }
            else
            {
                // Refusal ends the process outright, so the flag is never saved and the popup
                // returns on the next launch.
                Process.GetCurrentProcess().Kill();
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }



    }
}
