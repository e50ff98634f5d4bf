using System;
using Microsoft.Xna.Framework;

// Stand-in for the Android activity that hosted the game (MonoGame-Android's Game.Activity). On
// this desktop the host opens what an intent asks for by writing its action and address to
// standard output, one line, for whoever runs the game to open.
namespace Android.App
{
    public class Activity
    {
        public void StartActivity(Android.Content.Intent intent)
        {
            Console.WriteLine(intent.Action + " " + intent.Data);
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public static class GameActivity
    {
        private static readonly Android.App.Activity activity = new Android.App.Activity();

        extension(Game)
        {
            /// <summary>
            /// The activity the game runs in.
            /// </summary>
            public static Android.App.Activity Activity
            {
                get { return activity; }
            }
        }
    }
}
