/*
 * Icon choices for a message box: alert, error, none or warning.
 */
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { Alert, Error, None, Warning }
}
