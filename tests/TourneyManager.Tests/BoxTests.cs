/*
 * Tests the timer screen's boxes: player knock-outs ending the tourney, rebuy and addon counters
 * with their caps and level rules, and the blinds list colouring past, current and coming levels.
 * Boxes are closed by a click or from a right-click menu. StartTimerWith applies setup actions on
 * the start page and only then opens the timer and starts it, so the tourney starts with those
 * settings.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TourneyManager.Common;
using TourneyManager.Timer;
using Xunit;

namespace TourneyManager.Tests
{
    public class BoxTests
    {
        private static AppRun StartTimerWith(params string[] setup)
        {
            AppRun run = AppRun.Start();
            run.Do(setup);
            run.Do("click linkTimer", "click cmdStartTimer");
            return run;
        }

        private static string Text(AppRun run, string name) => run.Find<TextBlock>(name).Text;

        [Fact]
        public void PlayersAreAddedAndKnockedOutAndTheSecondToLastKnockOutEndsTheTourney()
        {
            AppRun run = StartTimerWith("type txtNumberOfPlayers 3");

            // With three players, one knock-out leaves two and sets the knock-out message.
            run.Do("click cmdKnockOutPlayer");
            Assert.Equal(2, run.Tourney.NumberOfPlayersStillInTourney);
            Assert.Equal("Player knocked out of tourney...", run.Tourney.TourneyMessage);
            run.Do("click cmdAddPlayer", "click cmdAddPlayer");
            Assert.Equal(3, run.Tourney.NumberOfPlayersStillInTourney);

            // The knock-out that leaves a single player ends the tourney.
            run.Do("click cmdKnockOutPlayer", "click cmdKnockOutPlayer");

            Assert.Equal(1, run.Tourney.NumberOfPlayersStillInTourney);
            Assert.Equal(TournamentStatus.Ended, run.Tourney.TourneyStatus);
        }

        [Fact]
        public void RebuysAndAddonsCountUpToTheirCapOnlyOnTheirLevels()
        {
            AppRun run = AppRun.Start();
            // Two players, rebuys and addons allowed, and the sixth level (row 5) marked as an
            // addon level.
            run.Do("type txtNumberOfPlayers 2", "click chkAllowRebuys", "click chkAllowAddons", "click linkBlinds", "edit gridLevels 5 IsAddonLevel true",
                "click linkTimer", "click cmdStartTimer");

            Assert.Equal("Rebuy: 2,000 chips for $20", Text(run, "txtRebuys"));
            Assert.Equal("Addons not allowed this level", Text(run, "txtAddons"));
            Assert.Equal(Visibility.Collapsed, run.Find<StackPanel>("panelAddons").Visibility);
            // The delete made before any rebuy leaves the count at zero, so four adds give exactly
            // four. After the fourth, the box reports none left.
            run.Do("click cmdDeleteRebuy", "click cmdAddRebuy", "click cmdAddRebuy", "click cmdAddRebuy", "click cmdAddRebuy");
            Assert.Equal(4, run.Tourney.RebuyCount);
            Assert.Equal("No Rebuys left", Text(run, "txtRebuys"));
            // Two $20 buy-ins plus four $20 rebuys: 40 + 80 = 120.
            Assert.Equal(40m + 4 * 20m, run.Tourney.TotalBuyInsRebuysAddons);

            // Five level moves reach row 5, the addon level, where rebuys are refused and the
            // first addon is taken.
            run.Do("click cmdNextBlind", "click cmdNextBlind", "click cmdNextBlind", "click cmdNextBlind", "click cmdNextBlind", "click cmdAddAddon");
            Assert.Equal("Rebuys not allowed this level", Text(run, "txtRebuys"));
            Assert.Equal("Addon: 1,000 chips for $20", Text(run, "txtAddons"));
            run.Do("click cmdAddAddon");
            Assert.Equal(2, run.Tourney.AddonCount);
            Assert.Equal("No Addons left", Text(run, "txtAddons"));
            Assert.Equal(Visibility.Collapsed, run.Find<StackPanel>("panelAddons").Visibility);
            // Three deletes against two addons stop at zero rather than going below it.
            run.Do("click cmdDeleteAddOn", "click cmdDeleteAddOn", "click cmdDeleteAddOn");
            Assert.Equal(0, run.Tourney.AddonCount);
        }

        [Fact]
        public void TheBlindsBoxMarksTheCurrentLevelAndEachBoxCloses()
        {
            AppRun run = StartTimerWith();
            run.Do("click cmdNextBlind");
            var list = run.Find<ItemsControl>("listBlinds");
            // Builds one row from the list's item template with the given level as its data, then
            // reads the first text's colour, which is how the list marks each level.
            Color colourOf(Blind blind)
            {
                var row = (FrameworkElement)list.ItemTemplate.LoadContent();
                row.DataContext = blind;
                var text = ((Panel)row).Children.OfType<TextBlock>().First();
                return ((SolidColorBrush)text.Foreground).Color;
            }
            var blinds = run.Tourney.BlindSet.Blinds;
            // After one level move, the past first level is gray, the current second level is red
            // and the next level is black.
            Assert.Equal(new[] { Colors.Gray, Colors.Red, Colors.Black }, new[] { colourOf(blinds[0]), colourOf(blinds[1]), colourOf(blinds[2]) });

            // Closes the tourney info box by a click, the blinds box from its right-click menu and
            // the progress bar by a click. All three then report not visible, and their controls
            // leave the shown screen.
            run.Do("click windowTourneyInfo", "rightclick boxBlinds", "click menuCloseBlinds", "click windowProgressBar");

            var boxes = run.Tourney.CurrentTheme.BoxConfigurations;
            Assert.False(boxes[2].IsVisible || boxes[(int)BoxNumber.Blinds].IsVisible || boxes[(int)BoxNumber.ProgressBar].IsVisible);
            string screen = run.Show();
            Assert.DoesNotContain("cmdKnockOutPlayer", screen);
            Assert.DoesNotContain("Knock out player", screen);
            Assert.DoesNotContain("listBlinds", screen);
        }
    }
}
