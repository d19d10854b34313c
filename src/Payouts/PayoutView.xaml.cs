/*
 * Drives a page that edits the active tournament's blind levels in a grid and loads, saves and
 * deletes stored blind sets through the main menu. It also keeps the full-screen, menu-visibility,
 * install and update-check menu items in step with the app. The tournament comes from the app
 * once, and every edit works on its BlindSet. Whenever that set is replaced,
 * BindUIToDataExceptProfiles rebinds the page. Saving is two steps: opening the save submenu makes
 * a copy bound to the file name box, and Accept hands that copy to XMLUtils.SaveBlindsetToStore.
 * Handlers on the app-wide host are attached at construction and removed when the page is
 * navigated away from.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using TourneyManager.Common;
using TourneyManager.Timer;
using DevExpress.AgMenu;

namespace TourneyManager.Payouts
{
    public partial class PayoutView : Page
    {
        /// <summary>
        /// The app-wide tournament, taken in InitializeBlindset. Grid edits and profile loads
        /// change its BlindSet in place.
        /// </summary>
        TourneyManager.Common.Tourney.Tournament tournament;
        /// <summary>
        /// Made when the save submenu opens, edited through txtFileName, and passed to the save on
        /// Accept. Cancel sets it back to null.
        /// </summary>
        private Blindset copyOfselectedBlindset;
        /// <summary>
        /// True from a cell's BeginningEdit to its CellEditEnded, so Delete and Insert typed inside
        /// a cell are not taken as row commands.
        /// </summary>
        private bool cellEditing;
 
        public PayoutView()
        {
            // Must run first, because the two calls after it use named elements from the markup.
            InitializeComponent();
            InitializeBlindset();
            InitializeScreen();
        }

        private void Content_Resized(object sender, System.EventArgs e)
        {
            SetScrollViewMaxHeight();
        }

        private void Content_FullScreenChanged(object sender, System.EventArgs e)
        {
            SetScrollViewMaxHeight();
            ChangeFullScreenMenuImage();
        }

        private void SetScrollViewMaxHeight()
        {
            // The viewer is capped at the host height minus 185 pixels, so 800 gives 615. At 200
            // or less the earlier cap stays.
            if (App.Current.Host.Content.ActualHeight > 200)
            {
                PageScrollViewer.MaxHeight = App.Current.Host.Content.ActualHeight - 185;
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The page is built anew on each visit, so the one left lets go of the app-wide host.
            Application.Current.Host.Content.Resized -= new System.EventHandler(Content_Resized);
            Application.Current.Host.Content.FullScreenChanged -= new System.EventHandler(Content_FullScreenChanged);
        }

        private void gridLevels_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete removes the selected level and Insert adds a regular level, but only while no
            // cell is being edited.
            if (e.Key == System.Windows.Input.Key.Delete && !this.cellEditing)
            {
                DeleteBlind();
            } 
            else
            {
                if (e.Key == System.Windows.Input.Key.Insert && !this.cellEditing)
                {
                    AddBlind(false);
                }
            }
        }

        private void gridLevels_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            this.cellEditing = true;
        }

        private void gridLevels_CellEditEnded(object sender, DataGridCellEditEndedEventArgs e)
        {
            this.cellEditing = false;
        }

        private void cmdAddBreak_Click(object sender, RoutedEventArgs e)
        {
            AddBlind(true);
        }

        private void cmdAdd_Click(object sender, RoutedEventArgs e)
        {
            AddBlind(false);
        }

        private void cmdDel_Click(object sender, RoutedEventArgs e)
        {
            DeleteBlind();
        }

        private void gridLevels_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // The cast assumes each row's data is a Blind.
            Blind b = (Blind)e.Row.DataContext;
            if (b.IsBreak)
            {
                e.Row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
                e.Row.Background.Opacity = 0.4;
            }
            else
            {
                // A recycled row may still carry a break's grey; null gives the grid's own colour.
                e.Row.Background = null;
            }
        }
        
        #region Blindset management
        /// <summary>
        /// Drops the pending copy, so nothing is saved until the submenu opens again and makes a
        /// new one.
        /// </summary>
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.copyOfselectedBlindset = null;
            this.menuMain.CloseSubMenus();
        }

        private void cmdAccept_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the typed name into the copy's bound property at once, so the validation
            // check below sees the current text.
            BindingExpression expression = txtFileName.GetBindingExpression(TextBox.TextProperty);
            expression.UpdateSource();
            // Make sure the entry is valid
            if (!Validation.GetHasError(txtFileName))
            {
                XMLUtils xmlUtils = new XMLUtils();
                // The save may ask before overwriting and may make the copy the active set. The
                // submenu closes even if the overwrite is declined.
                xmlUtils.SaveBlindsetToStore(this.tournament, this.copyOfselectedBlindset, this.txtFileName.Text);
                this.menuMain.CloseSubMenus();
            }
        }

        private void cmdDeleteBlindset_Click(object sender, RoutedEventArgs e)
        {
            // Get selected item
            Blindset s = (Blindset)((Button)sender).DataContext;
            if (UIHelper.MessageBoxAsk(string.Format("Are you sure you want to permanently delete the blinds '{0}'", s.ProfileName), "Delete Blinds?") == MessageBoxResult.OK)
            {
                XMLUtils.DeleteBlindsetFromStorage(s.FileName);
                // If the deleted set is the active one, the profiles' default takes its place and
                // the page rebinds. This happens before the list entry is removed.
                if (this.tournament.BlindSet == s)
                {
                    this.tournament.BlindSet = this.tournament.Blindsetprofiles.GetDefaultBlindset(this.tournament);
                    BindUIToDataExceptProfiles();
                }
                this.tournament.Blindsetprofiles.Profiles.Remove(s);
                UIHelper.ShowAppMessage(SystemMessageType.Blinds, "Blinds deleted successfully...");
            }
        }
        #endregion

        #region Reusable Methods

        /// <summary>
        /// Attaches handlers to the app-wide host. OnNavigatedFrom detaches them again.
        /// </summary>
        private void InitializeScreen()
        {
            // If we change the size of the app - resize the blinds grid
            Application.Current.Host.Content.Resized += new System.EventHandler(Content_Resized);
            Application.Current.Host.Content.FullScreenChanged += new System.EventHandler(Content_FullScreenChanged);
            SetScrollViewMaxHeight();
            ChangeFullScreenMenuImage();
            CheckCheckUpdatesState();
            SetMenuVisibility();
        }

        private void InitializeBlindset()
        {
            // Bind the new blindsets loader to our menu and load it up!
            this.tournament = App.GetApp.Tournament;
            // The menu lists the profile collection itself, so adding or removing a profile
            // changes that collection, not this binding.
            this.menuLoadBlindset.ItemsSource = this.tournament.Blindsetprofiles.Profiles;
            BindUIToDataExceptProfiles();
        }

        private void CheckCheckUpdatesState()
        {
            // The helper decides whether the update item shows. Its check state is read from
            // settings only when it is visible, defaulting to true.
            MenuHelper.SetMenuItemAppInstallAndOOBState(this.menuCheckAppUpdates);
            if (this.menuCheckAppUpdates.Visibility == Visibility.Visible)
            {
                this.menuCheckAppUpdates.IsChecked = Settings.Read<bool>("CheckForUpdatesOnStart", true);
            }
        }

        /// <summary>
        /// Must be called each time tournament.BlindSet is replaced, or the page stays bound to the
        /// old set. The profile menu needs no rebinding, because its source is the profile list.
        /// </summary>
        private void BindUIToDataExceptProfiles()
        {
            this.LayoutRoot.DataContext = tournament.BlindSet;

            // Bind the blinds
            this.gridLevels.DataContext = tournament.BlindSet;
            this.gridLevels.ItemsSource = tournament.BlindSet.Blinds;
        }

        private void AddBlind(bool IsBreak)
        {
            // With a row selected, the new level goes in relative to that index. With none, it is
            // appended.
            if (this.gridLevels.SelectedItem != null)
            {
                this.tournament.BlindSet.InsertNewBlind(IsBreak, this.gridLevels.SelectedIndex);
            }
            else
            {
                this.tournament.BlindSet.AddNewBlind(IsBreak);
            }
        }

        /// <summary>
        /// Asks for confirmation before removing the selected level. With no row selected it only
        /// shows a hint.
        /// </summary>
        private void DeleteBlind()
        {
            if (this.gridLevels.SelectedItem != null)
            {
                Blind blind = this.gridLevels.SelectedItem as Blind;
                // We are attempting to delete an existing blind !
                MessageBoxResult result = MessageBox.Show("Are you sure you want to remove this level?", "Remove this level?", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    this.tournament.BlindSet.DeleteBlind(blind);
                }
            }
            else
            {
                MessageBox.Show("Click on the level that you want to remove first", "No level selected", MessageBoxButton.OK);
                return;
            }
        }

        /// <summary>
        /// The copy is bound to txtFileName, so typing a name edits the copy, not the live set.
        /// Shipped sets show a prompt in the box instead of their own name.
        /// </summary>
        private void PrepareBlindsetForSaving()
        {
            this.copyOfselectedBlindset = this.tournament.BlindSet.ShallowCopy();
            this.txtFileName.DataContext = this.copyOfselectedBlindset;
            if (this.tournament.BlindSet.IsShipped)
            {
                this.txtFileName.Text = "Name these Blinds";
            }
        }

        private void LoadBlindset(Blindset blindsetToLoad)
        {
            // Check if they clicked on "more" - just return
            if (blindsetToLoad.ProfileName == "More...")
            {
                UIHelper.ShowAppMessage(SystemMessageType.Payouts,
                                        "Go to the PTM forums on tourneyforums.example and let us know your payout structures");
                return;
            }

            // Picking the set already active does nothing. Otherwise nothing changes unless the
            // user agrees to restart.
            if (this.tournament.BlindSet != blindsetToLoad && UIHelper.MessageBoxAsk("Loading these blinds will restart your poker tournament - continue?", "Restart Tourney?") == MessageBoxResult.OK)
            {
                // It's a new blindset - lets load it
                this.tournament.BlindSet = blindsetToLoad;
                // Shipped sets are read from their file on every load. Stored sets are read only
                // if they were never loaded.
                if (this.tournament.BlindSet.IsShipped || !this.tournament.BlindSet.IsLoaded)
                {
                    this.tournament.BlindSet.LoadFromFile(this.tournament);
                }
                // Initialize
                this.tournament.InitializeNewTournament();
                // Bind our UI
                BindUIToDataExceptProfiles();

            }
        }
        #region UIHelpers

        private void menuSoundMute_Click(object sender, System.EventArgs e)
        {
            App.GetApp.SoundOn = !App.GetApp.SoundOn;
        }

        private void menuInstall_Click(object sender, System.EventArgs e)
        {
            // The install item is hidden only when Install() reports success.
            if (Application.Current.InstallState != InstallState.Installed)
            {
                bool isInstalled = Application.Current.Install();
                if (isInstalled)
                {
                    this.menuInstall.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void ChangeFullScreenMenuImage()
        {
            // The main menu and the popup menu get the same image, tooltip and header. Each shows
            // the mode the user would switch to.
            if (App.Current.Host.Content.IsFullScreen)
            {
                this.imgFullScreen.Source = new BitmapImage(new System.Uri("../images/NormalScreen.png", System.UriKind.Relative));
                ToolTipService.SetToolTip(this.menuFullScreen, "Shrink to normal screen mode");
                this.menuFullScreen.Header = "Exit Fullscreen";

                this.imgFullScreenPopup.Source = new BitmapImage(new System.Uri("../images/NormalScreen.png", System.UriKind.Relative));
                ToolTipService.SetToolTip(this.menuPopupFullScreen, "Shrink to normal screen mode");
                this.menuPopupFullScreen.Header = "Exit Fullscreen";
            }
            else
            {
                this.imgFullScreen.Source = new BitmapImage(new System.Uri("../images/Fullscreen.png", System.UriKind.Relative));
                ToolTipService.SetToolTip(this.menuFullScreen, "Resize to fullscreen mode");
                this.menuFullScreen.Header = "Resize to Fullscreen";

                this.imgFullScreenPopup.Source = new BitmapImage(new System.Uri("../images/Fullscreen.png", System.UriKind.Relative));
                ToolTipService.SetToolTip(this.menuPopupFullScreen, "Resize to fullscreen mode");
                this.menuPopupFullScreen.Header = "Resize to Fullscreen";
            }
        }

        private void SetMenuVisibility()
        {
            // Reads the current visibility of menuMain, so it runs after each toggle to keep the
            // popup's image and header in step.
            if (this.menuMain.Visibility == Visibility.Visible)
            {
                this.imgShowMenuPopup.Source = new BitmapImage(new System.Uri("../images/icons/menu/menuhide.png", System.UriKind.Relative));
                ToolTipService.SetToolTip(this.menuPopupShowMenu, "You can show/hide the main menu on all pages to give you more space");
                this.menuPopupShowMenu.Header = "Hide the Main Menu";
            }
            else
            {
                this.imgShowMenuPopup.Source = new BitmapImage(new System.Uri("../images/icons/menu/menushow.png", System.UriKind.Relative));
                ToolTipService.SetToolTip(this.menuPopupShowMenu, "You can show/hide the main menu on all pages to give you more space");
                this.menuPopupShowMenu.Header = "Show the Main Menu";
            }
        }

        private void menuFullScreen_Click(object sender, System.EventArgs e)
        {
            UIHelper.ResizeScreen();
        }
        
        private void menuShowMenu_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ToggleVisiblity(this.menuMain);
            SetMenuVisibility();
        }

        private void menuHideMenu_Click(object sender, System.EventArgs e)
        {
            UIHelper.ToggleVisiblity(this.menuMain);
            SetMenuVisibility();
            UIHelper.ShowAppMessage(SystemMessageType.Tip, "You can show the menu again by Right-clicking your mouse");
        }
        #endregion

        private void menuMain_ItemClick(object sender, AgMenuEventEventArgs e)
        {
            // Check if we are loading a blindset
            if (e.Item.ParentItem == this.menuLoadBlindset)
            {
                Blindset profile = (Blindset)e.Item.Item;
                LoadBlindset(profile);
            }
        }

        private void menuNewBlindset_Click(object sender, System.EventArgs e)
        {
            // Marked shipped and not loaded, so LoadBlindset reads the blank file. Later,
            // PrepareBlindsetForSaving puts a naming prompt in the box, and the save stores it as
            // a new profile.
            Blindset blindsetToLoad = new Blindset()
                                      	{
                                      		ProfileName = "New Blinds",
                                      		FileURI = "timer/assets/Blindsets/BlindsetBlank.xml",
                                      		IsShipped = true,
                                      		IsLoaded = false
                                      	};
            LoadBlindset(blindsetToLoad);
        }

        private void sumMenuItemSave_SubMenuOpened(object sender, System.EventArgs e)
        {
            // A new copy is taken each time the submenu opens, so Accept saves the state at that
            // moment, not the state at an earlier opening.
            PrepareBlindsetForSaving();
        }

        private void cmdFullScreen_Click(object sender, System.EventArgs e)
        {
            UIHelper.ResizeScreen();
        }
        #endregion

        private void menuCheckAppUpdates_Click(object sender, System.EventArgs e)
        {
            // Stores the choice under the same key that CheckCheckUpdatesState reads at startup.
            Settings.Write("CheckForUpdatesOnStart", this.menuCheckAppUpdates.IsChecked);
        }

    }
}
