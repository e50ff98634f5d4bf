/*
 * Coordinates the tower win effect across reels 0, 2 and 4. It runs scale pops of the row-0
 * symbols on reels 0 and 4 and a one-shot shine movie over each of them. Unless Feature is true,
 * it also plays a tower flash whose midpoint rewrites reel 2. StartAnimation copies the symbols
 * and enables the parts, while Update and Draw pass on to them only while enabled. Finished turns
 * true when the flash reaches its transform point.
 */
#region Using Directives

using System;

using VALLALIN.Reels;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class TowerSymbolsAnimation
    {
        #region Fields

        private SymbolScaleAnimation animationLeft;
        private SymbolScaleAnimation animationRight;
        private TowerFlashAnimation towerFlash;
        private SymbolMovieAnimation animationShine;
        private bool finished;
        /// <summary>
        /// Starts true, so Update and Draw pass calls on even before the first StartAnimation.
        /// </summary>
        private bool enabled = true;
        /// <summary>
        /// Read by StartAnimation, Draw and the transform handler. When true, the flash is neither
        /// started nor drawn here, so Finished is not set by this class.
        /// </summary>
        public bool Feature;

        #endregion

        #region Peroperties

        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        public bool Finished
        {
            get
            {
                return finished;
            }
        }

        #endregion

        #region Initialization

        public TowerSymbolsAnimation(Slotmachine slotmachine)
        {
            this.slotmachine = slotmachine;

            animationLeft = new SymbolScaleAnimation(slotmachine);
            // Only the left pop is subscribed. Both pops start together, follow the same sequence
            // and are updated in the same call, so one handler resets both reels.
            animationLeft.OnFinished += new EventHandler(OnAnimationSymbolFinished);

            animationRight = new SymbolScaleAnimation(slotmachine);
            animationShine = new SymbolMovieAnimation("animation_s", 23, 30);
            animationShine.Type = AnimationType.RunOnce;

            towerFlash = new TowerFlashAnimation();
            towerFlash.OnTransform += new EventHandler(towerFlash_OnTransform);
        }

        void towerFlash_OnTransform(object sender, System.EventArgs e)
        {
            if (!Feature)
            {
                // Rows 0 to 2 of reel 2 become Tower1, Tower2 and Tower3 at the moment the flash
                // is brightest.
                slotmachine.SlotLines[2].SwitchSymbol(0, Logic.SlotSymbol.Tower1);
                slotmachine.SlotLines[2].SwitchSymbol(1, Logic.SlotSymbol.Tower2);
                slotmachine.SlotLines[2].SwitchSymbol(2, Logic.SlotSymbol.Tower3);
            }

            // Set in Feature mode as well, but in that mode this handler is reached only through a
            // flash started elsewhere.
            finished = true;
        }

        #endregion

        #region Implementation

        private Slotmachine slotmachine;

        private void OnAnimationSymbolFinished(object sender, EventArgs e)
        {
            // Undoes the SetAnimation calls made in StartAnimation for both outer reels.
            slotmachine.SlotLines[0].SetAnimation(0, false);
            slotmachine.SlotLines[4].SetAnimation(0, false);
        }

        public void StartAnimation()
        {
            slotmachine.SlotLines[0].SetAnimation(0, true);
            slotmachine.SlotLines[4].SetAnimation(0, true);

            // The symbol is copied at start; later reel changes do not change what the pop draws.
            animationLeft.Symbol = slotmachine.SlotLines[0].Symbol(0);
            animationLeft.Enabled = true;

            animationRight.Symbol = slotmachine.SlotLines[4].Symbol(0);
            animationRight.Enabled = true;
 
            animationShine.Enabled = true;

            // Feature is read here at start, so changing it afterwards does not start or cancel
            // the flash.
            if (!Feature)            
                towerFlash.PlayAnimation();
            
            finished = false;
            
            enabled = true;
        }

        public void StopAnimation()
        {
            // towerFlash is not stopped here; with enabled false it is simply no longer updated or
            // drawn.
            enabled = false;

            animationLeft.Enabled = false;
            animationRight.Enabled = false;
            
            animationShine.Enabled = false;

        }

        public void LoadContent(ContentManager content)
        {
            animationLeft.LoadContent(content);
            animationRight.LoadContent(content);
            towerFlash.LoadContent(content);
            animationShine.LoadContent(content);
        }

        public void UnloadContent()
        {
            animationLeft.ReleaseContent();
            animationRight.ReleaseContent();
            towerFlash.UnloadContent();
            animationShine.ReleaseContent();
        }

        public void Draw(SpriteBatch spriteBatch, bool batch)
        {
            if (enabled)
            {
                // The shine is drawn under the scaled symbols here and again over them below,
                // offset 2 pixels right and 10 up from each row-0 cell.
                animationShine.Draw(spriteBatch, new Vector2(slotmachine.SlotLines[0].SlotX + 2, slotmachine.SlotLines[0].SlotY(0) - 10), batch);
                animationShine.Draw(spriteBatch, new Vector2(slotmachine.SlotLines[4].SlotX + 2, slotmachine.SlotLines[4].SlotY(0) - 10), batch);

                animationLeft.Draw(spriteBatch, new Vector2(slotmachine.SlotLines[0].SlotX, slotmachine.SlotLines[0].SlotY(0)), batch);
                animationRight.Draw(spriteBatch, new Vector2(slotmachine.SlotLines[4].SlotX, slotmachine.SlotLines[4].SlotY(0)), batch);

                animationShine.Draw(spriteBatch, new Vector2(slotmachine.SlotLines[0].SlotX + 2, slotmachine.SlotLines[0].SlotY(0) - 10), batch);
                animationShine.Draw(spriteBatch, new Vector2(slotmachine.SlotLines[4].SlotX + 2, slotmachine.SlotLines[4].SlotY(0) - 10), batch);

                // The flash is drawn at the fixed screen position (315, 0), not relative to any
                // reel.
                if (!Feature)                
                    towerFlash.Draw(spriteBatch, new Vector2(315, 0), batch);               
            }
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                // Each part is advanced every frame, including the shine movie, which stops by
                // itself because it is set to RunOnce.
                animationLeft.Update(gameTime);
                animationRight.Update(gameTime);
                towerFlash.Update(gameTime);
                animationShine.Update(gameTime);
            }
        }

        #endregion
    }
}
