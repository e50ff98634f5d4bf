// Stand-in for the resource class of the SpriteSheetRuntime library project; the game's
// generated Resource class copies its own id into it.
namespace SpriteSheetRuntime
{
    public class Resource
    {
        public class String
        {
            public static int library_name;
        }
    }
}
