/*
 * Builds the bottom bar of a slot game: a background strip with nine image buttons and labels for
 * stored points, win, bet and free games. Each button sits in an array at the index of its
 * SlotGameBarButton value, so the game drives buttons by enum, and every click comes back through
 * OnButtonClick with that enum. The point properties refresh their labels only on change, while
 * the Add methods and GewinnBuchen change the totals and let the labels animate. FreeGames swaps
 * the bet controls for the free-game counter.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.UI;
using VALLALIN.Core.UI2;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Localization;

namespace VALLALIN.UI {

	/// <summary>
	/// Carries the enum value of the clicked button, which doButtonClick takes from the button's
	/// array index.
	/// </summary>
	public class SlotGameBarEventArgs : EventArgs {
		public SlotGameBarButton Button;
	}

	public class SlotGameBar : Widget2 {
		private Texture2D textureBackground;
		private Texture2D textureFreeGames;
		/// <summary>
		/// Indexed by SlotGameBarButton value; CreateControls stores each button at its enum index.
		/// </summary>
		private UISlotGameBarButton[] buttons = new UISlotGameBarButton[(int)SlotGameBarButton.MoreInfo+1];
		
		private UISlotGameBarButton btnStart;
		private UISlotGameBarButton btnPaytable;
		private UISlotGameBarButton btnGamble;
		private UISlotGameBarButton btnCollect;
		private UISlotGameBarButton btnBetInc;
		private UISlotGameBarButton btnBetDec;
		private UISlotGameBarButton btnAutostart;
		private UISlotGameBarButton btnStop;
		private UISlotGameBarButton btnMoreInfo;

		private SpriteFontText textPunktegewinn;
		private SpriteFontText textPunktespeicher; 
		private SpriteFontText textEinsatz;
		private SpriteFontText textFreeGames;
		
		private int punkteSpeicher;
		private int punkteGewinn;
		private int einsatz;
		private bool freegames;
		
		/// <summary>
		/// The setters write the label text only when the value changes and without animation; the
		/// Add methods animate instead.
		/// </summary>
		public int Punktespeicher {
			get { return punkteSpeicher; }
			set {
				if (punkteSpeicher != value) {
					punkteSpeicher = value;
					textPunktespeicher.Text = punkteSpeicher.ToString();
				}
			}
		}

		public int Punktegewinn {
			get { return punkteGewinn; }
			set {
				if (punkteGewinn != value) {
					punkteGewinn = value;
					if (punkteGewinn == 0) {
						textPunktegewinn.Text = "0";
					} else {
						textPunktegewinn.Text = value.ToString();
					}
				}
			}
		}

		public int Einsatz {
			get { return einsatz; }
			set {
				if (einsatz != value) {
					einsatz = value;
					textEinsatz.Text = einsatz.ToString();
				}
			}
		}

		/// <summary>
		/// True while either point label is still counting toward its value, for example after
		/// GewinnBuchen.
		/// </summary>
		public bool InAnimation {
			get { return (textPunktegewinn.InAnimation || textPunktespeicher.InAnimation); }
		}

		public bool Enabled { get; set; }

		/// <summary>
		/// Switching modes hides both bet buttons and the bet label and shows the free-game label,
		/// or the reverse; DoDraw's overlay follows the same flag.
		/// </summary>
		public bool FreeGames {
			get { return freegames; }
			set {
				if (freegames != value) {
					freegames = value;
					btnBetDec.Visible = !freegames;
					btnBetInc.Visible = !freegames;
					textEinsatz.Visible = !freegames;
					textFreeGames.Visible = freegames;
				}
			}
		}

		public SlotGameBar(IWidgetManager manager, IWidget parent) : base(manager, parent) {
			CreateControls();
			this.ContentName = "default";
			Enabled = true;
		}

		/// <summary>
		/// While Enabled is false, the base input handling is skipped for the frame.
		/// </summary>
		public override void HandleInput(TouchCollection touchState, System.Collections.Generic.List<GestureSample> gestures) {
			if (Enabled) {
				base.HandleInput(touchState, gestures);
			}
		}

		public void SwitchButton(SlotGameBarButton button, bool value) {
			buttons[(int)button].Visible = value;
		}
		
		/// <summary>
		/// Makes exactly the listed buttons visible; every other button is hidden, disabled and
		/// un-highlighted, while listed ones keep their enabled state. In free-game mode the bet
		/// buttons are left untouched so they stay hidden. The parameter shadows the field, hence
		/// this.buttons.
		/// </summary>
		public void SwitchButton(SlotGameBarButton[] buttons) {
			for (int i = this.buttons.GetLowerBound(0); i <= this.buttons.GetUpperBound(0); i++) {
				if ((FreeGames)&&((i == (int)(SlotGameBarButton.BetInc))||(i == (int)SlotGameBarButton.BetDec))) {
					continue;
				}								
				if (!buttons.Contains((SlotGameBarButton)i)) {
					this.buttons[i].Highlighted = false;
					this.buttons[i].Visible = false;
					this.buttons[i].Enabled = false;
				} else {
					this.buttons[i].Visible = true;
				}
			}
		}

		public void EnableButton(SlotGameBarButton button, bool value) {
			buttons[(int)button].Enabled = value;
		}

		public bool ButtonIsEnabled(SlotGameBarButton button) {
			return buttons[(int)button].Enabled;
		}
		
		public void BlinkButton(SlotGameBarButton button, bool value) {
			buttons[(int)button].Blink = value;
		}

		/// <summary>
		/// Ignored for buttons without AllowDown, which in CreateControls are all but Paytable,
		/// Autostart and Stop.
		/// </summary>
		public void DownButton(SlotGameBarButton button, bool value) {
			if (buttons[(int)button].AllowDown) {
				buttons[(int)button].Down = value;
			}					
		}

		public bool ButtonIsDown(SlotGameBarButton button) {
			return buttons[(int)button].Down;
		}
		
		/// <summary>
		/// The total changes at once, while the label only animates by addValue over time.
		/// </summary>
		public void AddPunktegewinn(int addValue, TimeSpan time) {
			punkteGewinn += addValue;
			textPunktegewinn.AnimateValue(addValue, time);
		}

		public void AddPunktespeicher(int addValue, TimeSpan time) {
			punkteSpeicher += addValue;
			textPunktespeicher.AnimateValue(addValue, time);
		}
		
		/// <summary>
		/// Moves the win into the stored points. Example: with 100 stored and 20 won,
		/// AddPunktespeicher raises the store to 120 and animates +20, then AddPunktegewinn with
		/// -20 brings the win to 0 and animates it down over the same time.
		/// </summary>
		public void GewinnBuchen(TimeSpan time) {
			AddPunktespeicher(Punktegewinn, time);
			AddPunktegewinn(-Punktegewinn, time);
			punkteSpeicher += punkteGewinn;
			punkteGewinn = 0;
		}

		public void AbortAnimation() {
			textPunktespeicher.AbortAnimation();
			textPunktegewinn.AbortAnimation();
		}
		
		public event EventHandler<SlotGameBarEventArgs> OnButtonClick;

		protected override void DoLoadContent(ContentManager content) {
			textureBackground = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/Gamebar/Gamebar"));
			Height = textureBackground.Height;
			Width = textureBackground.Width;
			textureFreeGames = content.Load<Texture2D>("Textures/Gamebar/FreeGames");
		}

		/// <summary>
		/// Runs once the background size is known, so the bar sits flush with the bottom edge of
		/// the screen.
		/// </summary>
		protected override void AfterLoadContent() {
			TopLeft = new Vector2(0, manager.ScreenRect.Bottom-Height);
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color) {
			spriteBatch.Begin();
			try {
				spriteBatch.Draw(textureBackground, Position, color);
				if (freegames) spriteBatch.Draw(textureFreeGames, Position+new Vector2(509, 8), color);
			} finally {
				spriteBatch.End();
			}
		}

		/// <summary>
		/// The first call switches into free-game mode; the localized format gets played as first
		/// argument and total as second.
		/// </summary>
		public void UpdateFreeGames(int played, int total) {
			if (!FreeGames)
				FreeGames = true;
			textFreeGames.Text = String.Format(MultiLanguageSupport.GetLocalizedString("freegame"), played.ToString(), total.ToString());
		}

		/// <summary>
		/// Start and Collect share one position, as do Autostart and Stop, and Gamble and MoreInfo;
		/// one of each pair starts hidden so SwitchButton can swap them. The bet and free-game
		/// labels also overlap and are toggled by FreeGames.
		/// </summary>
		protected void CreateControls() {
			btnStart = new UISlotGameBarButton(manager, this);
			btnStart.Button = SlotGameBarButton.Start;
			btnStart.TopLeft = new Vector2(721, 8);
			btnStart.OnClick += button_OnClick;
			buttons[(int)btnStart.Button] = btnStart;
						
			btnPaytable = new UISlotGameBarButton(manager, this);
			btnPaytable.Button = SlotGameBarButton.Paytable;
			btnPaytable.TopLeft = new Vector2(78, 8);
			btnPaytable.AllowDown = true;
			btnPaytable.OnClick += button_OnClick;
			buttons[(int)btnPaytable.Button] = btnPaytable;
			
			btnGamble = new UISlotGameBarButton(manager, this);
			btnGamble.Button = SlotGameBarButton.Gamble;
			btnGamble.TopLeft = new Vector2(645, 8);
			btnGamble.Visible = true;
			btnGamble.Enabled = false;
			btnGamble.OnClick += button_OnClick;
			buttons[(int)btnGamble.Button] = btnGamble;

			btnCollect = new UISlotGameBarButton(manager, this);
			btnCollect.Button = SlotGameBarButton.Collect;
			btnCollect.TopLeft = new Vector2(721, 8);
			btnCollect.Visible = false;
			btnCollect.OnClick += button_OnClick;
			buttons[(int)btnCollect.Button] = btnCollect;

			btnBetInc = new UISlotGameBarButton(manager, this);
			btnBetInc.Button = SlotGameBarButton.BetInc;
			btnBetInc.TopLeft = new Vector2(508, 8);
			btnBetInc.OnClick += button_OnClick;
			buttons[(int)btnBetInc.Button] = btnBetInc;
			
			btnBetDec = new UISlotGameBarButton(manager, this);
			btnBetDec.Button = SlotGameBarButton.BetDec;
			btnBetDec.TopLeft = new Vector2(600, 8);
			btnBetDec.OnClick += button_OnClick;
			buttons[(int)btnBetDec.Button] = btnBetDec;

			btnAutostart = new UISlotGameBarButton(manager, this);
			btnAutostart.Button = SlotGameBarButton.Autostart;
			btnAutostart.TopLeft = new Vector2(1, 8);
			btnAutostart.AllowDown = true;
			btnAutostart.OnClick += button_OnClick;
			buttons[(int)btnAutostart.Button] = btnAutostart;

			btnStop = new UISlotGameBarButton(manager, this);
			btnStop.Button = SlotGameBarButton.Stop;
			btnStop.TopLeft = new Vector2(1, 8);
			btnStop.Visible = false;
			btnStop.AllowDown = true;
			btnStop.OnClick += button_OnClick;
			buttons[(int)btnStop.Button] = btnStop;

			btnMoreInfo = new UISlotGameBarButton(manager, this);
			btnMoreInfo.Button = SlotGameBarButton.MoreInfo;
			btnMoreInfo.TopLeft = btnGamble.TopLeft;
			btnMoreInfo.Visible = false;
			btnMoreInfo.Enabled = false;
			btnMoreInfo.OnClick += button_OnClick;
			buttons[(int)btnMoreInfo.Button] = btnMoreInfo;

			textPunktespeicher = new SpriteFontText(manager, this, "Textures/Gamebar/FontScoreSmall");
			textPunktespeicher.Alignment = VALLALIN.Core.UI2.TextAlignment.taCenter;
			textPunktespeicher.Spacing = -2;
			textPunktespeicher.TopLeft = new Vector2(222, 35);
			textPunktespeicher.TextColor = new Color(255, 201, 16);
			textPunktespeicher.FormatNumber = true;
			
			textEinsatz = new SpriteFontText(manager, this, "Textures/Gamebar/FontScoreSmall");
			textEinsatz.Spacing = -2;
			textEinsatz.Alignment = VALLALIN.Core.UI2.TextAlignment.taCenter;
			textEinsatz.TopLeft = new Vector2(577, 35);
			textEinsatz.TextColor = new Color(255, 201, 16);
			
			textPunktegewinn = new SpriteFontText(manager, this, "Textures/Gamebar/FontScore");
			textPunktegewinn.TopLeft = new Vector2(400, 28);
			textPunktegewinn.Alignment = VALLALIN.Core.UI2.TextAlignment.taCenter;
			textPunktegewinn.Spacing -= 10;
			textPunktegewinn.TextColor = Color.White;
			textPunktegewinn.Text = "0";

			textFreeGames = new SpriteFontText(manager, this, "Textures/Gamebar/FontScoreSmall");
			textFreeGames.Spacing = -2;
			textFreeGames.Alignment = VALLALIN.Core.UI2.TextAlignment.taCenter;
			textFreeGames.TopLeft = new Vector2(577, 35);
			textFreeGames.TextColor = new Color(255, 201, 16);
			textFreeGames.Visible = false;
		}

		protected void button_OnClick(object sender, EventArgs e) {
			doButtonClick(sender);
		}

		/// <summary>
		/// Nothing is raised without subscribers or when the sender is not in the array; the sender
		/// passed on is the button and the args carry its enum value.
		/// </summary>
		protected void doButtonClick(object sender) {
			if (OnButtonClick != null) {
				for (int i = buttons.GetLowerBound(0); i <= buttons.GetUpperBound(0); i++) {
					if (buttons[i] == sender) {
						SlotGameBarEventArgs args = new SlotGameBarEventArgs();
						args.Button = (SlotGameBarButton)i;
						OnButtonClick(buttons[i], args);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Image button whose texture holds four equal frames stacked vertically: normal, disabled,
	/// pressed, and down or highlighted. A shared caption texture supplies its label by enum row.
	/// It tracks taps itself and raises OnClick once per tap.
	/// </summary>
	public class UISlotGameBarButton : Widget2 {
		#region Felder, Konstanten etc
		/// <summary>
		/// Indexed by the Button enum value, so this order must match the enum; it picks each
		/// button's frame texture.
		/// </summary>
		private static string[] textureNames = new string[] {"btnGreen", "btnBlue", "btnOrange", "btnGreen", "btnPlusMinus", "btnPlusMinus", "btnGreen", "btnGreen", "btnBlue"};
		private Rectangle[] srcRects = new Rectangle[4];
		/// <summary>
		/// Frames per button texture; DoLoadContent divides the texture height by it.
		/// </summary>
		private int textureCount = 4;
		private bool isPressed;
		private bool isKeyDown;
		private bool enabled = true;
		private Texture2D texture;
		private bool blink;
		private Texture2D textureCaptions;
		#endregion

		public UISlotGameBarButton(IWidgetManager manager, IWidget parent) : base(manager, parent) {}
		
		#region Properties 
		public SlotGameBarButton Button;

		public Rectangle Bounds { get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); } }
		
		/// <summary>
		/// Button aktiv
		/// </summary>
		public bool Enabled {
			get { return enabled; }
			// Disabling also drops the pressed look and stops blinking.
			set {
				if (enabled != value) {
					enabled = value;
					if (!enabled) {
						isPressed = false;
						Blink = false;
					}
				}
			}		 
		}

		/// <summary>
		/// Button besitzt Up/Down State
		/// </summary>
		public bool AllowDown { get; set; }

		/// <summary>
		/// Button ist Down
		/// </summary>
		public bool Down { get; set; }
		
		/// <summary>
		/// Button wird hervorgehoben angezeigt
		/// </summary>
		public bool Highlighted { get; set; }
		
		/// <summary>
		/// Button blinkt
		/// </summary>
		public bool Blink {
			get { return blink; }
			// The blink state lives on the manager and is read by every button using it, so
			// clearing Blink on one button clears the state all blinking buttons check in DoDraw.
			// Setting true re-enables that state even when this button already blinks.
			set {
				if ((blink != value)||((value)&&(manager.BlinkState.Enabled != value))) {
					blink = value;
					manager.BlinkState.Enabled = blink;
				}
			}
		}
		#endregion

		#region Events
		public new event EventHandler OnClick;

		protected void DoClick() {
			// Down toggles on every click, even without AllowDown; SrcRect shows it only when
			// AllowDown is set.
			Down = !Down;
			if (OnClick != null) {
				OnClick(this, EventArgs.Empty);
			}
		}
		#endregion

		protected bool IntersectWith(Vector2 position) {
			// The hit test uses a 2 by 2 box around the point, so a touch on the exact edge still
			// counts.
			Rectangle r = new Rectangle((int)position.X-1, (int)position.Y-1, 2, 2);
			return Bounds.Intersects(r);
		}

		/// <summary>
		/// Example: a texture 240 pixels high gives Height 60 and frames at y 0, 60, 120 and 180.
		/// </summary>
		protected void InitRects() {
			int top = 0;
			for (int i=srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++) {
				srcRects[i] = new Rectangle(0, top, Width, Height);
				top += Height;
			}
		}
		
		/// <summary>
		/// Pressed wins over down or highlighted, which share frame 3; a disabled button always
		/// shows frame 1.
		/// </summary>
		protected Rectangle SrcRect {
			get {
				if (enabled) {
					if (isPressed) {
						return srcRects[2];
					} else if ((AllowDown)&&(Down)) {
						return srcRects[3];
					} else if (Highlighted) {
						return srcRects[3];
					} else {
						return srcRects[0];
					}
				} else {
					return srcRects[1];
				}
			}
		}
		
		/// <summary>
		/// Captions are rows 61 pixels high ordered by enum value; Button value 2 reads from y 122.
		/// </summary>
		protected Rectangle SrcRectCaption { get { return new Rectangle(0, ((int)Button)*61, textureCaptions.Width, 61); }}

		protected Color FadeColor(Color color) {
			if (Transition != null) {
				return color*Transition.TransitionPosition;
			}
			else if ((InTransition)&&(Parent != null)) {
				return color*((float)Parent.Color.A/255f);
			} else {
				return color;
			}
		}
				
		protected override void DoLoadContent(ContentManager content) {
			textureCaptions = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/Gamebar/buttonCaptions"));
			texture = content.Load<Texture2D>("Textures/Gamebar/"+textureNames[(int)Button]);
			Width = texture.Width;
			Height = texture.Height / textureCount;
			InitRects();
		}
		
		protected override void DoHandleInput(TouchCollection touchState, System.Collections.Generic.List<GestureSample> gestures) {
			if ((Enabled)&&(texture != null)) {
				bool doClick = false;
				Vector2 touchPoint = Vector2.Zero;

				// Only the first pressed or released touch is examined; a press outside the button
				// clears the pressed look.
				foreach (TouchLocation tl in touchState) {
					if (tl.State == TouchLocationState.Pressed) {
						if (IntersectWith(tl.Position.Transform())) {
							isPressed = true;
						} else {
							isPressed = false;
						}
						break;
					}
					if (tl.State == TouchLocationState.Released) {
						isPressed = false;
						break;
					}
				}
				
				// Only the first gesture counts, and only if it is a tap.
				if (gestures.Count > 0) {					
					GestureSample gesture = gestures[0];
					if (gesture.GestureType == GestureType.Tap) {
						doClick = true;
						touchPoint = gestures[0].Position.Transform();
					}
				}
				
				// isKeyDown blocks another click until a frame without a tap, so one tap cannot
				// fire twice across frames.
				if (doClick) {
					if ((!isKeyDown)&&(IntersectWith(touchPoint))) {
						DoClick();
						isPressed = false;
						isKeyDown = true;
						Highlighted = false;
						Blink = false;
					}
				} else {
					isKeyDown = false;
				}
			}
	    }

		protected override void DoDraw(SpriteBatch spriteBatch, Microsoft.Xna.Framework.Color color) {
			spriteBatch.Begin();
			try {
				// While blinking, frame 3 is drawn over the normal frame with the blink state's
				// position as alpha, giving a pulse.
				if ((Blink)&&(manager.BlinkState.Enabled)&&(Enabled)) {
					spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, Width, Height), srcRects[0], color);
					spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, Width, Height), srcRects[3], color*manager.BlinkState.StatePosition);
				} else {
					spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, Width, Height), SrcRect, color);
				}
				// Disabled buttons draw their caption at 80 percent of the colour.
				spriteBatch.Draw(textureCaptions, Position, SrcRectCaption, 
					(!Enabled) ? color*(float)(0.8) : color);
			} finally {
				spriteBatch.End();
			}					
		}
	}
}
