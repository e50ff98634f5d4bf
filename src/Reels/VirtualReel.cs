/*
 * Renders a strip of symbol ids through a 384-pixel window of three 128-pixel cells, whose top
 * sits spinPosition pixels below the start of the strip. Each pass finds the partly visible top
 * cell and draws only its lower part, then walks down the following cells, trimming the last one
 * to the height left. Draw paints the ordinary symbols, then DrawMystery adds symbol 14 unclipped
 * and 29 px higher, and DrawBlur can add a translucent blurred copy offset along the scroll.
 * DrawOverlay is a separate pass for the scatter animation on symbol 0. SlotLine owns the position
 * and the strip and feeds them in through SpinPosition and SetSlots.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Reels
{
	public class VirtualReel
	{
		int slotCount;
		
		int[] slots;

		int spinPosition;

		Slotmachine slotmachine;

		VALLALIN.Objects.SymbolScatterAnimation scatterAnimation;

		public VirtualReel(int slotCount, Slotmachine slotmachine, VALLALIN.Objects.SymbolScatterAnimation ani)
		{
			this.slotCount = slotCount;
			this.slotmachine = slotmachine;

			this.scatterAnimation = ani;

			slots = new int[slotCount];
			

			// Starts by showing the last three cells; with 13 cells this gives 1280.
			spinPosition = (slotCount - 3) * SlotLine.SlotHeight;
		}

		/// <summary>
		/// SlotLine.Spin calls this before each spin. It drops the old strip, so SetSlots must
		/// follow.
		/// </summary>
		public void Init(int slotCount)
		{
			this.slotCount = slotCount;

			slots = new int[slotCount];


			spinPosition = (slotCount - 3) * SlotLine.SlotHeight;
		}

		public int SpinPosition
		{
			get
			{
				return spinPosition;
			}

			// Negative values clamp to 0, the start of the strip.
			set
			{
				spinPosition = value;
				if (spinPosition < 0) spinPosition = 0;
			}
		}

		public int SlotCount { get { return slotCount; } }

		/// <summary>
		/// Copies into the existing array: a longer source makes CopyTo throw, and a shorter one
		/// leaves the tail unchanged.
		/// </summary>
		public void SetSlots(int[] slots)
		{

			slots.CopyTo(this.slots, 0);
		}

		public void Draw(SpriteBatch batch, Rectangle destRect, bool blur, Color fadeColor, int speed, bool end)
		{

			// Counts the cells from the window top to the strip end. With 13 cells at position
			// 360, this is 1304 / 128 = 10.1875, so slotIndex is 13 - 11 = 2 and the remainder
			// 0.1875 shows the bottom 24 px of cell 2.
			float numRows = (float)(slotCount * SlotLine.SlotHeight - spinPosition) / SlotLine.SlotHeight;

			int slotIndex = this.slotCount - (int)Math.Ceiling((float)numRows);

			decimal remainder = (decimal)numRows - Decimal.Truncate((decimal)numRows);

			int heightAvailable = 384;

			Rectangle destRect0 = new Rectangle(destRect.X, destRect.Y, SlotLine.SlotWidth, SlotLine.SlotHeight);

			// At a whole-cell position, such as 384, the remainder is 0 and the top cell is drawn
			// in full.
			if (remainder > 0)
			{
				destRect0.Height = (int)(SlotLine.SlotHeight * remainder);
				
				heightAvailable -= (int)(SlotLine.SlotHeight * remainder);
			}

			else heightAvailable -= SlotLine.SlotHeight;

			// The source starts SlotHeight minus the visible height down the texture, so only the
			// lower part of the cell is drawn.
			Rectangle sourceRect0 = new Rectangle(0, SlotLine.SlotHeight - destRect0.Height, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - destRect0.Height));


			List<Texture2D> textureList;

			textureList = this.TextureList(false);

			// Symbol 0 is left to DrawOverlay while the scatter animation runs, and 14 is left to
			// DrawMystery.
			if (!scatterAnimation.Enabled || slots[slotIndex] != 0)
                if (slots[slotIndex] != 14)
                    batch.Draw(textureList[slots[slotIndex]], new Vector2((float)destRect0.Left, (float)destRect0.Top), sourceRect0, fadeColor);


			destRect0.Offset(0, destRect0.Height);

			for (int index = 1; index < 5; index++)
			{
				int height = SlotLine.SlotHeight;

				// The last cell gets only the height that is left; in the 360 example, cells 3 and
				// 4 are full and cell 5 gets 104 px.
				if (heightAvailable - SlotLine.SlotHeight < 0) height = heightAvailable;

				Rectangle sourceRect1 = new Rectangle(0, 0, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - height));

				destRect0.Height = height;

				textureList = this.TextureList(false);

				if (!scatterAnimation.Enabled || slots[slotIndex + index] != 0)
                    if (slots[slotIndex + index] != 14)
                        batch.Draw(textureList[slots[slotIndex + index]], new Vector2((float)destRect0.Left, (float)destRect0.Top), sourceRect1, fadeColor);

				if (index > 0) heightAvailable -= SlotLine.SlotHeight;

				// Stops at the strip end instead of reading past the array.
				if (slotIndex + index + 1 >= slotCount) break;

				destRect0.Offset(0, SlotLine.SlotHeight);
			}


            DrawMystery(batch, destRect, blur, fadeColor, speed, end);


			if (blur)
			{
                
                DrawBlur(batch, destRect, speed, end);
			}
		}

		/// <summary>
		/// Walks the same cells as Draw, but places each 14 at its whole cell top minus 29 px
		/// without clipping, so the texture is not cut at the cell edge.
		/// </summary>
		protected void DrawMystery(SpriteBatch batch, Rectangle destRect, bool blur, Color fadeColor, int speed, bool end)
		{
			
			float numRows = (float)(slotCount * SlotLine.SlotHeight - spinPosition) / SlotLine.SlotHeight;

			int slotIndex = this.slotCount - (int)Math.Ceiling((float)numRows);

			decimal remainder = (decimal)numRows - Decimal.Truncate((decimal)numRows);

			int heightAvailable = 384;

			Rectangle destRect0 = new Rectangle(destRect.X, destRect.Y, 148, 128);

			if (remainder > 0)
			{
				destRect0.Height = (int)(SlotLine.SlotHeight * remainder);

				heightAvailable -= (int)(SlotLine.SlotHeight * remainder);
			}

			else heightAvailable -= SlotLine.SlotHeight;

			Rectangle sourceRect0 = new Rectangle(0, SlotLine.SlotHeight - destRect0.Height, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - destRect0.Height));

			List<Texture2D> textureList;

			textureList = this.TextureList(false);

			// Moves to where the partly visible cell would start if it were whole; with 24 px
			// visible, that is 104 px above the window.
			destRect0.Y = destRect0.Y - SlotLine.SlotHeight + destRect0.Height;
			destRect0.Height = SlotLine.SlotHeight;

			if (slots[slotIndex] == 14)
					batch.Draw(textureList[slots[slotIndex]], new Vector2((float)destRect0.Left, (float)(destRect0.Top - 29)), fadeColor);


			destRect0.Offset(0, destRect0.Height);

			for (int index = 1; index < 5; index++)
			{
				int height = SlotLine.SlotHeight;

				if (heightAvailable - SlotLine.SlotHeight < 0) height = heightAvailable;

				Rectangle sourceRect1 = new Rectangle(0, 0, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - height));

				destRect0.Height = height;

				textureList = this.TextureList(false);

				if (slots[slotIndex + index] == 14)
						batch.Draw(textureList[slots[slotIndex + index]], new Vector2((float)destRect0.Left, (float)(destRect0.Top - 29)), fadeColor);



				if (index > 0) heightAvailable -= SlotLine.SlotHeight;

				if (slotIndex + index + 1 >= slotCount) break;

				destRect0.Offset(0, SlotLine.SlotHeight);
			}

		}

		/// <summary>
		/// Uses the same walk as Draw and draws the scatter animation, unclipped, at the visible
		/// top of each cell that holds 0.
		/// </summary>
		public void DrawOverlay(SpriteBatch batch, Rectangle destRect, bool blur, Color fadeColor, int speed, bool end)
		{
			float numRows = (float)(slotCount * SlotLine.SlotHeight - spinPosition) / SlotLine.SlotHeight;

			int slotIndex = this.slotCount - (int)Math.Ceiling((float)numRows);

			decimal remainder = (decimal)numRows - Decimal.Truncate((decimal)numRows);

			int heightAvailable = 384;

			Rectangle destRect0 = new Rectangle(destRect.X, destRect.Y, 148, 128);

			if (remainder > 0)
			{
				destRect0.Height = (int)(SlotLine.SlotHeight * remainder);

				heightAvailable -= (int)(SlotLine.SlotHeight * remainder);
			}

			else heightAvailable -= SlotLine.SlotHeight;

			Rectangle sourceRect0 = new Rectangle(0, SlotLine.SlotHeight - destRect0.Height, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - destRect0.Height));


			List<Texture2D> textureList;

			textureList = this.TextureList(false);

            if (scatterAnimation.Enabled && slots[slotIndex] == 0)
					scatterAnimation.Draw(batch, new Vector2((float)destRect0.Left, (float)destRect0.Top), false);

			




			destRect0.Offset(0, destRect0.Height);

			for (int index = 1; index < 5; index++)
			{
				int height = SlotLine.SlotHeight;

				if (heightAvailable - SlotLine.SlotHeight < 0) height = heightAvailable;

				Rectangle sourceRect1 = new Rectangle(0, 0, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - height));

				destRect0.Height = height;

				textureList = this.TextureList(false);

				if (scatterAnimation.Enabled && slots[slotIndex + index] == 0)
						scatterAnimation.Draw(batch, new Vector2((float)destRect0.Left, (float)destRect0.Top), false);


				if (index > 0) heightAvailable -= SlotLine.SlotHeight;

				if (slotIndex + index + 1 >= slotCount) break;

				destRect0.Offset(0, SlotLine.SlotHeight);
			}
		}

		protected void DrawBlur(SpriteBatch batch, Rectangle destRect, int speed, bool end)
		{
			// Forces the lead to be negative; blurSpeed is 1.4 times it, truncated. Speed 64 gives
			// -64 - 25 = -89, so the copy is drawn 89 px nearer the strip start.
			speed = Math.Abs(speed) * -1;

			int blurSpeed = speed + (int)(speed * .4f);

			// Alpha for the blurred copy, lowered to 0.2 once the spin is ending.
			float timeModifier = end ? 0.2f : 0.4f;

			// A lead past the strip top wraps to the bottom window, as the spin itself does.
			if (spinPosition + blurSpeed < 0) blurSpeed += (slotCount - 3) * SlotLine.SlotHeight;

			float numRows = (float)(slotCount * SlotLine.SlotHeight - (spinPosition + blurSpeed)) / SlotLine.SlotHeight;

			int slotIndex = this.slotCount - (int)Math.Ceiling((float)numRows);

			decimal remainder = (decimal)numRows - Decimal.Truncate((decimal)numRows);

			int heightAvailable = 384;

			Rectangle destRect0 = new Rectangle(destRect.X, destRect.Y, 148, 128);

			if (remainder > 0)
			{
				destRect0.Height = (int)(SlotLine.SlotHeight * remainder);

				heightAvailable -= (int)(SlotLine.SlotHeight * remainder);
			}

			else heightAvailable -= SlotLine.SlotHeight;

			Rectangle sourceRect0 = new Rectangle(0, SlotLine.SlotHeight - destRect0.Height, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - destRect0.Height));

			

			Rectangle destRect1 = destRect0;
			
			// destRect1 tracks whole cell tops for symbol 14, as DrawMystery does, while destRect0
			// tracks the clipped cells.
			destRect1.Y = destRect0.Y - SlotLine.SlotHeight + destRect0.Height;
			destRect1.Height = SlotLine.SlotHeight;


			List<Texture2D> textureList;

			textureList = this.TextureList(true);

			if (!scatterAnimation.Enabled || slots[slotIndex] != 0)
			{
				if (slots[slotIndex] == 14)
					batch.Draw(textureList[slots[slotIndex]], new Vector2((float)destRect1.Left, (float)(destRect1.Top - 29)), Color.White * timeModifier);

				else batch.Draw(textureList[slots[slotIndex]], new Vector2((float)destRect0.Left, (float)destRect0.Top), sourceRect0, Color.White * timeModifier);
			}







			destRect0.Offset(0, destRect0.Height);

			destRect1.Offset(0, destRect1.Height);

			for (int index = 1; index < 5; index++)
			{
				int height = SlotLine.SlotHeight;

				if (heightAvailable - SlotLine.SlotHeight < 0) height = heightAvailable;

				Rectangle sourceRect1 = new Rectangle(0, 0, SlotLine.SlotWidth, SlotLine.SlotHeight - (SlotLine.SlotHeight - height));

				destRect0.Height = height;

				textureList = this.TextureList(true);

				if (!scatterAnimation.Enabled || slots[slotIndex + index] != 0)
				{
					if (slots[slotIndex + index] == 14)
						batch.Draw(textureList[slots[slotIndex + index]], new Vector2((float)destRect1.Left, (float)(destRect1.Top - 29)), Color.White * timeModifier);

					else batch.Draw(textureList[slots[slotIndex + index]], new Vector2((float)destRect0.Left, (float)destRect0.Top), sourceRect1, Color.White * timeModifier);
				}

				if (index > 0) heightAvailable -= SlotLine.SlotHeight;

				if (slotIndex + index + 1 >= slotCount) break;

				destRect0.Offset(0, SlotLine.SlotHeight);
				destRect1.Offset(0, SlotLine.SlotHeight);
			}
		}





		/// <summary>
		/// Both lists are indexed by symbol id.
		/// </summary>
		protected List<Texture2D> TextureList(bool blur)
		{
			if (blur) return slotmachine.Texture_SlotSymbolsBlur;

			else return slotmachine.Texture_SlotSymbols;
		}
	}
}
