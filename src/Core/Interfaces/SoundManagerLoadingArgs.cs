/*
 * Event data carrying a sound manager and a direct-loading flag.
 */
using System;
using Microsoft.Xna.Framework.Audio;

namespace VALLALIN.Core.Interfaces
{
    public class SoundManagerLoadingArgs : EventArgs
    {
        public ISoundManager SoundManager;
        public bool LoadDirect;
    }
}
