/*
 * Axis of a slide, vertical or horizontal; Widget2SlideDirection holds the same two choices as a
 * separate type, in the opposite order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.UI2;
using VALLALIN.Core.Logic;

namespace VALLALIN.Core.Widgets
{
    public enum SlideDirection { SlideVertical, SlideHorizontal }    
}
