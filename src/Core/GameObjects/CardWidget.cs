/*
 * Draws one static card at X, Y straight into the caller's sprite batch. It shows the back texture
 * when Front is false; otherwise it shows the plain or shadowed face with the suit symbol and
 * value glyph on top. The card textures come from the CardGame passed to the constructor and are
 * only referenced, never disposed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.GameObjects
{
    class CardWidget : Widget
    {
        public float X { get; set; }
        public float Y { get; set; }
        public bool Front { get; set; }
        public bool Shadowed { get; set; }

        public Card Card { get; set; }

        protected Rectangle SymbolDestRect
        {
            get
            {
                // Uses the same offsets (39, 65) as CardAnimation's card-local layout, shifted by
                // the card position, so both widgets draw the same face.
                return new Rectangle((int)X + 39, (int)Y + 65, 80, 88);
            }
        }


        /// <summary>
        /// Front decides first, so Shadowed has no effect while the back is shown.
        /// </summary>
        protected Texture2D CardTexture
        {
            get
            {
                if (!this.Front) return textureDeck;
                if (this.Shadowed) return textureShadowed;
                else return textureNormal;
            }
        }
        /// <summary>
        /// The size follows whichever texture CardTexture currently returns.
        /// </summary>
        protected Rectangle CardDestRect
        {
            get
            {
                return new Rectangle((int)X, (int)Y, CardTexture.Width, CardTexture.Height);
            }
        }

        /// <summary>
        /// Red (200, 0, 0) or black, with alpha 255 * transitionPosition and RGB untouched.
        /// </summary>
        protected Color FontColor
        {
            get
            {
                Color color;
                if (this.Card.Color == CardColor.Red)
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

        private CardGame cardGame;

        Texture2D textureNormal;
        Texture2D textureShadowed;
        Texture2D textureDeck;
        Texture2D textureSymbols;
        Texture2D textureCharCharacters;

        public CardWidget(IWidgetManager manager, IWidget parent, CardGame cardGame) : base(manager, parent)
        {
            this.cardGame = cardGame;
        }

        public override void LoadContent(ContentManager content)
        {
            if (this.CanLoadContent)
            {
                // Only references are copied, so the CardGame must have loaded its textures before
                // this widget loads.
                this.textureNormal = this.cardGame.textureCard;
                this.textureShadowed = this.cardGame.textureCardShadowed;
                this.textureDeck = this.cardGame.textureCardDeck;
                this.textureSymbols = this.cardGame.textureCardSymbols;
                this.textureCharCharacters = this.cardGame.textureCardCharacters;
            }

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            this.textureNormal = null;
            this.textureShadowed = null;
            this.textureDeck = null;
            this.textureSymbols = null;
            this.textureCharCharacters = null;

            base.UnLoadContent();
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // With no Card assigned nothing is drawn, so widgets created by CardsWidget stay blank
            // until UpdateCards fills them.
            if (this.Card != null)
            {
                spriteBatch.Begin();
                try
                {
                    // The background is drawn at the float position, while the symbol and glyph
                    // rectangles truncate X and Y to whole pixels.
                    spriteBatch.Draw(this.CardTexture, new Vector2((float)X, (float)Y), FadeColor);

                    //skip back
                    if (this.Front)
                    {
                        spriteBatch.Draw(this.textureSymbols, this.SymbolDestRect, SymbolSrcRect(this.Card.Symbol), FadeColor);


                        this.DrawCardCharacter(spriteBatch);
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
        /// Same 80 x 88 symbol strip as in CardAnimation, with columns 0 to 3 for Pick, Kreuz, Herz
        /// and Karo; other values give Rectangle.Empty.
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

        protected void DrawCardCharacter(SpriteBatch batch)
        {
            // Value 1 maps to x 0 in the glyph strip, and value n maps to (n - 1) * 22.
            int offset = (int)this.Card.Value - 1;
            Rectangle characterRect = new Rectangle(offset * 22, 0, 22, 34);
            Rectangle destRect = new Rectangle((int)X + 10, (int)Y + 10, 22, 34);

            // FontColor already carries alpha 255 * transitionPosition, and multiplying a Color by
            // a float scales all four channels. At 0.5 a red glyph therefore ends up as (100, 0,
            // 0) with alpha about 63.
            batch.Draw(this.textureCharCharacters, destRect, characterRect, FontColor * transitionPosition);
        }
    }
}
