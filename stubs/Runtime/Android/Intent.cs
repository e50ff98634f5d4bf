// Stand-in for Android.Content.Intent and Android.Net.Uri: a request to the system to act on an
// address, such as opening it in the browser.
namespace Android.Net
{
    public class Uri
    {
        private readonly string address;

        private Uri(string address)
        {
            this.address = address;
        }

        public static Uri Parse(string address)
        {
            return new Uri(address);
        }

        public override string ToString()
        {
            return address;
        }
    }
}

namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }
    }
}
