// Stand-in for android.app.PendingIntent: an intent that the system later delivers to an activity.
using Android.Content;

namespace Android.App
{
    public sealed class PendingIntent
    {
        private PendingIntent(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, int flags)
        {
            return new PendingIntent(context);
        }
    }
}
