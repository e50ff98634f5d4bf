/*
 * Runs the win presentation for a spin. It holds one hidden WinLine for each pay line.
 * PlayAnimation collects the won lines into drawList and starts the win sound and the
 * timerFinished countdown. Update then shows one line at a time each time timerName fires, and
 * after the last line it switches to loop mode and raises OnAnimationStartLoop. When timerFinished
 * fires, Update raises OnAnimationFinished. BeginLoading must run before Update or Draw do
 * anything, because the static isLoading flag blocks both and the textures and stencil states come
 * from loading.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Timer;
using VALLALIN.Core.Widgets;
using VALLALIN.Logic;
using VALLALIN.Objects;

namespace VALLALIN.Reels
{
	public class WinLines : Widget
	{
		private const string timerName = "winline_duration";
		private const string timerFinished = "winline_finished";

		private List<WinLine> items;
		private List<WinLine> drawList;
		private Slotmachine slotmachine;
		private List<PayLine> winLines;
		private PayLines payLines;

		/// <summary>
		/// Position in drawList of the line being shown; -1 means none, before the first step or
		/// after a pass ends.
		/// </summary>
		private int lineIndex;
		private bool active;
		private bool loop;
		private bool noLooping;
		/// <summary>
		/// Copied into every WinLineEventArgs; set by DoAnimationFinished and cleared by
		/// PlayAnimation.
		/// </summary>
		private bool finished;

		private static bool isLoading;

		internal DepthStencilState stencilMask;
		internal DepthStencilState stencilTexture;
		internal Texture2D textureLight;
		internal Texture2D textureLine;
		internal SymbolMovieAnimation borderAnimation;
		private WinSound winSound;

		protected ITimerController Timers
		{
			get { return manager.Timer; }
		}

		public bool Feature { get; set; }

		/// <summary>
		/// Show stores one entry per item in this array, one per pay line.
		/// </summary>
		bool[] saveValues;
		public static bool IsLoading { get { return isLoading; } }

		public WinLines(IWidgetManager manager, IWidget parent, PayLines payLines)
			: base(manager, parent)
		{
			items = new List<WinLine>();
			drawList = new List<WinLine>();
			borderAnimation = new SymbolMovieAnimation("animation_winborder", 15, 15);
			winSound = new WinSound(manager);

			this.payLines = payLines;
			// Sized once from payLines.Count, which matches items because InitWinLines builds one
			// WinLine per pay line.
			saveValues = new bool[payLines.Count];

			// The parent is cast directly, so it has to be a Slotmachine.
			slotmachine = (Slotmachine)parent;

			Timers.AddTimer(timerName, TimeSpan.FromSeconds(1));
			Timers.AddTimer(timerFinished, TimeSpan.Zero);

			InitWinLines(payLines, slotmachine.SlotLines);
		}

		public void BeginLoading()
		{
			manager.InGameLoading = true;
			isLoading = true;
			ThreadLoadingContent();
		}

		protected void ThreadLoadingContent()
		{
			ContentManager content = manager.ContentByName("winanimation");
			
			textureLine = content.Load<Texture2D>("Textures/WinLines/winborderback"); 
			borderAnimation.LoadContent(content); 
			textureLight = content.Load<Texture2D>("Textures/blank");

			InitRenderStateObjects();

			// Must be set before winSound.LoadContent, because it decides whether the big-win
			// music is loaded.
			winSound.BigWin = payLines.WinType != -1;
			winSound.LoadContent(content);

			isLoading = false;
			manager.InGameLoading = false;
		}

		public override void Update(GameTime gameTime)
		{
			if (isLoading) return;

			winSound.Update(gameTime);

			foreach (var item in items)
			{
				item.Update(gameTime);
			}

			borderAnimation.Update(gameTime);

			if (active)
			{
				if (Timers.CheckTimerState(timerFinished))
				{
					if (slotmachine.Feature)
					{
						manager.SoundManager.ResumeMusicLoop();
					}
					DoAnimationFinished();
				}
				if (Timers.CheckTimer(timerName))
				{
					// With two or more scatters the cycle stops after the first pass and leaves
					// the last line on screen.
					if (loop && noLooping) return;

					lineIndex++;
					// In loop mode, going past the end wraps to -1, so the block below is skipped
					// and the next tick starts again at 0.
					if (loop && lineIndex >= drawList.Count)
					{
						lineIndex = -1;
					}

					// End of the first pass. For example, with 3 won lines the ticks show indices
					// 0, 1 and 2, and the fourth tick lands here and switches to loop mode.
					if (lineIndex >= drawList.Count)
					{
						lineIndex--;
						lineIndex = -1;
						loop = true;
						if (winLines.Count > 1)
							DoAnimationStartLoop();
					}
					if (active && lineIndex >= 0)
					{
						// Once looping, a single won line is not shown again; it stays visible as
						// it is.
						if (drawList.Count > 1 || !loop)
						{
							UpdateAnimation(lineIndex);
						}
					}
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (isLoading) return;

			foreach (var item in items)
			{
				if (item.Visible)
					item.Draw(spriteBatch);
			}
		}

		public override void UnLoadContent()
		{
			textureLine = null;
			textureLight = null;
			borderAnimation.ReleaseContent();
			ReleaseRenderStateObjects();
			winSound.UnloadContent();
		}

		protected void InitWinLines(PayLines payLines, List<SlotLine> slotLines)
		{
			for (int i = 0; i < payLines.Count; i++)
			{
				WinLine item = new WinLine(manager, this, this, payLines[i], payLines, slotLines);
				item.Visible = false;
				items.Add(item);
			}
		}

		// starts winline animation
		public void PlayAnimation()
		{
			// A running cycle is never restarted; StopAnimation has to clear active first.
			if (active) return;

			winLines = payLines.GetWinLines();
			drawList.Clear();
			for (int i = 0; i < payLines.Count; i++)
			{
				if (payLines[i].LineWon)
				{
					items[i].PreProcessLine(false);
					drawList.Add(items[i]);
				}
			}

			lineIndex = -1;
			active = true;
			loop = false;
			this.Visible = true;
			// Two or more scatters mean one pass only and no win sound below.
			noLooping = payLines.ScatterCount >= 2;
			finished = false;

			// check the show alertbox
			if (payLines.WinAlert)
			{
				slotmachine.SwitchLightByMap();
			}

			if (slotmachine.Feature && payLines.WinType != -1)
			{
				manager.SoundManager.PauseMusicLoop();
			}

			borderAnimation.Enabled = true;
			TimeSpan delay = TimeSpan.FromMilliseconds(WinLineHelper.GetWinAnimationTotalLength(payLines));

			if (payLines.ScatterCount < 2)
			{
				winSound.PlaySound(delay);
			}
			
			// setting the time interval to switch to new features
			manager.Timer.StartTimer(timerFinished, delay + TimeSpan.FromMilliseconds(400));
		}

		// forcing stop winline animaton
		public void StopAnimation()
		{
			active = false;
			manager.Timer.StopTimer(timerName);
			for (int i = 0; i < drawList.Count; i++)
			{
				// Lines in the TransitionOff state keep their visibility, so their own transition
				// can end.
				if (drawList[i].Visible && drawList[i].State != WidgetState.TransitionOff)
					drawList[i].Visible = false;
			}
			drawList.Clear();
			borderAnimation.Enabled = false;
		}

		public event EventHandler<WinLineEventArgs> OnWinLineAnimation;
		public event EventHandler OnAnimationFinished;
		public event EventHandler OnAnimationStartLoop;

		// setting WinLines to pause in case of drawing an Info widget 
		public void Show(bool value)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (!value)
				{
					// Hiding stores each item's visibility, so showing again brings back only the
					// items that were visible.
					saveValues[i] = items[i].Visible;
					items[i].Visible = false;
				}
				else
				{
					if (saveValues[i])
						items[i].Visible = true;
				}
			}
			// While hidden, active is false, so the timers are not processed and the cycle pauses.
			// Showing again resumes only a running cycle: drawList is empty outside one.
			active = value && drawList.Count > 0;
		}

		protected void UpdateAnimation(int index)
		{
			int i;
			for (i = 0; i < drawList.Count; i++)
			{
				if (i != lineIndex && drawList[i].Visible)
				{
					drawList[i].Visible = false;
				}
				// Every shown line rebuilds its stencil map from its own slots, not from the
				// summary form.
				drawList[i].PreProcessLine(false);
			}

			WinLine item = drawList[index];

			item.Visible = true;
			// The event gets the winLines entry at the same index as the drawList item.
			DoOnWinLineAnimation(winLines[index]);
			if (!loop)
			{
				if (item.PayLine.Scatter)
				{
					manager.SoundManager.PlayMusic("scatterwin", false);
				}
				// With only one win line the end-of-pass branch in Update never raises the loop
				// event, so it is raised here on the first show instead.
				if (winLines.Count == 1)
				{
					DoAnimationStartLoop();
				}
			}
			// Each line after the first stays up for 800 ms, while the first step waits for the 1
			// s set in the constructor.
			Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(800));
		}

		protected void DoOnWinLineAnimation(PayLine payLine)
		{
			if (OnWinLineAnimation != null)
				OnWinLineAnimation(this, new WinLineEventArgs(payLine, loop, finished));
		}

		protected void DoAnimationFinished()
		{
			finished = true;
			if (OnAnimationFinished != null)
				OnAnimationFinished(this, EventArgs.Empty);
		}

		protected void DoAnimationStartLoop()
		{
			if (OnAnimationStartLoop != null)
				OnAnimationStartLoop(this, EventArgs.Empty);
		}

		protected void InitRenderStateObjects()
		{
			stencilMask = new DepthStencilState();
			stencilMask.StencilEnable = true;
			// Always passes and replaces, so every drawn pixel writes 1.
			stencilMask.StencilFunction = CompareFunction.Always;
			stencilMask.StencilPass = StencilOperation.Replace;
			stencilMask.ReferenceStencil = 1;

			stencilTexture = new DepthStencilState();
			stencilTexture.StencilEnable = true;
			stencilTexture.StencilPass = StencilOperation.Keep;
			stencilTexture.StencilFunction = CompareFunction.NotEqual;
			stencilTexture.ReferenceStencil = 1;
		}

		protected void ReleaseRenderStateObjects()
		{
			// Null-safe, so unloading also works before anything has been loaded.
			if (stencilMask != null && !stencilMask.IsDisposed)
				stencilMask.Dispose();
			stencilMask = null;

			if (stencilTexture != null && !stencilTexture.IsDisposed)
				stencilTexture.Dispose();
			stencilTexture = null;
		}
	}
}
