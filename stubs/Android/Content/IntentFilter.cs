// Stand-in for android.content.IntentFilter: the action an activity takes, and for NDEF dispatch the
// MIME types it takes ("*/*" takes any). Categories narrow it on a phone; the stand-in's NFC
// dispatch does not look at them.
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    public class IntentFilter
    {
        private readonly List<string> _dataTypes = new List<string>();

        public IntentFilter(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public void AddDataType(string type)
        {
            _dataTypes.Add(type.ToLowerInvariant());
        }

        public void AddCategory(string category)
        {
        }

        internal bool TakesDataType(string type) => _dataTypes.Any(t => t == "*/*" || t == type);
    }
}
