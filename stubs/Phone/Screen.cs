// The phone's screen, as text: the top popup where one is open, else the main page, with the Shell's
// title, flyout items and current page. Only what is visible shows, and each control gets a number.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Phone
{
    internal sealed class Screen
    {
        private const string AssetUrl = "file:///android_asset/";

        private readonly StringBuilder _text = new StringBuilder();

        public Screen()
        {
            Top = PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Application.Current?.MainPage;
            if (Top is Shell shell)
            {
                Line($"Shell: {shell.Title}");
                Line("Flyout: " + string.Join(" | ", FlyoutItems(shell).Select(Title)));
                var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
                // Forms' Shell renderer creates the current page through its ShellContent.
                var page = ((IShellContentController)content)?.GetOrCreateContent();
                if (page != null)
                {
                    Line($"Page: {page.Title}");
                    Walk(page);
                }
            }
            else if (Top != null)
            {
                Line(Top is Rg.Plugins.Popup.Pages.PopupPage ? "Popup" : $"Page: {Top.Title}");
                Walk(Top);
            }
        }

        public Page Top { get; }

        public List<View> Controls { get; } = new List<View>();

        public WebView WebView { get; private set; }

        public List<string> Links { get; } = new List<string>();

        public override string ToString() => _text.ToString();

        public static IEnumerable<Element> FlyoutItems(Shell shell) =>
            ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(group => group);

        public static string Title(Element item) => item is MenuItem menuItem ? menuItem.Text : ((BaseShellItem)item).Title;

        /// <summary>
        /// The text of a page in SignedUrl.Droid's Assets, tags stripped; null for any other URL.
        /// </summary>
        private static string AssetText(string url)
        {
            var path = url.StartsWith(AssetUrl) ? Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(AssetUrl.Length)) : null;
            return path != null && File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private void Line(string text) => _text.AppendLine(text.Replace("\n", "\n    ").TrimEnd());

        private void Control(View view, string text)
        {
            Controls.Add(view);
            Line($"[{Controls.Count}] {text}{(view.IsEnabled ? "" : " (disabled)")}");
        }

        private void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrEmpty(text)) Line($"Label: {text}");
                    return;
                case Image image:
                    if (image.Source is FileImageSource file && !string.IsNullOrEmpty(file.File)) Line($"Image: {file.File}");
                    return;
                case WebView webView:
                    ShowWebView(webView);
                    return;
                case Entry entry:
                    Control(entry, $"Entry {entry.Placeholder}: {entry.Text}");
                    return;
                case Switch toggle:
                    Control(toggle, $"Switch: {(toggle.IsToggled ? "on" : "off")}");
                    return;
                case Slider slider:
                    Control(slider, $"Slider: {slider.Value.ToString(CultureInfo.InvariantCulture)}");
                    return;
                case Picker picker:
                    Control(picker, $"Picker {picker.Title}: {picker.SelectedItem}");
                    return;
                case CheckBox checkBox:
                    Control(checkBox, $"CheckBox: {(checkBox.IsChecked ? "on" : "off")}");
                    return;
                case Button button:
                    Control(button, $"Button: {button.Text}");
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child);
            }
        }

        private void ShowWebView(WebView webView)
        {
            WebView = webView;
            var url = (webView.Source as UrlWebViewSource)?.Url;
            Line($"WebView: {url}");
            var html = url == null ? null : AssetText(url);
            if (html == null)
            {
                return;
            }

            Links.AddRange(Regex.Matches(html, "href=\"([^\"]*)\"").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)));
            html = Regex.Replace(html, "<head>.*?</head>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "</?(p|h[1-6]|br|div|li|ul|ol|tr|table|body)\\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            foreach (var line in html.Split('\n').Select(l => Regex.Replace(l, "\\s+", " ").Trim()).Where(l => l.Length > 0))
            {
                Line($"  {line}");
            }
            foreach (var link in Links)
            {
                Line($"  Link: {link}");
            }
        }
    }
}
