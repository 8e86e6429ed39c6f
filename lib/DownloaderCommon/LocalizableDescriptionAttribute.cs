using System;
using System.ComponentModel;
using System.Resources;

namespace DownloaderCommon
{
    /// <summary>
    /// A Description given by resource key: the text is looked up in <see cref="ResourceManager"/>
    /// (the program sets it to DorteTra's), so GetDescription() shows the localized text; the key
    /// itself is shown when no text is found.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public static ResourceManager ResourceManager { get; set; }

        public LocalizableDescriptionAttribute(string key)
            : base(key)
        {
        }

        public override string Description
        {
            get { return ResourceManager?.GetString(DescriptionValue) ?? DescriptionValue; }
        }
    }
}
