/*
 * Drives the app through an AppRun session to check page navigation. Each menu link should open
 * its page and mark only its own link as active. An unknown start path should open ErrorWindow
 * naming that path.
 */
using System.Windows.Controls;
using Xunit;

namespace TourneyManager.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void EachLinkOpensItsPageAndOnlyItsLinkIsActive()
        {
            AppRun run = AppRun.Start();

            foreach (var (link, page, text) in new[] { ("linkTimer", "TimerView", "Timer"), ("linkBlinds", "PayoutView", "Blinds"), ("linkChips", "ChipCalculatorView", "Chips"), ("linkSetup", "TourneySetup", "Setup") })
            {
                string screen = run.Do("click " + link, "show");

                Assert.Contains("== page " + page, screen);
                Assert.Contains("<" + text + "> *", screen);
                // Splitting on the active marker gives exactly two pieces only when the marker
                // appears once, so exactly one link is active.
                Assert.Equal(2, screen.Split(" *").Length);
                Assert.DoesNotContain("no such element", screen);
            }
        }

        [Fact]
        public void AFailedNavigationOpensTheErrorWindowSayingWhatWasNotFound()
        {
            // The start path names no page, so navigation fails while the app is starting.
            AppRun run = AppRun.Start("startView=/NoSuchPage");

            Assert.Contains("== window ErrorWindow", run.Show());
            Assert.Contains("Page not found: \"/NoSuchPage\"", run.Find<TextBox>("ErrorTextBox").Text);
        }
    }
}
