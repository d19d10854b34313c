/*
 * Drives the blinds editor the way a user would, adding, editing and removing levels and breaks in
 * the grid. Blind sets are saved under a checked name into the isolated store's Blindsets folder,
 * loaded from the menu and deleted. Several tests save with the menu and read back after Restart,
 * which keeps the store. The file checks go straight to isolated storage.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using TourneyManager.Timer;
using Xunit;

namespace TourneyManager.Tests
{
    public class BlindsEditorTests
    {
        private static AppRun OpenEditor() => AppRun.Start("startView=/PayoutView");

        private static Blindset Blinds(AppRun run) => run.Tourney.BlindSet;

        /// <summary>
        /// Looks in the store's Blindsets folder, where a saved set is written as its name plus
        /// ".xml".
        /// </summary>
        private static bool Stored(string file)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication()) { return store.FileExists("Blindsets/" + file); }
        }

        /// <summary>
        /// The profile list feeds the load menu, so its order is the order the menu shows.
        /// </summary>
        private static string[] Names(AppRun run) => run.Tourney.Blindsetprofiles.Profiles.Select(p => p.ProfileName).ToArray();

        [Fact]
        public void LevelsAndBreaksAreAddedEditedAndRemoved()
        {
            AppRun run = AppRun.Start("startView=/TimerView");
            // Dismisses the opening prompt and moves to level 2 before opening the editor, so the
            // current level is not the first row.
            run.Do("click cmdNotNow", "click cmdNextBlind", "click linkBlinds");
            int count = Blinds(run).Blinds.Count;
            Blind current = Blinds(run).CurrentBlind;

            run.Do("click cmdAdd");
            Blind last = Blinds(run).Blinds.Last();
            Assert.Equal((4000m, 8000m), (last.SmallBlind, last.BigBlind));
            // With row 0 selected, the inserted level and the new break land at rows 1 and 2. The
            // current level, which was row 1 (level 2), moves to row 3. Its number becomes 4 while
            // the object stays the same.
            run.Do("select gridLevels 0", "click cmdAddBreak", "key gridLevels Insert");
            Assert.Equal((50m, 100m, false), (Blinds(run).Blinds[1].SmallBlind, Blinds(run).Blinds[1].BigBlind, Blinds(run).Blinds[1].IsBreak));
            Assert.Equal((0m, 0m, true), (Blinds(run).Blinds[2].SmallBlind, Blinds(run).Blinds[2].BigBlind, Blinds(run).Blinds[2].IsBreak));
            Assert.Equal(count + 3, Blinds(run).Blinds.Count);
            Assert.Equal((current, 4), (Blinds(run).CurrentBlind, Blinds(run).LevelNumber));

            // Setting row 3's small blind to 60 makes its big blind 120. Minutes typed in the box
            // apply to every level, not only the selected one.
            run.Do("edit gridLevels 3 SmallBlind 60", "edit gridLevels 3 IsAddonLevel true", "type txtMinutesPerBlind 12");
            Assert.Equal((60m, 120m, true), (Blinds(run).Blinds[3].SmallBlind, Blinds(run).Blinds[3].BigBlind, Blinds(run).Blinds[3].IsAddonLevel));
            Assert.All(Blinds(run).Blinds, b => Assert.Equal(12, b.MinutesPerBlind));

            Blind selected = Blinds(run).Blinds[3];
            // The cancel answer is given before the click that asks, so the level survives. The
            // Delete key then removes it, and with nothing selected the button only prints its
            // hint.
            run.Do("answer cancel", "click cmdDel");
            Assert.Contains(selected, Blinds(run).Blinds);
            run.Do("key gridLevels Delete");
            Assert.DoesNotContain(selected, Blinds(run).Blinds);
            Assert.Contains("Click on the level that you want to remove first", run.Do("click cmdDel"));
        }

        [Fact]
        public void SaveRefusesABadNameAndAsksBeforeOverwriting()
        {
            AppRun run = OpenEditor();
            run.Do("click sumMenuItemSave");
            Assert.Contains("txtFileName: [Name these Blinds]", run.Show());

            // A name with a slash and a 31-character name are both refused by validation and
            // nothing is written. The list still holds its three shipped entries.
            Assert.Contains("[Validation] txtFileName", run.Do("type txtFileName Bad/Name", "click cmdAccept"));
            Assert.Contains("[Validation] txtFileName", run.Do("type txtFileName " + new string('a', 31), "click cmdAccept"));
            Assert.False(Stored("Bad/Name.xml"));
            Assert.Equal(3, Names(run).Length);

            run.Do("type txtFileName My Blinds", "click cmdAccept");
            Assert.True(Stored("My Blinds.xml"));
            Assert.Equal("My Blinds", Blinds(run).ProfileName);
            // A saved set joins the list just before the last "More..." entry.
            Assert.Equal(new[] { "My Blinds", "More..." }, Names(run).Skip(2));

            run.Do("click cmdAdd", "click sumMenuItemSave", "type txtFileName My Blinds");
            // Cancelling the overwrite question keeps the 15 stored levels. Saving again without a
            // cancel replaces the file, which then holds the 16 levels present after cmdAdd.
            Assert.Contains("[MessageBox] Blinds already exists", run.Do("answer cancel", "click cmdAccept"));
            int SavedLevels() => new XMLUtils().GetBlindsetFromStorage("My Blinds", "My Blinds.xml").Blinds.Count;
            Assert.Equal(15, SavedLevels());
            run.Do("click sumMenuItemSave", "type txtFileName My Blinds", "click cmdAccept");
            Assert.Equal(16, SavedLevels());

            // A file placed directly in the store, not saved through the menu, still brings up the
            // overwrite question for that name.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication()) { store.CopyFile("Blindsets/My Blinds.xml", "Blindsets/Other.xml"); }
            Assert.Contains("[MessageBox] Blinds already exists", run.Do("click sumMenuItemSave", "type txtFileName Other", "click cmdAccept"));
            Assert.Contains("Other", Names(run));
        }

        [Fact]
        public void ShippedAndSavedBlindsLoadAfterTheRestartQuestion()
        {
            AppRun run = OpenEditor();
            // Cancelling the question asked before a load keeps the current "Standard 20 Minutes"
            // set.
            run.Do("answer cancel", "select menuLoadBlindset Fast 15 Minutes");
            Assert.Equal("Standard 20 Minutes", Blinds(run).ProfileName);

            // After a level move the load goes through. The 15-minute set replaces the levels and
            // the level number goes back to 1.
            run.Do("click cmdNextBlind");
            run.Do("select menuLoadBlindset Fast 15 Minutes");
            Assert.Equal("Fast 15 Minutes", Blinds(run).ProfileName);
            Assert.Equal(15, Blinds(run).Blinds[0].MinutesPerBlind);
            Assert.Equal(1, Blinds(run).LevelNumber);

            run.Do("edit gridLevels 0 SmallBlind 30", "edit gridLevels 0 BigBlind 70", "click sumMenuItemSave", "type txtFileName Club", "click cmdAccept");
            // Restart keeps the store, so the set saved as "Club" is listed. It loads with the
            // edited 30/70 first level and the 15 minutes of the set it was made from.
            AppRun again = AppRun.Restart("startView=/PayoutView");
            Assert.Contains("Club", Names(again));
            again.Do("select menuLoadBlindset Club");
            Assert.Equal("Club", Blinds(again).ProfileName);
            Assert.Equal((30m, 70m, 15), (Blinds(again).Blinds[0].SmallBlind, Blinds(again).Blinds[0].BigBlind, Blinds(again).Blinds[0].MinutesPerBlind));

            // The "More..." hint may be printed or set as the tourney message, so both are joined
            // before the check.
            Assert.Contains("Go to the PTM forums", again.Do("select menuLoadBlindset More...") + again.Tourney.TourneyMessage);
        }

        [Fact]
        public void DeletingTheCurrentSavedBlindsPutsTheDefaultBack()
        {
            AppRun run = OpenEditor();
            run.Do("click sumMenuItemSave", "type txtFileName Temp", "click cmdAccept");

            // With no cancel given, the delete goes ahead: the current set's file and list entry
            // go and the default set comes back.
            Assert.Contains("[MessageBox] Delete Blinds?", run.Do("click cmdDeleteBlindset Temp"));

            Assert.False(Stored("Temp.xml"));
            Assert.DoesNotContain("Temp", Names(run));
            Assert.Equal("Standard 20 Minutes", Blinds(run).ProfileName);
        }
    }
}
