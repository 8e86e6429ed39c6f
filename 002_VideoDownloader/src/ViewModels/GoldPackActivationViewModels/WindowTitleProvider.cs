/*
 * A non-visual control that derives a window title from its other dependency properties. Title is
 * the output: it is set to InstallingTitle while IsInstalling is true, and to DefaultTitle
 * otherwise. It is recomputed whenever one of those three inputs changes. The strings default to
 * empty and the flag defaults to false.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoDownloader.ViewModels.GoldPackActivationViewModels
{
    class WindowTitleProvider : Control
    {
        /// <summary>
        /// A value assigned here directly is overwritten the next time IsInstalling, DefaultTitle
        /// or InstallingTitle changes.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(WindowTitleProvider), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DefaultTitleProperty = DependencyProperty.Register("DefaultTitle", typeof(string), typeof(WindowTitleProvider), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty InstallingTitleProperty = DependencyProperty.Register("InstallingTitle", typeof(string), typeof(WindowTitleProvider), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsInstallingProperty = DependencyProperty.Register("IsInstalling", typeof(bool), typeof(WindowTitleProvider), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string DefaultTitle
        {
            get { return (string)GetValue(DefaultTitleProperty); }
            set { SetValue(DefaultTitleProperty, value); }
        }

        public string InstallingTitle
        {
            get { return (string)GetValue(InstallingTitleProperty); }
            set { SetValue(InstallingTitleProperty, value); }
        }

        public bool IsInstalling
        {
            get { return (bool)GetValue(IsInstallingProperty); }
            set { SetValue(IsInstallingProperty, value); }
        }

        /// <summary>
        /// Title is recomputed when IsInstalling or either title text changes.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == IsInstallingProperty || e.Property == DefaultTitleProperty || e.Property == InstallingTitleProperty)
            {
                // For example, with IsInstalling true and InstallingTitle "Installing", Title
                // becomes "Installing", and setting IsInstalling to false switches it to
                // DefaultTitle. Assigning Title re-enters this method, but Title is not in the
                // condition, so there is no loop.
                Title = IsInstalling ? InstallingTitle : DefaultTitle;
            }
            // The base call keeps the normal dependency-property change handling.
            base.OnPropertyChanged(e);
        }
    }
}
