// Stand-in for android.content.IntentFilter: the action an activity takes. Data types and
// categories narrow it on a phone; the stand-in's NFC dispatch matches on the action alone.
namespace Android.Content
{
    public class IntentFilter
    {
        public IntentFilter(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public void AddDataType(string type)
        {
        }

        public void AddCategory(string category)
        {
        }
    }
}
