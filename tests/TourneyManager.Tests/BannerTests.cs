/*
 * Checks the scrolling message banner: each message type picks its own icon, and the scroll
 * animation runs for a set time before the banner hides. A message shown with its last argument
 * false stays up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TourneyManager.Common;
using Xunit;

namespace TourneyManager.Tests
{
    public class BannerTests
    {
        /// <summary>
        /// Reads the banner image's source address so the tests can check which icon file is shown.
        /// </summary>
        private static string Icon(AppRun run) => ((BitmapImage)run.Find<Image>("imgSystemMessage").Source).UriSource.ToString();

        [Fact]
        public void TheFeedbackMessageScrollsWithTheTimerIconForTheComputedTimeThenHides()
        {
            AppRun run = AppRun.Start();

            run.Do("click cmdFeedback");

            Assert.True(run.Tourney.ShowTourneyMessage);
            Assert.StartsWith("Thanks for using", run.Find<TextBlock>("txtSystemMessage").Text);
            Assert.EndsWith("timer.png", Icon(run));
            Assert.Equal(25, run.Find<DoubleAnimation>("StoryboardScrollTextAnimation").Duration.TimeSpan.TotalSeconds);
            // At 24 seconds the 25-second scroll is still running. By 27 seconds it has ended and
            // the banner is gone from the shown screen.
            run.Skip(24);
            Assert.True(run.Tourney.ShowTourneyMessage);
            run.Skip(3);
            Assert.False(run.Tourney.ShowTourneyMessage);
            Assert.DoesNotContain("txtSystemMessage", run.Show());
        }

        [Fact]
        public void EachMessageTypeHasItsIconAndAMessageAskedToStayStays()
        {
            AppRun run = AppRun.Start();

            UIHelper.ShowAppMessage(SystemMessageType.Tip, "a tip", false, true);
            Assert.EndsWith("tip.png", Icon(run));
            // With its last argument false this message is not taken down by time, so 600 seconds
            // later it is still the text shown.
            UIHelper.ShowAppMessage(SystemMessageType.Chips, "stays", false, false);
            Assert.EndsWith("info.png", Icon(run));
            run.Skip(600);

            Assert.True(run.Tourney.ShowTourneyMessage);
            Assert.Contains("txtSystemMessage: stays", run.Show());
        }
    }
}
