/*
 * Draws and handles a strip of four equal buttons cut from a texture borrowed from the parent card
 * game, which the constructor requires the parent to be. Start makes red and black light in turn,
 * once per blinkTime, through a one-shot timer that Update restarts each time it runs out; Stop
 * ends this and hands out the lit colour. A tap picks a button by its column: red or black set the
 * lit colour and call the card game's Select, collect half raises OnCollectHalf and collect calls
 * Collect, each only while the card game allows it. Draw shows buttons the card game does not
 * allow at half strength.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Timer;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.GameObjects
{
    /// <summary>
    /// The gamble's buttons under the card, from the card game's Buttons texture: red, black,
    /// collect half and collect side by side, each with a normal frame above a lit one. While
    /// started, red and black light up in turn, asking for a guess; a tap on one of them stops the
    /// light on that colour and the card game takes it as the guess (Select, Stop). Collect half
    /// and collect act while the card game allows them.
    /// </summary>
    internal class CardColorState : Widget
    {
        /// <summary>
        /// Order matches the texture's columns from left to right; HandleInput turns a column index
        /// straight into a member.
        /// </summary>
        private enum Button { Red, Black, CollectHalf, Collect }

        private const int ButtonCount = 4;
        private static readonly TimeSpan blinkTime = TimeSpan.FromMilliseconds(300);

        private CardGame cardGame;
        private Texture2D texture;
        private int buttonWidth;
        private int buttonHeight;

        private SimpleTimer blink = new SimpleTimer();
        /// <summary>
        /// Colour shown while blinking; Draw lights the column whose index equals its integer
        /// value.
        /// </summary>
        private CardGameColor lit = CardColor.Red;
        private bool started;

        public int X;
        public int Y;
        public bool Enabled { get; set; }

        public bool Started
        {
            get { return started; }
        }

        public event EventHandler OnCollectHalf;

        public CardColorState(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // The cast throws if the parent is not a CardGame.
            cardGame = (CardGame)parent;
            ContentName = "core_cardgame";
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                texture = cardGame.textureButtons;
                // Integer division: a 400 by 120 texture gives buttons 100 by 60, with the normal
                // frames in the top row and the lit ones below.
                buttonWidth = texture.Width / ButtonCount;
                buttonHeight = texture.Height / 2;
            }
        }

        public override void UnLoadContent()
        {
            texture = null;
        }

        public void Start()
        {
            started = true;
            // The light resumes from the colour lit last, not always from red.
            blink.Start(blinkTime);
        }

        /// <summary>
        /// Stops the light and hands back the colour it shows.
        /// </summary>
        public void Stop(ref CardGameColor color)
        {
            started = false;
            color = lit;
        }

        public override void Update(GameTime gameTime)
        {
            if (started)
            {
                blink.Update(gameTime);
                // SimpleTimer drops any overshoot, so each switch comes at least 300 ms after the
                // previous one.
                if (!blink.Enabled)
                {
                    lit = lit == CardColor.Red ? CardColor.Black : CardColor.Red;
                    blink.Start(blinkTime);
                }
            }

            base.Update(gameTime);
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (!Enabled || texture == null)
                return;

            foreach (GestureSample gesture in gestures)
            {
                if (gesture.GestureType != GestureType.Tap)
                    continue;

                Vector2 position = gesture.Position.Transform();
                // Only a tap inside the strip counts; its right and bottom edges are excluded.
                if (position.X < X || position.Y < Y || position.Y >= Y + buttonHeight || position.X >= X + ButtonCount * buttonWidth)
                    continue;

                // With X = 100 and buttons 100 wide, a tap at x = 350 gives (350 - 100) / 100 = 2,
                // collect half.
                Button button = (Button)((int)(position.X - X) / buttonWidth);
                switch (button)
                {
                    case Button.Red:
                    case Button.Black:
                        if (cardGame.CanSelect)
                        {
                            // Lit is set before Select so that a Stop following it hands back the
                            // tapped colour, not the blinking one.
                            lit = button == Button.Red ? CardColor.Red : CardColor.Black;
                            cardGame.Select();
                        }
                        break;
                    case Button.CollectHalf:
                        if (cardGame.CanCollectHalf && OnCollectHalf != null)
                            OnCollectHalf(this, EventArgs.Empty);
                        break;
                    case Button.Collect:
                        if (cardGame.CanCollect)
                            cardGame.Collect();
                        break;
                }
                // Only the first tap on the strip is acted on per call.
                break;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                for (int i = 0; i < ButtonCount; i++)
                {
                    // After Stop every button shows its normal frame.
                    bool on = started && i == (int)lit;
                    bool usable = Enabled && (i == (int)Button.CollectHalf ? cardGame.CanCollectHalf : i == (int)Button.Collect ? cardGame.CanCollect : cardGame.CanSelect);
                    Rectangle source = new Rectangle(i * buttonWidth, on ? buttonHeight : 0, buttonWidth, buttonHeight);
                    spriteBatch.Draw(texture, new Vector2(X + i * buttonWidth, Y), source, usable ? FadeColor : FadeColor * 0.5f);
                }
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }
    }
}
