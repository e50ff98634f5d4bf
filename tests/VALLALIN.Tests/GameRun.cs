using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using VALLALIN.Core.Logic;
using VALLALIN.Core.RNG;
using VALLALIN.Logic;
using VALLALIN.Core.Widgets;
using VALLALIN.GameScreens;
using VALLALIN.Objects;
using VALLALIN.Reels;
using VALLALIN.UI.Menu;
using Xunit;

namespace VALLALIN.Tests
{
    /// <summary>
    /// The game as Program starts it, in a window under Xvfb, run frame by frame from a fresh
    /// account, and brought to the point where the menu is open over the game.
    /// </summary>
    public class GameRun : IDisposable
    {
        public readonly SlotMachineGame Game;
        public readonly Host Host;
        public readonly WidgetManager Manager;

        public GameRun(Action<PlayerAccount> account = null)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames())
                    store.DeleteFile(file);
            }
            PlayerAccount.ReleaseInstance();
            if (account != null)
            {
                account(PlayerAccount.Instance);
                PlayerAccount.Instance.SaveToIsolatedStorage();
                PlayerAccount.ReleaseInstance();
            }

            Game = new SlotMachineGame();
            Host = new Host(Game);
            Game.Components.Add(Host);
            Frames(1);
            Manager = (WidgetManager)Game.Components.First(c => c is WidgetManager);

            Assert.True(Until(() => Menu.IsActive && Screen.Visible && !Screen.InTransition), "the menu opens over the game");
        }

        internal MainMenu Menu { get { return Field<MainMenu>(Game, "menuScreen"); } }

        internal GameScreen Screen { get { return Field<GameScreen>(Game, "gameScreen"); } }

        internal GameState State { get { return Field<GameState>(Screen, "state"); } }

        internal Player Player { get { return Field<Player>(Screen, "player"); } }

        internal Slotmachine Reels { get { return Field<Slotmachine>(Screen, "slotmachine"); } }

        /// <summary>
        /// Play on the menu's first page: the menu closes and the game has the focus.
        /// </summary>
        public void Play()
        {
            Tap(400, 235);
            Assert.True(Until(() => !Menu.Visible));
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new ArgumentException(name);
        }

        static readonly FieldInfo platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic);

        static readonly MethodInfo pumpEvents = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.SdlGamePlatform")
            .GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic);

        static readonly MethodInfo runQueuedActions = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
            .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>
        /// One turn of the game's run loop: the window's events, a frame, then the work other
        /// threads (the content loading) handed to the game thread.
        /// </summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                pumpEvents.Invoke(platform.GetValue(Game), null);
                Game.RunOneFrame();
                runQueuedActions.Invoke(null, null);
            }
        }

        public bool Until(Func<bool> condition, int maxFrames = 300)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Frames(1);
            }
            return condition();
        }

        /// <summary>
        /// A finger down and up on the screen, then a few frames for the effect.
        /// </summary>
        public void Tap(float x, float y)
        {
            Host.Touch(TouchLocationState.Pressed, new Vector2(x, y));
            Frames(1);
            Host.Touch(TouchLocationState.Released, new Vector2(x, y));
            Frames(3);
        }

        /// <summary>
        /// A finger drawn over the screen in a few steps.
        /// </summary>
        public void Drag(Vector2 from, Vector2 to, int steps)
        {
            Host.Touch(TouchLocationState.Pressed, from);
            Frames(1);
            for (int i = 1; i <= steps; i++)
            {
                Host.Touch(TouchLocationState.Moved, Vector2.Lerp(from, to, i / (float)steps));
                Frames(1);
            }
            Host.Touch(TouchLocationState.Released, to);
            Frames(3);
        }

        /// <summary>
        /// Seeds the game's random generator so that the next spin shows a result the condition
        /// accepts, found with the game's own reel strips and pay lines.
        /// </summary>
        public static void NextSpin(Func<SlotMatrix, PayLines, bool> wanted, int bet, bool feature = false)
        {
            object generator = typeof(CasinoRNG).GetField("rand", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            MethodInfo seed = typeof(MersenneTwister).GetMethod("Seed", BindingFlags.Instance | BindingFlags.NonPublic);
            var strips = new PARS();
            strips.Initialize(5, 3);
            for (uint value = 1; value < 200000; value++)
            {
                seed.Invoke(generator, new object[] { value });
                var matrix = new SlotMatrix();
                matrix.Generate(strips, feature);
                var lines = new PayLines() { Einsatz = bet, Feature = feature };
                lines.CalculateWinning(matrix, false);
                if (wanted(matrix, lines))
                {
                    seed.Invoke(generator, new object[] { value });
                    return;
                }
            }
            throw new InvalidOperationException("no such spin");
        }

        /// <summary>
        /// A spin with no mystery, no tower and fewer than two scatters.
        /// </summary>
        public static bool Plain(SlotMatrix matrix)
        {
            return !matrix.HasMystery(false) && !matrix.WildFeature && matrix.ScatterCount < 2;
        }

        public void Back()
        {
            Host.Back();
            Frames(3);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
