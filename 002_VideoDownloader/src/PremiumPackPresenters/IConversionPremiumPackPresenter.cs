/*
 * Shows the conversion premium pack for a format, given a restore callback.
 */
using System;

namespace VideoDownloader.PremiumPackPresenters
{
	public interface IConversionPremiumPackPresenter
	{
		void ShowConversionPremiumPack(Action restoreUnpremiumValue, string premiumFormat);
	}
}
