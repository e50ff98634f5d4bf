/*
 * A two-frame arrow button driven by touch. LoadContent splits the texture into a normal frame and
 * a pressed frame, so it must run before input or drawing. HandleInput shows the pressed frame
 * while a touch is held down on the button and raises OnClick on a tap inside the bounds. When
 * RightHanded is false the button is drawn mirrored, and when disabled it is drawn at half
 * opacity.
 */
using System;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.SpriteBatchExt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace VALLALIN.UI.Menu
{
	public class ArrowButton :  Widget
	{
		private bool isPressed;
		private bool isKeyDown;
		private int width;
		private int height;

		private Texture2D texture;
		private int textureCount;

		private Rectangle[] srcRects = new Rectangle[2];

		public Rectangle Bounds
		{
			get { return new Rectangle(X, Y, width, height); }
		}


		public int X { get; set; }
		public int Y { get; set; }

		public int Width { get { return width; } }
		public int Height { get { return height; } }

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled != value)
				{
					enabled = value;
					if (!enabled)
					{
						// Disabling the button also clears the pressed look.
						isPressed = false;
					}
				}
			}
		}
		private bool enabled = true;
		public bool RightHanded = true;

		public ArrowButton(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			textureCount = 2;
		}

		public event EventHandler OnClick;

		protected void DoClick()
		{
			if (OnClick != null)
				OnClick(this, EventArgs.Empty);
		}

		protected bool IntersectWith(Vector2 position)
		{
			// The touch point is widened to a 12x12 box starting one pixel up and to the left, so
			// a tap just outside the bounds still counts.
			Rectangle r2 = new Rectangle((int)position.X - 1, (int)position.Y - 1, 12, 12);
			return Bounds.Intersects(r2);
		}

		protected void InitRects()
		{
			int offset = 0;
			for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
			{
				// The frames sit side by side. For example, a 120-pixel texture gives frames at x
				// = 0 and x = 60, each 60 wide.
				srcRects[i] = new Rectangle(offset, 0, width, height);
				offset += width;
			}
		}

		protected Rectangle SrcRect
		{
			get
			{
				if (isPressed)
				{
					return srcRects[1];
				}
				else
				{
					return srcRects[0];
				}
			}
		}

		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Textures/Menu/MenuArrow");
			width = texture.Width / textureCount;
			height = texture.Height;
			
			InitRects();
			
			base.LoadContent(content);
		}

		public override void HandleInput(TouchCollection touchState, System.Collections.Generic.List<GestureSample> gestures)
		{
			if (Enabled && texture != null)
			{
				bool pressed = false;
				Vector2 pos = Vector2.Zero;

				// Only the first touch in the Pressed or Released state decides the pressed look;
				// a press outside the bounds clears it.
				foreach (TouchLocation touch in touchState)
				{
					if (touch.State == TouchLocationState.Pressed)
					{
						if (IntersectWith(touch.Position.Transform()))
						{
							isPressed = true;
							break;
						}
						else
						{
							isPressed = false;
							break;
						}
					}
					if (touch.State == TouchLocationState.Released)
					{
						isPressed = false;
						break;
					}
				}

				if (gestures.Count > 0)
				{
					if (gestures[0].GestureType == GestureType.Tap)
					{
						pressed = true;
						pos = gestures[0].Position.Transform();
					}
				}

				if (pressed)
				{
					// isKeyDown allows one click per run of taps; it resets only on a frame with
					// no tap gesture first in the list.
					if (!isKeyDown && IntersectWith(pos))
					{
						DoClick();
						isPressed = false;
						isKeyDown = true;
					}
				}
				else
				{
					isKeyDown = false;
				}
			}
			base.HandleInput(touchState, gestures);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.Begin();
			try
			{
				spriteBatch.Draw(texture, new Rectangle(X, Y, Width, Height), SrcRect, !Enabled ? FadeColor * 0.5f : FadeColor, 0f,
					Vector2.Zero, !RightHanded ?
						SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
			}
			finally
			{
				spriteBatch.End();
			}
			base.Draw(spriteBatch);
		}
	}
}
