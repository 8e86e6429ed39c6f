using System.Windows;
using System.Windows.Input;
using Common.Mediator;
using Dravoto.CustomControls;
using VideoDownloader.ViewModels;
using ViewModelMessage = RalsaBex.ViewModelMessage;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The login to a site that asks for one; a login that succeeds closes it through the view
    /// model, cancel closes it here.
    /// </summary>
    public partial class LoginView : NonRectWindow
    {
        public LoginView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }

        private LoginViewModel Login => (LoginViewModel)DataContext;

        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            Login.UpdatePasswordCommand.Execute(passwordBox);
        }

        /// <summary>
        /// The password typed in the shown box goes back to the hidden one.
        /// </summary>
        private void ShowPasswordClick(object sender, RoutedEventArgs e)
        {
            passwordBox.Password = Login.PasswordString ?? string.Empty;
        }

        private void PasswordKeyUp(object sender, KeyEventArgs e)
        {
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.ShowCapsLockOnWarningInLogin, Keyboard.IsKeyToggled(Key.CapsLock));
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            AnimatedClose();
        }
    }
}
