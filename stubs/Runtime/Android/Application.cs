// Stand-in for Android.App.Application and Android.Content.Context/ContentResolver: the host
// application context, through which PhoneInfo reads the device id.
namespace Android.Content
{
    public class ContentResolver
    {
    }

    public class Context
    {
        private readonly ContentResolver contentResolver = new ContentResolver();

        public ContentResolver ContentResolver
        {
            get { return contentResolver; }
        }
    }
}

namespace Android.App
{
    public static class Application
    {
        private static readonly Android.Content.Context context = new Android.Content.Context();

        public static Android.Content.Context Context
        {
            get { return context; }
        }
    }
}
