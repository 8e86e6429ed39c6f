using System.Collections.Generic;
using System.Windows;

namespace Common.Tools
{
    /// <summary>
    /// The window that shows each view model, for view models that must reach their window.
    /// </summary>
    public class ViewRegistry
    {
        private readonly Dictionary<object, Window> _views = new Dictionary<object, Window>();

        public static ViewRegistry Instance { get; } = new ViewRegistry();

        public void Register(object viewModel, Window view)
        {
            _views[viewModel] = view;
        }

        public void Unregister(object viewModel)
        {
            _views.Remove(viewModel);
        }

        /// <summary>
        /// Null when no window shows the view model.
        /// </summary>
        public Window GetView(object viewModel)
        {
            Window view;
            return _views.TryGetValue(viewModel, out view) ? view : null;
        }
    }
}
