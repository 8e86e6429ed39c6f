using System.Collections.Generic;
using VideoDownloader.Model.Conversion;

namespace VideoDownloader.Model.Parsing
{
    /// <summary>
    /// Tells in kilobytes how large the files made from some links will be.
    /// </summary>
    public interface IOutputSizeEstimator
    {
        double AudioSize(IEnumerable<Link> links);
        double VideoSize(IEnumerable<Link> links, ConversionType conversionType);
    }
}
