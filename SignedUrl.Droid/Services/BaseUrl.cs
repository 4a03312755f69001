/*
 * Supplies the Android asset folder URI as the app's base URL.
 */
using SignedUrl.Interfaces;

namespace SignedUrl.Droid.Services
{
    public class BaseUrl : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
