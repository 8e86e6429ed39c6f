using System;

namespace Common.Models
{
    /// <summary>
    /// Shows a popup when its conditions hold.
    /// </summary>
    public interface IPresenter
    {
        void ShowIfNeeded();
        void Close();
        event EventHandler PopupShown;
    }
}
