using System;

using VALLALIN.Core.Logic;

namespace VALLALIN.Logic
{
    /// <summary>
    /// Credits, bet, win meter and free games of the player. Every change of the credits or the
    /// bet is written through to PlayerAccount.Instance, which is what gets uploaded and saved.
    /// </summary>
    public class PlayerLogic
    {
        /// <summary>
        /// Free games that two scatters award.
        /// </summary>
        public const int FeatureFreeGames = 10;

        private static readonly int[] betSteps = { 10, 20, 40, 60, 80, 100, 150, 200 };

        /// <summary>
        /// Wins up to GambleFactor bets may be gambled, never more than MaxGambleLimit, which stays
        /// below the 14 000 top rung of the card game.
        /// </summary>
        private const int GambleFactor = 50;
        private const int MaxGambleLimit = 10000;

        private int punkteKonto;
        private int einsatz;
        private int punkteGewinn;
        private int freispiele;

        public PlayerLogic()
        {
            SyncWithAccount();
        }

        public int PunkteKonto
        {
            get { return punkteKonto; }
            set
            {
                punkteKonto = value;
                PlayerAccount.Instance.Punktekonto = value;
            }
        }

        public int Einsatz { get { return einsatz; } }

        public int MinEinsatz { get { return betSteps[0]; } }

        public int PunkteGewinn { get { return punkteGewinn; } }

        public int Freispiele { get { return freispiele; } }

        /// <summary>
        /// All free games awarded in the current feature; the bar shows "played of total".
        /// </summary>
        public int FreispieleTotal { get; set; }

        public bool CanPlay { get { return freispiele > 0 || punkteKonto >= einsatz; } }

        public int GambleLimit { get { return Math.Min(einsatz * GambleFactor, MaxGambleLimit); } }

        public void IncBet()
        {
            int index = Array.IndexOf(betSteps, einsatz);
            if (index < betSteps.Length - 1)
                SetEinsatz(betSteps[index + 1]);
        }

        public void DecBet()
        {
            int index = Array.IndexOf(betSteps, einsatz);
            if (index > 0)
                SetEinsatz(betSteps[index - 1]);
        }

        /// <summary>
        /// Lowers the bet to the highest step the credits cover, but not below the minimum.
        /// Returns true when the bet changed.
        /// </summary>
        public bool UpdateEinsatz()
        {
            if (punkteKonto >= einsatz)
                return false;

            int value = StepAtOrBelow(punkteKonto);
            if (value == einsatz)
                return false;

            SetEinsatz(value);
            return true;
        }

        public void UpdatePunkteGewinn(PayLine payLine)
        {
            punkteGewinn += payLine.Win;
        }

        /// <summary>
        /// Sets the win meter, e.g. to the current amount of the gamble.
        /// </summary>
        public void UpdatePunkteGewinn(int value)
        {
            punkteGewinn = value;
        }

        /// <summary>
        /// win = false takes the stake, except in a free game; win = true books the win meter into
        /// the credits and clears it.
        /// </summary>
        public void UpdatePunkteKonto(bool win, bool feature)
        {
            if (win)
            {
                PunkteKonto = punkteKonto + punkteGewinn;
                punkteGewinn = 0;
            }
            else if (!feature)
            {
                PunkteKonto = punkteKonto - einsatz;
            }
        }

        /// <summary>
        /// The gamble's collect half: the part of the meter above collect goes to the credits and
        /// the meter continues with punkte.
        /// </summary>
        public void UpdateCollectHalf(int punkte, int collect)
        {
            PunkteKonto = punkteKonto + punkteGewinn - collect;
            punkteGewinn = punkte;
        }

        public void UpdateFreispiele(int value)
        {
            freispiele += value;
        }

        public void ResetFreispiele()
        {
            freispiele = 0;
            FreispieleTotal = 0;
        }

        /// <summary>
        /// Takes the credits after PlayerAccount has granted its refill.
        /// </summary>
        public void Refill()
        {
            punkteKonto = PlayerAccount.Instance.Punktekonto;
        }

        /// <summary>
        /// Takes credits and bet from the account; a saved bet that is not a step falls to the
        /// step below it.
        /// </summary>
        public void SyncWithAccount()
        {
            punkteKonto = PlayerAccount.Instance.Punktekonto;
            SetEinsatz(StepAtOrBelow(PlayerAccount.Instance.Einsatz));
        }

        private void SetEinsatz(int value)
        {
            einsatz = value;
            PlayerAccount.Instance.Einsatz = value;
        }

        private static int StepAtOrBelow(int value)
        {
            int result = betSteps[0];
            foreach (int step in betSteps)
            {
                if (step <= value)
                    result = step;
            }
            return result;
        }
    }
}
