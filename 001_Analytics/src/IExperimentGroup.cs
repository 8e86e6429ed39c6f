namespace Analytics
{
    /// <summary>
    /// The group of a split test that a user was put in, as the experiment events report it.
    /// </summary>
    public interface IExperimentGroup
    {
        string GroupName { get; }
    }
}
