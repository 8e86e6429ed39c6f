/*
 * Code-behind for the Options window that runs an add-account drop-out. It opens the drop-out at
 * the centre of the add-account button. It hides the drop-out on a click outside it, a window
 * move, a tab switch, or a confirm, cancel or close message on the shared mediator. Tab and move
 * events publish CloseDropOutRequested instead of hiding directly, so they reach this window's
 * CloseDropOut through its mediator registration. The password is copied by hand between the
 * password box and the EditAccountViewModel that is the drop-out's data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Mediator;
using Dravoto.CustomControls;
using RalsaBex;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views {
    public partial class Options {
        public Options() {
            InitializeComponent();

            // TryFindResource returns null when no resource has this key, which leaves the window
            // without an explicit style instead of throwing.
            Style = (Style)TryFindResource("MyWindowStyle");
            MouseDown += OptionsMouseDown;
            LocationChanged += OptionsLocationChanged;
            tabControl.SelectionChanged += TabControlSelectionChanged;

            Mediator<ViewModelMessage>.Instance.Register(AddAccountConfirmed, ViewModelMessage.AddAccountConfirmed);
            Mediator<ViewModelMessage>.Instance.Register(AddAccountCancelled, ViewModelMessage.AddAccountCancelled);
            Mediator<ViewModelMessage>.Instance.Register(CloseDropOut, ViewModelMessage.CloseDropOutRequested);
        }

        private void CloseDropOut(object obj) {
            addAccountDropOut.IsShown = false;
        }

        private void AddAccountCancelled(object obj) {
            CloseDropOut(null);
        }

        private void AddAccountConfirmed(object obj) {
            CloseDropOut(null);
        }

        private static void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectionChanged bubbles up from selectors nested inside tabs, so only a change
            // raised by a TabControl closes the drop-out.
            if (e.Source is TabControl) {
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CloseDropOutRequested, null);
            }
        }

        private static void OptionsLocationChanged(object sender, EventArgs e) {
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CloseDropOutRequested, null);
        }

        private void OptionsMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (this.addAccountDropOut.IsMouseOver == false) {
                CloseDropOut(null);
            }
        }

        /// <summary>
        /// The drop-out's login and password are reset through the view model, so the next opening
        /// starts from reset values.
        /// </summary>
        private void DropOutIsClosing(object sender) {
            this.addAccountDropOut.CanClose = false;
            this.addAccountDropOut.IsShown = false;

            var editAccountViewModel = this.addAccountDropOut.DataContext as EditAccountViewModel;
            if (editAccountViewModel != null) {
                editAccountViewModel.ResetLoginPassword();
            }
        }

        private void BtnAddAccountClick(object sender, RoutedEventArgs e) {
            // For example, a 100x30 button whose top-left is at (200, 40) gives a placement point
            // of (250, 55), its centre in window coordinates.
            Point buttonPosition = this.btnAddAccount.TranslatePoint(new Point(), this);
            Point point = new Point(buttonPosition.X + this.btnAddAccount.ActualWidth / 2, buttonPosition.Y + this.btnAddAccount.ActualHeight / 2);
            this.addAccountDropOut.PlacementPoint = point;
            // The password box can't be bound, so it takes the password the drop-out keeps.
            this.passwordBox.Password = EditAccount.Password ?? string.Empty;

            // This must come before IsShown is set, because CloseDropOut ignores its argument and
            // would hide the newly shown drop-out.
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CloseDropOutRequested, this);

            this.addAccountDropOut.IsShown = true;
        }

        /// <summary>
        /// A direct cast, unlike DropOutIsClosing, so a data context of another type throws instead
        /// of yielding null.
        /// </summary>
        private EditAccountViewModel EditAccount => (EditAccountViewModel)this.addAccountDropOut.DataContext;

        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e) {
            EditAccount.Password = this.passwordBox.Password;
        }

        private void PasswordLinkClick(object sender, RoutedEventArgs e) {
            // The show link swaps the password box for a text box bound to the same password; the
            // hide link swaps them back.
            bool show = sender == this.showPasswordLink;
            // Refreshing from the view model carries text typed in the visible text box back into
            // the password box. That raises PasswordChanged, which writes the same value back.
            this.passwordBox.Password = EditAccount.Password ?? string.Empty;
            this.passwordBox.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            this.passwordTextBox.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            ((TextBlock)this.showPasswordLink.Parent).Visibility = this.passwordBox.Visibility;
            ((TextBlock)this.hidePasswordLink.Parent).Visibility = this.passwordTextBox.Visibility;
        }

        /// <summary>
        /// The cast throws if the window's DataContext is not an OptionsViewModel.
        /// </summary>
        private void SpeedLimitComboBoxDropDownOpened(object sender, EventArgs e) {
            ((OptionsViewModel)DataContext).SpeedListOpened.Execute(null);
        }
    }
}
