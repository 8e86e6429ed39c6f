/*
 * Opens and closes WPF windows for view models through a mapping from view-model type to window
 * type. NavigateTo creates the mapped window, sets the view model as its DataContext, records it
 * in a shared list under a lock and shows it as a dialog. The windows' Closing handler keeps that
 * list current, Close(Type) closes the first recorded window of the mapped type, and
 * CloseByInstance finds a window by its DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Services;

namespace VideoDownloader.Services
{
    public class NavigatorFactory : INavigatorFactory
    {
        /// <summary>
        /// Each call builds a separate Navigator, so each navigator tracks only the windows it
        /// opened itself.
        /// </summary>
        public INavigator GetNavigator(NavigatorMapping mapping) => new Navigator(mapping.Mapping);
    }

    public class Navigator : INavigator
    {
        #region Fields

        /// <summary>
        /// Window types are created with Activator.CreateInstance, so each mapped window type needs
        /// a public parameterless constructor.
        /// </summary>
        readonly Dictionary<Type, Type> _mapping;

        readonly List<Window> _shownWindows = new List<Window>();

        #endregion

        #region Constructors

        public Navigator(Dictionary<Type, Type> mapping)
        {
            _mapping = mapping;
        }

        #endregion

        #region INavigator Members

        public void NavigateTo<T>(T viewModel)
        {
            lock (_shownWindows)
            {
                // The lookup uses the static type T rather than the runtime type, so a derived
                // view model passed as its base type opens the base type's window.
                if (_mapping.ContainsKey(typeof(T)))
                {
                    var view = Activator.CreateInstance(_mapping[typeof(T)]) as Window;
                    view.DataContext = viewModel;
                    // The window is recorded and hooked before the dialog is shown, so
                    // CloseByInstance can find it while the dialog runs.
                    _shownWindows.Add(view);
                    view.Closing += HandleWindowClosed;
                    DialogShowHelper.ShowWindowAsDialog(view);
                }
                else
                {
                    throw new TypeAccessException();
                }
            }
        }

        /// <summary>
        /// Runs on Closing, so a window closed by the user also leaves the list; when Close(Type)
        /// closes a window, this removes it first and the later Remove there finds nothing.
        /// </summary>
        void HandleWindowClosed(object sender, EventArgs args)
        {
            if (sender is Window window)
            {
                _shownWindows.Remove(window);
                window.Closing -= HandleWindowClosed;
            }
        }

        public void Close<T>(T viewModel)
        {
            // The instance is ignored; only the static type T selects the window.
            Close(typeof(T));
        }

        /// <summary>
        /// May be called from any thread: the window closes on its own, and the list is not locked,
        /// since the thread that shows a dialog holds the lock until it closes.
        /// </summary>
        public void CloseByInstance(object viewModel)
        {
            // ToList takes a snapshot before searching; the match compares DataContext to the view
            // model by reference.
            var window = _shownWindows.ToList().FirstOrDefault(shown => shown.DataContext == viewModel);
            // BeginInvoke queues Close on the window's own dispatcher and returns at once; when
            // nothing matches, nothing happens.
            window?.Dispatcher.BeginInvoke(new Action(window.Close));
        }

        public void Close(Type viewModelType)
        {
            lock (_shownWindows)
            {
                if (_mapping.ContainsKey(viewModelType))
                {
                    var viewType = _mapping[viewModelType];

                    // If several windows of this type are open, only the first one recorded is
                    // closed.
                    var windowToClose = _shownWindows.FirstOrDefault(x => x.GetType() == viewType);

                    if (windowToClose != null)
                    {
                        windowToClose.Close();
                        _shownWindows.Remove(windowToClose);
                    }
                    else
                    {
                        throw new Exception("Cann't close non existing window");
                    }
                }
                else
                {
                    throw new TypeAccessException();
                }
            }
        }
        #endregion
    }
}
