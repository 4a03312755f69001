// Stand-in for android.os.Bundle: the saved state an activity is created with.
namespace Android.OS
{
    public class Bundle
    {
    }
}
