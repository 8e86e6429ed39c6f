using System;
using System.Collections.Generic;

namespace Common.Services
{
    /// <summary>
    /// Which window shows each kind of view model.
    /// </summary>
    public class NavigatorMapping
    {
        public Dictionary<Type, Type> Mapping { get; } = new Dictionary<Type, Type>();

        public void MapWindow(Type viewModelType, Type windowType)
        {
            Mapping[viewModelType] = windowType;
        }

        /// <summary>
        /// A popup is a window too, shown the same way.
        /// </summary>
        public void MapPopup(Type viewModelType, Type popupType)
        {
            Mapping[viewModelType] = popupType;
        }
    }

    public interface INavigatorFactory
    {
        INavigator GetNavigator(NavigatorMapping mapping);
    }
}
