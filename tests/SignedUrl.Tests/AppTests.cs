/*
 * End-to-end tests that start the phone launcher once per Launcher.Run call, type commands such as
 * click, set, tap, menu and link into it, and check the numbered screens it prints. The launcher
 * prints one screen at start and one after each command it handles, so screen indices follow the
 * command order: for example, Screens[2] is the screen after the second command. Licence
 * acceptance and page settings are kept in the data folder, so a test that reuses a folder sees
 * what an earlier run stored.
 */
using System.Linq;
using Xunit;

namespace SignedUrl.Tests
{
    /// <summary>
    /// One test for each thing the app does, each through the launcher with a fresh data folder.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Screen prints the main page's title line only when no popup is on top, so this line's
        /// presence shows that the licence or other popup is closed.
        /// </summary>
        private const string Page = "Page: NHS31xx - Signed URL";
        private const string ResolutionWarning = "Some phones may not be able to read out the URL";
        private const string LockWarning = "WARNING: Once locked";

        [Fact]
        public void LicenceShowsAtFirstStartUntilAccepted()
        {
            var folder = Launcher.NewDataFolder();

            // The outside tap leaves the licence open, so Screens[1] still shows its buttons.
            // Decline ends the app with a nonzero code, and only two screens are expected, so
            // "screen" never produces one.
            var declined = Launcher.Run(folder, "outside", "click Decline", "screen");
            Assert.Contains("at your own risk", declined.Screens[0]);
            Assert.Contains("[2] Button: Decline", declined.Screens[1]);
            Assert.Equal(2, declined.Screens.Count);
            Assert.NotEqual(0, declined.ExitCode);

            // The same folder is reused: declining stored no acceptance, so the licence comes back
            // with Accept as control 1.
            var accepted = Launcher.Run(folder, "click Accept");
            Assert.Contains("[1] Button: Accept", accepted.Screens[0]);
            Assert.Contains(Page, accepted.Last);

            // With acceptance stored by the previous run, the first screen is already the main
            // page.
            var again = Launcher.Run(folder);
            Assert.Contains(Page, again.Screens[0]);
            Assert.Equal(0, again.ExitCode);
        }

        [Fact]
        public void EditingFollowsTheFieldRules()
        {
            var run = Launcher.Run(Launcher.NewDataFolder(), "click Accept",
                "set 1 ftp://example.com/a", "set 1 example.com/b", "set 2 12zz-Ab",
                "set 4 2.5", "set 5 3", "set 5 2", "set 6 on", "set 6 off");
            // Skipping the licence screen and the page shown after Accept leaves screens[i] as the
            // screen that follows the i-th set command.
            var screens = run.Screens.Skip(2).ToList();

            // An ftp scheme is replaced with https, and a bare host gets https added, as the next
            // line shows.
            Assert.Contains("Entry Enter URL: https://example.com/a", screens[0]);
            Assert.Contains("Entry Enter URL: https://example.com/b", screens[1]);
            // Characters other than hex digits are dropped from the key: "12zz-Ab" keeps only
            // "12Ab".
            Assert.Contains("Entry Enter key: 12Ab", screens[2]);
            Assert.Contains("Label: Offset: 2.5", screens[3]);
            Assert.Contains(ResolutionWarning, screens[4]);
            Assert.DoesNotContain(ResolutionWarning, screens[5]);
            Assert.Contains(LockWarning, screens[6]);
            Assert.DoesNotContain(LockWarning, screens[7]);
        }

        [Fact]
        public void TapReadsTheTagIntoAPopupAndYesFillsThePage()
        {
            var run = Launcher.Run(Launcher.NewDataFolder(), "click Accept", "set 3 on", "set 4 2", "tap", "doubleclick Yes", "tap plain");
            // Trace of the index: licence 0, Accept 1, the two sets 2 and 3, and the tap 4, which
            // opens the popup with the tag's values. Count is 1 because the tap is the first one
            // the tag counts.
            var popup = run.Screens[4];

            foreach (var line in new[] { "Id: 04:5A:13:7C:21:9E:80:3B", "Count: 1", "URL: ", "Unit: Celsius",
                "Temperature: 21.5", "Offset: 0", "Resolution: 7 bits, 4ms conversion time", "Lock: False" })
            {
                Assert.Contains(line, popup);
            }
            // Yes copies the tag's values onto the page and replaces the earlier "set 3 on" and
            // "set 4 2": the tag reports Celsius, so the switch is off, and its offset is 0.
            Assert.Contains("Tag Unique ID: 04:5A:13:7C:21:9E:80:3B", run.Screens[5]);
            Assert.Contains("Switch: off", run.Screens[5]);
            Assert.Contains("Offset: 0.0", run.Screens[5]);
            // A plain tag has no firmware to answer the command, so the read fails.
            Assert.Contains("Label: Failed!", run.Last);
        }

        [Fact]
        public void ApplyWritesTheTagAndKeepsTheSettings()
        {
            var folder = Launcher.NewDataFolder();
            var run = Launcher.Run(folder, "click Accept", "click Apply", "click OK",
                "set 1 example.com/t\u00fc", "set 3 on", "set 4 -1.5", "set 5 5", "set 6 on",
                "click Apply", "tap", "doubleclick OK", "tap", "click No", "click Apply", "tap");

            // Apply with the URL still empty gives this message at index 2, the screen after the
            // first click Apply.
            Assert.Contains("URL cannot be empty!", run.Screens[2]);
            Assert.Contains("Tap the tag to write configuration", run.Screens[9]);
            Assert.Contains("Label: Success", run.Screens[10]);
            foreach (var line in new[] { "URL: example.com/t\u00fc", "Unit: Fahrenheit", "Offset: -1.5",
                "Resolution: 12 bits, 100ms conversion time", "Lock: True" })
            {
                // Screen 12 is the popup from the second tap, which reads back what the Apply at
                // index 9 and the tap at index 10 wrote.
                Assert.Contains(line, run.Screens[12]);
            }
            // The write at index 10 set the lock, so this last Apply on the same tag is refused.
            Assert.Contains("Label: Failed!", run.Last);

            // A new process on the same folder shows that the page settings were saved and are
            // loaded again at start.
            var restart = Launcher.Run(folder).Screens[0];
            foreach (var line in new[] { "Entry Enter URL: https://example.com/t\u00fc", "Switch: on", "Slider: -1.5",
                "Offset: -1.5", "Resolution: 12 bits, 100ms conversion time", "CheckBox: on" })
            {
                Assert.Contains(line, restart);
            }
        }

        [Fact]
        public void AboutSupportAndLicenseShowTheirPages()
        {
            var run = Launcher.Run(Launcher.NewDataFolder(), "click Accept",
                "menu About", "click OK", "menu Support", "link mailto:support@example.com", "click OK", "menu License", "click OK");

            Assert.Contains("WebView: file:///android_asset/about.html", run.Screens[2]);
            Assert.Contains("reads the tag's signed-URL and temperature configuration", run.Screens[2]);
            Assert.Contains(Page, run.Screens[3]);
            Assert.Contains("Link: mailto:support@example.com", run.Screens[4]);
            // The Launcher stub prints "open <uri>" on standard output, so the link shows up in
            // the raw output rather than on a screen.
            Assert.Contains("open mailto:support@example.com", run.Output);
            Assert.Contains("WebView: file:///android_asset/contact.html", run.Screens[5]);
            Assert.Contains(Page, run.Screens[6]);
            Assert.Contains("at your own risk", run.Screens[7]);
            Assert.Contains(Page, run.Last);
        }
    }
}
