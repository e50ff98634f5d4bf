/*
 * Left, centre and right text placement for VALLALIN.Core.UI2; distinct from the VALLALIN.Core.UI
 * enum, so converting between them needs a cast.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.UI2
{
    public enum TextAlignment { taLeft, taCenter, taRight }    
}
