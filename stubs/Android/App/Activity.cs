// Stand-in for android.app.Activity: the lifecycle callbacks, which the launcher that plays the
// phone drives through Create, Resume, Pause and NewIntent.
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        public void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void Resume() => OnResume();

        public void Pause() => OnPause();

        public void NewIntent(Intent intent) => OnNewIntent(intent);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }
    }
}
