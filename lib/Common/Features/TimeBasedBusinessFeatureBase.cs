using System;
using Common.Tools;
using VideoDownloader.Services;

namespace Common.Features
{
    /// <summary>
    /// A feature for the installations made on or after its activation date (the installer's
    /// time stamp in the registry given), when its own condition holds too.
    /// </summary>
    public abstract class TimeBasedBusinessFeatureBase : IBusinessFeature
    {
        private readonly IRegedit _regedit;
        private readonly DateTime _activationDate;

        protected TimeBasedBusinessFeatureBase(IRegedit regedit, DateTime activationDate)
        {
            _regedit = regedit;
            _activationDate = activationDate;
        }

        public bool IsApplicable()
        {
            string timeStamp;
            using (var session = _regedit.OpenReadonlySession())
            {
                timeStamp = session.GetValue("InstallationTimeStamp", string.Empty);
            }
            return new InstallationTimeStampProvider(timeStamp, new FolderInfoService()).GetDateTime() >= _activationDate
                   && IsApplicableInternal();
        }

        protected abstract bool IsApplicableInternal();
    }
}
