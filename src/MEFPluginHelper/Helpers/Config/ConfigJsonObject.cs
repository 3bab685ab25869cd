namespace MEFPluginHelper.Helpers.Config
{
    /// <summary>
    /// specify ConfigModule.json format
    /// </summary>
    public class ConfigJsonObject
    {
        public Item[] Items { get; set; }
    }

    /// <summary>
    /// specify dll item information in ConfigModule.json
    /// </summary>
    public class Item
    {
        /// <summary>
        /// A path that File.Exists can't find is retried against ProArtExePath only when it starts
        /// with .\, e.g. .\Plugins\A.dll.
        /// </summary>
        public string dllPath { get; set; }
        /// <summary>
        /// A pageSet is skipped only when isEnable is 0; any other value loads it.
        /// </summary>
        public Info[] pageSets { get; set; }
    }

    /// <summary>
    /// specify moduleName and type in ConfigModule.json
    /// </summary>
    public class Info
    {
        /// <summary>
        /// specify functionType in ConfigModule.json
        /// </summary>
        public int functionType { get; set; }
        /// <summary>
        /// specify pageControlType in ConfigModule.json
        /// </summary>
        public int pageControlType { get; set; }
        /// <summary>
        /// the name in ConfigModule.json must match the name in each dll
        /// </summary>
        public string moduleName { get; set; }
        /// <summary>
        ///  0 : disable, 1 : enable
        ///  if is disable, this plugin will downloaded for not to launch
        /// </summary>
        public int isEnable { get; set; }
    }
}
