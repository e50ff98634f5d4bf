// Stand-in for Android.Runtime.ResourceIdManager (Xamarin.Android): the generated Resource
// class calls it to fix up the resource ids of referenced libraries. No Android resources
// exist on the desktop, so there is nothing to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
