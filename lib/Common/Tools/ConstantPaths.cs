namespace Common.Tools
{
    public static class ConstantPaths
    {
        /// <summary>
        /// The application's own key, under either hive.
        /// </summary>
        public const string WorkDownloaderRegistryKey = @"SOFTWARE\Dravoto\DorteTra";
    }
}
