/*
 * Exercises the chip calculator: editing the chip grid, and loading, saving and deleting chip sets
 * kept in the store's Chipsets folder. It also covers copying the set to the clipboard as text,
 * BBCode or HTML, and the buy-in link that recomputes counts per player. Counts orders chips by
 * value, so the arrays read from smallest to largest chip whatever the grid order is.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using TourneyManager.Chips;
using TourneyManager.Common;
using Xunit;

namespace TourneyManager.Tests
{
    public class ChipsTests
    {
        private static AppRun OpenChips() => AppRun.Start("startView=/ChipCalculatorView");

        private static Chipset Chips(AppRun run) => run.Tourney.ChipSet;

        private static int[] Counts(AppRun run) => Chips(run).Chips.OrderBy(c => c.ChipValue).Select(c => c.NumberPerPlayer).ToArray();

        [Fact]
        public void ChipsAreAddedColouredAndRemoved()
        {
            AppRun run = OpenChips();
            Assert.Contains("gridChips: row 0: White | 25 | 20", run.Show());

            // With row 2 selected, the new chip lands at index 3 with zero value and count and a
            // colour from the app's available colours. The Insert key then adds another chip,
            // making five.
            run.Do("select gridChips 2", "click cmdAddChip");
            Chip added = Chips(run).Chips[3];
            Assert.Equal((0m, 0), (added.ChipValue, added.NumberPerPlayer));
            Assert.Contains(added.ColourInfo, run.App.ColorUtils.AvailableColors);
            run.Do("key gridChips Insert");
            Assert.Equal(5, Chips(run).Chips.Count);

            var raised = new List<string>();
            // Handlers go on every chip before the edits, so a change made through the grid shows
            // up as a TotalValueRemaining notification.
            foreach (Chip chip in Chips(run).Chips) { chip.PropertyChanged += (sender, e) => raised.Add(e.PropertyName); }
            run.Do("edit gridChips 0 ColourInfo Purple", "edit gridChips 0 ChipValue 10");
            Assert.Contains("TotalValueRemaining", raised);
            Assert.Equal("Purple", Chips(run).Chips.Single(c => c.ChipValue == 10).ColourInfo.ColorName);

            Chip selected = Chips(run).Chips.First(c => c.ChipValue == 10);
            // The cancel is given before the click, so the chip stays. The Delete key removes it,
            // and with nothing selected the button prints its hint.
            Assert.Contains("[MessageBox] Remove this chip?", run.Do("answer cancel", "click cmdDelChip"));
            Assert.Contains(selected, Chips(run).Chips);
            run.Do("key gridChips Delete");
            Assert.DoesNotContain(selected, Chips(run).Chips);
            Assert.Contains("Click on the chip that you want to remove first", run.Do("click cmdDelChip"));
        }

        [Fact]
        public void ChipsetsAreLoadedSavedAndDeleted()
        {
            AppRun run = AppRun.Start();
            // Starting the timer first shows that loading a chip set resets the tourney, which is
            // then no longer started.
            run.Do("click cmdStartTimer", "click linkChips");

            run.Do("select menuLoadChipset Home Game 5-25-100");
            Assert.Equal("Home Game 5-25-100", Chips(run).ProfileName);
            Assert.Equal("Tourney reset with these chips", run.Tourney.TourneyMessage);
            Assert.False(run.Tourney.IsStarted);
            run.Do("select menuLoadChipset More...");
            Assert.StartsWith("Go to the PTM forums", run.Tourney.TourneyMessage);

            // A name with a slash fails validation and the dialog stays open, so the next typed
            // name is accepted without reopening it.
            Assert.Contains("[Validation] txtFileName", run.Do("click sumMenuItemSave", "type txtFileName Bad/Name", "click cmdAccept"));
            run.Do("type txtFileName My Chips", "click cmdAccept");
            Assert.Equal("My Chips", Chips(run).ProfileName);
            Assert.Contains("[MessageBox] Chipset already exists", run.Do("click sumMenuItemSave", "type txtFileName My Chips", "click cmdAccept"));

            // Restart keeps the store, so the set saved from "Home Game 5-25-100" loads again with
            // chips of 5, 25 and 100.
            AppRun again = AppRun.Restart("startView=/ChipCalculatorView");
            again.Do("select menuLoadChipset My Chips");
            Assert.Equal(new[] { 5m, 25m, 100m }, Chips(again).Chips.Select(c => c.ChipValue).OrderBy(v => v));
            // Deleting the loaded set removes its file and profile, reloads the default "Standard
            // 25-100-500" set and resets the tourney.
            Assert.Contains("[MessageBox] Delete Chipset?", again.Do("click cmdDeleteChipset My Chips"));
            Assert.Equal("Standard 25-100-500", Chips(again).ProfileName);
            Assert.StartsWith("Tourney reset with these chips", again.Tourney.TourneyMessage);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication()) { Assert.False(store.FileExists("Chipsets/My Chips.xml")); }
            Assert.DoesNotContain(again.Tourney.Chipsetprofiles.Profiles, p => p.ProfileName == "My Chips");

            // A new chip set starts with a single chip.
            again.Do("click menuNewChipset");
            Assert.Equal("New Chipset", Chips(again).ProfileName);
            Assert.Single(Chips(again).Chips);
        }

        /// <summary>
        /// Each copy button writes the chip set in its own format, but all of them share the "Total
        /// Chips in Play: " line. The host prints a clipboard marker when text is placed there.
        /// </summary>
        [Theory]
        [InlineData("cmdCopyToClipboardText", "Chips per Player              Total Chips & Value")]
        [InlineData("cmdCopyToClipboardBBCode", "[color=Red]15 x 100 Red (1,500)[/color]")]
        [InlineData("cmdCopyToClipboardHtml", "<strong>Total Chips &amp; Value</strong>")]
        public void EachCopyPutsTheChipsetOnTheClipboardInItsFormat(string item, string expected)
        {
            AppRun run = OpenChips();

            string printed = run.Do("click " + item);

            Assert.Contains("[Clipboard]", printed);
            Assert.Contains(expected, Clipboard.GetText());
            Assert.Contains("Total Chips in Play: ", Clipboard.GetText());
            Assert.StartsWith("Chipset copied to clipboard", run.Tourney.TourneyMessage);
        }

        [Fact]
        public void ALinkedBuyInSetsTheChipsAndTheSuggestionsTradeAndAddChips()
        {
            AppRun run = OpenChips();
            run.Do("type txtBuyIn 500");
            // Without the link, a buy-in changes nothing and the default counts of 20, 15 and 6
            // stay.
            Assert.Equal(new[] { 20, 15, 6 }, Counts(run));

            run.Do("click chkLinkBlind", "type txtBuyIn 1000");
            // Linked to a 1000 buy-in, the counts are recomputed to that value: 24 × 25 + 4 × 100
            // = 1000, with no 500 chips.
            Assert.Equal(new[] { 24, 4, 0 }, Counts(run));
            Assert.Equal(1000m, run.Tourney.TotalTotalValuePerPlayer);

            run.Do("click cmdMoreChips");
            // More chips keeps the 1000 total using more small chips: 28 × 25 + 3 × 100 = 1000.
            Assert.Equal(new[] { 28, 3, 0 }, Counts(run));
            run.Do("click cmdLessChips", "type sliderChips 1");
            Assert.Equal(new[] { 25, 5, 1 }, Counts(run));

            // Picking the third suggestion replaces the counts, and the OK click closes the
            // suggestion window.
            run.Do("click cmdSuggestChipset", "select listSuggestions 2", "click cmdOk");
            Assert.Equal(new[] { 120, 15, 1 }, Counts(run));
            Assert.Empty(run.Host.Windows);

            run.Do("click cmdAddChip");
            // With a fourth chip whose value is edited while the buy-in is linked, the recount
            // prints no [Eval] line.
            Assert.DoesNotContain("[Eval]", run.Do("type txtBuyIn 1510", "edit gridChips 0 ChipValue 1000", "type txtBuyIn 2000"));
            Assert.Equal(new[] { 48, 8, 0, 0 }, Counts(run));
        }
    }
}
