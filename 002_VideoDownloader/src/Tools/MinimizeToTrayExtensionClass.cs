/*
 * Extension methods that make a WPF window leave the taskbar and show a tray icon while minimized,
 * with one helper per window kept in a static dictionary. EnableHideToTray creates the helper on
 * first use, and its constructor hooks StateChanged; Disable unhooks it and Enable hooks it again.
 * On each state change the helper creates the NotifyIcon if needed, toggles taskbar and tray
 * visibility, and shows a balloon on the first minimize. Clicking the icon or balloon restores the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;

namespace VideoDownloader.Tools
{
    internal static class MinimizeToTrayExtensionClass
    {
        /// <summary>
        /// Holds one MinimizeToTray per window; a window's entry is removed when it closes.
        /// </summary>
        private static Dictionary<Window, MinimizeToTray> _trayHelpersByWindow = new Dictionary<Window, MinimizeToTray>();

        public static void EnableHideToTray(this Window window)
        {
            // The first call only registers the window, because the constructor already
            // subscribes. Later calls subscribe again, once however often Enable is called.
            if (_trayHelpersByWindow.ContainsKey(window))
            {
                MinimizeToTray minimizeToTray;
                _trayHelpersByWindow.TryGetValue(window, out minimizeToTray);
                if (minimizeToTray != null)
                {
                    minimizeToTray.Enable();
                    return;
                }
            }
            else
            {
                _trayHelpersByWindow.Add(window, new MinimizeToTray(window));
            }
        }

        /// <summary>
        /// Does nothing for a window that was never enabled; the helper stays registered, so a
        /// later Enable reattaches it.
        /// </summary>
        public static void DisableHideToTray(this Window window)
        {
            if (!_trayHelpersByWindow.ContainsKey(window)) return;
            MinimizeToTray minimizeToTray;
            _trayHelpersByWindow.TryGetValue(window, out minimizeToTray);
            if (minimizeToTray != null) minimizeToTray.Disable();
        }

        private class MinimizeToTray
        {
            private Window _window;
            private NotifyIcon _notifyIcon;
            private bool _firstTime = true;

            public MinimizeToTray(Window window)
            {
                if (window == null) return;
                _window = window;
                _window.StateChanged += HandleStateChanged;
                // A closed window's tray icon goes, and the window is no longer held.
                _window.Closed += (sender, e) => { _notifyIcon?.Dispose(); _trayHelpersByWindow.Remove(_window); };
            }

            private void HandleStateChanged(object sender, EventArgs e)
            {
                if (_notifyIcon == null)
                {
                    // The icon comes from the entry assembly's file; with no location, no icon is
                    // made and this state change is ignored.
                    if(Assembly.GetEntryAssembly().Location == null) return;
                    _notifyIcon = new NotifyIcon
                                      {Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location)};
                    _notifyIcon.MouseClick += HandleNotifyIconOrBalloonClicked;
                    _notifyIcon.BalloonTipClicked += HandleNotifyIconOrBalloonClicked;
                }
                _notifyIcon.Text = _window.Title;

                // Only Minimized hides the window from the taskbar; Normal and Maximized show it
                // there again and hide the icon.
                bool isMinimized = _window.WindowState == WindowState.Minimized;
                _window.ShowInTaskbar = !isMinimized;
                _notifyIcon.Visible = isMinimized;

                // The balloon appears only on the first minimize for this helper, with a 500 ms
                // timeout requested.
                if (isMinimized && _firstTime)
                {
                    _notifyIcon.ShowBalloonTip(500, null, _window.Title, ToolTipIcon.None);
                    _firstTime = false;
                }
            }

            private void HandleNotifyIconOrBalloonClicked(object sender, EventArgs e)
            {
                // Restoring to Normal raises StateChanged, which hides the icon again.
                _window.WindowState = WindowState.Normal;
            }

            public void Enable()
            {
                _window.StateChanged -= HandleStateChanged;
                _window.StateChanged += HandleStateChanged;
            }

            public void Disable()
            {
                _window.StateChanged -= HandleStateChanged;
            }

        }
    }
}
