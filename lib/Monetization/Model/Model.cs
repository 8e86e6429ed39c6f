namespace Monetization.Model
{
    /// <summary>
    /// Something given free once: obtained or not.
    /// </summary>
    public interface IGift
    {
        void Obtain();
        bool IsObtained { get; }
    }

    /// <summary>
    /// The products an offer sells.
    /// </summary>
    public enum Products
    {
        Unlimited
    }
}
