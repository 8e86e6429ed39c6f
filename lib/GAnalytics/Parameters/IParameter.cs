using System.Collections.Generic;

namespace GAnalytics.Parameters
{
    /// <summary>
    /// The Measurement Protocol fields of one hit, apart from version, tracking id and client id.
    /// </summary>
    public interface IParameter
    {
        IEnumerable<KeyValuePair<string, string>> GetFields();
    }
}
