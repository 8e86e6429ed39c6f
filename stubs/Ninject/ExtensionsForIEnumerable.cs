// Stands for the Ninject library (not served by a package registry here): only the extension that
// the program calls.
using System.Collections.Generic;

namespace Ninject.Infrastructure.Language
{
    public static class ExtensionsForIEnumerable
    {
        /// <summary>
        /// The sequence behind its IEnumerable face alone, so that no caller can cast it back.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                yield return item;
            }
        }
    }
}
