using Common;

namespace VideoDownloader.Monetization.Packs
{
    public interface IFvdSuperSalePackStateMachine : ISuperSalePackStateMachine
    {
    }

    /// <summary>
    /// The super-sale funnel of RalsaBex under the name the video downloader gives it.
    /// </summary>
    public class FvdSuperSalePackStateMachine : RalsaBex.SuperSalePackStateMachine, IFvdSuperSalePackStateMachine
    {
    }
}
