/*
 * Left, centre and right text placement for VALLALIN.Core.UI; a separate type from the same-named
 * enum in VALLALIN.Core.UI2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Logic;

namespace VALLALIN.Core.UI
{
    public enum TextAlignment { taLeft, taCenter, taRight }    
}
