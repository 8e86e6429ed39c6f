/*
 * Holds the current variant of the experiment named "gift"; the variant can be reassigned after
 * construction.
 */
namespace ProductUpdater.Model.Experiments
{
	public class GiftExperiment<T> : IExperiment<GiftExperimentVariants>
	{
		public GiftExperiment(GiftExperimentVariants variant)
		{
			Variant = variant;
		}

		public string Name { get; } = "gift";
		public GiftExperimentVariants Variant { get; set; }
	}
}
