/*
 * One animation per slot symbol; None is -1 and the rest follow SlotSymbol's order from 0, so each
 * number matches the same-named SlotSymbol.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.UI;
using VALLALIN.Logic;

namespace VALLALIN.Objects
{
    public enum SlotAnimationType { None = -1, Bonus, Cap, Diamond, Crown, Shield, Ace, King, Queen, Jack, Ten, Nine, Tower1, Tower2, Tower3, Mystery }
    
}
