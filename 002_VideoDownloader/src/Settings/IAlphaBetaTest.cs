/*
 * Chooses between two factory functions, a and b, and returns a value of type T.
 */
using VideoDownloader.ViewModels.Packs;

namespace VideoDownloader.Settings
{
    public interface IAlphaBetaTest
    {
        T Select<T>(System.Func<T> a, System.Func<T> b);
    }
}
