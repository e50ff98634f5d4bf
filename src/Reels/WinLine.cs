/*
 * Draws the highlight for one pay line: its frame texture, and a looping border animation over
 * each cell the line won. The constructor builds one 148x128 rectangle for each nonzero cell of
 * the line's Map, and PreProcessLine must run before drawing to fill stencilMap. Both arrays list
 * cells in the same order, reel column first and then row, so one index names the same cell in
 * each. DrawLine first marks the chosen cells in the stencil buffer and then draws the frame only
 * where no mark was made. Textures, stencil states and the border animation all belong to the
 * owning WinLines.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Widgets;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Logic;

namespace VALLALIN.Reels
{
	public class WinLine : Widget
	{
		private PayLine line;
		private PayLines lines;
		private System.Collections.Generic.List<SlotLine> slotLines;

		/// <summary>
		/// One entry per nonzero Map cell, in the order InitRects finds them; Render passes the
		/// same index to line.Won.
		/// </summary>
		private Rectangle[] borderRect;
		/// <summary>
		/// Set by PreProcessLine; true where DrawLine should cut the frame out over that cell.
		/// </summary>
		private bool[] stencilMap;
		private WinLines winlines;

		public PayLine PayLine { get { return line; } }

		public WinLine(Core.Interfaces.IWidgetManager manager, Core.Interfaces.IWidget parent, WinLines winlines, PayLine line, PayLines lines, System.Collections.Generic.List<SlotLine> slotLines)
			: base(manager, parent)
		{
			ManualLoading = true;
			this.slotLines = slotLines;
			this.line = line;
			this.lines = lines;
			this.winlines = winlines;

			InitRects();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			Render(spriteBatch);
			base.Draw(spriteBatch);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		public void Render(SpriteBatch spriteBatch)
		{
			DrawLine(spriteBatch);

			spriteBatch.Begin();
			try
			{
				for (int i = 0; i <= borderRect.GetUpperBound(0); i++)
				{
					if (line.Won(i))
					{
						winlines.borderAnimation.Draw(spriteBatch, new Vector2(borderRect[i].X - 9, borderRect[i].Y - 9), false);
					}
				}
			}
			finally
			{
				spriteBatch.End();
			}
			base.Draw(spriteBatch);
		}

		// Search rect of the slot that winlines on it
		protected void InitRects()
		{

			// Lines numbered below 13 get room for 5 cells and all others for 9; the number of
			// nonzero cells in Map must not exceed this, or the index overflows the arrays.
			if (line.Line < 13)
			{
				borderRect = new Rectangle[5];
				stencilMap = new bool[5];
			}
			else
			{
				borderRect = new Rectangle[9];
				stencilMap = new bool[9];
			}

			byte[,] map = line.Map;
			int index = 0;
			for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
			{
				// The first Map dimension selects the reel column, whose SlotLine gives the screen
				// origin; each row then moves 128 pixels down. For example, the cell at row 2 of a
				// column whose origin is (100, 50) gets a rectangle at (100, 306).
				int y = slotLines[x].Y;
				int x0 = slotLines[x].X;
				for (int y0 = map.GetLowerBound(1); y0 <= map.GetUpperBound(1); y0++)
				{
					if (map[x, y0] != 0)
					{
						borderRect[index] = new Rectangle(x0, y, 148, 128);
						index++;
					}
					// Runs for empty cells as well, so y always follows the row number and not the
					// count of marked cells.
					y += 128;
				}
			}
		}

		// Create boolean mask of the slots that winlines on it
		protected void UpdateStencilMap()
		{
			int i;
			for (i = stencilMap.GetLowerBound(0); i <= stencilMap.GetUpperBound(0); i++)
			{
				stencilMap[i] = false;
			}

			int index = 0;
			byte[,] map = line.Map;
			int[,] tempMap = new int[5, 3];
			// Only this line's own slots are written into tempMap, so only they are cut out of the
			// frame.
			line.ToSlotMap(ref tempMap, true);

			for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
			{
				for (int y0 = map.GetLowerBound(1); y0 <= map.GetUpperBound(1); y0++)
				{
					if (map[x, y0] != 0)
					{
						stencilMap[index] = tempMap[x, y0] != 0;
						index++;
					}
				}
			}
		}

		protected void UpdateStencilMapSummary()
		{
			int i;
			for (i = stencilMap.GetLowerBound(0); i <= stencilMap.GetUpperBound(0); i++)
			{
				stencilMap[i] = false;
			}

			int index = 0;
			byte[,] map = line.Map;
			int[,] tempMap = new int[5, 3];

			for (i = lines.Count - 1; i >= line.Line - 1; i--)
			{
				lines[i].ToSlotMap(ref tempMap, false);
			}

			for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
			{
				for (int y0 = map.GetLowerBound(1); y0 <= map.GetUpperBound(1); y0++)
				{
					if (map[x, y0] != 0)
					{
						stencilMap[index] = tempMap[x, y0] != 0;
						index++;
					}
				}
			}
		}

		// Draw stencil pattern
		protected void DrawLine(SpriteBatch batch)
		{
			// Mask pass: the quads are fully transparent, so nothing shows on screen, but each one
			// writes the reference value 1 into the stencil buffer.
			batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, winlines.stencilMask, null);
			try
			{
				for (int i = stencilMap.GetLowerBound(0); i <= stencilMap.GetUpperBound(0); i++)
				{
					if (stencilMap[i])
					{
						Rectangle r = new Rectangle(borderRect[i].X, borderRect[i].Y, 148, 128);
						batch.Draw(winlines.textureLight, r, new Color(0, 0, 0, 0));
					}
				}
			}
			finally
			{
				batch.End();
			}

			// The frame is drawn only where the stencil is not 1, so the cells marked in the first
			// pass are cut out of it.
			batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, winlines.stencilTexture, null);
			try
			{
				for (int i = stencilMap.GetLowerBound(0); i <= stencilMap.GetUpperBound(0); i++)
				{
					if (stencilMap[i])
					{
						Color color = line.Scatter ? new Color(255, 43, 113) : Color.LimeGreen;
						Vector2 pos = new Vector2(borderRect[i].X - 14, borderRect[i].Y - 14);
						// Scaling by transitionPosition fades the frame in step with the widget's
						// transition.
						batch.Draw(winlines.textureLine, pos, color * transitionPosition);
					}
				}
			}
			finally
			{
				batch.End();
			}
		}

		public void PreProcessLine(bool summary)
		{
			if (summary)
				UpdateStencilMapSummary();
			else
				UpdateStencilMap();
		}
	}
}
