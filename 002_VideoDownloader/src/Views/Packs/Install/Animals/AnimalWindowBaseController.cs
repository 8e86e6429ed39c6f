using System;
using System.Windows.Input;
using VideoDownloader.ViewModels.Packs.Install;
using VideoDownloader.Views.Packs.Install.Components;

namespace VideoDownloader.Views.Packs.Install.Animals
{
    /// <summary>
    /// Shows a mascot window beside the purchase window and keeps the two windows moving together,
    /// each following the one the mouse last entered. Subclasses supply the image and its offsets,
    /// and the window binds to them through its DataContext.
    /// </summary>
    public abstract class AnimalWindowBaseController
    {
        private readonly AnimalComponentWindow _animalComponentWindow;
        private readonly InstallPackMainView _mainView;
        /// <summary>
        /// True means the main view is being dragged and the mascot follows; false means the mascot
        /// leads. This flag stops the two LocationChanged handlers from feeding each other
        /// endlessly.
        /// </summary>
        private bool _dragSwitch;

        protected AnimalWindowBaseController(InstallPackMainView mainView, AnimalComponentWindow animalComponentWindow)
        {
            _mainView = mainView;
            _animalComponentWindow = animalComponentWindow;
            // The image source and size in the window XAML bind to this controller's abstract
            // properties.
            _animalComponentWindow.DataContext = this;
            // Placement waits for ContentRendered, because the main view's final Top, Left and
            // Width are only known once it has rendered.
            _mainView.ContentRendered += HandleMainViewRendered;
        }

        /// <summary>
        /// Ширина офсета окна от края окна оплаты
        /// </summary>
        public abstract int WidthPositionOffsetAnimalWindow { get; }

        /// <summary>
        /// Высота офсета окна от края окна оплаты
        /// </summary>
        public abstract int HeightPositionOffsetAnimalWindow { get; }

        /// <summary>
        /// Ширина анимированной картинки
        /// </summary>
        public abstract int WidthAnimalImage { get; }

        /// <summary>
        /// Высота анимированной картинки
        /// </summary>
        public abstract int HeightAnimalImage { get; }

        /// <summary>
        /// Путь предоставления картинки
        /// </summary>
        public abstract string PathToImage { get; }

        /// <summary>
        /// Слушание навигации
        /// </summary>
        /// <param name="viewModel">Изменяемая модель</param>
        public void OnViewModelChanged(object viewModel)
        {
            // Only the giraffe starting screen shows the mascot; any other screen hides it, and
            // the window stays alive so it can be shown again.
            if (viewModel is GiraffeInstallPackStartingViewModel)
            {
                _animalComponentWindow.Show();
            }
            else
            {
                _animalComponentWindow.Hide();
            }
        }

        /// <summary>
        /// Создать окно анимированного объекта после завершения рендера потомка
        /// </summary>
        /// <param name="sender">Объект рендера</param>
        /// <param name="e">Поле ивента</param>
        private void HandleMainViewRendered(object sender, EventArgs e)
        {
            // The cast assumes the DataContext is an InstallPackMainViewModel; any other type
            // makes it null and throws here. Handlers are attached only when the first rendered
            // screen is the giraffe one.
            if ((_mainView.DataContext as InstallPackMainViewModel).Current is GiraffeInstallPackStartingViewModel)
            {
                // Setting an owner keeps the mascot above the main view and makes it minimise
                // along with it.
                _animalComponentWindow.Owner = _mainView;
                // The mascot sits above and to the right. With the giraffe offsets and a main view
                // at Left 100 and Width 500, it lands at Top minus 108 and Left 400.
                _animalComponentWindow.Top = _mainView.Top - HeightPositionOffsetAnimalWindow;
                _animalComponentWindow.Left = _mainView.Left + _mainView.Width - WidthPositionOffsetAnimalWindow;
                _animalComponentWindow.MouseEnter += AnimalWindowMouseEnter;
                _mainView.MouseEnter += InstallPackMainView_MouseEnter;
                _mainView.LocationChanged += InstallPackMainView_LocationChanged;
                _animalComponentWindow.LocationChanged += AnimalWindowLocationChanged;
                _animalComponentWindow.Show();
            }
        }
        
        /// <summary>
        /// Обработка перемещения окна потомка
        /// </summary>
        /// <param name="sender">Перемещаемый объект</param>
        /// <param name="e">На что переместили</param>
        private void InstallPackMainView_MouseEnter(object sender, MouseEventArgs e)
        {
            // The mouse is over the main view, so a move that follows comes from dragging it.
            _dragSwitch = true;
        }

        /// <summary>
        /// Обработка перемещения окна анимированного объекта
        /// </summary>
        /// <param name="sender">Перемещаемый объект</param>
        /// <param name="e">На что переместили</param>
        private void AnimalWindowMouseEnter(object sender, MouseEventArgs e)
        {
            // The mouse is over the mascot, so its moves drive the main view.
            _dragSwitch = false;
        }

        /// <summary>
        /// Прилипание анимированного окна к окну-потомку
        /// </summary>
        /// <param name="sender">Перемещаемый элемент</param>
        /// <param name="e">На что перемещается мышь</param>
        private void AnimalWindowLocationChanged(object sender, EventArgs e)
        {
            if (!_dragSwitch)
            {
                // This is the inverse of the placement formula, so the offset stays the same
                // whichever window is dragged.
                _mainView.Top = _animalComponentWindow.Top + HeightPositionOffsetAnimalWindow;
                _mainView.Left = _animalComponentWindow.Left - _mainView.Width + WidthPositionOffsetAnimalWindow;
            }
        }

        /// <summary>
        /// Прилипание окна-потомка к анимированному окну
        /// </summary>
        /// <param name="sender">Перемещаемый элемент</param>
        /// <param name="e">На что перемещается мышь</param>
        private void InstallPackMainView_LocationChanged(object sender, EventArgs e)
        {
            if (_dragSwitch)
            {
                // This recomputes the same offset as the initial placement.
                _animalComponentWindow.Top = _mainView.Top - HeightPositionOffsetAnimalWindow;
                _animalComponentWindow.Left = _mainView.Left + _mainView.Width - WidthPositionOffsetAnimalWindow;
            }
        }
    }
}
