// Stand-in for Rg.Plugins.Popup's Popup, which NuGet does not serve here: a phone's activity hands
// itself over at start; off a phone there is nothing to keep.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(object context)
        {
        }
    }
}
