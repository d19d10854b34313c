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
            Assert.Contains("<Setup> *", screen);
            Assert.DoesNotContain("no such element", screen);
        }
    }
}
