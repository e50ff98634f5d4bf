/*
 * Drives the store dialog that opens when a player has too few credits to start a spin. Broke
 * builds a run whose account starts at 5 credits with a chosen refill wait, enters play, taps
 * Start, and waits until the dialog is active. Store reads the dialog from the screen's private
 * field, and Credits reads the logic's credit count. One test lets a short wait run out and checks
 * that the refill is added once, both in the logic and in the saved account. The other checks that
 * a Buy tap alone changes nothing, while reported purchases add the pack once for each distinct
 * order id.
 */
using System;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Store;
using VALLALIN.Core.UI2;
using VALLALIN.GameScreens;
using VALLALIN.Objects;
using Xamarin.InAppBilling;
using Xunit;

namespace VALLALIN.Tests
{
    public class StoreTests
    {
        const float BarY = 446, StartX = 757, BuyX = 400, BuyY = 315;

        /// <summary>
        /// A player with 5 credits presses Start.
        /// </summary>
        static GameRun Broke(TimeSpan wait)
        {
            var run = new GameRun(account => account.Punktekonto = 5);
            // The wait interval sets how long the store counts down before the free refill is
            // added.
            PlayerAccount.Instance.WaitInterval = wait;
            run.Play();
            run.Tap(StartX, BarY);
            Assert.True(run.Until(() => Store(run).IsActive));
            return run;
        }

        static StoreDialog Store(GameRun run) { return GameRun.Field<StoreDialog>(run.Screen, "storeDialog"); }

        static int Credits(GameRun run) { return run.Player.Logic.PunkteKonto; }

        [Fact]
        public void WithoutCreditsTheWaitStartsAndItsEndAddsTheRefillOnce()
        {
            using (var run = Broke(TimeSpan.FromSeconds(3)))
            {
                Assert.Equal(GameState.InsufficientFunds, run.State);
                Assert.True(PlayerAccount.Instance.NeedWait);
                // The countdown shows as mm:ss, so a 3 s wait reads somewhere from 00:00 to 00:03,
                // depending on how many frames have already run.
                Assert.Matches("^00:0[0-3]$", GameRun.Field<SpriteFontText>(Store(run), "txtTime").Text);

                // Allows up to 300 frames for the 3 s wait to end, then runs 60 more so that a
                // second refill would show up.
                Assert.True(run.Until(() => run.State == GameState.Normal, 300));
                run.Frames(60);
                Assert.Equal(5 + PlayerAccount.Instance.RefillValue, Credits(run));
                Assert.Equal(5 + PlayerAccount.Instance.RefillValue, PlayerAccount.Instance.Punktekonto);
                Assert.False(Store(run).Visible);
            }
        }

        [Fact]
        public void BuyingFromTheStandInChangesNothingAndAReportedPurchaseAddsThePackOnce()
        {
            // A 60-minute wait keeps the countdown from ending while the purchase is tested.
            using (var run = Broke(TimeSpan.FromMinutes(60)))
            {
                run.Frames(10);
                run.Tap(BuyX, BuyY);
                run.Frames(10);
                Assert.Equal(5, Credits(run));
                Assert.Equal(GameState.InsufficientFunds, run.State);

                // Three reports with two distinct order ids, one random and order-1 twice; the
                // repeat adds nothing, so the pack is credited exactly twice.
                BillingService.Connect().ReportPurchase(ProductIdents.Credits_Pack, "order-" + Guid.NewGuid());
                BillingService.Connect().ReportPurchase(ProductIdents.Credits_Pack, "order-1");
                BillingService.Connect().ReportPurchase(ProductIdents.Credits_Pack, "order-1");
                run.Frames(30);

                Assert.Equal(5 + 2 * StoreManager.CreditsPackSize, PlayerAccount.Instance.Punktekonto);
                Assert.Equal(5 + 2 * StoreManager.CreditsPackSize, Credits(run));
                Assert.Equal(GameState.Normal, run.State);
                // A credited purchase also clears the pending wait and puts the game back into
                // Normal.
                Assert.False(PlayerAccount.Instance.NeedWait);
            }
        }
    }
}
