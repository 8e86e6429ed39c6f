namespace ProductUpdater.Model.Experiments
{
	/// <summary>
	/// Possible variants of the gift experiment, parsed by member name.
	/// </summary>
	public enum GiftExperimentVariants
	{
		With_Gift,
		Without_Gift,
		With_Nextday_Gift
	}
}
