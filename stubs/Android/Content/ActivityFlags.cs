// Stand-in for Xamarin.Android's ActivityFlags, the intent flags.
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000
    }
}
