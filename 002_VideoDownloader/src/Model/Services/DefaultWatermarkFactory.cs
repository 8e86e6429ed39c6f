using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace VideoDownloader.Model.Services
{
    /// <summary>
    /// Makes the picture file of the program's mark.
    /// </summary>
    public interface IWatermarkFactory
    {
        string CreateWatermark();
    }

    /// <summary>
    /// The program's logo is not in the tree: the mark is a blank placeholder, a half-transparent
    /// white label, written once to the temporary folder.
    /// </summary>
    public class DefaultWatermarkFactory : IWatermarkFactory
    {
        private static readonly string WatermarkFile = Path.Combine(Path.GetTempPath(), "DorteTraWatermark.png");

        public string CreateWatermark()
        {
            if (!File.Exists(WatermarkFile))
            {
                using (var mark = new Bitmap(120, 32))
                using (var graphics = Graphics.FromImage(mark))
                {
                    graphics.Clear(Color.FromArgb(128, Color.White));
                    mark.Save(WatermarkFile, ImageFormat.Png);
                }
            }
            return WatermarkFile;
        }
    }
}
