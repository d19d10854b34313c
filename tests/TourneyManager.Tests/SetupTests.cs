/*
 * Types into and clicks the tourney setup form through an AppRun session, then checks the stored
 * tourney values and the totals on screen. Bad input should show a validation message, leave the
 * old value in place and set the box's error flag until a valid value is typed. The start button
 * should switch the tourney to Running and open the timer page once.
 */
using System.Windows.Controls;
using Xunit;

namespace TourneyManager.Tests
{
    public class SetupTests
    {
        [Fact]
        public void TheSettingsTypedAreStoredAndTheTotalsFollow()
        {
            AppRun run = AppRun.Start();

            run.Do("type txtTourneyName Friday Game", "type txtNumberOfPlayers 9", "type txtBuyIn 30",
                "click chkAllowRebuys", "click chkAllowAddons", "type txtRebuyCost 15", "type txtRebuyChipsValue 3000",
                "type txtMaxRebuysPerPlayer 3", "type txtAddonCost 10", "type txtAddonChipsValue 1500", "type txtMaxAddonsPerPlayer 2");

            var t = run.Tourney;
            Assert.Equal("Friday Game", t.TournamentName);
            Assert.Equal(9, t.NumberOfPlayers);
            // The count of players still in the game follows the number typed for NumberOfPlayers.
            Assert.Equal(9, t.NumberOfPlayersStillInTourney);
            Assert.Equal(30m, t.BuyIn);
            Assert.True(t.AllowRebuys && t.AllowAddons);
            Assert.Equal((15m, 3000m, 3), (t.RebuyCost, t.RebuyChipsValue, t.MaxRebuysPerPlayer));
            Assert.Equal((10m, 1500m, 2), (t.AddonCost, t.AddonChipsValue, t.MaxAddonsPerPlayer));
            string screen = run.Show();
            // 9 players times a 30 buy-in gives 270.
            Assert.Contains("270", screen);
            t.AddRebuy();
            // One rebuy at 15 adds to the earlier total: 270 + 15 = 285.
            Assert.Contains("285", run.Show());
        }

        [Fact]
        public void InvalidSettingsShowAnErrorAndKeepThePreviousValue()
        {
            AppRun run = AppRun.Start();

            Assert.Contains("[Validation] txtTourneyName", run.Do("type txtTourneyName "));
            // An empty name and a 51-character name are both expected to fail validation.
            Assert.Contains("[Validation] txtTourneyName", run.Do("type txtTourneyName " + new string('x', 51)));
            Assert.Contains("[Validation] txtNumberOfPlayers: There must be at least 1 player", run.Do("type txtNumberOfPlayers 0"));

            // The rejected values never reach the tourney, so the start-up values remain.
            Assert.Equal("My Poker Tourney", run.Tourney.TournamentName);
            Assert.Equal(10, run.Tourney.NumberOfPlayers);
            Assert.True(Validation.GetHasError(run.Find<TextBox>("txtNumberOfPlayers")));
            Assert.Contains("(error: ", run.Show());

            // A valid number clears the box's error flag again.
            run.Do("type txtNumberOfPlayers 6");
            Assert.False(Validation.GetHasError(run.Find<TextBox>("txtNumberOfPlayers")));
        }

        [Fact]
        public void StartTheTimerOpensTheRunningClockOnceWithTheDefaults()
        {
            AppRun run = AppRun.Start();

            run.Do("click cmdStartTimer");

            Assert.Contains("== page TimerView", run.Show());
            Assert.Equal(Common.TournamentStatus.Running, run.Tourney.TourneyStatus);
            Assert.True(run.Tourney.IsStarted);
            Assert.DoesNotContain("[Unhandled]", run.Output);
            // After the first start the button is disabled, so a second click changes nothing and
            // the status stays Running.
            Assert.Contains("cmdStartTimer is disabled", run.Do("click linkSetup", "click cmdStartTimer"));
            Assert.Equal(Common.TournamentStatus.Running, run.Tourney.TourneyStatus);
        }
    }
}
