using System;
using Common.Tools;

namespace Monetization.Services
{
    /// <summary>
    /// Records when a licence key was last activated, in the key it is given.
    /// </summary>
    public class LastKeyActivationInfoSetter
    {
        private readonly IRegedit _regedit;

        public LastKeyActivationInfoSetter(IRegedit regedit)
        {
            _regedit = regedit;
        }

        /// <summary>
        /// Now, as culture-invariant text in LastKeyActivationTime.
        /// </summary>
        public void SetLastKeyActivationTime()
        {
            using (var session = _regedit.OpenSession())
            {
                session.SetValue("LastKeyActivationTime", DateTime.Now);
            }
        }
    }
}
