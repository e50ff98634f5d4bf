/*
 * Plays a short flip animation for one card inside a CardGame. Start stores the card and the
 * animation kind, renders the card face once into an offscreen render target, and starts a 60 ms
 * timer named "cardanimation". Each Update that sees the timer expire moves to the next frame.
 * UpdateAnimation turns that frame into a destination rectangle, so the card narrows and widens
 * while Draw shows the deck back until the front flag is set, and the prerendered face after it.
 * After five frames the timer stops; a Loose card is also reported to the game through
 * AddCardToPrevious and the widget hides itself. The textures are borrowed from the parent game,
 * and only the render target is owned and disposed here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.GameObjects;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.GameObjects
{
    class CardAnimation : Widget
    {
        /// <summary>
        /// The parent widget, cast in the constructor; the cast throws InvalidCastException if the
        /// parent is not a CardGame.
        /// </summary>
        CardGame cardGame;

        Texture2D textureNormal;
        Texture2D textureShadowed;
        Texture2D textureDeck;
        Texture2D textureSymbols;
        Texture2D textureCharCharacters;

        /// <summary>
        /// Offscreen copy of the card face, sized like the game's card texture. Unlike the borrowed
        /// textures above, it is owned by this widget, and PreProcressCard fills it again on each
        /// Start.
        /// </summary>
        RenderTarget2D textureCard;


        Rectangle cardDestRect;

        int width;
        int height;

        /// <summary>
        /// Current step: 0 to frameCount - 1 while running, and -1 only until the first Start.
        /// Update clamps it to 4 when the run ends.
        /// </summary>
        int frame = -1;
        int frameCount = 5;

        /// <summary>
        /// Chooses between the two motion tables and, through CardTexture, between the plain and
        /// the shadowed card background.
        /// </summary>
        CardAnimationType aniType;


        /// <summary>
        /// Top-left corner the animation is laid out around; Start and every frame of
        /// UpdateAnimation read it, so it must be set before Start.
        /// </summary>
        public int X;
        public int Y;

        bool enabled;
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
        }

        /// <summary>
        /// False while the card back is shown; UpdateAnimation sets it at frame 3, the midpoint of
        /// the flip.
        /// </summary>
        bool front;

        Card card;

        /// <summary>
        /// Given in the card's own coordinates, because the symbol is drawn into the render target,
        /// whose origin is the card's top-left corner.
        /// </summary>
        protected Rectangle SymbolDestRect
        {
            get
            {
                return new Rectangle(39, 65, 80, 88);
            }
        }

        /// <summary>
        /// Loose animations use the plain background and every other kind uses the shadowed one;
        /// the choice is baked into the render target by PreProcressCard.
        /// </summary>
        protected Texture2D CardTexture
        {
            get
            {
                if (this.aniType == CardAnimationType.Loose) return textureNormal;
                else return textureShadowed;
            }
        }

        /// <summary>
        /// Red (200, 0, 0) for red cards and black otherwise, with only the alpha byte scaled by
        /// the fade. At transitionPosition 0.5 the alpha is 127 while RGB stays at full strength.
        /// </summary>
        protected Color FontColor
        {
            get
            {
                Color color;
                if (this.card.Color == CardColor.Red)
                {
                    color = new Color(200, 0, 0);
                }
                else
                {
                    color = Color.Black;
                }
                color.A = (byte)(255 * transitionPosition);
                return color;
            }
        }

        public CardAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            this.cardGame = (CardGame)parent;

            // Registers a 60 ms timer under the name that Start, Update and each tick restart or
            // stop; one expiry of this timer is one animation frame.
            manager.Timer.AddTimer("cardanimation", TimeSpan.FromMilliseconds(60));

            this.ContentName = "core_cardgame";
        }

        public override void LoadContent(ContentManager content)
        {
            // Skipped when ManualLoading is set and no manual load is in progress; width, height
            // and the render target then stay unset until a later load.
            if (this.CanLoadContent)
            {
                // The card size comes from the parent's card texture, so the parent must have
                // loaded its textures first; the render target and every destination rectangle use
                // these values.
                this.width = this.cardGame.textureCard.Width;
                this.height = this.cardGame.textureCard.Height;

                this.textureNormal = this.cardGame.textureCard;
                this.textureShadowed = this.cardGame.textureCardShadowed;
                this.textureDeck = this.cardGame.textureCardDeck;
                this.textureSymbols = this.cardGame.textureCardSymbols;
                this.textureCharCharacters = this.cardGame.textureCardCharacters;

                // A new render target is created on each permitted load; UnLoadContent disposes
                // it.
                this.textureCard = new RenderTarget2D(this.manager.Game.GraphicsDevice, this.width, this.height);
            }
            
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            // Only references to the parent's textures are dropped; the render target is the one
            // resource disposed here.
            this.textureNormal = null;
            this.textureShadowed = null;
            this.textureDeck = null;
            this.textureSymbols = null;
            this.textureCharCharacters = null;
            if (this.textureCard != null && !this.textureCard.IsDisposed)
            {
                this.textureCard.Dispose();
            }
            this.textureCard = null;

            base.UnLoadContent();
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (this.enabled)
            {
                // Only an expired timer advances a frame, so the animation's pace is set by the 60
                // ms timer and not by the game loop.
                if (this.manager.Timer.CheckTimer("cardanimation"))
                {
                    this.frame++;
                    // Trace: Start sets frame 0, the ticks move it to 1, 2, 3 and 4, and the fifth
                    // tick makes it 5, which ends the run about five ticks (roughly 300 ms) after
                    // Start.
                    if (this.frame >= this.frameCount)
                    {
                        // Holds the last frame so the rectangle set on the previous update stays
                        // in place; the return below skips UpdateAnimation for this call.
                        this.frame = this.frameCount - 1;
                        this.enabled = false;

                        // A Loose card is reported to the game through AddCardToPrevious and this
                        // widget hides; other kinds stay visible on their last frame.
                        if (this.aniType == CardAnimationType.Loose)
                        {
                            this.cardGame.AddCardToPrevious();
                            this.Visible = false;
                        }

                        this.manager.Timer.StopTimer("cardanimation");
                        return;
                    }
                    else
                    {
                        // Restarts the timer so the next frame waits another full period.
                        this.manager.Timer.StartTimer("cardanimation");
                    }
                }
                // Runs on every update while enabled, not only on ticks, and rewrites cardDestRect
                // for the current frame.
                this.UpdateAnimation(gameTime);
            }
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Nothing is drawn before the first Start supplies a card. enabled is not checked
            // here, so whenever Draw is called after a run it shows the last frame's rectangle.
            if (this.card != null)
            {
                spriteBatch.Begin();
                try
                {
                    // Shows the card back until frame 3 sets front; after that, the prerendered
                    // face is stretched into the same animated rectangle.
                    if (!this.front)
                    {
                        spriteBatch.Draw(this.textureDeck, cardDestRect, FadeColor);
                    }
                    else
                    {
                        spriteBatch.Draw(this.textureCard, cardDestRect, FadeColor);
                    }
                }
                finally
                {
                    spriteBatch.End();
                }
            }
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Order matters: card and aniType must be set before PreProcressCard, which reads the
        /// symbol, value, color and the background chosen by CardTexture. LoadContent must already
        /// have run so that width, height and the render target exist. Calling Start during a run
        /// restarts it from frame 0 with the new card.
        /// </summary>
        public void Start(Card card, CardAnimationType aniType)
        {
            this.card = card;
            this.aniType = aniType;

            this.PreProcressCard();

            this.front = false;
            this.enabled = true;
            this.Visible = true;
            this.frame = 0;

            // Frame 0 rectangle, so the first Draw after Start shows the full-size card back at X,
            // Y even before Update runs.
            this.cardDestRect = new Rectangle(X, Y, this.width, this.height);

            this.manager.Timer.StartTimer("cardanimation");
        }

        /// <summary>
        /// Symbols sit side by side in one row of 80 x 88 cells: Pick at x 0, Kreuz at 80, Herz at
        /// 160 and Karo at 240. Any other symbol value yields Rectangle.Empty.
        /// </summary>
        protected Rectangle SymbolSrcRect(CardSymbol symbol)
        {
            Rectangle rect;
            int height = 88;
            int width = 80;

            rect = new Rectangle(0, 0, width, height);

            switch (symbol)
            {
                case CardSymbol.Pick:
                    return rect;
                case CardSymbol.Kreuz:
                    rect.Offset(width, 0);
                    return rect;
                case CardSymbol.Herz:
                    rect.Offset(width * 2, 0);
                    return rect;
                case CardSymbol.Karo:
                    rect.Offset(width * 3, 0);
                    return rect;
                default:
                    return Rectangle.Empty;
            }
        }


        /// <summary>
        /// Eight-frame table (0 to 7) giving a rectangle and whether the face shows, which it does
        /// from frame 4 on. Loose stays within 15 pixels left of X and returns to full width at X;
        /// the other kind drifts left and ends at full width at X - 154. Frames outside 0 to 7 give
        /// Rectangle.Empty, with front still true for values of 4 and above.
        /// </summary>
        protected void CalcAnimationState(int animationFrame, out Rectangle rect, out bool front)
        {
            front = (animationFrame >= 4);
            rect = Rectangle.Empty;

            if (this.aniType == CardAnimationType.Loose)
            {
                switch (animationFrame)
                {
                    case 0:
                        rect = new Rectangle(X, Y, this.width, this.height);
                        break;
                    case 1:
                        rect = new Rectangle(X - 5, Y, this.width / 2, this.height);
                        break;
                    case 2:
                        rect = new Rectangle(X - 15, Y, this.width / 3, this.height);
                        break;
                    case 3:
                        rect = new Rectangle(X - 15, Y, this.width / 10, this.height);
                        break;
                    case 4:
                        rect = new Rectangle(X - 15, Y, this.width / 10, this.height);
                        break;
                    case 5:
                        rect = new Rectangle(X - 10, Y, this.width / 3, this.height);
                        break;
                    case 6:
                        rect = new Rectangle(X, Y, this.width / 2, this.height);
                        break;
                    case 7:
                        rect = new Rectangle(X, Y, this.width, this.height);
                        break;
                }
            }
            else
            {
                switch (animationFrame)
                {
                    case 0:
                        rect = new Rectangle(X, Y, this.width, this.height);
                        break;
                    case 1:
                        rect = new Rectangle(X - 5, Y, this.width / 2, this.height);
                        break;
                    case 2:
                        rect = new Rectangle(X - 15, Y, this.width / 3, this.height);
                        break;
                    case 3:
                        rect = new Rectangle(X - 25, Y, this.width / 10, this.height);
                        break;
                    case 4:
                        rect = new Rectangle(X - 25, Y, this.width / 10, this.height);
                        break;
                    case 5:
                        rect = new Rectangle(X - 68, Y, this.width / 3, this.height);
                        break;
                    case 6:
                        // 68 + 25 + 18 = 111 pixels left of X.
                        rect = new Rectangle(X - (68 + 25 + 18), Y, this.width / 2, this.height);
                        break;
                    case 7:
                        rect = new Rectangle(X - 154, Y, this.width, this.height);
                        break;
                }
            }
        }

        /// <summary>
        /// Five-frame table used by Update. For Loose, the width shrinks and grows back while the
        /// left edge stays at X, which reads as a flip about the card's left side.
        /// </summary>
        protected void UpdateAnimation(GameTime gameTime)
        {
            if (aniType == CardAnimationType.Loose)
            {
                switch (this.frame)
                {
                    case 0:
                        this.cardDestRect = new Rectangle(X, Y, width, height);
                        break;
                    case 1:
                        this.cardDestRect = new Rectangle(X, Y, width / 2, height);
                        break;
                    case 2:
                        // Width 0 is the edge-on moment, so nothing visible is drawn; the face
                        // appears from frame 3.
                        this.cardDestRect = new Rectangle(X, Y, 0, height);
                        break;
                    case 3:
                        this.cardDestRect = new Rectangle(X, Y, width / 2, height);
                        this.front = true;
                        break;
                    case 4:
                        this.cardDestRect = new Rectangle(X, Y, width, height);
                        break;
                }
            }
            else
            {
                // The non-Loose flip moves the card leftwards as it turns. Frame 2 is a 4-pixel
                // sliver at X - 15, frame 3 is 90 wide at X - 99 (25 + 64 + 10), and frame 4 lands
                // at full width at X - 152, two pixels taller than the card texture.
                switch (this.frame)
                {
                    case 0:
                        this.cardDestRect = new Rectangle(X, Y, width, height);
                        break;
                    case 1:
                        this.cardDestRect = new Rectangle(X, Y, width / 2, height);
                        break;
                    case 2:
                        this.cardDestRect = new Rectangle(X - 15, Y, 4, height);
                        break;
                    case 3:
                        this.cardDestRect = new Rectangle(X - 25 - 64 - 10, Y, 90, height + 2);
                        this.front = true;
                        break;
                    case 4:
                        this.cardDestRect = new Rectangle(X - 152, Y, width, height + 2);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the face once into textureCard so that Draw can stretch a single texture per frame
        /// instead of redrawing background, symbol and value. The target is cleared to transparent
        /// so areas outside the card shape stay see-through. FadeColor and FontColor are read now,
        /// so the fade value at the time of Start is baked into the image.
        /// </summary>
        protected void PreProcressCard()
        {
            if (this.card != null)
            {
                this.manager.Game.GraphicsDevice.SetRenderTarget(this.textureCard);            
                try
                {
                    // A new SpriteBatch is created on every call and disposed when this block ends.
                    using SpriteBatch _spriteBatch = new SpriteBatch(this.manager.Game.GraphicsDevice);
                    this.manager.Game.GraphicsDevice.Clear(Color.Transparent);

                    _spriteBatch.Begin();
                    try
                    {
                        _spriteBatch.Draw(this.CardTexture, new Rectangle(0, 0, width, height), FadeColor);
                
                        _spriteBatch.Draw(this.textureSymbols, this.SymbolDestRect, SymbolSrcRect(this.card.Symbol), FadeColor);


                        this.DrawCardCharacter(_spriteBatch);
                    }
                    finally
                    {
                        _spriteBatch.End();
                    }
                }
                finally
                {
                    // Restores the game's own render target even if drawing throws; this casts
                    // manager.Game to SlotMachineGame, which throws InvalidCastException for any
                    // other game class.
                    this.manager.Game.GraphicsDevice.SetRenderTarget(((SlotMachineGame)this.manager.Game)._renderTarget);
                }
            }
        }

        protected void DrawCardCharacter(SpriteBatch batch)
        {
            // Card values start at 1, so value 1 uses the glyph at x 0 and value 13 the glyph at x
            // 264 (12 * 22), in a strip of 22 x 34 glyphs.
            int offset = (int)this.card.Value - 1;
            Rectangle characterRect = new Rectangle(offset * 22, 0, 22, 34);
            // Card-local corner, because the batch is drawing into the render target.
            Rectangle destRect = new Rectangle(10, 10, 22, 34);

            batch.Draw(this.textureCharCharacters, destRect, characterRect, FontColor);
        }
    }
}
