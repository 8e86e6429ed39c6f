namespace Common.Features
{
    /// <summary>
    /// A paid or experimental feature that applies to this user or not.
    /// </summary>
    public interface IBusinessFeature
    {
        bool IsApplicable();
    }
}
