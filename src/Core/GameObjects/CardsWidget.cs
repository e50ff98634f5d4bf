/*
 * Shows a fan of six CardWidgets that unfold from one spot. A Position change or a fade-in stacks
 * all cards on Position, then Start runs a 200 ms TimeBasedAnimation during which UpdateAnimation
 * spreads them by the animation's progress. When the animation ends, UpdatePosition(true) snaps
 * them into the final fan. The child widgets are added to and removed from the manager along with
 * this widget, and load, unload and fade calls are forwarded to each one; UpdateCards supplies the
 * six cards to show.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.GameObjects;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.Animation;

namespace VALLALIN.Core.GameObjects
{
    class CardsWidget : Widget
    {
        CardGame cardGame;

        Vector2 position;
        /// <summary>
        /// Setting a new Position stacks every card on that point, dropping any fanned layout;
        /// setting the same value does nothing.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                return this.position;
            }
            set
            {
                if (this.position != value)
                {
                    this.position = value;
                    this.UpdatePosition(false);
                }
            }
        }

        /// <summary>
        /// Fixed at six entries; UpdateCards and every loop here rely on this length.
        /// </summary>
        CardWidget[] cards = new CardWidget[6];
        TimeBasedAnimation animation = new TimeBasedAnimation();

        /// <summary>
        /// The cards are created with this widget's parent, the CardGame, as their parent.
        /// InitCards must run before UpdatePosition, which dereferences every element.
        /// </summary>
        public CardsWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            this.cardGame = (CardGame)parent;
            this.InitCards();
            this.UpdatePosition(false);
        }

        public void Start()
        {
            this.animation.Start(TimeSpan.FromMilliseconds(200), 1);
        }

        public override void Update(GameTime gameTime)
        {
            if (this.animation.Enabled)
            {
                this.animation.Update(gameTime);
                this.UpdateAnimation(gameTime);
                // When the animation's last update turns it off, the same call snaps the cards
                // into their final fan.
                if (!this.animation.Enabled)
                {
                    this.UpdatePosition(true);
                }
            }

            base.Update(gameTime);
        }

        public override void LoadContent(ContentManager content)
        {
            if (this.CanLoadContent)
            {
                // Children are loaded only through this forwarding, under this widget's
                // CanLoadContent rule.
                foreach (CardWidget card in this.cards)
                {
                    card.LoadContent(content);
                }
            }
        }

        public override void UnLoadContent()
        {
            foreach (CardWidget card in this.cards)
            {
                card.UnLoadContent();
            }
        }


        public override void AddedToManager()
        {
            // Cards are added highest index first and removed lowest index first.
            for (int i = this.cards.GetUpperBound(0); i >= this.cards.GetLowerBound(0); i--)
            {
                this.manager.AddWidget(this.cards[i]);
            }

            base.AddedToManager();
        }

        public override void RemovedFromManager()
        {
            for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++)
            {
                this.manager.RemoveWidget(this.cards[i]);
            }

            base.RemovedFromManager();
        }

        /// <summary>
        /// Needs at least six entries: for a shorter list cardList[i] throws
        /// ArgumentOutOfRangeException, and entries past the sixth are ignored. List entry i goes
        /// to widget i.
        /// </summary>
        public void UpdateCards(List<Card> cardList)
        {
            for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++)
            {
                this.cards[i].Card = cardList[i];
            }
        }

        public override void FadeInTransition(TimeSpan time)
        {
            // The cards start the fade-in stacked on Position, ready for Start to fan them out.
            this.UpdatePosition(false);
            for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++)
            {
                this.cards[i].FadeInTransition(time);
            }

            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++)
            {
                this.cards[i].FadeOutTransition(time);
            }

            base.FadeOutTransition(time);
        }

        protected void InitCards()
        {
            // Runs from the constructor while position is still (0, 0). Card 0 starts at (160, 40)
            // and each next card is 32 left and 8 down, so card 5 is at (0, 80); the constructor
            // then stacks them all at (0, 0).
            int x = (int)this.Position.X + 160;
            int y = (int)this.Position.Y + 40;

            for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++)
            {
                this.cards[i] = new CardWidget(this.manager, this.Parent, this.cardGame);

                //position
                this.cards[i].X = x;
                this.cards[i].Y = y;
                // Hidden until a fade-in or a Visible change shows them.
                this.cards[i].Visible = false;
                this.cards[i].Shadowed = true;
                this.cards[i].Front = true;

                x = x - 32;
                y = y + 8;
            }
        }

        /// <summary>
        /// With final false every card sits on Position. With final true card 0 is at (X + 160, Y -
        /// 40) and each next card is 32 pixels left and 8 lower, so card 5 ends exactly on
        /// Position.
        /// </summary>
        protected void UpdatePosition(bool final)
        {
            int x;
            int y;
            if (final)
            {
                x = (int)this.Position.X + 160;
                y = (int)this.Position.Y - 40;
            }
            else
            {
                x = (int)this.Position.X;
                y = (int)this.Position.Y;
            }

            for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++)
            {
                //position
                this.cards[i].X = x;
                this.cards[i].Y = y;
                this.cards[i].Shadowed = true;
                this.cards[i].Front = true;

                if (final)
                {
                    x = x - 32;
                    y = y + 8;
                }
            }
        }

        /// <summary>
        /// Walks from card 5 down to card 0, so card 5 stays on Position and each lower index moves
        /// 32 * p right and 8 * p up, where p is the animation's progress. If p reaches 1, card 0
        /// is at (X + 160, Y - 40), the same spot UpdatePosition(true) gives it, so the final snap
        /// does not jump.
        /// </summary>
        protected void UpdateAnimation(GameTime gameTime)
        {
            // The position is truncated to whole pixels before the fractional offsets are added.
            float x = (int)this.Position.X;
            float y = (int)this.Position.Y;

            for (int i = this.cards.GetUpperBound(0); i >= this.cards.GetLowerBound(0); i--)
            {
                //position
                this.cards[i].X = x;
                this.cards[i].Y = y;
                this.cards[i].Shadowed = true;
                this.cards[i].Front = true;

                x = x + (32 * this.animation.Position);
                y = y - (8 * this.animation.Position);
            }
        }
    }
}
