/*
 * Contract for validating keys, refreshing the license and raising an event on updates.
 */
using System;

namespace RalsaBex
{
    public interface ILicenseChecker
    {
        event EventHandler LicenseUpdated;

        void UpdateLicense(bool shouldRemoveBadKey = true);

        bool IsLicenseValid();

        KeyValidationResult CheckKey(string key, bool shouldRemoveBadKey = true);
    }
}
