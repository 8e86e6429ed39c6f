using System.Collections.Generic;

namespace Monetization.Services
{
    /// <summary>
    /// The licence keys this program holds.
    /// </summary>
    public interface IActivatedKeysProvider
    {
        IEnumerable<string> GetActivatedKeys();
    }
}
