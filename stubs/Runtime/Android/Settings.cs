using System.IO;

// Stand-in for Android.Provider.Settings.Secure: the device's secure settings. On this desktop
// "android_id" comes from the machine id (/etc/machine-id), so it stays the same between runs;
// without one, or for any other name, the result is null.
namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != "android_id" || !File.Exists("/etc/machine-id"))
                    return null;

                string id = File.ReadAllText("/etc/machine-id").Trim();
                // An Android id is 16 hex digits.
                return id.Length > 16 ? id.Substring(0, 16) : id;
            }
        }
    }
}
