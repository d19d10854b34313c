/*
 * Lets the user edit the chipset of the app's current tournament. Two grids show its chips sorted,
 * rows can be added or removed, stored chipsets can be loaded, saved or deleted, and the chipset
 * can be copied to the clipboard as HTML, BBCode or text. The constructor takes the tournament
 * from the app, binds the page to it and hooks the host resize, host full-screen and app exit
 * events, which OnNavigatedFrom unhooks. Each swap of the tournament's chipset is followed by
 * BindUIToDataExceptProfiles, because the grids are bound to one chipset object's chip list.
 * SuggestBlinds splits a buy-in over the lowest chips, and BalanceAmountDifference then corrects
 * the total greedily from the highest chip down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using DevExpress.AgMenu;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Chips
{
    public partial class ChipCalculatorView : Page
    {
        /// <summary>
        /// Folder in the application's isolated store that cmdLoadChipset_Click reads from.
        /// </summary>
        const string storageFolder = "Chipsets";

        /// <summary>
        /// Taken from the app in InitializeChipsets during construction; every handler reads and
        /// changes chips through it, so it is set before any of them can run.
        /// </summary>
        Tournament tournament;
        /// <summary>
        /// True between a grid cell's BeginningEdit and CellEditEnded, so the Delete and Insert
        /// keys edit the cell's text instead of removing or adding a whole chip.
        /// </summary>
        bool cellEditing = false;
        SuggestChipsetPopup suggestedChipsetPopUp;
        /// <summary>
        /// Taken when the save submenu opens and cleared on cancel; cmdAccept_Click writes this
        /// copy, not the live chipset, under the name typed in txtFileName.
        /// </summary>
        Chipset copyOfselectedChipset;

        public ChipCalculatorView()
        {
            InitializeComponent();

            // Needs the named controls created by InitializeComponent, and must come before
            // InitializeScreen so the tournament field is set when the screen is set up.
            InitializeChipsets();

            InitializeScreen();

            // Removed again in OnNavigatedFrom together with the two host handlers added in
            // InitializeScreen.
            App.GetApp.Exit += new EventHandler(GetApp_Exit);

            this.Loaded += new RoutedEventHandler(ChipCalculatorView_Loaded);
            
        }

        void ChipCalculatorView_Loaded(object sender, RoutedEventArgs e)
        {
            UIHelper helper = new UIHelper();
            helper.SetupFullscreenKeyboardWarning(this.LayoutRoot);
        }

        void GetApp_Exit(object sender, EventArgs e)
        {
            SaveCurrentChipsetSetting();
        }

        void windowChipset_Closing(object sender, CancelEventArgs e)
        {
            // Hides the chipset window and brings back the button that reopens it;
            // SetChipsetVisiblity does the reverse when the window is shown.
            windowChipset.Visibility = Visibility.Collapsed;
            cmdChangeChipset.Visibility = Visibility.Visible;
        }

        void cmdCopyToClipboardHtml_Click(object sender, EventArgs e)
        {
            CopyToCliboard(ClipboardCopyFormat.HTML);
        }

        void cmdCopyToClipboardBBCode_Click(object sender, EventArgs e)
        {
            CopyToCliboard(ClipboardCopyFormat.BBCode);
        }

        void cmdCopyToClipboardText_Click(object sender, EventArgs e)
        {
            CopyToCliboard(ClipboardCopyFormat.Text);
        }

        void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            copyOfselectedChipset = null;
            menuMain.CloseSubMenus();
        }

        void cmdAccept_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the typed name into the bound copy now, so validation runs on the current
            // text before the error check below.
            BindingExpression expression = txtFileName.GetBindingExpression(TextBox.TextProperty);
            expression.UpdateSource();

            if (!Validation.GetHasError(txtFileName))
            {
                XMLUtils xmlUtils = new XMLUtils();
                // Only a name without a validation error reaches storage; afterwards the grids are
                // rebound to the tournament's current chipset.
                xmlUtils.SaveChipsetToStore(tournament, copyOfselectedChipset, txtFileName.Text);
                menuMain.CloseSubMenus();
                BindUIToDataExceptProfiles();
            }
        }

        void SaveCurrentChipsetSetting()
        {
           
        }

        void Content_Resized(object sender, System.EventArgs e)
        {
            SetScrollViewMaxHeight();
        }

        void Content_FullScreenChanged(object sender, System.EventArgs e)
        {
            SetScrollViewMaxHeight();
            ChangeFullScreenMenuImage();
        }

        void SetScrollViewMaxHeight()
        {
            // 212 pixels are kept for the rest of the page, e.g. a host 700 high gives the scroll
            // viewer at most 488; at 200 or less the previous maximum stays.
            if (Application.Current.Host.Content.ActualHeight > 200)
            {
                PageScrollViewer.MaxHeight = Application.Current.Host.Content.ActualHeight - 212;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The page is built anew on each visit, so the one left lets go of the app and its host.
            Application.Current.Host.Content.Resized -= new EventHandler(Content_Resized);
            Application.Current.Host.Content.FullScreenChanged -= new EventHandler(Content_FullScreenChanged);
            App.GetApp.Exit -= new EventHandler(GetApp_Exit);
        }

        void gridChips_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes and Insert adds a chip only while no cell is being edited (see
            // cellEditing).
            if (e.Key == Key.Delete && !cellEditing)
            {
                DeleteChip();
            }

            else if (e.Key == Key.Insert && !cellEditing)
            {
                AddChip();
            }

        }

        void gridChips_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            cellEditing = true;
        }
        void gridChips_CellEditEnded(object sender, DataGridCellEditEndedEventArgs e)
        {
            cellEditing = false;
        }

        void cmdAddChip_Click(object sender, RoutedEventArgs e)
        {
            AddChip();
        }

        void cmdDelChip_Click(object sender, RoutedEventArgs e)
        {
            DeleteChip();
        }

        void cmdDeleteChipset_Click(object sender, RoutedEventArgs e)
        {
            // The button sits in a chipset row template, so its DataContext is the chipset of that
            // row.
            Chipset c = (Chipset)((Button)sender).DataContext;

            if (UIHelper.MessageBoxAsk("Are you sure you want to permanently delete chipset '" + c.ProfileName + "'", "Delete Chipset?") == MessageBoxResult.OK)
            {


                // The stored file goes first, then the entry in the profile list that feeds the
                // Load submenu.
                XMLUtils.DeleteChipsetFromStorage(c.FileName);

                tournament.Chipsetprofiles.Profiles.Remove(c);

                // Deleting the chipset in use puts the default chipset in its place, rebinds the
                // grids and restarts the tournament with it.
                if (tournament.ChipSet == c)
                {
                    tournament.ChipSet = tournament.Chipsetprofiles.GetDefaultChipset(tournament);
                    BindUIToDataExceptProfiles();

                    UIHelper.ShowAppMessage(SystemMessageType.Chips, "Tourney reset with these chips - you will need to restart", false, true);
                    tournament.InitializeNewTournament();
                }
                else
                {
                    UIHelper.ShowAppMessage(SystemMessageType.Chips, "Chipset deleted successfully...", false, true);
                }
            }
        }

        void cmdChangeChipset_Click(object sender, RoutedEventArgs e)
        {
            SetChipsetVisiblity();
        }

        void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            UIHelper.Control_GotFocus(sender, e);
        }

        void InitializeScreen()
        {
            Application.Current.Host.Content.Resized += new EventHandler(Content_Resized);
            Application.Current.Host.Content.FullScreenChanged += new EventHandler(Content_FullScreenChanged);
            SetScrollViewMaxHeight();

            SetChipsetVisiblity();
            ChangeFullScreenMenuImage();
            CheckCheckUpdatesState();
            SetMenuVisibility();
        }

        void SetChipsetVisiblity()
        {
            // Collapsing here leaves cmdChangeChipset as it is; only the window's Closing handler
            // shows that button again.
            if (windowChipset.Visibility == Visibility.Visible)
            {
                this.windowChipset.Visibility = Visibility.Collapsed;
                
            }
            else
            {
                windowChipset.Visibility = Visibility.Visible;
                cmdChangeChipset.Visibility = Visibility.Collapsed;
            }
        }

        void CheckCheckUpdatesState()
        {
            // MenuHelper decides whether the item is shown; the saved setting, true when never
            // written, is read only when it is visible.
            MenuHelper.SetMenuItemAppInstallAndOOBState(menuCheckAppUpdates);

            if (menuCheckAppUpdates.Visibility == Visibility.Visible)
            {
                menuCheckAppUpdates.IsChecked = Settings.Read<bool>("CheckForUpdatesOnStart", true);
            }
        }

        void InitializeChipsets()
        {
            tournament = App.GetApp.Tournament;
            // The profile list is bound once here; BindUIToDataExceptProfiles rebinds only the
            // tournament and the chip grids, which change when the chipset does.
            menuLoadChipset.ItemsSource = tournament.Chipsetprofiles.Profiles;
            BindUIToDataExceptProfiles();
        }

        void BindUIToDataExceptProfiles()
        {
            this.LayoutRoot.DataContext = tournament;
            // Both grids show the same sorted chip list of the current chipset.
            this.gridChipsInChipset.ItemsSource = tournament.ChipSet.ChipsSorted;
            this.gridChips.ItemsSource = tournament.ChipSet.ChipsSorted;
        }
      
        void PrepareChipsetForSaving()
        {
            // The name box binds to this copy, so the text typed for saving goes into the copy's
            // bound property rather than into the chipset in use.
            copyOfselectedChipset = tournament.ChipSet.ShallowCopy();
            txtFileName.DataContext = copyOfselectedChipset;
            // For a shipped chipset the box gets a placeholder name instead of the copy's own.
            if (tournament.ChipSet.IsShipped)
            {
                txtFileName.Text = "Chipset Name";
            }
        }

        void CopyToCliboard(ClipboardCopyFormat clipboardCopyFormat)
        {
            // Any format not matched below leaves this empty builder, which ends in the "nothing
            // to copy" message like an empty output does.
            StringBuilder sb = new StringBuilder();

            switch (clipboardCopyFormat)
            {
                case ClipboardCopyFormat.HTML:
                    sb = tournament.ChipSet.GetHtmlOutput(tournament);
                    break;
                case ClipboardCopyFormat.BBCode:
                    sb = tournament.ChipSet.GetTextOrBBCodeOutput(tournament, ClipboardCopyFormat.BBCode);
                    break;
                case ClipboardCopyFormat.Text:
                    sb = tournament.ChipSet.GetTextOrBBCodeOutput(tournament, ClipboardCopyFormat.Text);
                    break;
                default:
                    break;
            }

            if (sb.Length == 0)
            {
                UIHelper.ShowAppMessage(SystemMessageType.Chips, "There was nothing to copy to the clipboard...", false, true);
                return;
            }
            else
            {
                Clipboard.SetText(sb.ToString());
                UIHelper.ShowAppMessage(SystemMessageType.Chips, "Chipset copied to clipboard - you can now paste it around the web...", false, true);
            }
        }

        private void AddChip()
        {
            // With a row selected, the new chip goes in at that row's index; otherwise it is
            // appended.
            if (gridChips.SelectedItem != null)
            {
                tournament.ChipSet.InsertNewChip(tournament, this.gridChips.SelectedIndex);
            }
            else
            {
                tournament.ChipSet.AddNewChip(tournament);
            }
        }

        private void DeleteChip()
        {
            if (gridChips.SelectedItem != null)
            {
                // The confirmation names the chip by its colour; nothing is removed without OK.
                Chip c = (gridChips.SelectedItem as Chip);
                if (UIHelper.MessageBoxAsk("Are you sure you want to remove the " + c.ColourInfo.ColorName + " chip?", "Remove this chip?") == MessageBoxResult.OK)
                {
                    tournament.ChipSet.DeleteChip(tournament, c);
                }
            }
            else
            {
                MessageBox.Show("Click on the chip that you want to remove first", "No chip selected", MessageBoxButton.OK);
            }
        }

        void LoadSelectedChipset(Chipset chipsetToLoad)
        {
            // "More..." is a list entry that only shows a message and loads nothing.
            if (chipsetToLoad.ProfileName == "More...")
            {
                UIHelper.ShowAppMessage(SystemMessageType.Chips, "Go to the PTM forums on pokerdiy.com and tell us which chips stacks you use!");
                return;
            }
            else
            {
                // Picking the chipset already in use does nothing, so the tournament is not
                // restarted.
                if (tournament.ChipSet != chipsetToLoad)
                {
                    // Shipped chipsets are read from their file on every load; stored ones only
                    // until they are marked as loaded.
                    if (chipsetToLoad.IsShipped || !chipsetToLoad.IsLoaded)
                    {
                        chipsetToLoad.LoadFromFile(tournament);
                    }
                    tournament.ChipSet = chipsetToLoad;

                    UIHelper.ShowAppMessage(SystemMessageType.Chips, "Tourney reset with these chips", false, true);
                    // The tournament restarts with the new chips, then the grids are rebound to
                    // the new chipset's list.
                    tournament.InitializeNewTournament();

                    BindUIToDataExceptProfiles();
                }
            }
        }

        void ChangeFullScreenMenuImage()
        {
            // The main menu item and the popup menu item are kept in step: same image, tooltip and
            // header.
            if (Application.Current.Host.Content.IsFullScreen)
            {
                imgFullScreen.Source = new BitmapImage(new Uri("../images/NormalScreen.png", UriKind.RelativeOrAbsolute));
                ToolTipService.SetToolTip(menuFullScreen, "Shrink to normal screen mode");
                menuFullScreen.Header = "Exit Fullscreen";

                imgFullScreenPopup.Source = new BitmapImage(new Uri("../images/NormalScreen.png", UriKind.RelativeOrAbsolute));
                ToolTipService.SetToolTip(menuPopupFullScreen, "Shrink to normal screen mode");
                menuPopupFullScreen.Header = "Exit Fullscreen";


            }
            else
            {
                imgFullScreen.Source = new BitmapImage(new Uri("../images/Fullscreen.png", UriKind.RelativeOrAbsolute));
                ToolTipService.SetToolTip(menuFullScreen, "Resize to fullscreen mode");
                menuFullScreen.Header = "Resize to Fullscreen";

                imgFullScreenPopup.Source = new BitmapImage(new Uri("../images/Fullscreen.png", UriKind.RelativeOrAbsolute));
                ToolTipService.SetToolTip(menuPopupFullScreen, "Resize to fullscreen mode");
                menuPopupFullScreen.Header = "Resize to Fullscreen";
            }
        }

        private void menuSoundMute_Click(object sender, EventArgs e)
        {
            App.GetApp.SoundOn = !App.GetApp.SoundOn;
        }

        void menuInstall_Click(object sender, EventArgs e)
        {
            // The menu item is hidden only when Install reports success.
            if (Application.Current.InstallState != InstallState.Installed)
            {
                bool installSuccessful = Application.Current.Install();
                if (installSuccessful)
                {
                    this.menuInstall.Visibility = Visibility.Collapsed;
                }
            }
        }

        void SetMenuVisibility()
        {
            // Called after each toggle of menuMain, so the popup item's image and header offer the
            // opposite of the current state.
            if (menuMain.Visibility == Visibility.Visible)
            {
                this.imgShowMenuPopup.Source = new BitmapImage(new Uri("../images/icons/menu/menuhide.png", UriKind.RelativeOrAbsolute));
                ToolTipService.SetToolTip(menuPopupShowMenu, "You can show/hide the main menu on all pages to give you more space");
                menuPopupShowMenu.Header = "Hide the Main Menu";
            }
            else
            {
                this.imgShowMenuPopup.Source = new BitmapImage(new Uri("../images/icons/menu/menushow.png", UriKind.RelativeOrAbsolute));
                ToolTipService.SetToolTip(menuPopupShowMenu, "You can show/hide the main menu on all pages to give you more space");
                menuPopupShowMenu.Header = "Show the Main Menu";
            }

            
        }

        private void menuFullScreen_Click(object sender, EventArgs e)
        {
            UIHelper.ResizeScreen();
        }

        private void menuShowMenu_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ToggleVisiblity(menuMain);

            SetMenuVisibility();
            
        }

        private void menuHideMenu_Click(object sender, EventArgs e)
        {
            UIHelper.ToggleVisiblity(menuMain);
            SetMenuVisibility();

            UIHelper.ShowAppMessage(SystemMessageType.Tip, "You can show the menu again by Right-clicking your mouse");
        }

        void menuMain_ItemClick(object sender, AgMenuEventEventArgs e)
        {
            // Only items under the Load submenu are handled; their data is the Chipset object from
            // the bound profile list.
            if (e.Item.ParentItem == menuLoadChipset)
            {
                Chipset c = (Chipset)e.Item.Item;
                LoadSelectedChipset(c);
            }
        }

        void menuNewChipset_Click(object sender, EventArgs e)
        {
            // Built as a shipped chipset that points at the blank template, so LoadSelectedChipset
            // reads it from that file; being a new object, it always differs from the one in use,
            // so the tournament always restarts.
            Chipset c = new Chipset();
            c.ProfileName = "New Chipset";
            c.FileURI = "chips/assets/chipsets/ChipsetBlank.xml";
            c.IsShipped = true;
            c.IsLoaded = false;

            LoadSelectedChipset(c);

            // Opens the chipset window if it is hidden, so the new blank chipset can be edited at
            // once.
            if (this.windowChipset.Visibility == Visibility.Collapsed)
            {
                SetChipsetVisiblity();
            }
        }

        void sumMenuItemSave_SubMenuOpened(object sender, EventArgs e)
        {
            // A fresh copy is taken on each opening, so it reflects the chipset in use at that
            // moment.
            PrepareChipsetForSaving();
        }

        void cmdFullScreen_Click(object sender, EventArgs e)
        {
            UIHelper.ResizeScreen();
        }

        void menuCheckAppUpdates_Click(object sender, EventArgs e)
        {
            // Stored for the next start; CheckCheckUpdatesState reads the same key.
            Settings.Write<Boolean>("CheckForUpdatesOnStart", this.menuCheckAppUpdates.IsChecked);
        }

        void sliderChips_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (tournament.ChipSet != null)
            {
                foreach (Chip chip in tournament.ChipSet.Chips)
                {
                    chip.NumberPerPlayer = chip.NumberPerPlayer + 1;
                }
            }

        }

        void cmdMoreChips_Click(object sender, RoutedEventArgs e)
        {
            // Trades one of the second listed chip for round(v2 / v1) of the first, e.g. values 25
            // and 100 give 4: the first chip gains 4 and the second loses 1. List order is used,
            // not value order; needs at least two chips and a non-zero first value.
            Chip chip1 = tournament.ChipSet.Chips[0];

            Chip chip2 = tournament.ChipSet.Chips[1];

            decimal chip1value = chip1.ChipValue;
            decimal chip2value = chip2.ChipValue;

            int multipler = Convert.ToInt32(Math.Round(chip2value / chip1value, 0));

            chip1.NumberPerPlayer = chip1.NumberPerPlayer + multipler;

            chip2.NumberPerPlayer = chip2.NumberPerPlayer - 1;

        }

        void cmdLessChips_Click(object sender, RoutedEventArgs e)
        {
            Chip chip1 = tournament.ChipSet.Chips[0];

            Chip chip2 = tournament.ChipSet.Chips[1];

            decimal chip1value = chip1.ChipValue;
            decimal chip2value = chip2.ChipValue;

            // Same ratio as cmdMoreChips_Click, applied the other way: the first chip loses the
            // multiplier and the second gains 1.
            int multipler = Convert.ToInt32(Math.Round(chip2value / chip1value, 0));

            chip1.NumberPerPlayer = chip1.NumberPerPlayer - multipler;

            chip2.NumberPerPlayer = chip2.NumberPerPlayer + 1;

        }

        void cmdSuggestChipset_Click(object sender, RoutedEventArgs e)
        {
            // A new popup is made on each click and seeded with the chipset in use.
            suggestedChipsetPopUp = new SuggestChipsetPopup();
            suggestedChipsetPopUp.SelectedChipset = tournament.ChipSet;
            suggestedChipsetPopUp.Show();
            suggestedChipsetPopUp.OkClicked += new EventHandler(suggestBlinds_OkClicked);
            
        }

        void suggestBlinds_OkClicked(object sender, EventArgs e)
        {
        }


        public void SuggestBlinds(decimal desiredBuyInPerPlayer)
        {
            // The three shares go to the three lowest chips; higher chips, and chips with no value
            // yet, get no share. When the shares don't reach 100 the balance step makes up the rest.
            int[] percents = { 60, 30, 10 };

            // A sorted view over the same chip objects: setting NumberPerPlayer on them changes
            // the chipset, while the source list keeps its order.
            PagedCollectionView pc = new PagedCollectionView(tournament.ChipSet.Chips);

            pc.SortDescriptions.Add(new SortDescription("ChipValue", ListSortDirection.Ascending));

            int chipIndex = 0;

            foreach (Chip chip in pc)
            {
                if (chip.ChipValue == 0) { continue; }
                // Each chip gets floor(buy-in × share / value), e.g. buy-in 1000 with chips 5, 25
                // and 100 gives 600/5 = 120, 300/25 = 12 and 100/100 = 1; a fourth chip gets 0.
                chip.NumberPerPlayer = Convert.ToInt32(Math.Floor(Convert.ToDouble((desiredBuyInPerPlayer * (chipIndex < percents.Length ? percents[chipIndex] : 0) / 100) / chip.ChipValue)));
                chipIndex = chipIndex + 1;
            }

            

            // Flooring can leave a gap, e.g. a third-lowest chip of 1000 gets floor(100/1000) = 0;
            // the signed difference from the target is passed on, so a shortfall gives a negative
            // amount and chips are added.
            if (tournament.TotalTotalValuePerPlayer != desiredBuyInPerPlayer)
            {
                decimal val = tournament.TotalTotalValuePerPlayer - desiredBuyInPerPlayer;
                BalanceAmountDifference(val);
            }
        }

        /// <summary>
        /// Greedy correction from the highest value down. A negative amount adds chips and a
        /// positive one removes them. The return value is whatever no chip value could cover, e.g.
        /// 3 left over when the smallest chip is 5. Chips with no value yet are passed over.
        /// </summary>
        private decimal BalanceAmountDifference(decimal amount)
        {
            // Descending order lets the largest chip that fits take as much of the amount as it
            // can before smaller chips are tried.
            PagedCollectionView pc = new PagedCollectionView(tournament.ChipSet.Chips);

            pc.SortDescriptions.Add(new SortDescription("ChipValue", ListSortDirection.Descending));

            int factor = 0;

            foreach (Chip chip in pc)
            {
                // Chips worth more than what is left, and chips with no value, are passed over;
                // e.g. −130 with chips 100, 25 and 5 adds 1, 1 and 1 and ends at 0.
                if (chip.ChipValue != 0 && Math.Abs(amount) / chip.ChipValue >= 1)
                {
                    factor = Convert.ToInt32(Math.Floor(Convert.ToDouble(Math.Abs(amount) / chip.ChipValue)));


                    if (amount < 0)
                    {
                        chip.NumberPerPlayer = chip.NumberPerPlayer + factor;
                        amount = amount + (factor * chip.ChipValue);
                    }
                    else
                    {
                        chip.NumberPerPlayer = chip.NumberPerPlayer - factor;
                        amount = amount - (factor * chip.ChipValue);
                    }
                }

                // Stops as soon as the amount is covered exactly, so smaller chips keep their
                // counts.
                if (amount == 0)
                {
                    break;
                }

            }

            return amount;
        }
        void txtBuyIn_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // Chip counts follow the buy-in only while the link box is checked.
            if (chkLinkBlind.IsChecked.Value)
            {
                SuggestBlinds(Convert.ToDecimal(txtBuyIn.Value));
            }

        }

        void cmdLoadChipset_Click(object sender)
        {
            Chip chip = new Chip();

            if (IsolatedStorageFile.IsEnabled)
            {
                // The using covers the whole if statement below, so the store stays open while the
                // file is read.
                using (IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication())
                if (fileStore.DirectoryExists(storageFolder))
                {
                    if (fileStore.FileExists(Path.Combine(storageFolder, "myFile.xml")))
                    {
                        using (IsolatedStorageFileStream isfsRead =
                            fileStore.OpenFile(Path.Combine(storageFolder, "myFile.xml"), FileMode.Open))
                        {
                            DataContractSerializer dataDeserializer = new DataContractSerializer(typeof(Chip));
                            // The file holds a single Chip written with DataContractSerializer;
                            // when it is missing, the new Chip made above is shown instead.
                            chip = (Chip)dataDeserializer.ReadObject(isfsRead);
                        }
                    }

                    MessageBox.Show(chip.ChipValue.ToString());
                }
            }
        }
    }
}
