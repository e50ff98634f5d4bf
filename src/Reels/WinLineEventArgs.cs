/*
 * Carries the pay line now being shown, together with the owner's loop and finished flags at the
 * moment the event is raised.
 */
using System;
using Microsoft.Xna.Framework;

using VALLALIN.Logic;

namespace VALLALIN.Reels
{
	public class WinLineEventArgs : EventArgs
	{
		private PayLine payLine;
		private bool loop;

		private bool finished;


		public WinLineEventArgs(PayLine payLine, bool loop, bool finished)
		{
			this.payLine = payLine;
			this.loop = loop;
			this.finished = finished;
		}

		public PayLine Line { get { return payLine; } }
		public bool Loop { get { return loop; } }
		public bool Finished { get { return finished; } }
	}
}
