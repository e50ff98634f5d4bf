// Stand-in for the resource class of the Xamarin.InAppBilling library project; the game's
// generated Resource class copies its own id into it.
namespace Xamarin.InAppBilling
{
    public class Resource
    {
        public class String
        {
            public static int library_name;
        }
    }
}
