namespace Common.Tools.License
{
    /// <summary>
    /// A pack's activation flag in one registry value, encoded as RalsaBex.Models.Options encodes
    /// its PremiumPackActivated, so both writers of that value agree.
    /// </summary>
    public class LicenseStorage
    {
        private readonly IRegedit _regedit;
        private readonly string _name;

        public LicenseStorage(IRegedit regedit, string name)
        {
            _regedit = regedit;
            _name = name;
        }

        /// <summary>
        /// A missing or unreadable value reads as false.
        /// </summary>
        public bool Activated
        {
            get
            {
                using (var session = _regedit.OpenReadonlySession())
                {
                    return bool.TryParse(DataProtection.DecodeString(session.GetValue(_name, string.Empty), false), out var activated) && activated;
                }
            }
            set
            {
                using (var session = _regedit.OpenSession())
                {
                    session.SetValue(_name, DataProtection.EncodeString(value.ToString()));
                }
            }
        }
    }
}
