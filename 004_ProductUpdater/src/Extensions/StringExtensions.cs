/*
 * Extension that treats null, empty and all-whitespace strings alike.
 */
using System.Linq;

namespace ProductUpdater.Extensions
{
	public static class StringExtensions
	{
		public static bool IsNullOrWhiteSpace(this string source)
		{
			// All returns true on an empty sequence, so "" also yields true.
			return source == null || source.All(char.IsWhiteSpace);
		}
	}
}
