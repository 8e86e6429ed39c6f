/*
 * Reads the text of a DiplayName attribute placed on an enum member and returns null when the
 * member has none. DiplayName stores its constructor string and returns it from ToString.
 */
using System;

namespace VideoDownloader.Models.Packs
{
    public static class EnumHelper
    {
        public static string GetDisplayName(this Enum enumVal)
        {
            var attributes = enumVal.GetType().GetMember(enumVal.ToString() ?? string.Empty);
            // Only the first member found by that name is inspected, and inherited attributes are
            // not searched because inherit is false.
            var descriptionAttributes = attributes[0].GetCustomAttributes(typeof(DiplayName), false);
            if (descriptionAttributes.Length == 0)
            {
                return null;
            }
            return ((DiplayName)(descriptionAttributes[0])).ToString();
        }


    }

    public class DiplayName : Attribute
    {
        private readonly string _displayName;

        public DiplayName(string displayName)
        {
            this._displayName = displayName;
        }

        public override string ToString()
        {
            return _displayName;
        }
    }
}
