/*
 * Activates a pack through a web payment, accepts the licence, and raises ActivationCompleted when
 * activation finishes.
 */
using System;
using Common.Tools;
using Monetization;

namespace VideoDownloader.ViewModels.PremiumPackActivationViewModels
{
    public interface IPackActivation
    {
        void Activate(IWebPayment webPayment);
        void AcceptLicence();
        event EventHandler ActivationCompleted;
    }
}
