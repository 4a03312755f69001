// The launcher that plays the phone: it starts the activity marked MainLauncher in SignedUrl.Droid as
// Android would, then takes the user's commands from standard input, one a line, and prints the
// screen after each. It holds the phone's tags: the signed-URL tag and a plain NDEF tag.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Nfc;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Phone
{
    internal static class Program
    {
        private const string Commands =
            "commands: set N VALUE | click N | click TEXT | doubleclick N | doubleclick TEXT | menu TEXT | link URL | outside | tap | tap plain | pause | resume | screen | quit";

        private static readonly TimeSpan QuietSpell = TimeSpan.FromMilliseconds(300);

        private static readonly SignedUrlTag SignedUrlTag = new SignedUrlTag();
        private static readonly PlainTag PlainTag = new PlainTag();

        private static Activity _activity;

        private static void Main()
        {
            Looper.PrepareMainLooper();

            var activityType = typeof(SignedUrl.Droid.MainActivity).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            _activity = (Activity)Activator.CreateInstance(activityType);
            // At launch Android runs OnCreate, OnStart and then OnResume; this launcher calls
            // Create and Resume only.
            _activity.Create(null);
            _activity.Resume();
            ShowScreen();

            string line;
            // Quitting ends the loop without pausing the activity, where a phone leaving the app
            // would call OnPause.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                var error = Run(line);
                if (error != null)
                {
                    Console.WriteLine($"error: {error}");
                    Console.WriteLine(Commands);
                    continue;
                }
                ShowScreen();
            }
        }

        private static void ShowScreen()
        {
            Looper.MainLooper.RunUntilQuiet(QuietSpell);
            Console.WriteLine("----");
            Console.Write(new Screen());
        }

        /// <summary>
        /// Runs one command on the main thread; returns an error, or null.
        /// </summary>
        private static string Run(string line)
        {
            var words = line.Split(' ', 2);
            var argument = words.Length > 1 ? words[1].Trim() : "";
            var screen = new Screen();

            switch (words[0])
            {
                case "set":
                    var parts = argument.Split(' ', 2);
                    return Set(screen, parts[0], parts.Length > 1 ? parts[1] : "");
                case "click":
                case "doubleclick":
                    var button = (int.TryParse(argument, out var number) && number >= 1 && number <= screen.Controls.Count
                            ? screen.Controls[number - 1]
                            : screen.Controls.FirstOrDefault(c => (c as Button)?.Text == argument)) as Button;
                    if (button == null || !button.IsEnabled) return $"no enabled button {argument}";
                    button.SendClicked();
                    if (words[0] == "doubleclick")
                    {
                        // The second tap comes before the app has handled the first.
                        button.SendClicked();
                    }
                    return null;
                case "menu":
                    var shell = screen.Top as Shell;
                    var item = shell == null ? null : Screen.FlyoutItems(shell).FirstOrDefault(i => Screen.Title(i) == argument);
                    if (item == null) return $"no flyout item {argument}";
                    ((IShellController)shell).OnFlyoutItemSelected(item);
                    return null;
                case "link":
                    if (screen.WebView == null || !screen.Links.Contains(argument)) return $"no link {argument}";
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, screen.WebView.Source, argument);
                    ((IWebViewController)screen.WebView).SendNavigating(navigating);
                    if (!navigating.Cancel)
                    {
                        screen.WebView.Source = new UrlWebViewSource { Url = argument };
                    }
                    return null;
                case "outside":
                    if (!(screen.Top is PopupPage popup)) return "no popup is open";
                    _ = popup.SendBackgroundClick();
                    return null;
                case "tap" when argument == "":
                    SignedUrlTag.CountTap();
                    NfcAdapter.GetDefaultAdapter(_activity).Discover(new Tag(SignedUrlTag));
                    return null;
                case "tap" when argument == "plain":
                    NfcAdapter.GetDefaultAdapter(_activity).Discover(new Tag(PlainTag));
                    return null;
                case "pause" when argument == "":
                    _activity.Pause();
                    return null;
                case "resume" when argument == "":
                    _activity.Resume();
                    return null;
                case "screen" when argument == "":
                    return null;
                default:
                    return $"unknown command: {line}";
            }
        }

        private static string Set(Screen screen, string number, string value)
        {
            if (!int.TryParse(number, out var index) || index < 1 || index > screen.Controls.Count)
            {
                return $"no control {number}";
            }

            var control = screen.Controls[index - 1];
            if (!control.IsEnabled)
            {
                return $"control {number} is disabled";
            }

            switch (control)
            {
                case Entry entry:
                    // The user taps into the entry, types, then taps elsewhere.
                    ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    // The whole text arrives in one assignment, where typing on a phone changes
                    // Text one character at a time.
                    entry.Text = value;
                    ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return null;
                case Switch toggle when value == "on" || value == "off":
                    toggle.IsToggled = value == "on";
                    return null;
                case CheckBox checkBox when value == "on" || value == "off":
                    checkBox.IsChecked = value == "on";
                    return null;
                case Slider slider when double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var position):
                    // The slider jumps straight to the value, where a drag on a phone passes
                    // through the values on the way.
                    slider.Value = position;
                    return null;
                case Picker picker when int.TryParse(value, out var selected) && selected >= 0 && selected < picker.Items.Count:
                    picker.SelectedIndex = selected;
                    return null;
                default:
                    return $"cannot set {control.GetType().Name} {number} to '{value}'";
            }
        }
    }
}
