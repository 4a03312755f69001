/*
 * Rewrites an Entry's text to keep only hexadecimal digits (0-9, a-f, A-F) in their order,
 * dropping every other character; for example, "1g2 F" becomes "12F".
 */
using System;
using Xamarin.Forms;

namespace SignedUrl.Triggers
{
    public class HexTriggerAction : TriggerAction<Entry>
    {
        protected override void Invoke(Entry sender)
        {
            var displayed = string.Empty;
            var typed = sender.Text;
            foreach(var c in typed)
            {
                if (Uri.IsHexDigit(c))
                {
                    displayed += c.ToString();
                }
            }
            sender.Text = displayed;
        }
    }
}
