using System;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace VALLALIN
{
    /// <summary>
    /// Desktop entry point: runs the game with the part the Android host activity played.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (SlotMachineGame game = new SlotMachineGame())
            {
                game.Components.Add(new Host(game));
                game.Run();
            }
        }
    }

    /// <summary>
    /// What the Android device gave the game: the mouse is the touch screen (a press, its moves
    /// and its release become one touch on the TouchPanel), and Escape is the device's Back key,
    /// reported as GamePad Back through a virtual SDL game controller during one update per
    /// press. This component is the first one updated, so it sets Back before the game reads it.
    /// </summary>
    public class Host : GameComponent
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const int ControllerType = 1;
        private const int BackButton = 4;
        private const uint LeftButton = 1;

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)]
        private static extern void SDL_JoystickUpdate();
        [DllImport(Sdl)]
        private static extern uint SDL_GetMouseState(out int x, out int y);

        private static readonly MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        private IntPtr controller;
        private bool backDown;
        private bool backRequested;
        private bool escapeDown;
        private bool mouseDown;
        private Vector2 mousePosition;
        private int touchId;

        public Host(Game game) : base(game)
        {
        }

        public override void Initialize()
        {
            controller = SDL_JoystickOpen(SDL_JoystickAttachVirtual(ControllerType, 6, 15, 0));
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            if (keyboard.IsKeyDown(Keys.Escape) && !escapeDown)
                backRequested = true;
            escapeDown = keyboard.IsKeyDown(Keys.Escape);

            if (backRequested != backDown)
            {
                SDL_JoystickSetVirtualButton(controller, BackButton, (byte)(backRequested ? 1 : 0));
                SDL_JoystickUpdate();
                backDown = backRequested;
            }
            backRequested = false;

            // SDL's window mouse state follows the pointer while the button is held, where
            // Mouse.GetState() may keep the position where it went down.
            int x, y;
            bool pressed = (SDL_GetMouseState(out x, out y) & LeftButton) != 0;
            Vector2 position = new Vector2(x, y);
            if (pressed && !mouseDown)
            {
                touchId++;
                Touch(TouchLocationState.Pressed, position);
            }
            else if (pressed && position != mousePosition)
                Touch(TouchLocationState.Moved, position);
            else if (!pressed && mouseDown)
                Touch(TouchLocationState.Released, position);
            mouseDown = pressed;
            mousePosition = position;

            base.Update(gameTime);
        }

        /// <summary>
        /// Presses the device's Back key: the game sees it in its next update.
        /// </summary>
        public void Back()
        {
            backRequested = true;
        }

        /// <summary>
        /// Reports the current finger to the touch screen at a window position.
        /// </summary>
        public void Touch(TouchLocationState state, Vector2 position)
        {
            addTouchEvent.Invoke(null, new object[] { touchId, state, position });
        }
    }
}
