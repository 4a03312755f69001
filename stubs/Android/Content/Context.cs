// Stand-in for android.content.Context.
namespace Android.Content
{
    public class Context
    {
    }
}
