/*
 * Offers the user an update at most once every set number of days and, on request, starts the
 * online installer. UpdateWindowPresenter asks UpdateWindowViewModel, which asks
 * UpdateWindowModel: the web settings must have "Enabled" set, the installed version must not be
 * one an update was started from, and at least "ShowEveryDays" days must have passed since the
 * LastShown ticks kept in the registry. When the window opens, the view model writes the current
 * ticks to LastShown. The update command sends an analytics hit, records the current version
 * through NotificationAfterInstallationDetector, runs the installer and shuts the application
 * down. RegistrySettings is the store these classes share.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common.Commands;
using Common.Interfaces;
using Common.Tools;
using Common.ViewModels;
using GAnalytics;
using GAnalytics.Parameters.Events;
using Newtonsoft.Json.Linq;
using ProductUpdater.Services.NotificationDispatchers;

namespace Common.DravotoUpdateWindow
{
    /// <summary>
    /// The update window's values, kept under the product's key in the current user's registry.
    /// </summary>
    public class RegistrySettings
    {
        private readonly Regedit _regedit;

        public RegistrySettings(string productName)
        {
            // The product name is part of the key, so each product keeps its own LastShown and
            // UpdateStartedFromVersion values.
            _regedit = new Regedit(Hive.CurrentUser, @"SOFTWARE\Dravoto\" + productName + @"\UpdateWindow");
        }

        public T Get<T>(string name, T defaultValue)
        {
            // Every read and write opens its own session and disposes of it at once; no session is
            // held between calls.
            using (var session = _regedit.OpenReadonlySession()) return session.GetValue(name, defaultValue);
        }

        public void Set(string name, object value)
        {
            using (var session = _regedit.OpenSession()) session.SetValue(name, value);
        }
    }

    public class CurrentTimeProvider : ICurrentTimeProvider
    {
        /// <summary>
        /// Local time, and LastShown is stored as its ticks, so a change to the clock moves the
        /// next due time.
        /// </summary>
        public DateTime GetCurrentDateTime() => DateTime.Now;
    }

    /// <summary>
    /// The installer's language for a culture: its own when the installer has it, else English.
    /// </summary>
    public static class LanguageMapper
    {
        private static readonly string[] Languages = { "en", "de", "es", "fr", "it", "ja", "pt", "ru" };

        public static string ResolveLanguage(CultureInfo culture)
        {
            // For example, a culture of de-AT gives "de", while one of zh-CN gives "en" because
            // "zh" is not in the list.
            return Languages.Contains(culture.TwoLetterISOLanguageName) ? culture.TwoLetterISOLanguageName : "en";
        }
    }

    /// <summary>
    /// Remembers the version that an update was started from, so that the window is not shown
    /// again for it while the installer puts the new version in place.
    /// </summary>
    public class NotificationAfterInstallationDetector
    {
        private const string UpdateStartedFromVersion = "UpdateStartedFromVersion";
        private readonly RegistrySettings _registrySettings;

        public NotificationAfterInstallationDetector(RegistrySettings registrySettings)
        {
            _registrySettings = registrySettings;
        }

        /// <summary>
        /// The == comparison of strings is exact and ordinal, so "1.2" and "1.2.0" count as
        /// different versions.
        /// </summary>
        public bool IsUpdateStartedFrom(string version) => _registrySettings.Get(UpdateStartedFromVersion, string.Empty) == version;

        public void RememberUpdateStartedFrom(string version) => _registrySettings.Set(UpdateStartedFromVersion, version);
    }

    public interface IUpdater
    {
        void Update(string currentVersion);
    }

    /// <summary>
    /// Makes the updater that runs the online installer and ends the program for it.
    /// </summary>
    public class OnlineInstallerUpdaterFactory
    {
        private readonly NotificationAfterInstallationDetector _detector;
        private readonly OnlineInstallerRunner _runner;
        private readonly IApplicationShutdown _shutdown;

        public OnlineInstallerUpdaterFactory(NotificationAfterInstallationDetector detector, OnlineInstallerRunner runner, IApplicationShutdown shutdown)
        {
            _detector = detector;
            _runner = runner;
            _shutdown = shutdown;
        }

        /// <summary>
        /// Each updater reads the factory's fields when it runs, so every updater it makes uses the
        /// same detector, runner and shutdown.
        /// </summary>
        public IUpdater CreateInstance() => new OnlineInstallerUpdater(this);

        private class OnlineInstallerUpdater : IUpdater
        {
            private readonly OnlineInstallerUpdaterFactory _factory;

            public OnlineInstallerUpdater(OnlineInstallerUpdaterFactory factory)
            {
                _factory = factory;
            }

            public void Update(string currentVersion)
            {
                // The version is recorded before the installer runs and the program ends. A later
                // start of this same version therefore gets no offer, but once the installed
                // Version changes the offer can come back.
                _factory._detector.RememberUpdateStartedFrom(currentVersion);
                _factory._runner.Run();
                _factory._shutdown.Shutdown();
            }
        }
    }

    /// <summary>
    /// When to offer the update, by the web settings' "Enabled" and "ShowEveryDays", and its text
    /// ("Text"); the offer is not made again for a version that an update was started from.
    /// </summary>
    public class UpdateWindowModel
    {
        public const string LastShown = "LastShown";
        private readonly JObject _settings;
        private readonly RegistrySettings _registrySettings;
        private readonly ICurrentTimeProvider _timeProvider;
        private readonly IUpdater _updater;
        private readonly NotificationAfterInstallationDetector _detector;
        private readonly ApplicationSettings _applicationSettings;
        private readonly AnalyticsCollectorBase _collector;

        public UpdateWindowModel(JObject settings, RegistrySettings registrySettings, ICurrentTimeProvider timeProvider, IUpdater updater,
            NotificationAfterInstallationDetector detector, ApplicationSettings applicationSettings, AnalyticsCollectorBase collector)
        {
            _settings = settings;
            _registrySettings = registrySettings;
            _timeProvider = timeProvider;
            _updater = updater;
            _detector = detector;
            _applicationSettings = applicationSettings;
            _collector = collector;
        }

        public string Text => (string)_settings["Text"];

        public bool NeedToShow()
        {
            // Either condition stops the check before the registry is read.
            if (!(bool)_settings["Enabled"] || _detector.IsUpdateStartedFrom(_applicationSettings.Version)) return false;
            // If Get returns the default 0L, lastShown is tick zero, so the elapsed time is larger
            // than any ShowEveryDays.
            var lastShown = new DateTime(_registrySettings.Get(LastShown, 0L));
            // Example: with ShowEveryDays at 3 and the window last shown at 10:00 on day 1, a
            // check at 09:59 on day 4 gives 2 days 23:59, which is false; from 10:00 it is true.
            return _timeProvider.GetCurrentDateTime() - lastShown >= TimeSpan.FromDays((int)_settings["ShowEveryDays"]);
        }

        public void Update()
        {
            // The hit goes out before the updater runs, because the updater shuts the application
            // down.
            _collector.Send(new EventHit("UpdateWindow", "update"));
            _updater.Update(_applicationSettings.Version);
        }
    }

    public class UpdateWindowViewModel : ViewModelBase
    {
        private readonly RegistrySettings _registrySettings;
        private readonly UpdateWindowModel _model;
        private readonly ICurrentTimeProvider _timeProvider;

        public UpdateWindowViewModel(RegistrySettings registrySettings, UpdateWindowModel model, ICurrentTimeProvider timeProvider)
        {
            _registrySettings = registrySettings;
            _model = model;
            _timeProvider = timeProvider;
        }

        public event EventHandler UpdateButtonClicked;

        public string Text => _model.Text;
        /// <summary>
        /// Each read runs the model's check again and reads the registry again.
        /// </summary>
        public bool NeedToShow => _model.NeedToShow();

        /// <summary>
        /// The getter builds a new command on each read. The event is raised before the model's
        /// update, so its listeners run before the shutdown.
        /// </summary>
        public ICommand UpdateCommand => new DelegateCommand(() =>
        {
            UpdateButtonClicked?.Invoke(this, EventArgs.Empty);
            _model.Update();
        });

        /// <summary>
        /// Counts from now until the window is due again.
        /// </summary>
        public void Shown() => _registrySettings.Set(UpdateWindowModel.LastShown, _timeProvider.GetCurrentDateTime().Ticks);
    }

    /// <summary>
    /// Shows the update window over the main window when it is due.
    /// </summary>
    public class UpdateWindowPresenter
    {
        private readonly UpdateWindowViewModel _viewModel;
        private Window _window;

        public UpdateWindowPresenter(UpdateWindowViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public void Show(Window owner)
        {
            if (!_viewModel.NeedToShow) return;
            _window = new UpdateWindowView { Owner = owner, DataContext = _viewModel };
            // LastShown is written before the window appears, so the interval counts from this
            // showing even if the user closes the window without updating.
            _viewModel.Shown();
            _window.Show();
        }

        /// <summary>
        /// Does nothing when no window has been made, and otherwise closes the one that Show made
        /// last.
        /// </summary>
        public void Close() => _window?.Close();
    }
}
