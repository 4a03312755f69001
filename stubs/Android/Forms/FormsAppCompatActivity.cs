// Stand-in for Forms' Android platform's FormsAppCompatActivity: the activity that shows a Forms
// application. Its screen is Application.Current's MainPage, with the open popups over it.
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
        }
    }
}
