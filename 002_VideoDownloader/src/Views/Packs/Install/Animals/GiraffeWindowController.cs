/*
 * Giraffe variant of the animal window controller. It supplies a fixed image path and size, plus
 * the offsets the base class uses to pin the window near the payment window's top-right corner.
 */
using VideoDownloader.Views.Packs.Install.Components;

namespace VideoDownloader.Views.Packs.Install.Animals
{
    internal class GiraffeWindowController : AnimalWindowBaseController
    {
        public GiraffeWindowController(InstallPackMainView mainView, AnimalComponentWindow animalComponentWindow)
            : base(mainView, animalComponentWindow)
        {
        }

        public override string PathToImage => "/Images/giraffe.png";

        /// <summary>
        /// With the main window at Left 100 and Width 500, the giraffe window's Left is 100 + 500 -
        /// 200 = 400.
        /// </summary>
        public override int WidthPositionOffsetAnimalWindow => 200;

        /// <summary>
        /// The giraffe window's Top is 108 above the main window's Top.
        /// </summary>
        public override int HeightPositionOffsetAnimalWindow => 108;

        public override int WidthAnimalImage => 150;

        public override int HeightAnimalImage => 156;
    }
}
