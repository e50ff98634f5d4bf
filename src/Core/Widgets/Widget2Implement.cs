/*
 * Slide axis and four-stage lifecycle for the Widget2 kind; Widget2State is internal, while the
 * matching WidgetState is public.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.UI2;

namespace VALLALIN.Core.Widgets
{
    public enum Widget2SlideDirection { Horizontal, Vertical }
    enum Widget2State { TransitionOn, Active, TransitionOff, Hidden }
    
}
