/*
 * Checks what a fresh start looks like: the setup page, the default tourney values and a run count
 * kept in Settings. Also checks that startView and testMode given at startup are applied.
 */
using TourneyManager.Common;
using Xunit;

namespace TourneyManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheSetupPageWithTheDefaultTourney()
        {
            AppRun run = AppRun.Start();

            string screen = run.Show();

            Assert.Contains("== page TourneySetup", screen);
            Assert.Contains("txtTourneyName: [My Poker Tourney]", screen);
            Assert.DoesNotContain("no such element", screen);
            Assert.Equal(20m, run.Tourney.BuyIn);
            Assert.False(run.Tourney.AllowRebuys || run.Tourney.AllowAddons);
            Assert.Equal(2, run.Tourney.MaxRebuysPerPlayer);
            Assert.Equal(1, run.Tourney.MaxAddonsPerPlayer);
        }

        [Fact]
        public void EachStartCountsAndTheCountSurvivesARestart()
        {
            AppRun.Start();
            // Read falls back to 0 when RunCounter is absent, so 1 means this start stored the
            // first count.
            Assert.Equal(1, Settings.Read("RunCounter", 0));

            // The count reaches 2 only if the first start's value was saved and read back by the
            // second.
            AppRun.Restart();

            Assert.Equal(2, Settings.Read("RunCounter", 0));
        }

        [Fact]
        public void StartViewAndTestModeAreHonoured()
        {
            AppRun run = AppRun.Start("startView=/TimerView", "testMode=true");

            Assert.Contains("== page TimerView", run.Show());
            Assert.True(run.Tourney.CurrentTheme.TestMode);
        }
    }
}
