/*
 * Public four-stage widget lifecycle: transitioning on, active, transitioning off and hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Widgets
{
    public enum WidgetState { TransitionOn, Active, TransitionOff, Hidden }    
}
