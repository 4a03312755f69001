// Stand-in for Xamarin.Android's ResourceIdManager: resource ids stay as Resource.Designer.cs gives
// them, as there are no library resources to renumber.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
