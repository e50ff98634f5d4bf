/*
 * Exposes a blink toggle: whether blinking is enabled, its current on/off State, and a float
 * StatePosition.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace VALLALIN.Core.Interfaces
{
    public interface IBlinkState
    {
        bool Enabled { get; set; }
        bool State { get; }
        float StatePosition { get; }        
    }
}
