/*
 * An object that supplies a transform Matrix and reports whether it is 3D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using VALLALIN.Core.Interfaces;

namespace VALLALIN.Objects
{    
    public interface IMatrixObject
    {
        Matrix Matrix { get; }
        bool Is3D { get; }
    }
}
