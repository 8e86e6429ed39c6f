using System;
using System.Globalization;
using Microsoft.Win32;

namespace Common.Tools
{
    /// <summary>
    /// A key under a registry hive. Either open it with Open/Close and read and write in between,
    /// or take a session from OpenSession/OpenReadonlySession, which is a Regedit of its own.
    /// </summary>
    public class Regedit : IRegedit, IRegeditSession
    {
        private readonly string _path;
        private readonly RegistryHive _hive;
        private RegistryKey _key;

        public Regedit(Hive hive, string path)
            : this(path, (RegistryHive)hive)
        {
        }

        public Regedit(string path, RegistryHive hive)
        {
            _path = path;
            _hive = hive;
        }

        /// <summary>
        /// Writable opening creates the key; read-only opening of a missing key leaves every read
        /// at its default.
        /// </summary>
        public void Open(bool writable)
        {
            using (var root = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            {
                _key = writable ? root.CreateSubKey(_path) : root.OpenSubKey(_path);
            }
        }

        public void Close()
        {
            _key?.Close();
            _key = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// A missing value gives the default; a stored value of another type is converted, so
        /// "True" reads as true and a number stored as text reads as a number.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            object value = _key?.GetValue(name);
            if (value == null)
            {
                return defaultValue;
            }
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public string GetValue(string name)
        {
            return GetValue<string>(name, null);
        }

        /// <summary>
        /// Integers and byte arrays keep their registry types; anything else is stored as
        /// culture-invariant text.
        /// </summary>
        public void SetValue(string name, object value)
        {
            _key.SetValue(name, value is int || value is byte[] ? value : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public bool KeyExists(string name)
        {
            using (var session = OpenCopy(false))
            {
                return session._key?.GetValue(name) != null;
            }
        }

        public IRegeditSession OpenSession()
        {
            return OpenCopy(true);
        }

        public IRegeditSession OpenReadonlySession()
        {
            return OpenCopy(false);
        }

        public static void RemoveCurrentUserSubkeyTree(string path)
        {
            Registry.CurrentUser.DeleteSubKeyTree(path, false);
        }

        private Regedit OpenCopy(bool writable)
        {
            var session = new Regedit(_path, _hive);
            session.Open(writable);
            return session;
        }
    }
}
