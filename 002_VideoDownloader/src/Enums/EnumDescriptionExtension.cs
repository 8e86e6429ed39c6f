/*
 * Reads the text of a `DescriptionAttribute` on an enum value, and falls back to the value's name
 * when no attribute exists.
 */
namespace VideoDownloader.Enums
{
    using System;
    using System.ComponentModel;

    public static class EnumDescriptionExtension
    {
        public static string GetDescription(this Enum enumerable)
        {
            var type = enumerable.GetType();

            // `GetMember` returns no members for a value that matches no named member, such as a
            // combination of flags, so such values fall through to `ToString()`.
            var memberInfo = type.GetMember(enumerable.ToString());

            if (memberInfo.Length > 0)
            {
                var attributes = memberInfo[0]
                    .GetCustomAttributes(typeof(DescriptionAttribute), inherit: false);

                if (attributes.Length > 0)
                {
                    return ((DescriptionAttribute)attributes[0]).Description;
                }
            }
            return enumerable.ToString();
        }
    }
}
