/*
 * Links the player's PlayerLogic to a SlotGameBar. Most Action methods change the logic state and
 * then call LogicChanged, which copies the balance, win and bet into the bar. The bar can be
 * assigned after construction, and LogicChanged skips the copy while it is null.
 * ActionUpdatePunkteKonto, ActionRefill, ActionAbortUpdatePunkteKonto and CollectingDone use
 * PlayerUI directly, so it must be set before they are called.
 */
using System;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Logic;
using VALLALIN.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Objects
{
    public class Player : Widget
    {
        PlayerLogic logic;

        SlotGameBar playerUI;

        bool freeGame;    

        public PlayerLogic Logic => logic;

        public bool CanPlay => logic.CanPlay;

        /// <summary>
        /// Gambling is offered only for a win strictly between 0 and GambleLimit.
        /// </summary>
        public bool CanGamble => logic.PunkteGewinn > 0 && logic.PunkteGewinn < logic.GambleLimit;

		public SlotGameBar PlayerUI
        {
            get { return playerUI; }
			// Assigning a bar pushes the current logic values to it at once.
			set { playerUI = value; LogicChanged (); }
        }


		public Player(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            logic = new PlayerLogic();
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public void ActionBetUpdate(bool increase)
        {
            if (increase)
                logic.IncBet();
            else
                logic.DecBet();

			LogicChanged ();
        }

        public void ActionUpdateFeature(bool value)
        {
            freeGame = value;

            // Turning the feature on refreshes the bar; turning it off resets free spins without
            // refreshing it.
            if (value)
				LogicChanged ();
            else
                logic.ResetFreispiele();   
        }

        public void ActionUpdateFreispiele()
        {
            // Counts down one free spin and never goes below zero.
            if (logic.Freispiele > 0)
            {
                logic.UpdateFreispiele(-1);
                LogicChanged();
                
            }
        }

        public void ActionUpdateFreispiele(int value)
        {
            logic.UpdateFreispiele(value);

            // Each call adds exactly one to the total, whatever value was added.
            logic.FreispieleTotal++;

            LogicChanged();
            
        }

        public void ActionStartGame(bool feature)
        {
            // A normal game debits the account before refreshing the bar; in a feature game the
            // bar is only refreshed.
            if (!feature)
            {
                logic.UpdatePunkteKonto(false, feature);
                LogicChanged();
            }
			else 
				LogicChanged ();

        }

        public void ActionPunkteGewinn(PayLine payLine)
        {
            logic.UpdatePunkteGewinn(payLine);
            LogicChanged();
        }

        public void ActionPunkteGewinn(int value)
        {
            logic.UpdatePunkteGewinn(value);
            LogicChanged();
        }

        /// <summary>
        /// Animates the win into the balance over 550 ms while the bar's win counts down by the
        /// same amount, then moves the win in the logic. The bet is pushed to the bar only if
        /// UpdateEinsatz reports a change. LogicChanged is not called, so the bar's balance and win
        /// are changed only by the animations.
        /// </summary>
        public void ActionUpdatePunkteKonto(bool delayed)
        {
            if (logic.PunkteGewinn > 0)
            {
                float timeDistance = 550f;

                PlayerUI.AddPunktespeicher(logic.PunkteGewinn, TimeSpan.FromMilliseconds(timeDistance));

                PlayerUI.AddPunktegewinn(-logic.PunkteGewinn, TimeSpan.FromMilliseconds(timeDistance));

                logic.UpdatePunkteKonto(true, freeGame);
            }

            if (logic.UpdateEinsatz())
            {
                PlayerUI.Einsatz = logic.Einsatz;
            }
        }

        public void UpdatePunkteKonto(int value)
        {
            logic.PunkteKonto = value;
            LogicChanged();
        }

        public void ActionCollectHalf(int punkte, int collect)
        {
            logic.UpdateCollectHalf(punkte, collect);
            LogicChanged();
        }

        public void ActionAbortUpdatePunkteKonto()
        {
            PlayerUI.AbortAnimation();
            LogicChanged();
        }

        public void ActionRefill()
        {
            logic.Refill();
            // The whole refilled balance is animated into the bar.
            PlayerUI.AddPunktespeicher(logic.PunkteKonto, TimeSpan.FromMilliseconds(550));
            LogicChanged();
        }

        public void ActionUpdateEinsatz()
        {
            if (logic.UpdateEinsatz())
            {
                LogicChanged();
            }
        }

        /// <summary>
        /// True once the bar has no collecting animation running.
        /// </summary>
        public bool CollectingDone => !PlayerUI.InAnimation;

        #region sync with account

        public void SyncWithAccount()
        {
			this.Logic.SyncWithAccount ();
			LogicChanged ();
        }

        #endregion

		/// <summary>
		/// Does nothing while no bar is attached, so Action methods that only call this are safe
		/// before PlayerUI is set.
		/// </summary>
		protected void LogicChanged()
		{
			if ( PlayerUI != null ) {
				PlayerUI.Punktespeicher = logic.PunkteKonto;
				PlayerUI.Punktegewinn = logic.PunkteGewinn;
				PlayerUI.Einsatz = logic.Einsatz;
			}
		}
    }
}
