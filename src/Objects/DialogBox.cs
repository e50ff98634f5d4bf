/*
 * Shows a modal feature dialog over the game screen. ShowMessageBox records the dialog type,
 * resets the start-button state, takes input focus and fades in. EndMessageBox then asks
 * DoCanClose, and through it any OnCanClose subscribers, whether the dialog may close before
 * HideMessageBox fades it out and returns focus. For FeatureStart and FeatureRetrigger the dialog
 * can close only after the start button has been pressed. Assets live in a separate "dialogbox"
 * content manager: it is created in the constructor, filled in LoadContent and unloaded once the
 * fade-out finishes.
 */
using System;
using System.Collections.Generic;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;
using VALLALIN.GameScreens;
using VALLALIN.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace VALLALIN.Objects
{
	public class DialogBox : Widget
	{
		/// <summary>
		/// Raised by DoCanClose before the button rule is applied; for FeatureStart and
		/// FeatureRetrigger whatever CanClose a handler sets is overwritten by btnPressed, so
		/// subscribers decide only for the other types.
		/// </summary>
		public event EventHandler<DialogBoxEventArgs> OnCanClose;

		const int elementHeight = 54;

        Texture2D textureFreeGameText;
        Texture2D textureFreeGameText2;

		public int X, Y;

		/// <summary>
		/// Dialog size feeds Bounds and the center computed in ShowMessageBox; subclasses can
		/// override it to resize the text area.
		/// </summary>
		protected virtual int DialogWidth => 499;

		protected virtual int DialogHeight => 369;

        protected Rectangle Bounds => new Rectangle (X, Y, DialogWidth, DialogHeight);

		DialogBoxType type;
		public DialogBoxType DialogType => type;

		/// <summary>
		/// Widget that had focus when the dialog opened; HideMessageBox hands focus back to it.
		/// </summary>
		IWidget saveFocus;
		/// <summary>
		/// Center of Bounds, set only in ShowMessageBox, so the text helpers use the position from
		/// the most recent show.
		/// </summary>
		Vector2 center;

        /// <summary>
        /// Registered once in the constructor and restarted under the same name by the timed
        /// ShowMessageBox overload.
        /// </summary>
        string timerName = "timerDialog";

        int featureGewinn;
        public int Freispiele
        {
            get { return freispiele; }
            set { 
                freispiele = value;
                string prices = freispiele.ToString();
            }
        }
        public int FeatureGewinn
        {
            get { return featureGewinn; }
            set { 
                featureGewinn = value; 
                string formatted = featureGewinn.ToString();
            }
        }

        int freispiele;

        SimpleButton btnStart;
        /// <summary>
        /// Set by the start-button click and cleared on every show; DoCanClose uses it as the close
        /// condition for the feature types.
        /// </summary>
        bool btnPressed;
        Slotmachine slotmachine;
        

        public DialogBox (IWidgetManager manager, IWidget parent, Slotmachine slotmachine) : base (manager, parent)
		{
            this.slotmachine = slotmachine;

            manager.Timer.AddTimer(timerName, TimeSpan.FromSeconds(1));

            btnStart = new SimpleButton(manager, this, MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/Feature/buttonFeature"));
            btnStart.Visible = false;

			// A dedicated content manager lets UnLoadContent release the dialog's assets without
			// unloading shared content.
			manager.CreateContent ("dialogbox", "Content");
		}

		public override void LoadContent (ContentManager content)
		{
			if (CanLoadContent) {
				// The content manager passed in is replaced, so every asset below is loaded into
				// "dialogbox".
				content = manager.ContentByName ("dialogbox");

                textureFreeGameText = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/Feature/freegametext"));
                textureFreeGameText2 = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/Feature/freegametext2"));

                btnStart.LoadContent(content);
                // Centers the button on x=400; for example, a 200-pixel-wide button gets X=300.
                btnStart.X = 400 - btnStart.Width / 2;
                btnStart.Y = 155 + 4;
                btnStart.BatchDraw = false;

                // Handler is attached on every load, and detached first, so a dialog loaded again
                // after an unload keeps one subscription.
                btnStart.OnClick -= btnStart_OnClick;
                btnStart.OnClick += btnStart_OnClick;
            
				base.LoadContent (content);
			}
		}

        /// <summary>
        /// Disables the button so a second tap does nothing and marks the close condition as met.
        /// It then swaps the current music loop for the feature loop and starts particles at the
        /// touch point on the parent, which must be a GameScreen or the cast throws.
        /// </summary>
        void btnStart_OnClick(object sender, EventArgs e)
        {
            btnStart.Enabled = false;
            btnPressed = true;
            manager.SoundManager.PlaySound("button", false);
            manager.SoundManager.StopMusicLoop();
            manager.SoundManager.PlayMusicLoop("feature_loop");
			((GameScreen)Parent).StartParticlesTouch (btnStart.LastTouch);
        }

		/// <summary>
		/// Runs from DoAfterOutTransition, so LoadContent must run again before the dialog is drawn
		/// after its next show.
		/// </summary>
		public override void UnLoadContent ()
		{
            textureFreeGameText = null;
            textureFreeGameText2 = null;

            btnStart.UnLoadContent();

			manager.ContentByName ("dialogbox").Unload ();

			base.UnLoadContent ();
		}


		public override void Draw (SpriteBatch spriteBatch)
		{
			// Begin/End wrapped in try/finally so the batch is always ended even if drawing
			// throws; types other than FeatureStart draw nothing.
			spriteBatch.Begin ();
			try {
				switch (type) {
                case DialogBoxType.FeatureStart:
                    DrawFreeGameText(spriteBatch);
                    if (btnStart.Visible)
                    {
                        btnStart.Draw(spriteBatch);
                    }
					break;
				}
			} finally {
				spriteBatch.End ();
			}
		}

        public override void Update(GameTime gameTime)
		{
            btnStart.Update(gameTime);

			base.Update (gameTime);
		}

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Input is forwarded to the button even while it is hidden, because HandleInput does
            // not check Visible.
            btnStart.HandleInput(touchState, gestures);

            //Android Back-Taste
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                // The back key clicks start only while the button is enabled; the click disables
                // it, so holding the key fires once.
                switch (type)
                {
                    case DialogBoxType.FeatureStart:
                    case DialogBoxType.FeatureRetrigger:
                        if (btnStart.Enabled)
                            btnStart.SimulateClick();
                        break;
                }
            }
            
            base.HandleInput(touchState, gestures);
        }

        public override void FadeInTransition(TimeSpan time)
        {
            // The button fades with the dialog only for the two types in which it can be used.
            switch (type)
            {
                case DialogBoxType.FeatureStart:
                case DialogBoxType.FeatureRetrigger:
                    btnStart.FadeInTransition(time);
                    break;
            }

            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            switch (type)
            {
                case DialogBoxType.FeatureStart:
                case DialogBoxType.FeatureRetrigger:
                    btnStart.FadeOutTransition(time);
                    break;
            }
            
            base.FadeOutTransition(time);
        }

		protected override void DoAfterInTransition()
		{
			base.DoAfterInTransition();
		}

		protected override void DoAfterOutTransition ()
		{
			// Releases the dialog's content as soon as the fade-out completes.
			UnLoadContent ();
			base.DoAfterOutTransition ();
		}

        /// <summary>
        /// Returns false and changes nothing when the dialog is already visible, so a second show
        /// while one is open is ignored.
        /// </summary>
        public bool ShowMessageBox(DialogBoxType type)
        {
            if (!Visible)
            {
                this.type = type;
                
                // The button is usable only for FeatureStart and FeatureRetrigger, which are also
                // the types that require it to be pressed before closing.
                btnStart.Enabled = type == DialogBoxType.FeatureStart || type == DialogBoxType.FeatureRetrigger;

				btnPressed = false;

                X = 150;
                Y = 19;
                // With the default 499x369 size at (150,19), integer division gives a center of
                // (150+249, 19+184) = (399,203).
                center = new Vector2(X + DialogWidth / 2, Y + DialogHeight / 2);

                FadeInTransition(TimeSpan.FromMilliseconds(200));

                // Focus is saved before the dialog takes it, so HideMessageBox can restore the
                // previous widget.
                saveFocus = manager.FocusedWidget;
                manager.FocusWidget(this);

                return true;
            }

            return false;
        }

        public bool ShowMessageBox(DialogBoxType type, TimeSpan duration)
        {
            bool result = ShowMessageBox(type);

            // The timer starts only when the show succeeded, so a rejected call does not restart
            // the timer of the dialog already open.
            if (result)
            {
                manager.Timer.StartTimer(timerName, duration);
            }

            return result;
        }

        public void HideMessageBox(bool slide)
        {
            if (Visible)
            {

                // FeatureStart fades out in 100 ms and the other types in 200 ms; FeatureEnd is
                // hidden at once without a fade-out transition.
                if(type == DialogBoxType.FeatureStart)
                {
                    FadeOutTransition(TimeSpan.FromMilliseconds(100));
                }
                else if (type == DialogBoxType.FeatureEnd)
                {
                    Visible = false;
                }
                else
                {
                    FadeOutTransition(TimeSpan.FromMilliseconds(200));
                }

				// Focus is restored straight away, while the fade-out may still be running.
				if (saveFocus != null)
					manager.FocusWidget (saveFocus);
			}
		}

		public bool EndMessageBox(bool slide)
		{
			if (Visible) {
				// Returns true only when the dialog is visible and DoCanClose allows closing, and
				// only in that case hides it.
				bool result = DoCanClose ();

				if (result)
					HideMessageBox (slide);

				return result;
			}

			return false;
		}

        protected bool DoCanClose()
        {
			// CanClose starts as true, so with no subscribers the non-feature types can always
			// close.
			DialogBoxEventArgs e = new DialogBoxEventArgs ();

            e.DialogType = type;
			e.CanClose = true;

			if (OnCanClose != null)
				OnCanClose (this, e);

			if (type == DialogBoxType.FeatureStart || type == DialogBoxType.FeatureRetrigger) {
				e.CanClose = btnPressed;
			}

			return e.CanClose;
		}

		protected void DrawCenteredText(SpriteBatch batch, string text, SpriteFont f)
        {
			// Only the vertical position of the centered text is used; horizontally the text is
			// centered on the stored center.
			Vector2 pos = TextHelper.CenterText (text, f, Bounds);

			TextHelper.DrawTextEx (batch, f, text, new Vector2 (center.X, pos.Y), TextAlignment.taCenter, 1, FadeColor);
        }

		protected void DrawCenteredText(SpriteBatch batch, string[] text, int linespace, SpriteFont f)
        {
			Vector2 pos = TextHelper.CenterText (text, f, linespace, Bounds);

			// The multiline block is shifted 3 px right and 5 px down from the computed centered
			// position.
			TextHelper.DrawTextMultiline (batch, f, text, linespace, new Vector2 (center.X + 3, pos.Y + 5), TextAlignment.taCenter, 1, FadeColor);
        }

        protected void DrawText(SpriteBatch batch, string text, int y, SpriteFont f)
        {
			// y is measured from the dialog's top edge Y, not from the screen.
			TextHelper.DrawTextEx (batch, f, text, new Vector2 (center.X, Y + y), TextAlignment.taCenter, 1, FadeColor);
        }

        protected void DrawText(SpriteBatch batch, string[] text, int linespace, int y, SpriteFont f)
        {
			TextHelper.DrawTextMultiline (batch, f, text, linespace, new Vector2 (center.X, Y + y), TextAlignment.taCenter, 1, FadeColor);
        }

        /// <summary>
        /// Both textures are drawn at fixed screen positions rather than relative to X and Y; an
        /// origin at half their width centers them on x=400, the first hanging from y=3 and the
        /// second from y=369.
        /// </summary>
        protected void DrawFreeGameText(SpriteBatch batch)
        {
            int w = textureFreeGameText.Width;

            batch.Draw(textureFreeGameText, new Vector2(400, 3), null, FadeColor, 0, new Vector2(w / 2, 0), 1f, SpriteEffects.None, 0);

            batch.Draw(textureFreeGameText2, new Vector2(400, 369), null, FadeColor, 0, new Vector2(textureFreeGameText2.Width / 2, 0), 1, SpriteEffects.None, 0);
        }

    }
}
