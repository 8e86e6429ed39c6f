/*
 * Code-behind for the history window. It restores the window's position, size, list layout and
 * maximized state from the user settings when it is built, and writes them back to the registry
 * each time the user closes it. Closing only hides the window, so the same instance can be shown
 * again. Whenever the text changes, the search box switches between a plain look and a search look
 * with a reset button, and a hint label shows while the box is empty and unfocused.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dravoto.CustomControls;
using VideoDownloader.Settings;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views
{
    public partial class HistoryView : NonRectWindow
    {
        /// <summary>
        /// Stored in the user settings. Unknown is written when neither radio button is checked,
        /// and ApplyHistorySettings ignores it.
        /// </summary>
        public enum ListLayout
        {
            Unknown = -1,
            Wrap = 0,
            Stack = 1
        }

        /// <summary>
        /// Tracks which look the search box has, so the layout changes happen only when it switches
        /// between the two.
        /// </summary>
        private bool _searchMode;

        public HistoryView()
        {
            InitializeComponent();

            Style = (Style)TryFindResource("MyWindowStyle");

            _searchMode = false;
            ApplyHistorySettings();
        }
        
        private void UpdateSearchToolTipVisibility()
        {
            // Hidden rather than Collapsed keeps the label's space in the layout.
            if (string.IsNullOrEmpty(tbSearch.Text) && !tbSearch.IsFocused)
            {
                lblSearchToolTip.Visibility = Visibility.Visible;
            }
            else
            {
                lblSearchToolTip.Visibility = Visibility.Hidden;
            }
        }

        private void UpdateSearchBoxDisplayMode()
        {
            // Whitespace-only text counts as no search here, even though the hint label above
            // still hides for it.
            if (!string.IsNullOrWhiteSpace(tbSearch.Text))
            {
                // searching...
                if (_searchMode == false)
                {
                    // In search mode the box gives up the second column to the reset button. The
                    // -5 right margin and 5 right padding go back to zero when the search ends.
                    tbSearch.Margin = new Thickness(0, 0, -5, 0);
                    tbSearch.Padding = new Thickness(0, 0, 5, 0);
                    Grid.SetColumnSpan(tbSearch, 1);
                    btnResetSearch.Visibility = Visibility.Visible;
                    imgSearch.Visibility = Visibility.Hidden;
                    _searchMode = true;
                }
            }
            else
            {
                // not searching...
                if (_searchMode == true)
                {
                    tbSearch.Margin = new Thickness(0, 0, 0, 0);
                    tbSearch.Padding = new Thickness(0, 0, 0, 0);
                    Grid.SetColumnSpan(tbSearch, 2);
                    btnResetSearch.Visibility = Visibility.Hidden;
                    imgSearch.Visibility = Visibility.Visible;
                    _searchMode = false;
                }
            }
        }

        private void tbSearch_FocusChanged(object sender, RoutedEventArgs e)
        {
            UpdateSearchToolTipVisibility();
        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateSearchToolTipVisibility();
            UpdateSearchBoxDisplayMode();
        }

        private void btnResetSearch_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text raises TextChanged, which switches the box back to its plain look.
            tbSearch.Text = "";
        }

        private void ApplyHistorySettings()
        {
            var pos = UserSettings.Instance.HistoryFormPosition;
            // NegativeInfinity in either coordinate marks a position that was never saved, and the
            // window then keeps its default startup location.
            if (pos.X != Double.NegativeInfinity && pos.Y != Double.NegativeInfinity)
            {
                Left = pos.X;
                Top = pos.Y;
                WindowStartupLocation = WindowStartupLocation.Manual;
            }

            var size = UserSettings.Instance.HistoryFormSize;
            if (size != Size.Empty)
            {
                Width = size.Width;
                Height = size.Height;
            }

            var listLayout = UserSettings.Instance.HistoryListLayout;
            // An Unknown layout matches no case, so both radio buttons stay as they are.
            switch (listLayout)
            {
                case ListLayout.Wrap:
                    rbWrapMode.IsChecked = true;
                    break;
                
                case ListLayout.Stack:
                    rbStackMode.IsChecked = true;
                    break;
            }

            if (UserSettings.Instance.HistoryFormMaximazed)
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        private void SaveHistorySettings()
        {
            // RestoreBounds gives the normal-state bounds, so a maximized window still saves its
            // unmaximized position and size.
            UserSettings.Instance.HistoryFormPosition = new Point(this.RestoreBounds.Left, this.RestoreBounds.Top);

            UserSettings.Instance.HistoryFormSize = new Size(this.RestoreBounds.Width, this.RestoreBounds.Height);

            if (rbStackMode.IsChecked == true)
            {
                UserSettings.Instance.HistoryListLayout = ListLayout.Stack;
            }
            else if (rbWrapMode.IsChecked == true)
            {
                UserSettings.Instance.HistoryListLayout = ListLayout.Wrap;
            }
            else
            {
                UserSettings.Instance.HistoryListLayout = ListLayout.Unknown;
            }
            
            UserSettings.Instance.HistoryFormMaximazed = (this.WindowState == WindowState.Maximized);

            UserSettings.Instance.SaveToRegistry();
        }

        private void NonRectWindow_Closing(object sender, CancelEventArgs e)
        {
            // Settings are saved before hiding on every close attempt. Cancelling the close keeps
            // the window object alive so it can be shown again.
            SaveHistorySettings();

            // do not close window, just hide it
            Hide();
            e.Cancel = true;
        }

        #region Mouse Actions

        private void lvHistory_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A mouse-down that reaches the list clears its selection.
            lvHistory.SelectedItem = null;
        }

        private void lvFoundHistory_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            lvFoundHistory.SelectedItem = null;
        }

        #endregion


        public void UpdateTileMode(Boolean tileModeEnabled)
        {
            // With tile mode off, the stack layout is checked and the wrap button is disabled. The
            // stack button stays enabled either way.
            rbWrapMode.IsChecked = tileModeEnabled;
            rbStackMode.IsChecked = !tileModeEnabled;
            rbWrapMode.IsEnabled = tileModeEnabled;
        }
    }
}
