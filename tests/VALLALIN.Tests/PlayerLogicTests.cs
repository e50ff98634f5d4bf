/*
 * Exercises PlayerLogic directly against the PlayerAccount singleton: bet steps and snapping,
 * lowering the bet to fit the credits, booking stake and win, collecting half, and free games.
 * NewPlayer resets the singleton and seeds credits and bet before it constructs PlayerLogic. The
 * logic takes its starting values from the account, as the snapping of a saved bet of 45 shows.
 */
using VALLALIN.Core.Logic;
using VALLALIN.Logic;
using Xunit;

public class PlayerLogicTests
{
    private static PlayerLogic NewPlayer(int credits, int bet)
    {
        // Releasing the shared account keeps values from earlier tests from carrying over.
        PlayerAccount.ReleaseInstance();
        PlayerAccount.Instance.Punktekonto = credits;
        PlayerAccount.Instance.Einsatz = bet;
        return new PlayerLogic();
    }

    [Fact]
    public void BetStepsStopAtTheLowestAndHighestStep()
    {
        PlayerLogic player = NewPlayer(1000, 10);

        player.DecBet();
        Assert.Equal(10, player.Einsatz);
        Assert.Equal(player.MinEinsatz, player.Einsatz);

        player.IncBet();
        Assert.Equal(20, player.Einsatz);
        Assert.Equal(20, PlayerAccount.Instance.Einsatz);

        // Twenty increases go past the top step, so one more must leave the bet unchanged.
        for (int i = 0; i < 20; i++)
            player.IncBet();
        int highest = player.Einsatz;
        player.IncBet();
        Assert.Equal(highest, player.Einsatz);
        Assert.InRange(player.GambleLimit, 1, 13999);

        // A saved bet that is no step falls to the step below.
        Assert.Equal(40, NewPlayer(1000, 45).Einsatz);
        Assert.Equal(40, PlayerAccount.Instance.Einsatz);
        Assert.Equal(10, NewPlayer(1000, 5).Einsatz);
    }

    [Fact]
    public void UpdateEinsatzLowersTheBetToWhatTheCreditsCover()
    {
        PlayerLogic player = NewPlayer(50, 100);

        // UpdateEinsatz returns true only when it changes the bet. 50 credits cover 40 but not
        // 100, and a second call finds nothing to change.
        Assert.True(player.UpdateEinsatz());
        Assert.Equal(40, player.Einsatz);
        Assert.False(player.UpdateEinsatz());

        player.PunkteKonto = 5;
        // At 5 credits the bet falls to the lowest step, 10, which the credits still do not cover,
        // so CanPlay is false.
        Assert.True(player.UpdateEinsatz());
        Assert.Equal(10, player.Einsatz);
        Assert.False(player.CanPlay);
    }

    [Fact]
    public void StakeAndWinAreBookedIntoTheAccount()
    {
        PlayerLogic player = NewPlayer(1000, 40);

        // The stake of 40 comes off 1000, leaving 960 in the logic. After the call with true as
        // the second flag, the account also holds 960.
        player.UpdatePunkteKonto(false, false);
        Assert.Equal(960, player.PunkteKonto);
        player.UpdatePunkteKonto(false, true);
        Assert.Equal(960, PlayerAccount.Instance.Punktekonto);

        PayLines lines = new PayLines();
        lines.Einsatz = 40;
        // This matrix wins on paths 1 and 2, so both lines are added to the meter.
        lines.CalculateWinning(PayLinesTests.Matrix("C CQ CJT AK D"), false);
        player.UpdatePunkteGewinn(lines[0]);
        player.UpdatePunkteGewinn(lines[1]);
        Assert.Equal(lines.TotalWin, player.PunkteGewinn);

        // True as the first flag moves the meter into the account and clears it.
        player.UpdatePunkteKonto(true, false);
        Assert.Equal(960 + lines.TotalWin, PlayerAccount.Instance.Punktekonto);
        Assert.Equal(0, player.PunkteGewinn);
    }

    [Fact]
    public void CollectHalfBooksThePaidOutPart()
    {
        PlayerLogic player = NewPlayer(1000, 40);
        player.UpdatePunkteGewinn(120);

        // Of a meter of 120, 60 goes into the account (1000 + 60) and 60 stays on the meter.
        player.UpdateCollectHalf(60, 60);

        Assert.Equal(1060, PlayerAccount.Instance.Punktekonto);
        Assert.Equal(60, player.PunkteGewinn);
    }

    [Fact]
    public void FreeGamesAreCountedAndAllowPlayWithoutCredits()
    {
        PlayerLogic player = NewPlayer(0, 40);

        // With 0 credits, pending free games alone make CanPlay true; resetting them makes it
        // false again.
        player.UpdateFreispiele(PlayerLogic.FeatureFreeGames);
        player.FreispieleTotal = PlayerLogic.FeatureFreeGames;
        Assert.True(player.CanPlay);
        player.UpdateFreispiele(-1);
        Assert.Equal(PlayerLogic.FeatureFreeGames - 1, player.Freispiele);

        player.ResetFreispiele();
        Assert.Equal(0, player.Freispiele);
        Assert.Equal(0, player.FreispieleTotal);
        Assert.False(player.CanPlay);
    }
}
