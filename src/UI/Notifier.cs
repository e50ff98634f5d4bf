/*
 * Shows a timed banner message across the middle of the screen. Show stores the colours and lines,
 * starts the named timer and fades in over 400 ms, and Update fades out once that timer reports
 * expiry. Draw scales both the translucent background and the text by the transition position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.SpriteBatchExt;

namespace VALLALIN.UI {
	public class Notifier: VALLALIN.Core.Widgets.Widget {
	
		private SpriteFont font;
		private Texture2D texture;
		private String[] text;
		private Rectangle bkRect;
		private Vector2 textPos;
		private bool enabled;
		private Color textColor;
		private Color bkColor;
		
		public Notifier(IWidgetManager manager, IWidget widget) : base(manager, widget) {
			// The timer is registered here so that Show can start it and Update can poll it by the
			// same name.
			manager.Timer.AddTimer("tmrNotifier", TimeSpan.Zero);
		}
		
		public void Show(string text, TimeSpan duration, Color textColor, Color bkColor) {
			this.textColor = textColor;
			this.bkColor = bkColor;
			// Lines are split on the two-character sequence slash-n, not on a newline character,
			// so "Win/nBig" shows as two lines.
			this.text = text.Split(new string[] {"/n"}, StringSplitOptions.None);
			manager.Timer.StartTimer("tmrNotifier", duration);
			this.CalcDimensions();
			enabled = true;
			FadeInTransition(TimeSpan.FromMilliseconds(400));
		}
		 
		public void Show(string text, TimeSpan duration) {
			Show(text, duration, Color.White, Color.Black);
		}

		public override void LoadContent(ContentManager content) {
			font = content.Load<SpriteFont>("Textures/Gamebar/FontScoreSmall");
			texture = content.Load<Texture2D>("Textures/blank");
		}

		public override void Draw(SpriteBatch spriteBatch) {
			spriteBatch.Begin();
			try {
				font.Spacing = -2;
				spriteBatch.Draw(texture, bkRect, bkColor*0.7f*transitionPosition);
				TextHelper.DrawTextMultiline(spriteBatch, font, text, 40, textPos, VALLALIN.Core.UI.TextAlignment.taCenter, 1f, textColor*transitionPosition);
			} finally {
				spriteBatch.End();
			}
			base.Draw(spriteBatch);
		}

		public override void Update (GameTime gameTime) {
			// The enabled flag makes the fade-out start only once per Show, even if the timer
			// keeps reporting expiry.
			if ((enabled)&&(manager.Timer.CheckTimer("tmrNotifier"))) {
				enabled = false;
				FadeOutTransition(TimeSpan.FromMilliseconds(400));
			}			
			base.Update(gameTime);
		}

		protected void CalcDimensions() {
			Vector2 size = TextHelper.MeasureString(text, 10, font);
			int height = (int)size.Y + 40;
			// Example: on a 480-pixel-high screen with text 60 pixels tall, height is 100, the
			// background top is 420/2 - 50 = 160 and the text top is 424/2 - 30 = 182.
			bkRect = new Rectangle(0, (manager.ScreenRect.Height-60)/2-height/2, manager.ScreenRect.Width, height);
			textPos = new Vector2(manager.ScreenRect.Width/2, (manager.ScreenRect.Height-56)/2-size.Y/2);
		}

	}
}
