/*
 * Kinds of feature dialog (start, retrigger, end) and the elements and types it shows: light, more
 * free spins, win and end.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace VALLALIN.Objects
{ 
    public enum DialogBoxType { FeatureStart, FeatureRetrigger, FeatureEnd }
    public enum FeatureDlgElement { Light, MoreFreeSpins, Win, End }
    public enum FeatureDlgType { MoreFreeSpins, Win, End }
}
