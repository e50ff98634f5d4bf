/*
 * Plays the win music for a given length and ends it with the closing track about 300 ms before
 * that length is up. Update must be called every frame so the timer can swap the looping track for
 * the closing one. BigWin has to stay the same from LoadContent through UnloadContent, because it
 * controls whether the big-win music is loaded and removed.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Timer;

namespace VALLALIN.Reels
{
	public class WinSound
	{
		private IWidgetManager manager;
		private bool enabled;
		private bool needStop;
		private SimpleTimer timer = new SimpleTimer();

		public bool BigWin;


		public WinSound(IWidgetManager manager)
		{
			this.manager = manager;
		}

		public void PlaySound(TimeSpan duration)
		{
			// Only waits longer than 300 ms get the looping track. For example, 2000 ms loops
			// winloop and switches after 1700 ms, while 200 ms plays winloopend straight away.
			needStop = duration.TotalMilliseconds > 300;
			timer.Start(duration - TimeSpan.FromMilliseconds(300));
			enabled = true;
			if (BigWin)
			{
				manager.SoundManager.PlaySound("winalert", false);
				manager.SoundManager.PlayMusic("bigwin", false);
			}
			if (needStop)
			{
				manager.SoundManager.PlayMusic("winloop", true);
			}
			else
			{
				manager.SoundManager.PlayMusic("winloopend", false);
			}
		}

		public void LoadContent(ContentManager content)
		{
			if (BigWin)
			{
				manager.SoundManager.LoadMusic(content, "winsounds/bigwin");
			}
			manager.SoundManager.LoadMusic(content, "winsounds/winloop");
			manager.SoundManager.LoadMusic(content, "winsounds/winloopend");
			manager.SoundManager.LoadMusic(content, "musicloopwait");
		}
		
		public void UnloadContent()
		{
			if (BigWin)
			{
				manager.SoundManager.RemoveMusic("bigwin");
			}
			manager.SoundManager.RemoveMusic("winloop");
			manager.SoundManager.RemoveMusic("winloopend");
			manager.SoundManager.RemoveMusic("musicloopwait");
		}

		public void Update(GameTime gameTime)
		{
			if (enabled)
			{
				timer.Update(gameTime);
				// Once the timer stops, looped playback is swapped for the closing track; in both
				// cases the sound then goes idle until the next PlaySound.
				if (!timer.Enabled)
				{
					if (needStop)
					{
						manager.SoundManager.StopMusic("winloop");
						manager.SoundManager.PlayMusic("winloopend", false);
					}
					enabled = false;
				}
			}
		}
	}
}
