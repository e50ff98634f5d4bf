/*
 * Purchase dialog for the credits pack. BeginShow sets the price caption, flags in-game loading
 * and loads the dialog's content on a separate thread; the AfterLoadContent hook then calls Show,
 * which positions the dialog and fades it in. Each update shows the account's formatted wait time,
 * and the button starts the credits-pack purchase. Close fades the dialog out, after which the
 * content and the notification sound are released and a garbage collection is forced.
 */
using System;
using System.Threading;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Logic;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Store;
using VALLALIN.Core.UI2;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xamarin.InAppBilling;

namespace VALLALIN.Objects
{
    class StoreDialog : Widget2
    {
        Texture2D textureBk;
        Texture2D textureLight;       

        TextButton button;
        SpriteFontText txtTime;

        public StoreDialog(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
			// A separate content manager lets UnLoadContent release all dialog assets together.
			manager.CreateContent ("dlgPurchase", "Content");

            ManualLoading = true;

			button = new TextButton (manager, this, "Textures/Store/btnPurchase", false);
			button.SpriteFontName = "Fonts/fontPtInfo";
			button.TextColor = Color.White;
			button.TextScale = 1.0f;
			button.TextSpacing = -3;
			button.Caption = MultiLanguageSupport.GetLocalizedString ("shop_buy");
			button.OnClick += button_OnClick;
			button.Visible = true;
			// The button stays disabled until UpdatePrice finds the product and parses its price.
			button.Enabled = false;

			txtTime = new SpriteFontText (manager, this, "Fonts/fontPtInfo");
			txtTime.Spacing = -2.0f;
			txtTime.TextColor = Color.White;
			txtTime.TopLeft = new Vector2 (347 + 1, 178);
			txtTime.Visible = true;
        }

		public void BeginShow()
		{
			// Set before the thread starts and cleared by ThreadLoading after loading completes.
			manager.InGameLoading = true;

			UpdatePrice ();

			Thread t = new Thread (ThreadLoading);
			t.Start ();
		}

        protected override void DoLoadContent(ContentManager content)
        {
			textureBk = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/Store/dlgPurchase"));
            textureLight = content.Load<Texture2D>("Textures/blank");

            Width = textureBk.Width;
            Height = textureBk.Height;

            manager.SoundManager.LoadMusic(content, "storenotify");

			base.DoLoadContent (content);
        }

        public override void UnLoadContent()
        {
            textureBk = null;
            textureLight = null;
            
            manager.SoundManager.RemoveMusic("storenotify");

			manager.ContentByName ("dlgPurchase").Unload ();
			
			base.UnLoadContent();

			// Forces a collection and waits for finalizers right after unloading, so the released
			// textures are reclaimed immediately.
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
        }

        protected override void AfterLoadContent()
        {
            Show();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            spriteBatch.Begin();
            try
            {
                // Dims the whole screen with black at up to 60% opacity, scaled by the transition
                // position.
                spriteBatch.Draw(textureLight, manager.ScreenRect, Color.Black * transitionPosition * 0.6f);
                spriteBatch.Draw(textureBk, Position, color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected override void DoHandleInput(TouchCollection touchState, System.Collections.Generic.List<GestureSample> gestures)
        {
            base.DoHandleInput(touchState, gestures);
        }

        protected override void DoUpdate(GameTime gameTime)
        {
			txtTime.Text = PlayerAccount.Instance.FormattedWaitTime;

            base.DoUpdate(gameTime);
        }

        protected internal override void DoAfterOutTransition()
        {
            UnLoadContent();
            base.DoAfterOutTransition();
        }

        void Show()
        {
			// The notification sound plays only when the parent has focus.
			if ( Parent.HasFocus )
				manager.SoundManager.PlayMusic("storenotify", false);

			// The button is centered horizontally at y=230, and the dialog is centered on the
			// screen at y=55; for example, a 500-wide dialog on an 800-wide screen gets x=150.
			button.TopLeft = new Vector2 (Width / 2 - button.Width / 2, 230);

            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, 55);
            FadeInTransition(TimeSpan.FromMilliseconds(200));
        }

        public void Close()
        {
          FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Runs on the thread started by BeginShow and loads from the "dlgPurchase" content
        /// manager.
        /// </summary>
        void ThreadLoading()
        {
			ManualLoadContent (manager.ContentByName ("dlgPurchase"));

			manager.InGameLoading = false;
        }

		void button_OnClick(object sender, EventArgs e)
		{
			StoreManager.BuyProduct (ProductIdents.Credits_Pack);
		}

		/// <summary>
		/// The caption becomes the product price, parsed with currency number style, followed by
		/// the ISO currency code of the current region. A missing product or any exception, such as
		/// a parse failure, leaves the button disabled.
		/// </summary>
		void UpdatePrice()
		{
			try {
				Product p = StoreManager.ProductById (ProductIdents.Credits_Pack);

				if (p != null) {

					System.Globalization.RegionInfo regionInfo = System.Globalization.RegionInfo.CurrentRegion;
					string currency = regionInfo.ISOCurrencySymbol;

					double price = double.Parse (p.Price, System.Globalization.NumberStyles.Currency);

					button.Caption = price.ToString () + " " + currency;

					button.Enabled = true;
				} else
					button.Enabled = false;
			} catch {
				button.Enabled = false;
			}
		}
	}
}
