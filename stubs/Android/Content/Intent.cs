// Stand-in for android.content.Intent: an action with extras, addressed to an activity class.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent
    {
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        /// <summary>
        /// Ignores both arguments, where Android's Intent(Context, Class) sets the component to
        /// that class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
        }

        public string Action { get; set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            return this;
        }

        public Intent PutExtra(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        public object GetParcelableExtra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value : null;
        }
    }
}
