using System;
using System.Configuration;
using System.IO;
using Common.Tools;

namespace Common.Statistics
{
    public static class StatisticsSenderCreator
    {
        /// <summary>
        /// The config file (a path under the program folder) is a .NET configuration file whose
        /// appSettings key "configName.Environment" holds the server's base URL, for example
        /// "premiumPackConfig.Production"; the sender posts to the script there. Without the file
        /// or the key the sender has no server.
        /// </summary>
        public static IStatisticsSender Create(string configName, string configPath, string scriptName, IEnvironmentProvider environmentProvider)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configPath) };
            var settings = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings;
            var server = settings[configName + "." + environmentProvider.GetEnvironment()]?.Value;
            return new StatisticsSender(server == null ? null : new Uri(new Uri(server), scriptName));
        }
    }
}
