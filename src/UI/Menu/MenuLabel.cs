/*
 * Draws a multi-line menu label. The text is split into lines only when it changes, and the font
 * is loaded with the content. Each non-empty line is drawn centred, stepping down by LineSpacing
 * per line.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;

namespace VALLALIN.UI.Menu
{
	class MenuLabel : Widget2
	{
		public MenuLabel (IWidgetManager manager, IWidget parent) : base (manager, parent)
		{
		}

		SpriteFont font;
		string[] lines;
		string text;
		public string Text
		{
			get { return text; }
			set
			{ 
				if (text != value)
				{
					text = value;
					lines = text.Split ('\n');
				}
			}
		}

		public int LineSpacing;

		protected override void DoLoadContent (ContentManager content) 
		{
			font = content.Load<SpriteFont>("Fonts/FontMenu");	
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color) 
		{
			if (Text != "")
			{
				SpriteBatchExtension.Begin (spriteBatch);
	          	try
	          	{
					font.Spacing = 0;
					// lines stays null until Text is first assigned, so an unset label draws
					// nothing.
					if (lines != null)
					{
						Vector2 p = Position;
						foreach (string s in lines)
						{
							if (s != "")
							{
								TextHelper.DrawTextEx(spriteBatch, font, s, p, TextAlignment.taCenter, Scale, color);
							}
							// Blank lines still advance, so "A\n\nB" puts B two LineSpacing steps
							// below A.
							p.Y += LineSpacing;
						}
					}
	          	}
	      		finally
	          	{
	                // Ends the batch even if drawing throws.
	                spriteBatch.End();
	        	}
			}
		}
	}
}
