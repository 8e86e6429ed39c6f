using System;

namespace Common.Tools
{
    /// <summary>
    /// One registry key; a session opens it and closes it when disposed.
    /// </summary>
    public interface IRegedit
    {
        /// <summary>
        /// True when the key holds a value of that name.
        /// </summary>
        bool KeyExists(string name);

        /// <summary>
        /// Opens the key for writing, creating it when missing.
        /// </summary>
        IRegeditSession OpenSession();

        /// <summary>
        /// Opens the key for reading; a missing key reads as all defaults.
        /// </summary>
        IRegeditSession OpenReadonlySession();
    }

    public interface IRegeditSession : IDisposable
    {
        T GetValue<T>(string name, T defaultValue);

        string GetValue(string name);

        void SetValue(string name, object value);
    }
}
