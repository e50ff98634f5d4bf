/*
 * Contract for the game component that holds the widgets: it is an IGameComponent and IDisposable,
 * shares sound, timer and blink services, tracks the focused widget, creates and returns named
 * ContentManagers, and raises loading and exit events. The game subscribes to OnLoadingThread and
 * OnLoadingComplete before adding the manager to Components.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace VALLALIN.Core.Interfaces
{
    public interface IWidgetManager : IGameComponent, IDisposable
    {
        ISoundManager SoundManager { get; }
        ITimerController Timer { get; }
        
        Rectangle ScreenRect { get; }
        IWidget FocusedWidget { get; }
        IBlinkState BlinkState { get; }
        bool IsTrial { get; }
        bool TrailLimitFlag { get; set; }        
        bool IsLowMemoryDevice { get; }
        bool InGameLoading { get; set; }
        bool IgnoreLowMemory { get; set; }

        Game Game { get; }
        GraphicsDevice GraphicsDevice { get; }        

        event EventHandler OnLoadingThread;
        event EventHandler OnLoadingComplete;
        event EventHandler OnExitGame;

        void AddWidget(IWidget widget);        
        void RemoveWidget(IWidget widget);
        void FocusWidget(IWidget widget);
        ContentManager ContentByName(string name);
        void CreateContent(string name, string root);

        void ExitGame();
    }
}
