using System;
using System.Threading.Tasks;

using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The host's keyboard dialog. On this desktop it is a line typed on the game's standard
    /// input: the title, the description and the default text are written out, the line read
    /// is the answer, and an empty line or closed input cancels. The callback runs on a worker
    /// thread when the line is in.
    /// </summary>
    public static class Guide
    {
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.WriteLine(description + " [" + defaultText + "]");

            Task<string> input = new Task<string>(s => Console.In.ReadLine(), state);
            if (callback != null)
                input.ContinueWith(t => callback(t));
            input.Start();
            return input;
        }

        /// <summary>
        /// The line typed, or null when the input was cancelled.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            string line = ((Task<string>)result).Result;
            return string.IsNullOrEmpty(line) ? null : line;
        }
    }
}
