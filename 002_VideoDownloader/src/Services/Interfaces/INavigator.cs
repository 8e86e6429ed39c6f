using System;

namespace Common.Services
{
    /// <summary>
    /// Opens and closes views by view-model type rather than by instance.
    /// </summary>
    public interface INavigator
    {
        void NavigateTo<T>(T viewModel);

        void Close<T>(T viewModel);

        /// <summary>
        /// Closes the window mapped to this view-model type.
        /// </summary>
        void Close(Type viewModel);

        /// <summary>
        /// Closes the window that shows this view model.
        /// </summary>
        void CloseByInstance(object viewModel);
    }
}
