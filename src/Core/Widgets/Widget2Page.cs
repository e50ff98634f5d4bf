/*
 * Adds no members beyond a constructor, so all behaviour comes from the Widget2 base class.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Widgets
{
    public class Widget2Page : Widget2
    {
        public Widget2Page(IWidgetManager manager, IWidget parent) : base(manager, parent) { }

    }
}
