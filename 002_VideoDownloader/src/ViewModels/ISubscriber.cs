/*
 * Receives a parsing view model or a task view model so that the subscriber can attach itself to
 * it.
 */
namespace VideoDownloader.ViewModels
{
    public interface ISubscriber
    {
        void SubscribeToParsingViewModel(ParsingViewModel parsingViewModel);
        void SubscribeToTaskViewModels(ITaskViewModel viewModel);
    }
}
