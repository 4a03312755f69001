// Stand-in for Xamarin.Essentials' Platform: a phone's activity hands itself over at start; off a
// phone there is nothing to keep.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }
    }
}
