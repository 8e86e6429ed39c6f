/*
 * Delegate type with the standard sender and EventArgs handler signature.
 */
using System;

namespace VideoDownloader.Models
{
    public delegate void SettingsSavedEventHandler(object sender, EventArgs e);
}
