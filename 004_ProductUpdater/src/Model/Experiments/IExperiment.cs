/*
 * Names an experiment and holds its chosen enum-typed variant.
 */
namespace ProductUpdater.Model.Experiments
{
	public interface IExperiment<T> where T : struct
	{
		string Name { get; }
		T Variant { get; set; }
	}
}
