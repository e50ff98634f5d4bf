/*
 * Carries a dialog box's type and a settable close flag through events.
 */
using VALLALIN.Core.Widgets;
using System;

namespace VALLALIN.Objects
{
    public class DialogBoxEventArgs : EventArgs
    {
        public DialogBoxType DialogType { get; set; }
        public bool CanClose { get; set; }
    }
}
