using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;
using Xunit;

namespace VALLALIN.Tests
{
    /// <summary>
    /// One running game window (under Xvfb) shared by the tests that need a graphics device;
    /// each test drives its own widget manager with its own frame times.
    /// </summary>
    public class GameHost : IDisposable
    {
        class HostGame : Game
        {
            public HostGame()
            {
                GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
                graphics.PreferredBackBufferWidth = 800;
                graphics.PreferredBackBufferHeight = 480;
                Content.RootDirectory = "Content";
            }
        }

        public readonly Game Game = new HostGame();

        public GameHost()
        {
            Game.RunOneFrame();
            SpriteBatchExtension.Init(Game.GraphicsDevice, 800, 480);
            SpriteBatchExtension.ResetViewPort();
        }

        public WidgetManager NewManager()
        {
            return (WidgetManager)WidgetManager.CreateInstance(Game, "Content");
        }

        /// <summary>
        /// Initializes the manager and runs frames until its loading has completed.
        /// </summary>
        public static void Load(WidgetManager manager)
        {
            bool complete = false;
            manager.OnLoadingComplete += (s, e) => complete = true;
            manager.Initialize();
            for (int i = 0; i < 500 && !complete; i++)
            {
                System.Threading.Thread.Sleep(10);
                manager.Update(Frame(10));
            }
            Assert.True(complete);
        }

        public static GameTime Frame(int milliseconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }

        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        /// <summary>
        /// A finger down and up at the point, as the host's touch screen reports it.
        /// </summary>
        public void Tap(Vector2 position)
        {
            addEvent.Invoke(null, new object[] { 1, TouchLocationState.Pressed, position });
            Game.RunOneFrame();
            addEvent.Invoke(null, new object[] { 1, TouchLocationState.Released, position });
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }
}
