/*
 * Creates statistics senders from a config name, a config path and a script name, all sharing one
 * AlwaysProductionEnvironmentProvider. The config and script paths are formed by the helpers
 * below, and only Instance gives access.
 */
using Common;
using Common.Tools;
using Common.Models;

namespace RalsaBex
{
    /// <summary>
    /// Singleton that builds statistics senders. Each call creates a new sender; the application
    /// settings do not change what is built.
    /// </summary>
    public class StatisticsSenders
    {
        #region Fields

        /// <summary>
        /// Prepended to config file names: "premiumPack.config" becomes
        /// "configs/premiumPack.config".
        /// </summary>
        private const string _configsPrefix = "configs/";
        private const string _scriptsPrefix = "";

        private static readonly StatisticsSenders _instance = new StatisticsSenders();
        private static readonly IEnvironmentProvider _environmentProvider = new AlwaysProductionEnvironmentProvider();

        #endregion Fields
        
        #region Properties

        public static StatisticsSenders Instance
        {
            get
            {
                return _instance;
            }
        }

        protected static string GetConfigsPath(string configFilename)
        {
            return _configsPrefix + configFilename;
        }

        protected string GetScriptsPath(string scriptFilename)
        {
            // Returns the script name unchanged, or an empty string for null; no prefix is added.
            return scriptFilename ?? "";
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Private, so _instance is the only object ever created.
        /// </summary>
        private StatisticsSenders()
        {
        }

        #endregion Constructors

        #region FVD Statistics

        public Common.Statistics.IStatisticsSender Quality(ApplicationSettings applicationSettings = null)
        {
            // Passes its config name without the configs/ prefix and its script name as is, unlike
            // PremiumPack.
            return Common.Statistics.StatisticsSenderCreator.Create("qualityStatisticsConfig", "quality_statistics.config", "quality_selection.php", _environmentProvider);
        }

        public Common.Statistics.IStatisticsSender PremiumPack(ApplicationSettings applicationSettings = null)
        {
            // Resolves to the config path "configs/premiumPack.config" and the script
            // "premiumPack.php".
            return Common.Statistics.StatisticsSenderCreator.Create("premiumPackConfig", GetConfigsPath("premiumPack.config"), GetScriptsPath("premiumPack.php"), _environmentProvider);
        }

        #endregion FVD Statistics
    }
}
